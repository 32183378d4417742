// Stand-in for UnityEngine.EventSystems (uGUI): UIBehaviour, EventSystem, input modules, raycasters and
// ExecuteEvents. No device input reaches it: the host sends pointer events through ExecuteEvents.Click.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake() { }
		protected virtual void OnEnable() { }
		protected virtual void Start() { }
		protected virtual void OnDisable() { }
		protected virtual void OnDestroy() { }
		public virtual bool IsActive() => isActiveAndEnabled;
	}

	public class EventSystem : UIBehaviour
	{
		static readonly List<EventSystem> s_Systems = new List<EventSystem>();
		public static EventSystem current => s_Systems.Count > 0 ? s_Systems[0] : null;

		[NonSerialized] GameObject m_Selected;
		bool m_Selecting;

		public GameObject currentSelectedGameObject => m_Selected;
		public bool alreadySelecting => m_Selecting;
		/// <summary>
		/// Returns the first BaseInputModule on this object, enabled or not; Unity returns the
		/// module it has activated from its enabled modules.
		/// </summary>
		public BaseInputModule currentInputModule => GetComponent<BaseInputModule>();

		protected override void OnEnable() { s_Systems.Add(this); }
		protected override void OnDisable() { s_Systems.Remove(this); }

		public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, new BaseEventData(this));

		public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
		{
			if (m_Selecting) { Debug.LogError("Attempting to select " + selected + " while already selecting an object."); return; }
			m_Selecting = true;
			if (selected != m_Selected)
			{
				ExecuteEvents.Execute(m_Selected, pointer, ExecuteEvents.deselectHandler);
				m_Selected = selected;
				ExecuteEvents.Execute(m_Selected, pointer, ExecuteEvents.selectHandler);
			}
			m_Selecting = false;
		}

		public bool IsPointerOverGameObject() => IsPointerOverGameObject(-1);
		public bool IsPointerOverGameObject(int pointerId)
		{
			var module = currentInputModule;
			return module != null && module.IsPointerOverGameObject(pointerId);
		}

		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			raycastResults.Clear();
			foreach (var raycaster in BaseRaycaster.s_Raycasters.ToArray())
				if (raycaster != null && raycaster.IsActive()) raycaster.Raycast(eventData, raycastResults);
			// Only sortingOrder, depth and index order the hits here; Unity compares the
			// raycasters' camera depth and priorities, sorting layer and distance as well.
			raycastResults.Sort((a, b) => b.sortingOrder != a.sortingOrder ? b.sortingOrder.CompareTo(a.sortingOrder)
				: b.depth != a.depth ? b.depth.CompareTo(a.depth) : a.index.CompareTo(b.index));
		}
	}

	public class BaseInput : UIBehaviour
	{
		public Vector2 compositionCursorPos { get; set; }
	}

	public abstract class BaseInputModule : UIBehaviour
	{
		[NonSerialized] BaseInput m_Input;
		public BaseInput input
		{
			get
			{
				if (m_Input == null) m_Input = GetComponent<BaseInput>() ?? gameObject.AddComponent<BaseInput>();
				return m_Input;
			}
		}
		// Pointer last entered by the host's clicks; nothing moves a real pointer here.
		[NonSerialized] internal GameObject lastPointerEnter;
		/// <summary>
		/// pointerId is ignored, and the answer stays true while the last clicked object remains
		/// active, since Click never clears it.
		/// </summary>
		public virtual bool IsPointerOverGameObject(int pointerId) => lastPointerEnter != null && lastPointerEnter.activeInHierarchy;
	}

	/// <summary>
	/// Empty here, unlike Unity's, which each frame reads input and sends pointer, selection,
	/// submit and cancel events.
	/// </summary>
	public class StandaloneInputModule : BaseInputModule { }

	public abstract class BaseRaycaster : UIBehaviour
	{
		internal static readonly List<BaseRaycaster> s_Raycasters = new List<BaseRaycaster>();
		public abstract Camera eventCamera { get; }
		public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);
		protected override void OnEnable() { s_Raycasters.Add(this); }
		protected override void OnDisable() { s_Raycasters.Remove(this); }
	}

	public static class ExecuteEvents
	{
		public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

		public static T ValidateEventData<T>(BaseEventData data) where T : class
		{
			if (!(data is T t)) throw new ArgumentException($"Invalid type: {data.GetType()} passed to event expecting {typeof(T)}");
			return t;
		}

		/// <summary>
		/// Only these seven functors exist in this stub; Unity's ExecuteEvents also provides drag,
		/// drop, scroll, submit, cancel and others.
		/// </summary>
		public static readonly EventFunction<IPointerEnterHandler> pointerEnterHandler = (h, d) => h.OnPointerEnter(ValidateEventData<PointerEventData>(d));
		public static readonly EventFunction<IPointerExitHandler> pointerExitHandler = (h, d) => h.OnPointerExit(ValidateEventData<PointerEventData>(d));
		public static readonly EventFunction<IPointerDownHandler> pointerDownHandler = (h, d) => h.OnPointerDown(ValidateEventData<PointerEventData>(d));
		public static readonly EventFunction<IPointerUpHandler> pointerUpHandler = (h, d) => h.OnPointerUp(ValidateEventData<PointerEventData>(d));
		public static readonly EventFunction<IPointerClickHandler> pointerClickHandler = (h, d) => h.OnPointerClick(ValidateEventData<PointerEventData>(d));
		public static readonly EventFunction<ISelectHandler> selectHandler = (h, d) => h.OnSelect(d);
		public static readonly EventFunction<IDeselectHandler> deselectHandler = (h, d) => h.OnDeselect(d);

		// Unity sends events only to enabled behaviours on active objects.
		static List<T> Handlers<T>(GameObject go) where T : IEventSystemHandler
		{
			var list = new List<T>();
			if (go == null || !go.activeInHierarchy) return list;
			foreach (var c in go.GetComponents<Component>())
				if (c is T t && (!(c is Behaviour b) || b.isActiveAndEnabled)) list.Add(t);
			return list;
		}

		public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
		{
			var handlers = Handlers<T>(target);
			foreach (var h in handlers)
			{
				try { functor(h, eventData); }
				catch (Exception e) { Debug.LogException(e); }
			}
			return handlers.Count > 0;
		}

		public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
		{
			for (var t = root != null ? root.transform : null; t != null; t = t.parent)
				if (Execute(t.gameObject, eventData, callbackFunction)) return t.gameObject;
			return null;
		}

		public static bool CanHandleEvent<T>(GameObject go) where T : IEventSystemHandler => Handlers<T>(go).Count > 0;

		public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
		{
			for (var t = root != null ? root.transform : null; t != null; t = t.parent)
				if (CanHandleEvent<T>(t.gameObject)) return t.gameObject;
			return null;
		}

		// For the host: a left click on target as the standalone input module sends it (enter, down, up,
		// click on the handler that took the press). Returns the object that handled the click, or null.
		public static GameObject Click(GameObject target)
		{
			var system = EventSystem.current;
			var data = new PointerEventData(system) { button = PointerEventData.InputButton.Left, pointerEnter = target, clickCount = 1, clickTime = Time.unscaledTime };
			data.pointerCurrentRaycast = data.pointerPressRaycast = new RaycastResult { gameObject = target };
			var module = system != null ? system.currentInputModule : null;
			if (module != null) module.lastPointerEnter = target;
			// Unlike Unity's standalone module, no potential-drag, drag or exit event is sent and
			// the selection is not cleared on press.
			ExecuteHierarchy(target, data, pointerEnterHandler);
			var press = ExecuteHierarchy(target, data, pointerDownHandler);
			var clickHandler = GetEventHandler<IPointerClickHandler>(target);
			if (press == null) press = clickHandler;
			data.pointerPress = press;
			data.rawPointerPress = target;
			Execute(press, data, pointerUpHandler);
			if (press != null && press == clickHandler)
			{
				Execute(press, data, pointerClickHandler);
				return press;
			}
			return null;
		}
	}

	public enum EventTriggerType
	{
		PointerEnter = 0, PointerExit = 1, PointerDown = 2, PointerUp = 3, PointerClick = 4, Drag = 5, Drop = 6,
		Scroll = 7, UpdateSelected = 8, Select = 9, Deselect = 10, Move = 11, InitializePotentialDrag = 12,
		BeginDrag = 13, EndDrag = 14, Submit = 15, Cancel = 16
	}

	public class EventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler,
		IPointerClickHandler, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IDropHandler,
		IScrollHandler, IUpdateSelectedHandler, ISelectHandler, IDeselectHandler, ISubmitHandler, ICancelHandler
	{
		[Serializable] public class TriggerEvent : Events.UnityEvent<BaseEventData> { }

		[Serializable]
		public class Entry
		{
			public EventTriggerType eventID = EventTriggerType.PointerClick;
			public TriggerEvent callback = new TriggerEvent();
		}

		[SerializeField] List<Entry> m_Delegates;
		public List<Entry> triggers
		{
			get { if (m_Delegates == null) m_Delegates = new List<Entry>(); return m_Delegates; }
			set => m_Delegates = value;
		}

		void Execute(EventTriggerType id, BaseEventData eventData)
		{
			foreach (var entry in triggers.ToArray())
				if (entry.eventID == id && entry.callback != null) entry.callback.Invoke(eventData);
		}

		public virtual void OnPointerEnter(PointerEventData eventData) => Execute(EventTriggerType.PointerEnter, eventData);
		public virtual void OnPointerExit(PointerEventData eventData) => Execute(EventTriggerType.PointerExit, eventData);
		public virtual void OnPointerDown(PointerEventData eventData) => Execute(EventTriggerType.PointerDown, eventData);
		public virtual void OnPointerUp(PointerEventData eventData) => Execute(EventTriggerType.PointerUp, eventData);
		public virtual void OnPointerClick(PointerEventData eventData) => Execute(EventTriggerType.PointerClick, eventData);
		public virtual void OnInitializePotentialDrag(PointerEventData eventData) => Execute(EventTriggerType.InitializePotentialDrag, eventData);
		public virtual void OnBeginDrag(PointerEventData eventData) => Execute(EventTriggerType.BeginDrag, eventData);
		public virtual void OnDrag(PointerEventData eventData) => Execute(EventTriggerType.Drag, eventData);
		public virtual void OnEndDrag(PointerEventData eventData) => Execute(EventTriggerType.EndDrag, eventData);
		public virtual void OnDrop(PointerEventData eventData) => Execute(EventTriggerType.Drop, eventData);
		public virtual void OnScroll(PointerEventData eventData) => Execute(EventTriggerType.Scroll, eventData);
		public virtual void OnUpdateSelected(BaseEventData eventData) => Execute(EventTriggerType.UpdateSelected, eventData);
		public virtual void OnSelect(BaseEventData eventData) => Execute(EventTriggerType.Select, eventData);
		public virtual void OnDeselect(BaseEventData eventData) => Execute(EventTriggerType.Deselect, eventData);
		public virtual void OnSubmit(BaseEventData eventData) => Execute(EventTriggerType.Submit, eventData);
		public virtual void OnCancel(BaseEventData eventData) => Execute(EventTriggerType.Cancel, eventData);
	}
}
