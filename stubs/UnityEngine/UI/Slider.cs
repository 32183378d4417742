// Stand-in for uGUI's Slider, Scrollbar and ScrollRect (UnityEngine.UI): values are clamped and fire onValueChanged;
// nothing is laid out or drawn.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Slider : Selectable
	{
		[Serializable] public class SliderEvent : UnityEvent<float> { }

		public RectTransform fillRect;
		public RectTransform handleRect;
		[SerializeField] float m_MinValue;
		[SerializeField] float m_MaxValue = 1f;
		[SerializeField] float m_Value;
		[SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();
		public SliderEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

		protected override void Awake()
		{
			base.Awake();
			if (fillRect == null) fillRect = DefaultChild<Image>("Fill").rectTransform;
			if (handleRect == null) handleRect = DefaultChild<Image>("Handle").rectTransform;
		}

		public float minValue { get => m_MinValue; set { m_MinValue = value; Set(m_Value); } }
		public float maxValue { get => m_MaxValue; set { m_MaxValue = value; Set(m_Value); } }
		public float value { get => m_Value; set => Set(value); }

		void Set(float input)
		{
			// This stub only clamps the value. It does not round for whole numbers, and fillRect
			// and handleRect are never moved to show the value, whereas Unity updates them on each
			// change.
			float v = Mathf.Clamp(input, minValue, maxValue);
			if (m_Value == v) return;
			m_Value = v;
			onValueChanged.Invoke(v);
		}
	}

	public class Scrollbar : Selectable
	{
		[Serializable] public class ScrollEvent : UnityEvent<float> { }

		[SerializeField] float m_Value;
		[SerializeField] ScrollEvent m_OnValueChanged = new ScrollEvent();
		public ScrollEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
		public float value
		{
			get => m_Value;
			set
			{
				float v = Mathf.Clamp01(value);
				if (v == m_Value) return;
				m_Value = v;
				onValueChanged.Invoke(v);
			}
		}
	}

	public class ScrollRect : UIBehaviour
	{
		[Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

		public RectTransform content;
		public RectTransform viewport;
		public bool horizontal = true;
		public bool vertical = true;
		[SerializeField] Vector2 m_NormalizedPosition = new Vector2(0f, 1f);
		[SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
		public ScrollRectEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

		// No layout runs, so the scroll position is kept as given (0 = bottom/left, 1 = top/right).
		public Vector2 normalizedPosition
		{
			get => m_NormalizedPosition;
			set
			{
				var v = new Vector2(Mathf.Clamp01(value.x), Mathf.Clamp01(value.y));
				if (v == m_NormalizedPosition) return;
				m_NormalizedPosition = v;
				onValueChanged.Invoke(v);
			}
		}
		public float verticalNormalizedPosition { get => m_NormalizedPosition.y; set => normalizedPosition = new Vector2(m_NormalizedPosition.x, value); }
	}
}
