using System.Collections;
using UnityEngine;

/// <summary>
/// Base of the short effects left where a hazard was destroyed or the boss shot. A blast ends by
/// itself lifeTime seconds after it is spawned or reused.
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

    private void OnEnable()
    {
        StartCoroutine(End());
    }

    private IEnumerator End()
    {
        yield return new WaitForSeconds(lifeTime);
        Destroy();
    }
}
