/*
 * A heart pickup that heals the payload. During the Run UI state, touching either the payload or
 * the reticle plays the health sound, heals, triggers the pickup effect and destroys the heart
 * through its pooled blast and despawn. Reaching the despawner may show a tutorial hint from
 * Normal difficulty upward. It falls when hit but plays no collision sound.
 */
using UnityEngine;

public class HazardControllerHeart : HazardController
{
    public override void Destroy()
    {
        Vector3 pos = transform.position;
        // Unlike the default hazard, the blast is spawned unrotated.
        Quaternion rot = Quaternion.identity;
        Transform parentTransform = SpawnerManager.Instance.transform;

        PoolManager.Instance.Instantiate(blast, pos, rot, parentTransform);
        Despawn();
    }

    protected override void OnCollisionEnter2DBonus(Collision2D collision2D)
    {
        if (isInScene && IsAffectedByGravityOnHit) StartFalling();
    }

    protected override void OnTriggerEnter2DBonus(Collider2D collider2D)
    {
        if (StateManager.StateUI == StateUI.Run)
        {
            if (collider2D.CompareTag("Payload"))
            {
                //Audio
                AudioManager.PlaySound("sfx_alp_col_getHealth", this.gameObject);
                AudioManager.RenderAudio();

                PayloadController.Instance.Health.Heal();
                PayloadController.Instance.TriggerPickup();
                Destroy();
            }
            else if (collider2D.CompareTag("Despawner"))
            {
                // The comparison relies on the enum's declared order, so the hint is skipped for
                // difficulties below Normal.
                if (ProgressionManager.Instance.Difficulty >= Difficulty.Normal)
                {
                    PlayableTutorialManager.Instance.DecideToShowInfo("heart", 0.05f);
                }
            }
            else if (collider2D.CompareTag("Reticle"))
            {
                //Audio
                AudioManager.PlaySound("sfx_alp_col_getHealth", this.gameObject);
                AudioManager.RenderAudio();

                // The reticle branch repeats the payload branch, so collecting with the reticle
                // has the same effect.
                PayloadController.Instance.Health.Heal();
                PayloadController.Instance.TriggerPickup();
                Destroy();
            }
        }
    }
}
