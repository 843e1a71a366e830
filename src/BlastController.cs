using System.Collections;
using UnityEngine;

/// <summary>
/// Base of the short effects left where a hazard was destroyed or the boss shot. A blast ends by
/// itself lifeTime seconds after it is spawned or reused, and goes back to the pool when a run resets.
/// </summary>
public abstract class BlastController : MonoBehaviour
{
    [SerializeField]
    private float lifeTime = 1f;

    protected abstract void Destroy();

    protected void Despawn()
    {
        Singleton<PoolManager>.Instance.Despawn(gameObject);
    }

    // A new run starts without the blasts of the last one, like the hazards.
    private void OnEnable()
    {
        EventsManager.StartListening("reset", Despawn);
        StartCoroutine(End());
    }

    private void OnDisable()
    {
        EventsManager.StopListening("reset", Despawn);
    }

    private IEnumerator End()
    {
        yield return new WaitForSeconds(lifeTime);
        Destroy();
    }
}
