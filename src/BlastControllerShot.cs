using UnityEngine;

public class BlastControllerShot : BlastController
{
    private GameObject spawnPrefab;
    private Vector3 spawnPosition;
    private Quaternion spawnRotation;
    private Transform spawnParent;

    public BlastControllerShot()
    {

    }

    public void PrepareSpawn(GameObject spawnPrefab, Vector3 spawnPosition, Quaternion spawnRotation, Transform spawnParent)
    {
        this.spawnPrefab = spawnPrefab;
        this.spawnPosition = spawnPosition;
        this.spawnRotation = spawnRotation;
        this.spawnParent = spawnParent;
    }

    /// <summary>
    /// Spawns nothing unless PrepareSpawn has been called since the last spawn.
    /// </summary>
    protected override void Destroy()
    {
        if (spawnPrefab != null)
        {
            // Spawn the object that was prepared to follow this blast

            GameObject instance = Singleton<PoolManager>.Instance.Instantiate(spawnPrefab, spawnPosition, spawnRotation, spawnParent);

            // Initialize the spawned object as a nemesis hazard if it is one

            HazardController hazardController = instance.GetComponent<HazardController>();
            // Cleared before initialising so the prepared object spawns only once.
            spawnPrefab = null;

            if (hazardController != null)
            {
                // Marks the spawned hazard as the nemesis for the current difficulty.
                hazardController.Initialize(Singleton<ProgressionManager>.Instance.Difficulty + ": Nemesis", true, false);
                AudioManager.StopSound("sfx_bos_abi_castBlizzard", 1f);
                AudioManager.RenderAudio();
            }
        }

        Despawn();
    }
}
