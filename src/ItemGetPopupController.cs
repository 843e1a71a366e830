/*
 * Shows a received item's sprite and amount, and rocks the item image around defaultItemRotation
 * every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemGetPopupController : MonoBehaviour
{
    [SerializeField] private Text amountText;
    [SerializeField] private Image itemImage;

    [SerializeField] private float defaultItemRotation = 15f;
    [SerializeField] private float rotationAmount = 5f;
    [SerializeField] private float rotationFrequency = 0.5f;

    public void Refresh(int amount, Sprite sprite)
    {
        amountText.text = amount.ToString();
        itemImage.sprite = sprite;
    }

    private void Update()
    {
        // Unscaled time keeps the wobble running while paused; with the defaults the angle is 15 +
        // sin(t * 0.5) * 5, swinging between 10 and 20 degrees.
        itemImage.GetComponent<RectTransform>().eulerAngles = new Vector3(0, 0, defaultItemRotation + Mathf.Sin(Time.unscaledTime * rotationFrequency) * rotationAmount);
    }
}
