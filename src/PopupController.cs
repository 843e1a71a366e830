/*
 * Builds and animates one popup described by PopupManager.Popups[popupIndex]. Populate must run
 * before Open: it instantiates the box prefab, links it back to this controller and fills the
 * texts, the decline button's visibility and the background. Open slides the inner panel up from
 * below the screen, fades in the backdrop, and creates the content prefab on first open and
 * returns it. Close reverses this, then Nuke unregisters the controller from PopupManager and
 * destroys it.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PopupController : MonoBehaviour
{
    public int popupIndex;
    private PopupBoxController popupBoxController;
    private GameObject popupBoxContent;

    [Header("Properties")]
    [SerializeField] private Image fade;
    [SerializeField] private RectTransform inner;
    [SerializeField] private float time;
    [SerializeField] private Ease ease;

    public void Awake()
    {
        // Starts one screen height below the center in canvas units; dividing by scaleFactor
        // converts pixels, so 1080 px at scale 2 gives -540.
        inner.anchoredPosition = new Vector3(0, -(Screen.height) / GetComponentInParent<Canvas>().scaleFactor, 0);
        fade.color = new Color(0f, 0f, 0f, 0f);
    }

    public void Populate()
    {
        popupBoxController = Instantiate(Singleton<PopupManager>.Instance.Popups[popupIndex].PopupBoxPrefab, inner).GetComponent<PopupBoxController>();
        popupBoxController.PopupController = this;

        popupBoxController.AcceptText.text = Singleton<PopupManager>.Instance.Popups[popupIndex].AcceptText;
        popupBoxController.DeclineText.text = Singleton<PopupManager>.Instance.Popups[popupIndex].DeclineText;
        popupBoxController.DeclineButton.SetActive(Singleton<PopupManager>.Instance.Popups[popupIndex].HasDecline);

        popupBoxController.HeaderText.text = Singleton<PopupManager>.Instance.Popups[popupIndex].HeaderText;

        fade.sprite = Singleton<PopupManager>.Instance.Popups[popupIndex].Background;
    }

    public void Accept()
    {
        Singleton<PopupManager>.Instance.Accept(popupIndex, this);
    }
    public void Decline()
    {
        Singleton<PopupManager>.Instance.Decline(popupIndex, this);
    }

    //Opening and closing funtionality
    public GameObject Open(bool instant)
    {
        // Killing running tweens lets Open interrupt a Close in progress, which also drops that
        // Close's pending Nuke.
        inner.DOKill();
        fade.DOKill();
        // The backdrop takes raycasts only while open, blocking clicks on UI behind the popup.
        fade.raycastTarget = true;
        if (instant)
        {
            inner.anchoredPosition = Vector3.zero;
            fade.color = Color.white;
        }
        else
        {
            inner.DOAnchorPos(Vector3.zero, time).SetEase(ease).SetUpdate(true);
            fade.DOColor(Color.white, time).SetEase(ease).SetUpdate(true);
        }

        // Content is created once per controller and reused by later Opens; it needs
        // popupBoxController from Populate.
        if (popupBoxContent == null)
        {
            popupBoxContent = Instantiate(Singleton<PopupManager>.Instance.Popups[popupIndex].PopupBoxContentPrefab, popupBoxController.Content.transform);
            
            if (popupBoxContent.GetComponent<InfoPopupController>())
            {
                // Points InfoPopupController's Content at the content's own RectTransform, which
                // its Refresh then resets.
                popupBoxContent.GetComponent<InfoPopupController>().Content = popupBoxContent.GetComponent<RectTransform>();
            }
        }

        return popupBoxContent;
    }

    public void Close(bool instant)
    {
        inner.DOKill();
        fade.DOKill();
        fade.raycastTarget = false;
        if (instant)
        {
            Nuke();
        }
        else
        {
            // Destruction waits for the slide-out to finish through OnComplete.
            inner.DOAnchorPos(new Vector3(0, -(Screen.height) / GetComponentInParent<Canvas>().scaleFactor, 0), time).SetEase(ease).SetUpdate(true).OnComplete(Nuke);
            fade.DOColor(new Color(0f, 0f, 0f, 0f), time).SetEase(ease).SetUpdate(true);
        }
    }

    private void Nuke()
    {
        // Removing itself before Destroy keeps PopupManager's list from holding destroyed
        // controllers.
        Singleton<PopupManager>.Instance.PopupControllers.Remove(this);
        Destroy(gameObject);
    }
}
