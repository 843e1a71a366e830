/*
 * Handles an ordinary hazard: spawning its blast when destroyed, falling when hit, and damaging
 * the payload. During the Run UI state, touching a vulnerable payload plays audio, logs an
 * analytics event, records ClusterTag as hitBy, calls StopVulnerable, removes one health point,
 * refreshes the hearts, vibrates, optionally shakes the camera and then destroys the hazard.
 * Reaching the despawner instead may show a tutorial hint.
 */
using UnityEngine;

public class HazardControllerDefault : HazardController
{
    public override void Destroy()
    {
        Vector3 pos = transform.position;
        Quaternion rot = transform.rotation;
        Transform parentTransform = SpawnerManager.Instance.transform;

        // The blast comes from PoolManager at the hazard's position and rotation, parented under
        // the spawner, before this hazard despawns.
        PoolManager.Instance.Instantiate(blast, pos, rot, parentTransform);
        Despawn();
    }

    protected override void OnCollisionEnter2DBonus(Collision2D collision2D)
    {
        // Any collision can trigger this, but only hazards already in the scene and set to fall on
        // hit start falling.
        if (isInScene && IsAffectedByGravityOnHit) StartFalling();

        //Audio
        if (collision2D.gameObject.CompareTag("Hazard"))
        {
            // The cluster sound plays only when a hazard hits another hazard.
            AudioManager.PlaySound("sfx_obs_cluster", this.gameObject);
        }
    }

    protected override void OnTriggerEnter2DBonus(Collider2D collider2D)
    {
        if (StateManager.StateUI == StateUI.Run)
        {
            if (collider2D.CompareTag("Payload"))
            {
                // A payload that is not vulnerable lets the hazard pass without damage or
                // destruction.
                if (PayloadController.Instance.IsVulnerable)
                {
                    //Audio
                    AudioManager.PlaySound("sfx_alp_col_hit", this.gameObject);
                    AudioManager.RenderAudio();

                    //Analytics
                    GameAnalyticsManager.GameAnalyticsDesignEvent("ClustersSpawned:" + ProgressionManager.Instance.Difficulty.ToString() + ":" + ClusterTag + ":Hit");

                    //HitController
                    PayloadController.Instance.hitBy = ClusterTag;
                    PayloadController.Instance.VisualizeHit();
                    PayloadController.Instance.StopVulnerable();
                    // Each hit removes exactly one health point, and the hearts display is
                    // refreshed from the resulting Current value.
                    PayloadController.Instance.Health.Hurt(1);

                    //HeartsController
                    HeartsManager.Instance.Refresh(PayloadController.Instance.Health.Current);

                    //Vibrate
                    UnityEngine.Handheld.Vibrate();

                    //CameraShake
                    if (ReadWriteSaveManager.Instance.GetData("options_screenshake", true))
                    {
                        // Shake is on by default when the option has never been saved.
                        EZCameraShake.CameraShaker.Instance.ShakeOnce(20f, 20f, .5f, .5f);
                    }

                    //Nuke
                    Destroy();
                }
            }
            else if (collider2D.CompareTag("Despawner"))
            {
                PlayableTutorialManager.Instance.DecideToShowInfo("hazard", 0.25f);
            }
        }
    }
}
