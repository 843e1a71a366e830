/*
 * Scrolls a tiled background texture and a set of cloud layers at speeds tied to the run's meters
 * per second, and uses the clouds as a curtain to hide background swaps. Start scales the quad to
 * fill the camera, caches the cloud renderers and snaps the clouds off screen. Update watches the
 * run state: it rolls the clouds in when a battle begins. Once they have fully closed and travel
 * resumes, it advances to the next background and rolls them out again. The cloudy and cloudReady
 * flags, set by CloudsCover, CloudsCovered and CloudsClear, make sure the swap only happens behind
 * fully closed clouds.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

[RequireComponent(typeof(Material))]
public class BackgroundController : MonoBehaviour
{
    #region Private Fields

    /// <summary>
    /// Taken from the MeshRenderer in Start; its _MainTex texture and offset are what Update swaps
    /// and scrolls.
    /// </summary>
    private Material material;

    [Header("Backgrounds")]

    [Tooltip("List of the background images that can be displayed")]
    [SerializeField] private List<Texture> backgrounds;

    [Tooltip("The speed of the scrolling background")]
    [SerializeField] private float speedMultiplier;

    /// <summary>
    /// Index into backgrounds, advanced once per battle-to-travel transition and held at the last
    /// entry once the list runs out.
    /// </summary>
    private int backgroundCurrent;

    [Header("Clouds")]

    [Tooltip("List of the images of clouds that can be displayed")]
    [SerializeField] private List<GameObject> clouds;
    /// <summary>
    /// Filled in Start and matched to clouds by index.
    /// </summary>
    private MeshRenderer[] cloudRenderers;

    [Tooltip("The speed of the scrolling clouds")]
    [SerializeField] private float cloudSpeedMultiplier;

    [Tooltip("The type of easing used to animate the clouds as they roll in")]
    [SerializeField] private Ease cloudEase;

    private bool cloudy;
    /// <summary>
    /// Set true only by the roll-in sequence's callback, and cleared by both CloudsCover and
    /// CloudsClear, so Update never swaps mid-animation.
    /// </summary>
    private bool cloudReady;

    /// <summary>
    /// Animate the rolling in of clouds
    /// </summary>
    private Sequence cloudSequence;

    [Tooltip("How long it takes the clouds to roll onto the screen")]
    [SerializeField] private float cloudRollTime = 1f;
    #endregion

    public BackgroundController()
    {

    }

    private void Start()
    {
        // Ensure that the render will cover the whole of the camera's viewing area

        float ratio = Camera.main.orthographicSize * 2 / transform.localScale.y;
        // With orthographicSize 5, aspect 2 and localScale.y 1, ratio starts at 10, is below the
        // view width of 20, and so becomes 20.
        if (ratio < Camera.main.orthographicSize * Camera.main.aspect * 2)
        {
            ratio = Camera.main.orthographicSize * Camera.main.aspect * 2;
        }

        // Both axes get the same factor, so the quad keeps its proportions; z is forced to 1.
        transform.localScale = new Vector3(transform.localScale.x * ratio, transform.localScale.y * ratio, 1);

        material = gameObject.GetComponent<MeshRenderer>().material;

        // Created here so the CloudsClear call at the end of Start has a sequence to kill.
        cloudSequence = DOTween.Sequence();
        cloudRenderers = new MeshRenderer[clouds.Count];
        for (int i = 0; i < clouds.Count; i++)
        {
            cloudRenderers[i] = clouds[i].GetComponent<MeshRenderer>();
        }

        // Start the cloud sprites off in random positions within their texture to
        // reduce scene repetition

        for (int i = 0; i < clouds.Count; i++)
        {
            // Each cloud starts at its own vertical offset between 0 and 1.
            cloudRenderers[i].material.SetTextureOffset("_MainTex", new Vector2(0, Random.Range(0f, 1f)));
        }

        // Places every cloud off screen at once, with no tween.
        CloudsClear(UpdateMode.Immediate);
    }

    private void Update()
    {
        // The cloudy check stops CloudsCover from restarting the roll-in every frame of a battle.
        if (StateManager.StateRun == StateRun.Battle && !cloudy)
        {
            CloudsCover();
        }
        else if (StateManager.StateRun == StateRun.Travel && cloudy && cloudReady)
        {
            // With 3 backgrounds and the index at 2, the increment gives 3, which is pulled back
            // to 2, so the last background repeats.
            backgroundCurrent++;

            if (backgroundCurrent >= backgrounds.Count)
            {
                backgroundCurrent = backgrounds.Count - 1;
            }

            material.SetTexture("_MainTex", backgrounds[backgroundCurrent]);

            CloudsClear(UpdateMode.Gradual);
        }

        // The background and the clouds scroll independently to give some parallax

        material.SetTextureOffset("_MainTex", new Vector2(0,
            material.GetTextureOffset("_MainTex").y + Singleton<ProgressionManager>.Instance.MetersPerSecond * Time.deltaTime * speedMultiplier));

        // Only one subtraction per frame here, whereas the cloud loop below uses a while loop and
        // can wrap offsets of any size.
        if (material.GetTextureOffset("_MainTex").y >= 1)
        {
            material.SetTextureOffset("_MainTex", new Vector2(0,
                material.GetTextureOffset("_MainTex").y - 1));
        }

        float deltaCloudOffset = Singleton<ProgressionManager>.Instance.MetersPerSecond * Time.deltaTime * cloudSpeedMultiplier;

        for (int i = 0; i < clouds.Count; i++)
        {
            float o = cloudRenderers[i].material.GetTextureOffset("_MainTex").y;
            o += deltaCloudOffset;

            // For example, an offset of 2.3 wraps to 0.3.
            while (o >= 1)
            {
                o--;
            }

            cloudRenderers[i].material.SetTextureOffset("_MainTex", new Vector2(0, o));
        }
    }

    /// <summary>
    /// Does nothing while already cloudy; otherwise every cloud tweens to local x 0 in parallel
    /// over cloudRollTime. The appended callback then runs after the last tween ends.
    /// </summary>
    public void CloudsCover()
    {
        if (!cloudy)
        {
            AudioManager.PlaySound("sfx_bos_vo_stormIn", true);
            AudioManager.RenderAudio();

            cloudy = true;
            cloudReady = false;

            cloudSequence = DOTween.Sequence();

            for (int i = 0; i < clouds.Count; i++)
            {
                // Stops any roll-out tween from CloudsClear still moving this cloud, so the two
                // tweens do not fight.
                clouds[i].transform.DOKill();

                cloudSequence.Insert(0, clouds[i].transform.DOLocalMove(
                    new Vector3(0,
                    clouds[i].transform.localPosition.y,
                    clouds[i].transform.localPosition.z),
                    cloudRollTime).SetEase(cloudEase));
            }

            cloudSequence.AppendCallback(CloudsCovered);
        }
    }

    private void CloudsCovered()
    {
        cloudReady = true;
    }

    /// <summary>
    /// Clears both flags and kills the cover sequence first, so a pending CloudsCovered callback
    /// cannot set cloudReady after the clouds leave. A cloud with localScale.x 2 goes to x -1, and
    /// one with -3 goes to x 1.
    /// </summary>
    private void CloudsClear(UpdateMode updateMode)
    {
        cloudy = false;
        cloudReady = false;

        cloudSequence.Kill();

        if (updateMode == UpdateMode.Immediate)
        {
            for (int i = 0; i < clouds.Count; i++)
            {
                clouds[i].transform.DOKill();
                clouds[i].transform.localPosition = new Vector3(
                    Mathf.Sign(-clouds[i].transform.localScale.x),
                    clouds[i].transform.localPosition.y,
                    clouds[i].transform.localPosition.z);
            }
        }
        else if (updateMode == UpdateMode.Gradual)
        {
            // These roll-out tweens are separate from cloudSequence, so killing that sequence does
            // not stop them.
            for (int i = 0; i < clouds.Count; i++)
            {
                clouds[i].transform.DOKill();
                clouds[i].transform.DOLocalMove(
                    new Vector3(
                    Mathf.Sign(-clouds[i].transform.localScale.x),
                    clouds[i].transform.localPosition.y,
                    clouds[i].transform.localPosition.z),
                    cloudRollTime).SetEase(cloudEase);
            }
        }
    }

    public void Jump(int backgroundIndex)
    {
        // With 4 backgrounds, index 7 clamps to 3 and -2 clamps to 0.
        backgroundCurrent = Mathf.Clamp(backgroundIndex, 0, backgrounds.Count - 1);
        material.SetTexture("_MainTex", backgrounds[backgroundCurrent]);
    }

    /// <summary>
    /// Runs on the "reset" event and restores the first background with the clouds snapped away.
    /// </summary>
    public void Reset()
    {
        CloudsClear(UpdateMode.Immediate);

        backgroundCurrent = 0;
        material.SetTexture("_MainTex", backgrounds[backgroundCurrent]);
    }

    private void OnEnable()
    {
        EventsManager.StartListening("reset", Reset);
    }

    private void OnDisable()
    {
        EventsManager.StopListening("reset", Reset);
    }
}
