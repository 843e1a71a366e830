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

    /// <summary>
    /// No state machine: triggers are accepted and dropped. The scene builder gives an animator its
    /// parameter names by setting <see cref="parameters"/> (the engine reads them from the controller asset).
    /// </summary>
    public class Animator : Behaviour
    {
        AnimatorControllerParameter[] m_Parameters = new AnimatorControllerParameter[0];

        public AnimatorControllerParameter[] parameters { get => m_Parameters; set => m_Parameters = value; }

        public void SetTrigger(string name) { }
        public void ResetTrigger(string name) { }
    }

    public class Rigidbody : Component { }
}
