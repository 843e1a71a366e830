/*
 * Starts the ad service and tweening at startup, waits for the Unity splash screen to finish, then
 * loads the configured scene additively while a spinner turns. Once that load is done and at least
 * waitTime seconds have passed since the game started, the loading panel slides off screen. When
 * the slide completes, the scene holding this object is unloaded, leaving the loaded scene in
 * place.
 */
using DG.Tweening;
using Heyzap;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadingManager : MonoBehaviour
{
    [Header("Properties")]

    [SerializeField]
    private float waitTime;

    private bool closing;

    [Header("Scene")]

    [SerializeField]
    private string sceneToLoad;

    private AsyncOperation asyncOperation;

    [Header("Loading UI")]

    [SerializeField]
    private RectTransform loadingRect;

    [SerializeField]
    private float loadingTransitionTime;

    [Header("Spinner UI")]

    [SerializeField]
    private RectTransform spinner;

    [SerializeField]
    private float speedSpinner;

    private void Awake()
    {
        UnityEngine.Debug.Log("Attempting to start Heyzap.");
        HeyzapAds.Start("YOUR_HEYZAP_PUBLISHER_ID", 0);
        UnityEngine.Debug.Log("Started Heyzap.");
        UnityEngine.Debug.Log("Attempting to fetch Heyzap ADs.");
        HZIncentivizedAd.Fetch();
        UnityEngine.Debug.Log("Fetched Heyzap.");
        DG.Tweening.DOTween.Init();
    }
    private void Update()
    {
        if (asyncOperation == null)
        {
            if (SplashScreen.isFinished)
            {
                Debug.Log("Attempting to start load.");

                // Additive mode keeps this loading scene alive next to the new one so the panel
                // can still animate out.
                asyncOperation = SceneManager.LoadSceneAsync(sceneToLoad, LoadSceneMode.Additive);

                Debug.Log("Started load.");
            }
        }
        else
        {
            // The closing flag makes the slide tween start once instead of on every frame after
            // the load finishes.
            if (!closing && asyncOperation.isDone && Time.time >= waitTime)
            {
                Debug.Log("Load done, transition to unloading.");

                closing = true;

                // Dividing screen pixels by the canvas scale factor gives canvas units: a
                // 1920-pixel-high screen at scale 2 sends the panel to y -1920, twice its visible
                // height downward.
                loadingRect.DOAnchorPos(new Vector2(0, -Screen.height / GetComponentInParent<Canvas>().scaleFactor * 2f), loadingTransitionTime).SetEase(Ease.InSine).OnComplete(Unload);
            }
        }

        spinner.Rotate(speedSpinner * Vector3.forward * Time.deltaTime);
    }
    private void Unload()
    {
        Debug.Log("Unloading loading scene.");

        SceneManager.UnloadSceneAsync(gameObject.scene);
    }
}
