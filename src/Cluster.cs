using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A group of hazards authored around the origin that SpawnerManager spawns together, one screen
/// height above the view, and the boss attacks that may run alongside it during a battle.
/// </summary>
[Serializable]
public class Cluster
{
    /// <summary>
    /// One hazard of the cluster: its prefab and how it is placed and set up at spawn.
    /// </summary>
    [Serializable]
    public class Obstacle
    {
        public GameObject Prefab;                   // A prefab carrying a HazardController
        public Vector2 Position;                    // Offset from the cluster origin
        public float Rotation;                      // Degrees around the z axis
        public Vector2 Scale = Vector2.one;         // Local scale given to the hazard
        public float MassMultiplier = 1;            // Multiplies SpawnerManager.HazardMassBase
        public bool IsAffectedByGravityOnHit;       // Starts falling once hit inside the screen
        public bool IsFallingAtSpawn;               // Falls from the moment it spawns
    }

    /// <summary>
    /// A boss animation that may be played with this cluster, from the given difficulty.
    /// </summary>
    [Serializable]
    public class NemesisAttack
    {
        public Difficulty Difficulty;
        public NemesisTrigger NemesisTrigger;
    }

    public string Tag;                              // Name used in analytics and hit reports
    public Difficulty Difficulty;                   // The difficulty whose travel spawns this cluster
    public List<Obstacle> Obstacles;
    public List<NemesisAttack> CompatibleNemesisAttacks;
}
