using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Makes copies of prefabs and reuses despawned ones. A despawned copy is only deactivated; it is
/// handed out again, active, at the new position, rotation and parent.
/// </summary>
public class PoolManager : Singleton<PoolManager>
{
    // Every copy made, by the prefab it was made from; the inactive ones are free
    private Dictionary<GameObject, List<GameObject>> copies = new Dictionary<GameObject, List<GameObject>>();

    protected PoolManager() { }

    public GameObject Instantiate(GameObject prefab, Vector3 position, Quaternion rotation, Transform parent)
    {
        List<GameObject> prefabCopies;
        if (!copies.TryGetValue(prefab, out prefabCopies))
        {
            prefabCopies = new List<GameObject>();
            copies.Add(prefab, prefabCopies);
        }

        // Copies destroyed elsewhere are dropped.
        prefabCopies.RemoveAll(copy => copy == null);
        foreach (GameObject copy in prefabCopies)
        {
            if (!copy.activeSelf)
            {
                copy.transform.SetParent(parent);
                copy.transform.position = position;
                copy.transform.rotation = rotation;
                copy.SetActive(true);
                return copy;
            }
        }

        GameObject instance = Object.Instantiate(prefab, position, rotation, parent);
        prefabCopies.Add(instance);
        return instance;
    }

    public void Despawn(GameObject instance)
    {
        instance.SetActive(false);
    }
}
