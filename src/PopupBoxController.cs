/*
 * Holds the references of a popup box prefab and forwards its Accept and Decline buttons to the
 * owning PopupController, which PopupController.Populate assigns after instantiating it.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupBoxController : MonoBehaviour
{
    public GameObject Content;
    public Text AcceptText;
    public Text DeclineText;
    public GameObject DeclineButton;
    public Text HeaderText;
    [HideInInspector] public PopupController PopupController;

    public void Accept()
    {
        PopupController.Accept();
    }
    public void Decline()
    {
        PopupController.Decline();
    }
}
