/*
 * Singleton for the player character. It holds its Health and vulnerability flag, slides it on or
 * off screen, and fires its animation triggers. Both the reset and revive events refill health and
 * restore vulnerability. Revive slides the character back in, while reset leaves it off screen.
 */
using DG.Tweening;
using UnityEngine;

[RequireComponent(typeof(BoxCollider2D))]
[RequireComponent(typeof(SpriteRenderer))]
public class PayloadController : Singleton<PayloadController>
{
    [Header("Health")]
    public Health Health;

    [SerializeField, Range(0, 100)]
    private float secretPickupProbability;

    [Header("Properties")]
    [SerializeField] private float moveTime = 1f;

    [Header("References")]
    [SerializeField] private GameObject blastSmoke;

    [Header("Recently Hit By")]
    public string hitBy;

    /// <summary>
    /// Scene placement captured in Awake before the character is moved off screen.
    /// </summary>
    private Vector3 positionDefault;

    public bool IsVulnerable = true;

    private Animator animator;

    protected PayloadController() { }

    private void Awake()
    {
        animator = GetComponent<Animator>();

        positionDefault = transform.position;
        // Starts below the view; with orthographicSize 5 that is y -7.5.
        transform.position = new Vector3(0f, -Camera.main.orthographicSize * 1.5f, 0f);
    }

    public void ToggleOnScreen(bool isVisible)
    {
        if (isVisible)
        {
            // Only the y of the default position is used; x and z are forced to 0.
            transform.DOMove(new Vector3(0f, positionDefault.y, 0f), moveTime).SetEase(Ease.OutBack);
        }
        else
        {
            // A slide-in still running would carry the character back on screen.
            transform.DOKill();
            transform.position = new Vector3(0f, -Camera.main.orthographicSize * 1.5f, 0f);
        }
    }

    public void StartVulnerable()
    {
        IsVulnerable = true;
    }

    public void StopVulnerable()
    {
        IsVulnerable = false;
    }

    public void VisualizeHit()
    {
        animator.SetTrigger("Hit");
        // Clears a pending Fear trigger so the fear animation does not play after the hit.
        animator.ResetTrigger("Fear");

        Singleton<PoolManager>.Instance.Instantiate(blastSmoke, transform.position, Quaternion.identity, Singleton<SpawnerManager>.Instance.transform);
    }

    public void Revive()
    {
        Health.Revive();
        ToggleOnScreen(true);
        StartVulnerable();

        if (Singleton<HeartsManager>.Instance != null)
        {
            Singleton<HeartsManager>.Instance.Refresh(Health.Current);
        }
    }

    public void Reset()
    {
        // Revive here refills health and clears IsDead, but the character stays hidden until a
        // later ToggleOnScreen(true).
        Health.Revive();
        ToggleOnScreen(false);
        StartVulnerable();

        if (Singleton<HeartsManager>.Instance != null)
        {
            Singleton<HeartsManager>.Instance.Refresh(Health.Current);
        }
    }

    public void TriggerCheer()
    {
        animator.SetTrigger("Cheer");
    }

    public void TriggerFear()
    {
        animator.SetTrigger("Fear");
    }

    public void TriggerPickup()
    {
        // secretPickupProbability is a percentage; at 5, Random.value times 100 falls below 5
        // about one time in twenty.
        if (Random.value * 100 < secretPickupProbability)
        {
            animator.SetTrigger("Pickup Rare");
        }
        else
        {
            animator.SetTrigger("Pickup");
        }
    }

    public void ResetFear()
    {
        animator.ResetTrigger("Fear");
    }

    private void OnEnable()
    {
        // Subscriptions paired with the ones removed in OnDisable.
        EventsManager.StartListening("reset", Reset);
        EventsManager.StartListening("revive", Revive);
    }

    private void OnDisable()
    {
        EventsManager.StopListening("reset", Reset);
        EventsManager.StopListening("revive", Revive);
    }
}
