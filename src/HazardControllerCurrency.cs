/*
 * Gem pickup. During a run, touching the payload deposits currency, plays the pickup animation and
 * despawns the gem with a blast, with no vulnerability check. A collision with another body only
 * starts the gem falling, and only when it is in scene and flagged to be affected by gravity.
 */
using UnityEngine;

public class HazardControllerCurrency : HazardController
{
    public HazardControllerCurrency()
    {
    }

    public override void Destroy()
    {
        Vector3 spawnPosition = transform.position;
        Quaternion spawnRotation = Quaternion.identity;
        Transform spawnParent = Singleton<SpawnerManager>.Instance.transform;
        // Unlike the bomb, the blast spawns with no rotation.
        Singleton<PoolManager>.Instance.Instantiate(blast, spawnPosition, spawnRotation, spawnParent);

        Despawn();
    }

    protected override void OnCollisionEnter2DBonus(Collision2D collision2D)
    {
        if (isInScene && IsAffectedByGravityOnHit)
        {
            StartFalling();
        }       
    }

    protected override void OnTriggerEnter2DBonus(Collider2D collider2D)
    {
        if (StateManager.StateUI == StateUI.Run)
        {
            if (collider2D.CompareTag("Payload"))
            {
                AudioManager.PlaySound("sfx_alp_col_getMoney", gameObject, false);
                AudioManager.RenderAudio();

                // The amount banked is whatever the "gem multiplier" upgrade effect returns.
                Singleton<BankManager>.Instance.Deposit(Singleton<UpgradeManager>.Instance.GetUpgradeEffect("gem multiplier", 1));
                Singleton<PayloadController>.Instance.TriggerPickup();

                Destroy();
            }
            else if (collider2D.CompareTag("Despawner"))
            {
                // A gem that leaves the screen may show the currency tip from Normal difficulty
                // upward.
                if (Singleton<ProgressionManager>.Instance.Difficulty >= Difficulty.Normal)
                {
                    Singleton<PlayableTutorialManager>.Instance.DecideToShowInfo("currency", 0.05f);
                }
            }
        }
    }
}
