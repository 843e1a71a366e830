// Stand-in for the game engine (UnityEngine): renderers, particles, animator and the 3D body as plain
// holders of their values; nothing is drawn, played or animated.
namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        Material m_Material;

        public Material material { get => m_Material ??= new Material(); set => m_Material = value; }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class LineRenderer : Renderer
    {
        public float widthMultiplier = 1f;

        public void SetPositions(Vector3[] positions) { }
    }

    public class ParticleSystem : Component
    {
        public void Play() { }
        public void Stop() { }
    }

    public class AnimatorControllerParameter
    {
        public string name { get; set; }
    }

    /// <summary>An event of the clip that a trigger plays: calls functionName on the object's scripts at time.</summary>
    public class AnimationEvent
    {
        public string trigger;
        public float time;
        public string functionName;
    }

    /// <summary>
    /// No state machine: a trigger only fires its clip's events. The scene builder gives an animator its
    /// parameter names and clip events by setting <see cref="parameters"/> and <see cref="events"/> (the engine
    /// reads them from the controller and clip assets).
    /// </summary>
    public class Animator : Behaviour
    {
        AnimatorControllerParameter[] m_Parameters = new AnimatorControllerParameter[0];

        public AnimatorControllerParameter[] parameters { get => m_Parameters; set => m_Parameters = value; }

        public AnimationEvent[] events = new AnimationEvent[0];

        public void SetTrigger(string name)
        {
            foreach (AnimationEvent e in events)
                if (e.trigger == name) GetComponent<MonoBehaviour>().StartCoroutine(Fire(e));
        }

        System.Collections.IEnumerator Fire(AnimationEvent e)
        {
            yield return new WaitForSeconds(e.time);
            gameObject.SendMessage(e.functionName, null, SendMessageOptions.DontRequireReceiver);
        }

        public void ResetTrigger(string name) { }
    }

    public class Rigidbody : Component { }
}
