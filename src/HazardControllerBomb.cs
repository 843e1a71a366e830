/*
 * Bomb hazard. When destroyed, it pushes every nearby hazard body away, plays its sound, spawns
 * its blast and explosion effect, then despawns. During a run, touching the vulnerable payload
 * kills it outright instead of costing one heart. Any collision while the bomb is in scene
 * detonates it.
 */
using UnityEngine;

public class HazardControllerBomb : HazardController
{
    [SerializeField]
    private float pushRadius;

    [SerializeField]
    private float pushForce;

    [SerializeField]
    private LayerMask hazardMask;

    public HazardControllerBomb()
    {

    }

    public override void Destroy()
    {
        Vector2 center = transform.position;
        // Only colliders on hazardMask within pushRadius of the bomb's center are gathered.
        Collider2D[] col = Physics2D.OverlapCircleAll(center, pushRadius, hazardMask);

        foreach (Collider2D c in col)
        {
            Rigidbody2D r2d = c.GetComponent<Rigidbody2D>();

            if (r2d != null)
            {
                Vector3 otherCenter = r2d.transform.position;
                Vector2 bombToOtherCenter = (Vector2)(otherCenter - transform.position);

                // If the bomb and the hazard it is interacting with are in the exact same position,
                // this vector would have a zero length and could not be normalized,
                // so the hazard is pushed up instead

                if (bombToOtherCenter == Vector2.zero)
                {
                    bombToOtherCenter = Vector2.up;
                }

                // Every body gets the same impulse strength whatever its distance; a hazard offset
                // by (3, 4) is pushed along (0.6, 0.8) times pushForce.
                r2d.AddForce(bombToOtherCenter.normalized * pushForce, ForceMode2D.Impulse);
            }
        }

        AudioManager.PlaySound("sfx_ret_col_bomb", gameObject, false);
        AudioManager.RenderAudio();

        Vector3 spawnPosition = transform.position;
        Quaternion spawnRotation = transform.rotation;
        Transform spawnParent = Singleton<SpawnerManager>.Instance.transform;
        // The blast prefab comes from the HazardController base.
        Singleton<PoolManager>.Instance.Instantiate(blast, spawnPosition, spawnRotation, spawnParent);

        Singleton<BombEffectManager>.Instance.Explode(transform.position);

        Despawn();
    }

    protected override void OnCollisionEnter2DBonus(Collision2D collision2D)
    {
        // Detonates on any collision, but only while isInScene is set.
        if (isInScene)
        {
            Destroy();
        }
    }

    protected override void OnTriggerEnter2DBonus(Collider2D collider2D)
    {
        if (StateManager.StateUI == StateUI.Run)
        {
            if (collider2D.CompareTag("Payload"))
            {
                if (Singleton<PayloadController>.Instance.IsVulnerable)
                {
                    AudioManager.PlaySound("sfx_alp_col_hit", gameObject, false);
                    AudioManager.RenderAudio();

                    GameAnalyticsManager.GameAnalyticsDesignEvent("Player:Hit:" + ClusterTag);

                    Singleton<PayloadController>.Instance.VisualizeHit();
                    // Clearing vulnerability before Kill makes later bomb and fear triggers skip
                    // the payload until StartVulnerable runs on reset or revive.
                    Singleton<PayloadController>.Instance.StopVulnerable();
                    // Kill rather than Hurt: the bomb empties all health and stops the run no
                    // matter how many hearts were left.
                    Singleton<PayloadController>.Instance.Health.Kill();

                    Singleton<HeartsManager>.Instance.Refresh(Singleton<PayloadController>.Instance.Health.Current);

                    Handheld.Vibrate();

                    // The camera shakes only when the saved screenshake option is on.
                    if (Singleton<ReadWriteSaveManager>.Instance.GetData("options_screenshake", true, false))
                    {
                        EZCameraShake.CameraShaker.Instance.ShakeOnce(50f, 50f, 0.5f, 0.5f);
                    }

                    // The bomb still detonates here, so hazards near the payload are pushed as
                    // well.
                    Destroy();
                }
            }
            else if (collider2D.CompareTag("Despawner"))
            {
                // Reaching the despawner may show the bomb tip, but only from Normal difficulty
                // upward.
                if (Singleton<ProgressionManager>.Instance.Difficulty >= Difficulty.Normal)
                {
                    Singleton<PlayableTutorialManager>.Instance.DecideToShowInfo("bomb", 0.05f);
                }
            }
        }
    }
}
