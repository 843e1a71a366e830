/*
 * Beam weapon used in battles. When a collider tagged Nemesis enters its circle trigger during a
 * battle, it shows the melt effect plus the BattleManager's flash, health bar and flames. On every
 * physics step the nemesis stays inside, it hurts the boss and redraws the beam from this object
 * to the nemesis. Leaving, or the reset and revive events, hide all of it again.
 */
using UnityEngine;

[RequireComponent(typeof(CircleCollider2D))]
public class MelterController : Singleton<MelterController>
{
    [SerializeField]
    private GameObject melt;
    /// <summary>
    /// Cached in Awake from the melt object.
    /// </summary>
    private Transform transformMelt;
    private ParticleSystem particleSystemMelt;
    private Animator animator;

    [SerializeField]
    private GameObject fireBeam;
    private LineRenderer lineRendererFireBeam;
    [SerializeField]
    private float fireBeamTextureOffsetSpeed;

    /// <summary>
    /// Set in Awake from the required CircleCollider2D.
    /// </summary>
    public CircleCollider2D CircleCollider2D { get; private set; }

    protected MelterController() { }

    public void Awake()
    {
        transformMelt = melt.transform;
        particleSystemMelt = melt.GetComponent<ParticleSystem>();
        lineRendererFireBeam = fireBeam.GetComponent<LineRenderer>();
        CircleCollider2D = GetComponent<CircleCollider2D>();
        animator = GetComponent<Animator>();
    }

    public void OnTriggerEnter2D(Collider2D collider2D)
    {
        if (StateManager.StateRun == StateRun.Battle && collider2D.CompareTag("Nemesis"))
        {
            StartMelt();

            AudioManager.PlaySound("sfx_ret_col_bossLaser", gameObject, true);
            AudioManager.RenderAudio();
        }
    }

    /// <summary>
    /// Called while the nemesis hazard is still in the beam
    /// </summary>
    /// <param name="collider2D">Collider2D.</param>
    public void OnTriggerStay2D(Collider2D collider2D)
    {
        if (StateManager.StateRun == StateRun.Battle && collider2D.CompareTag("Nemesis"))
        {
            ContinueMelt(collider2D);
        }
    }

    public void OnTriggerExit2D(Collider2D collider2D)
    {
        if (StateManager.StateRun == StateRun.Battle && collider2D.CompareTag("Nemesis"))
        {
			StopMelt ();

            AudioManager.StopSound("sfx_ret_col_bossLaser", 1f);
            AudioManager.RenderAudio();
        }
    }

    private void StartMelt()
    {
        // Resetting Hide keeps a Hide trigger left over from StopMelt from firing right after
        // Show.
        animator.SetTrigger("Show");
        animator.ResetTrigger("Hide");
        particleSystemMelt.Play();

        Singleton<BattleManager>.Instance.StartFlash();
        Singleton<BattleManager>.Instance.ShowHealthBar();
        Singleton<BattleManager>.Instance.ShowFlames();
    }

    private void ContinueMelt (Collider2D collider2D)
    {
        // Called once per OnTriggerStay2D, so damage grows with the number of physics steps the
        // nemesis spends inside.
        Singleton<BattleManager>.Instance.Hurt();

        var melterOrigin = transform.position;
        var nemesisPosition = collider2D.transform.position;

        var direction = nemesisPosition - melterOrigin;
        // The direction is not normalized: origin (0, 0), nemesis (0, 4) and extents.x 0.5 place
        // the melt effect at (0, 2).
        var center = melterOrigin + collider2D.bounds.extents.x * direction;
        transformMelt.position = center;

        // Restores the width that StopMelt zeroes, but keeps any width already at 1 or above.
        if (lineRendererFireBeam.widthMultiplier < 1f)
        {
            lineRendererFireBeam.widthMultiplier = 1f;
        }

        lineRendererFireBeam.SetPositions(new[] { melterOrigin, nemesisPosition });

        var offset = lineRendererFireBeam.material.mainTextureOffset;
        // Scrolls the beam texture leftward; -1.2 wraps to -0.2.
        offset.x -= fireBeamTextureOffsetSpeed * Time.deltaTime;
        if (offset.x < -1)
        {
            offset.x++;
        }
        lineRendererFireBeam.material.mainTextureOffset = offset;
    }

    private void StopMelt()
    {
        animator.ResetTrigger("Show");
        animator.SetTrigger("Hide");
        particleSystemMelt.Stop();
        // Zero width hides the beam while its last positions stay set.
        lineRendererFireBeam.widthMultiplier = 0;

        Singleton<BattleManager>.Instance.StopFlash();
        Singleton<BattleManager>.Instance.HideHealthBar();
        Singleton<BattleManager>.Instance.HideFlames();
    }

    /// <summary>
    /// Bound to both the "reset" and "revive" events.
    /// </summary>
    public void Reset()
    {
        StopMelt();
    }

    private void OnEnable()
    {
        EventsManager.StartListening("reset", Reset);
        EventsManager.StartListening("revive", Reset);
    }

    private void OnDisable()
    {
        EventsManager.StopListening("reset", Reset);
        EventsManager.StopListening("revive", Reset);
    }
}
