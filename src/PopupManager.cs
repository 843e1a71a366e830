/*
 * Spawns popup instances from one prefab and routes their button presses back to per-index
 * content. Open instantiates a PopupController, gives it an index into Popups, populates it,
 * tracks it in PopupControllers and returns what the controller's Open returns. Accept and Decline
 * invoke that content's events, close the calling controller if the content says so, and play a
 * click sound. Close closes every tracked controller with a given index.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PopupManager : Singleton<PopupManager>
{
    [System.Serializable]
    public class Content
    {
        [Header("Style")]
        public Sprite Background;
        public GameObject PopupBoxPrefab;
        public GameObject PopupBoxContentPrefab;

        [Header("Properties")]
        public string HeaderText;

        [Header("Accept Button")]
        public string AcceptText;
        /// <summary>
        /// AcceptClosesInstant only takes effect when AcceptCloses is true, and the decline pair
        /// works the same way.
        /// </summary>
        public bool AcceptCloses;
        public bool AcceptClosesInstant;

        [Header("Decline Button")]
        public bool HasDecline;
        public string DeclineText;
        public bool DeclineCloses;
        public bool DeclineClosesInstant;

        [SerializeField] public UnityEvent OnAccept = new UnityEvent();
        [SerializeField] public UnityEvent OnDecline = new UnityEvent();
    }

    [Header("Popup Content")]
    public List<Content> Popups;

    [Header("References")]
    [SerializeField] private GameObject popupPrefab;
    public List<PopupController> PopupControllers;

    protected PopupManager()
    {
    }

    public GameObject Open(int index, bool instant = false)
    {
        var popup = Instantiate(popupPrefab, transform).GetComponent<PopupController>();
        // Open does not check the index, but Accept and Decline later index Popups with it, so it
        // must be in range.
        popup.popupIndex = index;
        popup.Populate();
        PopupControllers.Add(popup);
        return popup.Open(instant);
    }

    public void Accept(int index, PopupController popupController)
    {
        // The event fires before any close, so listeners run while the popup is still up.
        Popups[index].OnAccept.Invoke();
        if (Popups[index].AcceptCloses)
        {
            popupController.Close(Popups[index].AcceptClosesInstant);
        }
        AudioManager.PlaySound("sfx_ui_mnu_buttonNoSlide");
        AudioManager.RenderAudio();
    }

    public void Decline(int index, PopupController popupController)
    {
        Popups[index].OnDecline.Invoke();
        if (Popups[index].DeclineCloses)
        {
            popupController.Close(Popups[index].DeclineClosesInstant);
        }
        AudioManager.PlaySound("sfx_ui_mnu_buttonNoSlide");
        AudioManager.RenderAudio();
    }

    public void Close(int index, bool instant)
    {
        // Iterates over an array copy, so a controller's Close can change PopupControllers without
        // breaking the enumeration; every controller with the matching index is closed, not just
        // the first.
        foreach (var popup in PopupControllers.ToArray())
        {
            if (popup.popupIndex == index)
            {
                popup.Close(instant);
            }
        }
    }
}
