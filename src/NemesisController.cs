using System.Collections;
using UnityEngine;

/// <summary>
/// The boss of a battle. BattleManager spawns it, sets it up from a NemesisInfo and asks it every
/// physics step to follow, act and shoot; the melter hurts it while flashing.
/// </summary>
public class NemesisController : MonoBehaviour
{
    [Header("Body")]
    [SerializeField] private GameObject body;               // The animated body, tagged Nemesis, that the melter burns
    [SerializeField] private GameObject bodyFollower;       // Trails the body; the health bar and flames sit on it
    [SerializeField] private float followSpeed;             // Fraction of the gap to the body closed per second
    [SerializeField] private Color flashColor = new Color(1f, 0.5f, 0.5f); // Tint of the body while the melter burns it

    [Header("Shot")]
    [SerializeField] private GameObject blastShot;          // A BlastControllerShot prefab cast where the body is
    [SerializeField] private GameObject nemesisHazard;      // The hazard that the shot leaves behind

    [Header("Defeat")]
    [SerializeField] private float deathEffectSpread;       // How far from the body the death effects appear
    [SerializeField] private float timeBeforeDefeat = 1f;   // Seconds the death effects play before the battle ends

    public Animator Animator { get; private set; }
    public Transform TransformBodyFollower { get; private set; }

    private Transform transformBody;
    private SpriteRenderer spriteRendererBody;

    private NemesisInfo nemesisInfo;
    private float health;
    private float timeNextManeuver;
    private float timeNextShot;

    // Damage only lands while the melter is on the body
    private bool isFlashing;

    private void Awake()
    {
        Animator = GetComponent<Animator>();
        TransformBodyFollower = bodyFollower.transform;
        transformBody = body.transform;
        spriteRendererBody = body.GetComponent<SpriteRenderer>();
    }

    /// <summary>
    /// Takes the boss's health and timings; the first maneuver and shot come one interval after
    /// the entrance.
    /// </summary>
    public void Initialize(NemesisInfo nemesisInfo)
    {
        this.nemesisInfo = nemesisInfo;
        health = nemesisInfo.Health;
        timeNextManeuver = Time.time + nemesisInfo.TimeBetweenManeuvers;
        timeNextShot = Time.time + nemesisInfo.TimeBetweenShots;

        AudioManager.PlaySound(AudioManager.Auster_Enter, gameObject, true);
        AudioManager.RenderAudio();
    }

    // The follower eases after the body, so what sits on it moves smoothly
    public void DecideToFollow()
    {
        TransformBodyFollower.position = Vector3.Lerp(TransformBodyFollower.position, transformBody.position, followSpeed * Time.fixedDeltaTime);
    }

    /// <summary>
    /// Once the interval has passed and the spawn zone is clear, plays a maneuver: its animation
    /// and, when it has one, its cluster.
    /// </summary>
    public void DecideToAct()
    {
        if (health > 0 && Time.time >= timeNextManeuver && Singleton<SpawnerManager>.Instance.IsZoneClear)
        {
            timeNextManeuver = Time.time + nemesisInfo.TimeBetweenManeuvers;

            BattleManager.Maneuver maneuver = Singleton<BattleManager>.Instance.GetAppropriateManeuver();
            Animator.SetTrigger(maneuver.NemesisTrigger.ToString());
            if (maneuver.Cluster != null)
            {
                Singleton<SpawnerManager>.Instance.SpawnCluster(maneuver.Cluster);
            }

            AudioManager.PlaySound(AudioManager.Auster_Sway, gameObject, true);
            AudioManager.RenderAudio();
        }
    }

    /// <summary>
    /// Once the interval has passed, casts a shot at the body; when it ends it leaves the nemesis
    /// hazard, which scrolls down toward the payload.
    /// </summary>
    public void DecideToShoot()
    {
        if (health > 0 && Time.time >= timeNextShot)
        {
            timeNextShot = Time.time + nemesisInfo.TimeBetweenShots;

            Vector3 position = transformBody.position;
            Transform parent = Singleton<SpawnerManager>.Instance.transform;
            GameObject shot = Singleton<PoolManager>.Instance.Instantiate(blastShot, position, Quaternion.identity, parent);
            shot.GetComponent<BlastControllerShot>().PrepareSpawn(nemesisHazard, position, Quaternion.identity, parent);

            AudioManager.PlaySound(AudioManager.Auster_Blizzard_cast, gameObject, true);
            AudioManager.RenderAudio();
        }
    }

    /// <summary>
    /// Takes damage while flashing; at zero health the boss dies and the battle ends a moment later.
    /// </summary>
    public void Hurt(float damage)
    {
        if (isFlashing && health > 0)
        {
            health = Mathf.Max(0, health - damage);

            if (health <= 0)
            {
                StopFlash();
                StartCoroutine(Die());
            }
        }
    }

    public float HealthPercentage()
    {
        return health / nemesisInfo.Health;
    }

    public void StartFlash()
    {
        isFlashing = true;
        spriteRendererBody.color = flashColor;
    }

    public void StopFlash()
    {
        isFlashing = false;
        spriteRendererBody.color = Color.white;
    }

    /// <summary>
    /// Ends the battle. Works on the prefab too (a cheat calls it there), so it reads only
    /// singletons.
    /// </summary>
    public void Defeat()
    {
        Singleton<BattleManager>.Instance.Defeat();
    }

    // Three death effects burst around the body; BattleManager clears them after they play.
    private IEnumerator Die()
    {
        BattleManager battleManager = Singleton<BattleManager>.Instance;
        GameObject[] effects = new GameObject[3];
        for (int i = 0; i < effects.Length; i++)
        {
            Vector3 offset = new Vector3(Random.Range(-deathEffectSpread, deathEffectSpread), Random.Range(-deathEffectSpread, deathEffectSpread), 0);
            effects[i] = Instantiate(battleManager.austerDeathEffect, transformBody.position + offset, Quaternion.identity, battleManager.transform);
        }
        battleManager.StartCoroutine(battleManager.DestroyAusterDeathEffects(effects[0], effects[1], effects[2]));

        yield return new WaitForSeconds(timeBeforeDefeat);
        Defeat();
    }
}
