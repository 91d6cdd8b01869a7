// Stand-in for UnityEngine.EventSystems (EventSystem, event data, handler interfaces): the Unity engine can't be had here.
// No input module: whoever plays the user (host, tests) calls the handler interfaces directly.
namespace UnityEngine.EventSystems
{
    /// <summary>Base of the UI components.</summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
        public GameObject pointerDrag { get; set; }
        public Camera pressEventCamera { get; set; }
    }

    /// <summary>Keeps the selected object; SetSelectedGameObject sends OnDeselect/OnSelect as Unity's does.</summary>
    public class EventSystem : UIBehaviour
    {
        static EventSystem current_;

        /// <summary>The active event system. Every Unity UI scene has one; if none was made, one is made on first use.</summary>
        public static EventSystem current
        {
            get
            {
                if (current_ == null) new GameObject("EventSystem").AddComponent<EventSystem>();
                return current_;
            }
            set { current_ = value; }
        }

        public int pixelDragThreshold = 10;
        public GameObject currentSelectedGameObject { get; private set; }

        protected virtual void Awake() { if (current_ == null) current_ = this; }
        protected virtual void OnEnable() { current_ = this; }

        public void SetSelectedGameObject(GameObject selected)
        {
            if (selected == currentSelectedGameObject) return;
            var data = new BaseEventData(this);
            if (currentSelectedGameObject != null)
                foreach (var h in currentSelectedGameObject.GetComponents<IDeselectHandler>()) h.OnDeselect(data);
            currentSelectedGameObject = selected;
            if (selected != null)
                foreach (var h in selected.GetComponents<ISelectHandler>()) h.OnSelect(data);
        }
    }

    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
}
