/*
 * Spawns obstacle clusters during a run. In the Run UI state, each physics step pushes a
 * zone-checker body down at the progression speed. Once the checker's top drops below the top of
 * the camera view while the run is travelling, a random cluster for the current difficulty is
 * spawned one view height higher. The cluster's combined collider bounds then resize the checker
 * to cover it plus a gap, which delays the next spawn, and each SpawnInfo rolls to add a special
 * hazard that clears hazards it overlaps. A "reset" event restores the gap and the checker.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class SpawnerManager : Singleton<SpawnerManager>
{
    [SerializeField]
    private GameObject zoneChecker;

    [SerializeField]
    private GameObject despawner;

    private Transform transformZoneChecker;
    private Rigidbody2D rigidbody2DZoneChecker;
    private Vector3 zoneCheckerStartPosition;
    private Vector3 zoneCheckerStartScale;

    public GameObject heartHazard;

    public float TimeBeforeDespawnMax;

    [SerializeField]
    private float metersBetweenClustersMax;
    /// <summary>
    /// Gap that MoveZoneChecker adds above each cluster's bounds; it starts at
    /// metersBetweenClustersMax and is restored to it on reset.
    /// </summary>
    private float metersBetweenClustersCurrent;
    [SerializeField]
    private float metersBetweenClustersReduction;

    public float HazardMassBase;

    public List<Cluster> Clusters;
    /// <summary>
    /// Clusters grouped by their Difficulty, built from Clusters in Awake.
    /// </summary>
    [HideInInspector]
    public Dictionary<Difficulty, List<Cluster>> ClusterDictionary;

    /// <summary>
    /// Union of the current cluster's collider bounds, rebuilt by SpawnCluster and handed to the
    /// special spawns.
    /// </summary>
    private Bounds clusterBounds;

    /// <summary>
    /// Last spawned cluster, kept so the next pick differs from it whenever there is more than one
    /// choice.
    /// </summary>
    private Cluster clusterPrevious;

    public bool IsZoneClear { get; private set; }

    /// <summary>
    /// One full view height, twice the orthographic size; cluster positions are shifted up by this
    /// amount.
    /// </summary>
    private float screenOffsetY;

    [SerializeField]
    private LayerMask hazardMask;
    [SerializeField, Range(10, 30)]
    private int maxHazardsToClear;
    [SerializeField, Range(0f, 1f)]
    private float specialSpawnPadding;

    [SerializeField, Header("Special Hazards")]
    private List<SpawnInfo> spawnInfos;

    /// <summary>
    /// One kind of special hazard that may be added after each cluster. It has a per-difficulty
    /// percent chance plus an upgrade bonus, and a horizontal range and vertical band inside the
    /// cluster's height where it may appear.
    /// </summary>
    [System.Serializable]
    public class SpawnInfo
    {
        [SerializeField]
        private GameObject spawnPrefab;

        [SerializeField, Range(0, 1f)]
        private float spawnRangeX;
        [SerializeField, Range(0, 1f)]
        private float spawnRangeY;

        private enum SpawnSector { Top, Middle, Bottom }
        [SerializeField]
        private SpawnSector spawnSector;

        [SerializeField]
        private bool isSpawnedDuringBattle;
        [SerializeField]
        private bool isSpawnedAtMaxHealth;

        [SerializeField]
        private string probabilityUpgrade;
        /// <summary>
        /// One chance per Difficulty value, indexed by the enum's integer; the default has six
        /// entries, matching the six difficulties in ClusterDictionary.
        /// </summary>
        [SerializeField]
        private float[] probabilityPerDifficulty = new float[] { 0, 0, 0, 0, 0, 0 };

        /// <summary>
        /// Returns whether a hazard was spawned; SpawnCluster ignores the result.
        /// </summary>
        public bool DecideToSpawn(Bounds clusterBounds, float screenOffsetY, int maxHazardsToClear)
        {
            if (IsInCluster())
            {
                Spawn(clusterBounds, screenOffsetY, maxHazardsToClear);
                return true;
            }
            else return false;
        }
        public bool IsInCluster()
        {
            // Probability is in percent: for example, 5 at this difficulty plus an upgrade effect
            // of 2 gives 7.
            int difficulty = (int)Singleton<ProgressionManager>.Instance.Difficulty;
            float probability = probabilityPerDifficulty[difficulty];

            probability += Singleton<UpgradeManager>.Instance.GetUpgradeEffect(probabilityUpgrade, 0);

            bool isPossible = true;

            // Hazards not marked for battle appear only while the run state is Travel. Those not
            // marked for max health are skipped when the payload's current health is at or above
            // the "health up" effect, the value HeartsManager uses for its heart count.
            if (isSpawnedDuringBattle == false) if (StateManager.StateRun != StateRun.Travel) isPossible = false;
            if (isSpawnedAtMaxHealth == false) if (Singleton<PayloadController>.Instance.Health.Current >= Singleton<UpgradeManager>.Instance.GetUpgradeEffect("health up", 3)) isPossible = false;

            // The integer Random.Range gives 0 to 99, so a probability of 7 spawns 7 times in 100,
            // and 100 or more always spawns.
            if (isPossible) return Random.Range(0, 100) < probability;
            else return false;
        }
        private void Spawn(Bounds clusterBounds, float screenOffsetY, int maxHazardsToClear)
        {
            Bounds spawnBounds = new Bounds();
            // The area is orthographicSize * spawnRangeX wide, centred on x 0, and as tall as the
            // cluster, centred on its centre height.
            spawnBounds.size = new Vector2(Camera.main.orthographicSize * spawnRangeX, clusterBounds.size.y);
            spawnBounds.center = new Vector3(0, clusterBounds.center.y, 0);

            float minXCanSpawn = spawnBounds.min.x;
            float maxXCanSpawn = spawnBounds.max.x;

            #region Setting spawn bounds

            float maxHeight = 0;
            float minHeight = 0;

            // For a cluster 10 high centred at y 20 with spawnRangeY 0.3, the bands are Top 22 to
            // 25, Middle 18.5 to 21.5 and Bottom 15 to 18.
            switch (spawnSector)
            {
                case SpawnSector.Top:
                    maxHeight = spawnBounds.max.y;
                    minHeight = spawnBounds.max.y - spawnBounds.size.y * spawnRangeY;
                    break;
                case SpawnSector.Middle:
                    maxHeight = spawnBounds.center.y + 0.5f * spawnBounds.size.y * spawnRangeY;
                    minHeight = spawnBounds.center.y - 0.5f * spawnBounds.size.y * spawnRangeY;
                    break;
                case SpawnSector.Bottom:
                    maxHeight = spawnBounds.min.y + spawnBounds.size.y * spawnRangeY;
                    minHeight = spawnBounds.min.y;
                    break;
            }

            #endregion

            float spawnX = Random.Range(minXCanSpawn, maxXCanSpawn);
            float spawnY = Random.Range(minHeight, maxHeight);

            Vector2 spawnPosition = new Vector2(spawnX, spawnY);

            // Pooled under the SpawnerManager instance's transform, like the cluster hazards.
            GameObject spawnObject = Singleton<PoolManager>.Instance.Instantiate(spawnPrefab, spawnPosition, Quaternion.identity, Singleton<SpawnerManager>.Instance.transform);

            HazardController spawnHazardController = spawnObject.GetComponent<HazardController>();
            spawnHazardController.Initialize(spawnHazardController.GetType().ToString(), true, false);

            Collider2D spawnCollider = spawnHazardController.GetCollider();

            Vector2 spawnScaleCurrent = spawnObject.transform.localScale;

            // Growing the hazard by specialSpawnPadding, for example 0.2 to 1.2 times, lets the
            // overlap test also clear hazards just beside it; the scale is restored afterwards.
            Vector2 scalePadded = spawnScaleCurrent * (1 + Singleton<SpawnerManager>.Instance.specialSpawnPadding);

            spawnHazardController.SetScale(scalePadded);

            if (spawnCollider != null)
            {
                ContactFilter2D contactFilter = new ContactFilter2D();
                // The buffer holds at most maxHazardsToClear colliders, so no more than that are
                // cleared, and it fills from the start, so the first null ends the list.
                Collider2D[] results = new Collider2D[maxHazardsToClear];

                Physics2D.OverlapCollider(spawnCollider, contactFilter, results);

                foreach (Collider2D collider in results)
                {
                    if (collider != null)
                    {
                        // Skips colliders on the new hazard's own object; every other overlapping
                        // object is expected to carry a HazardController.
                        if (collider.gameObject != spawnObject) collider.gameObject.GetComponent<HazardController>().Despawn();
                    }
                    else break;
                }
            }

            spawnHazardController.SetScale(spawnScaleCurrent);
        }
    }

    protected SpawnerManager() { }

    private void Awake()
    {
        // Start position and scale are saved so Reset can put the checker back.
        transformZoneChecker = zoneChecker.GetComponent<Transform>();
        rigidbody2DZoneChecker = zoneChecker.GetComponent<Rigidbody2D>();
        zoneCheckerStartPosition = transformZoneChecker.position;
        zoneCheckerStartScale = transformZoneChecker.localScale;

        // Sizes the despawner to a square one view height on each side.
        despawner.transform.localScale = new Vector2(Camera.main.orthographicSize * 2f, Camera.main.orthographicSize * 2f);
        metersBetweenClustersCurrent = metersBetweenClustersMax;
        screenOffsetY = Camera.main.orthographicSize * 2f;

        PopulateClusterDictionary();
    }
    private void FixedUpdate()
    {
        if (StateManager.StateUI == StateUI.Run)
        {
            CheckSpawnZone();
            // The velocity is set after the check, so each check sees where the previous step left
            // the checker.
            rigidbody2DZoneChecker.velocity = new Vector2(0, -Singleton<ProgressionManager>.Instance.MetersPerSecond);
            if (IsZoneClear && StateManager.StateRun == StateRun.Travel)
            {
                Cluster chosenCluster = null;

                List<Cluster> clusters = GetAppropriateClusters();

                // Rerolls until the pick differs from the previous cluster; with a single cluster,
                // that one repeats.
                if (clusters.Count > 1)
                {
                    do
                    {
                        int chosenIndex = Random.Range(0, clusters.Count);
                        chosenCluster = clusters[chosenIndex];
                    }
                    while (chosenCluster == clusterPrevious);
                }
                else if (clusters.Count == 1)
                {
                    chosenCluster = clusters[0];
                }

                SpawnCluster(chosenCluster);
            }
        }
    }
    private void PopulateClusterDictionary()
    {
        ClusterDictionary = new Dictionary<Difficulty, List<Cluster>>()
        {
            { Difficulty.Easy, new List<Cluster>() },
            { Difficulty.Normal, new List<Cluster>() },
            { Difficulty.Hard, new List<Cluster>() },
            { Difficulty.Nightmare, new List<Cluster>() },
            { Difficulty.Hell, new List<Cluster>() },
            { Difficulty.Impossible, new List<Cluster>() }
        };

        List<Cluster> difficultyClusters = null;

        // Each cluster is appended to its difficulty's list; the lists are created up front so the
        // lookup finds one for each of the six difficulties.
        foreach (Cluster cluster in Clusters)
        {
            ClusterDictionary.TryGetValue(cluster.Difficulty, out difficultyClusters);

            difficultyClusters.Add(cluster);
        }
    }
    private void CheckSpawnZone()
    {
        // Treats localScale.y as the checker's height, so this tests whether its top edge is below
        // y = orthographicSize. With size 5, a checker centred at 12 with scale 6 has its top at
        // 15, so it must fall 10 units, 2 seconds at 5 meters per second.
        if ((transformZoneChecker.position.y + (transformZoneChecker.localScale.y / 2) < Camera.main.orthographicSize))
        {
            IsZoneClear = true;
        }
        else
        {
            IsZoneClear = false;
        }
    }
    private List<Cluster> GetAppropriateClusters()
    {
        List<Cluster> returnClusters = null;

        ClusterDictionary.TryGetValue(Singleton<ProgressionManager>.Instance.Difficulty, out returnClusters);

        // If the current difficulty has no clusters, random difficulties are tried until one with
        // clusters turns up.
        while (returnClusters == null || returnClusters.Count == 0)
        {
            Difficulty newDifficulty = (Difficulty)UnityEngine.Random.Range(0, System.Enum.GetNames(typeof(Difficulty)).Length);
            ClusterDictionary.TryGetValue(newDifficulty, out returnClusters);
        }

        return returnClusters;
    }
    public void SpawnCluster(Cluster cluster)
    {
        // The analytics event name carries the cluster's difficulty and tag.
        GameAnalyticsManager.GameAnalyticsDesignEvent("ClustersSpawned:" + cluster.Difficulty.ToString() + ":" + cluster.Tag);

        // Zero size marks the union as empty, so SpawnHazard knows the first collider starts it.
        clusterBounds = new Bounds(Vector3.zero, Vector3.zero);

        foreach (Cluster.Obstacle obstacle in cluster.Obstacles)
        {
            SpawnHazard(obstacle, cluster);
        }

        MoveZoneChecker(clusterBounds);

        Singleton<PlayableTutorialManager>.Instance.DecideToShowInfo("hazard", 1f);

        clusterPrevious = cluster;

        // Special hazards roll after the checker is placed, each independently, against this
        // cluster's bounds.
        foreach (SpawnInfo spawnInfo in spawnInfos) spawnInfo.DecideToSpawn(clusterBounds, screenOffsetY, maxHazardsToClear);
    }
    private void SpawnHazard(Cluster.Obstacle hazard, Cluster cluster)
    {
        Vector2 screenOffset = new Vector2(0, screenOffsetY);
        // Obstacle positions are relative to the cluster and are shifted up by one view height.
        Vector2 spawnPosition = new Vector2(hazard.Position.x, hazard.Position.y) + screenOffset;
        Quaternion spawnRotation = Quaternion.Euler(new Vector3(0, 0, hazard.Rotation));

        GameObject spawnObject = Singleton<PoolManager>.Instance.Instantiate(hazard.Prefab, spawnPosition, spawnRotation, transform);

        HazardController spawnHazardController = spawnObject.GetComponent<HazardController>();
        spawnHazardController.Initialize(hazard.Scale, HazardMassBase * hazard.MassMultiplier, cluster.Tag, hazard.IsAffectedByGravityOnHit, hazard.IsFallingAtSpawn);

        // Encapsulating into the zero-size bounds at the origin would stretch the union down to
        // the origin, so the first collider's bounds replace it instead.
        if (clusterBounds.size == Vector3.zero) clusterBounds = spawnHazardController.GetCollider().bounds;
        else clusterBounds.Encapsulate(spawnHazardController.GetCollider().bounds);
    }
    private void MoveZoneChecker(Bounds clusterBounds)
    {
        // A cluster centred at y 20 and 10 high with a gap of 3 gives a checker 13 high centred at
        // 21.5, spanning 15 to 28: from the cluster's bottom to 3 above its top.
        float distanceAdjustmentY = Mathf.Clamp(metersBetweenClustersCurrent, 0, float.MaxValue);
        transformZoneChecker.localScale = new Vector2(clusterBounds.size.x, clusterBounds.size.y + distanceAdjustmentY);
        transformZoneChecker.localPosition = new Vector2(0, clusterBounds.center.y + 0.5f * distanceAdjustmentY);
    }
    public void ReduceDistanceBetweenClusters()
    {
        // Each call shrinks the gap by metersBetweenClustersReduction so clusters come closer
        // together; Reset brings back the maximum.
        Mathf.Clamp((metersBetweenClustersCurrent -= metersBetweenClustersReduction), 0, metersBetweenClustersMax);
    }
    public void Reset()
    {
        metersBetweenClustersCurrent = metersBetweenClustersMax;
        transformZoneChecker.localPosition = zoneCheckerStartPosition;
        transformZoneChecker.localScale = zoneCheckerStartScale;
    }
    private void OnEnable()
    {
        // Listens only while enabled, so a "reset" event restores the spacing and the checker.
        EventsManager.StartListening("reset", Reset);
    }
    private void OnDisable()
    {
        EventsManager.StopListening("reset", Reset);
    }
}
