using UnityEngine;

/// <summary>
/// Base of every hazard. Hazards scroll down at the travel speed; they join the scene when they
/// enter the screen-sized "Despawner" trigger and go back to the pool when they leave it.
/// A hazard needs a Rigidbody2D and a Collider2D on the same object.
/// </summary>
public abstract class HazardController : MonoBehaviour
{
    [SerializeField]
    protected GameObject blast;                 // Spawned by Destroy where the hazard was

    protected bool isInScene;                   // True once the hazard has entered the screen

    public bool IsAffectedByGravityOnHit { get; private set; }
    public string ClusterTag { get; private set; }

    private Rigidbody2D rigidbody2DHazard;
    private float timeSpawned;

    /// <summary>
    /// Sets up a cluster obstacle: its size and mass come from the cluster.
    /// </summary>
    public void Initialize(Vector2 scale, float mass, string clusterTag, bool isAffectedByGravityOnHit, bool isFallingAtSpawn)
    {
        SetScale(scale);
        GetComponent<Rigidbody2D>().mass = mass;
        Initialize(clusterTag, isAffectedByGravityOnHit, isFallingAtSpawn);
    }

    /// <summary>
    /// Sets up a hazard that keeps its prefab's size and mass. A reused hazard starts at rest.
    /// </summary>
    public void Initialize(string clusterTag, bool isAffectedByGravityOnHit, bool isFallingAtSpawn)
    {
        ClusterTag = clusterTag;
        IsAffectedByGravityOnHit = isAffectedByGravityOnHit;
        isInScene = false;
        timeSpawned = Time.time;

        rigidbody2DHazard = GetComponent<Rigidbody2D>();
        rigidbody2DHazard.velocity = Vector2.zero;
        rigidbody2DHazard.gravityScale = 0;

        if (isFallingAtSpawn) StartFalling();
    }

    public void StartFalling()
    {
        rigidbody2DHazard.gravityScale = 1;
    }

    /// <summary>
    /// Hands the hazard back to the pool. It leaves the scene first, so the exit from the
    /// despawner that deactivation may cause does not despawn it twice.
    /// </summary>
    public void Despawn()
    {
        isInScene = false;
        Singleton<PoolManager>.Instance.Despawn(gameObject);
    }

    public Collider2D GetCollider()
    {
        return GetComponent<Collider2D>();
    }

    public void SetScale(Vector2 scale)
    {
        transform.localScale = new Vector3(scale.x, scale.y, 1);
    }

    public abstract void Destroy();

    protected abstract void OnCollisionEnter2DBonus(Collision2D collision2D);

    protected abstract void OnTriggerEnter2DBonus(Collider2D collider2D);

    // Scrolls with the travel, like the background and the spawner's zone checker; pushes and
    // gravity move the body on top of that. A hazard that has not reached the screen within
    // SpawnerManager's TimeBeforeDespawnMax (e.g. one knocked away above it) is despawned.
    private void FixedUpdate()
    {
        transform.position += Vector3.down * Singleton<ProgressionManager>.Instance.MetersPerSecond * Time.fixedDeltaTime;

        if (!isInScene && Time.time - timeSpawned > Singleton<SpawnerManager>.Instance.TimeBeforeDespawnMax) Despawn();
    }

    private void OnCollisionEnter2D(Collision2D collision2D)
    {
        OnCollisionEnter2DBonus(collision2D);
    }

    private void OnTriggerEnter2D(Collider2D collider2D)
    {
        if (collider2D.CompareTag("Despawner")) isInScene = true;

        OnTriggerEnter2DBonus(collider2D);
    }

    private void OnTriggerExit2D(Collider2D collider2D)
    {
        if (isInScene && collider2D.CompareTag("Despawner")) Despawn();
    }

    // A new run starts without the hazards of the last one.
    private void Reset()
    {
        Despawn();
    }

    private void OnEnable()
    {
        EventsManager.StartListening("reset", Reset);
    }

    private void OnDisable()
    {
        EventsManager.StopListening("reset", Reset);
    }
}
