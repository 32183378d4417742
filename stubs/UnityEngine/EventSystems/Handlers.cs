// Stand-in for UnityEngine.EventSystems (uGUI): the event data classes and the handler interfaces.
namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler { }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IInitializePotentialDragHandler : IEventSystemHandler { void OnInitializePotentialDrag(PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
	public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }
	public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData eventData); }
	public interface IUpdateSelectedHandler : IEventSystemHandler { void OnUpdateSelected(BaseEventData eventData); }
	public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
	public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
	public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }
	public interface ICancelHandler : IEventSystemHandler { void OnCancel(BaseEventData eventData); }

	public class BaseEventData
	{
		readonly EventSystem m_EventSystem;
		public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }
		public bool used { get; private set; }
		public void Use() { used = true; }
		/// <summary>
		/// With no EventSystem, this stub returns null here and from selectedObject, and it drops a
		/// set. Unity reads through the EventSystem without a null check, so there these calls
		/// throw.
		/// </summary>
		public BaseInputModule currentInputModule => m_EventSystem != null ? m_EventSystem.currentInputModule : null;
		public GameObject selectedObject
		{
			get => m_EventSystem != null ? m_EventSystem.currentSelectedGameObject : null;
			set { if (m_EventSystem != null) m_EventSystem.SetSelectedGameObject(value, this); }
		}
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton { Left = 0, Right = 1, Middle = 2 }

		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

		public GameObject pointerEnter;
		/// <summary>
		/// pointerPress is a plain field in this stub. In Unity it is a property whose setter keeps
		/// the previous object as lastPress.
		/// </summary>
		public GameObject pointerPress;
		public GameObject rawPointerPress;
		public RaycastResult pointerCurrentRaycast;
		public RaycastResult pointerPressRaycast;
		public Vector2 position;
		public float clickTime;
		public int clickCount;
		public InputButton button;
	}

	public struct RaycastResult
	{
		GameObject m_GameObject;
		public GameObject gameObject { get => m_GameObject; set => m_GameObject = value; }
		public BaseRaycaster module;
		public float index;
		public int depth;
		public int sortingOrder;
		public Vector2 screenPosition;
	}
}
