/*
 * In non-development builds, deactivates its GameObject during Awake, so attached debug objects
 * appear only in development builds and the editor.
 */
using UnityEngine;

public class DevelopmentToggleController : MonoBehaviour
{
    private void Awake()
    {
        if (!Debug.isDebugBuild)
        {
            Debug.Log("Development mode is not on, deactivate the object.");
            this.gameObject.SetActive(false);
        }
        else
        {
            Debug.Log("Development mode is on, we chill.");
        }
    }
}
