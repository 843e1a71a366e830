using UnityEngine;

/// <summary>
/// Base of the managers that exist once in the loaded scenes. Instance finds the loaded object of
/// type T, active or not, and keeps it until it is destroyed; it is null when there is none.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    public static T Instance
    {
        get
        {
            // A kept instance that was destroyed compares equal to null, so it is found again.
            if (instance == null)
            {
                instance = FindObjectOfType<T>(true);
            }
            return instance;
        }
    }
}
