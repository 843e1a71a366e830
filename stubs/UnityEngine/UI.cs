// Stand-in for the game engine's UI and event system (UnityEngine.UI, UnityEngine.EventSystems):
// plain holders of what the game sets; nothing is drawn. The player delivers the pointer events.
namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;

        public RectTransform rectTransform => (RectTransform)transform;
        public bool IsActive() => isActiveAndEnabled;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        /// <summary>
        /// A plain field takes any value here; Unity's fillAmount clamps what is set to 0..1.
        /// </summary>
        public float fillAmount = 1f;
    }

    public class Selectable : MonoBehaviour { }

    public class Scrollbar : Selectable
    {
        float m_Value;

        public float value { get => m_Value; set => m_Value = System.Math.Clamp(value, 0f, 1f); }
    }

    public class Outline : MonoBehaviour
    {
        public Color effectColor = new Color(0f, 0f, 0f, 0.5f);
    }

    public class GraphicRaycaster : MonoBehaviour { }

    public struct ColorBlock
    {
        public Color normalColor { get; set; }
        public Color highlightedColor { get; set; }
        public Color pressedColor { get; set; }
        public Color disabledColor { get; set; }
        public float fadeDuration { get; set; }
    }
}

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public float scaleFactor = 1f;
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour { }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }
    }

    public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
}
