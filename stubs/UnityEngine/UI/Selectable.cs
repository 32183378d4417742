// Stand-in for uGUI (UnityEngine.UI): Selectable, Button, Toggle, ToggleGroup. They keep their state and fire
// their events as Unity does; the host presses buttons with Button.Press or EventSystems.ExecuteEvents.Click.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[Serializable]
	public struct ColorBlock
	{
		public Color normalColor, disabledColor;
		public static ColorBlock defaultColorBlock => new ColorBlock { normalColor = new Color32(255, 255, 255, 255), disabledColor = new Color32(200, 200, 200, 128) };
	}

	[Serializable]
	public struct SpriteState
	{
		public Sprite highlightedSprite, pressedSprite, selectedSprite, disabledSprite;
	}

	public class Selectable : UIBehaviour, IPointerDownHandler, IDeselectHandler
	{
		[SerializeField] bool m_Interactable = true;
		public ColorBlock colors = ColorBlock.defaultColorBlock;
		public SpriteState spriteState;
		public Graphic targetGraphic;

		public bool interactable
		{
			get => m_Interactable;
			set
			{
				m_Interactable = value;
				var es = EventSystem.current;
				if (!value && es != null && es.currentSelectedGameObject == gameObject) es.SetSelectedGameObject(null);
			}
		}

		public Image image { get => targetGraphic as Image; set => targetGraphic = value; }

		// Unity's editor points targetGraphic at the object's own graphic when the component is added.
		protected override void Awake() { if (targetGraphic == null) targetGraphic = GetComponent<Graphic>(); }

		// Unity's default controls come with their parts as children; the stand-in makes a part that nothing wired.
		internal T DefaultChild<T>(string name) where T : Component
		{
			var go = new GameObject(name, typeof(RectTransform), typeof(T));
			go.transform.SetParent(transform, false);
			return go.GetComponent<T>();
		}

		// Parent canvas groups can switch interaction off, up to one that ignores its parents.
		public virtual bool IsInteractable()
		{
			if (!m_Interactable) return false;
			for (var t = transform; t != null; t = t.parent)
			{
				var g = t.GetComponent<CanvasGroup>();
				if (g != null && g.enabled)
				{
					if (!g.interactable) return false;
					if (g.ignoreParentGroups) break;
				}
			}
			return true;
		}

		public virtual void Select()
		{
			var es = EventSystem.current;
			if (es == null || es.alreadySelecting) return;
			es.SetSelectedGameObject(gameObject);
		}

		public virtual void OnPointerDown(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left) return;
			// Unity also requires a navigation mode other than None before it selects on pointer
			// down. This stub has no navigation and selects whenever the selectable is
			// interactable.
			if (IsInteractable() && EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject, eventData);
		}

		public virtual void OnDeselect(BaseEventData eventData) { }
	}

	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }

		[SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
		public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }

		// For the host: a click that reaches the button, ignored when it is inactive or not interactable.
		public void Press()
		{
			if (!IsActive() || !IsInteractable()) return;
			onClick.Invoke();
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left) return;
			Press();
		}
	}

	public class Toggle : Selectable, IPointerClickHandler
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }

		/// <summary>
		/// This stub never fades or hides graphic. Unity shows it when isOn is true and hides it
		/// when isOn is false.
		/// </summary>
		public Graphic graphic;
		[SerializeField] ToggleGroup m_Group;
		[SerializeField] bool m_IsOn;
		[SerializeField] ToggleEvent m_OnValueChanged = new ToggleEvent();
		public ToggleEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

		public ToggleGroup group
		{
			get => m_Group;
			set { SetToggleGroup(value, true); }
		}

		public bool isOn { get => m_IsOn; set => Set(value); }
		public void SetIsOnWithoutNotify(bool value) => Set(value, false);

		protected override void OnEnable() { SetToggleGroup(m_Group, false); }
		protected override void OnDisable() { SetToggleGroup(null, false); }

		void SetToggleGroup(ToggleGroup newGroup, bool setMemberValue)
		{
			if (m_Group != null) m_Group.UnregisterToggle(this);
			if (setMemberValue) m_Group = newGroup;
			if (newGroup != null && IsActive()) newGroup.RegisterToggle(this);
			if (newGroup != null && m_IsOn && IsActive()) newGroup.NotifyToggleOn(this);
		}

		void Set(bool value, bool sendCallback = true)
		{
			if (m_IsOn == value) return;
			m_IsOn = value;
			if (m_Group != null && m_Group.isActiveAndEnabled && IsActive())
			{
				// A group that may not be switched off keeps its last toggle on.
				if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
				{
					m_IsOn = true;
					m_Group.NotifyToggleOn(this, sendCallback);
				}
			}
			if (sendCallback) onValueChanged.Invoke(m_IsOn);
		}

		void InternalToggle()
		{
			if (!IsActive() || !IsInteractable()) return;
			isOn = !isOn;
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left) return;
			InternalToggle();
		}
	}

	public class ToggleGroup : UIBehaviour
	{
		public bool allowSwitchOff;
		[NonSerialized] List<Toggle> m_Toggles;
		List<Toggle> toggles => m_Toggles ??= new List<Toggle>();

		protected override void Start() { EnsureValidState(); }

		public void EnsureValidState()
		{
			// This only turns the first toggle on when none is on. Unity's EnsureValidState also
			// switches off every on toggle but the first when more than one is on.
			if (!allowSwitchOff && !AnyTogglesOn() && toggles.Count != 0)
			{
				toggles[0].isOn = true;
				NotifyToggleOn(toggles[0]);
			}
		}

		public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
		{
			if (toggle == null || !toggles.Contains(toggle)) throw new ArgumentException($"Toggle {toggle} is not part of ToggleGroup {this}");
			foreach (var t in toggles.ToArray())
			{
				if (t == toggle) continue;
				if (sendCallback) t.isOn = false;
				else t.SetIsOnWithoutNotify(false);
			}
		}

		public void UnregisterToggle(Toggle toggle) => toggles.Remove(toggle);

		public void RegisterToggle(Toggle toggle)
		{
			if (!toggles.Contains(toggle)) toggles.Add(toggle);
		}

		public bool AnyTogglesOn() => toggles.Any(t => t.isOn);
	}
}
