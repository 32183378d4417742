// Stand-in for uGUI's Dropdown (UnityEngine.UI): options, the chosen value (clamped, firing onValueChanged)
// and the caption that shows it. No option list is drawn; the host chooses with Choose(index).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Dropdown : Selectable
	{
		[Serializable]
		public class OptionData
		{
			[SerializeField] string m_Text;
			public OptionData() { }
			public OptionData(string text) { m_Text = text; }
			public string text { get => m_Text; set => m_Text = value; }
		}

		[Serializable] public class DropdownEvent : UnityEvent<int> { }

		public Text captionText;
		[SerializeField] List<OptionData> m_Options = new List<OptionData>();
		[SerializeField] int m_Value;
		[SerializeField] DropdownEvent m_OnValueChanged = new DropdownEvent();
		public DropdownEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

		public List<OptionData> options
		{
			get => m_Options ??= new List<OptionData>();
			set { m_Options = value; RefreshShownValue(); }
		}

		public int value { get => m_Value; set => Set(value); }

		protected override void Awake()
		{
			base.Awake();
			if (captionText == null) captionText = DefaultChild<Text>("Label");
		}

		protected override void Start() { RefreshShownValue(); }

		void Set(int value, bool sendCallback = true)
		{
			value = Mathf.Clamp(value, 0, Mathf.Max(0, options.Count - 1));
			if (m_Value == value) return;
			m_Value = value;
			RefreshShownValue();
			if (sendCallback) onValueChanged.Invoke(m_Value);
		}

		public void RefreshShownValue()
		{
			var data = options.Count > 0 && m_Value < options.Count ? options[m_Value] : null;
			if (captionText != null) captionText.text = data?.text ?? "";
		}

		public void AddOptions(List<string> options)
		{
			foreach (var s in options) this.options.Add(new OptionData(s));
			RefreshShownValue();
		}

		public void ClearOptions()
		{
			options.Clear();
			m_Value = 0;
			RefreshShownValue();
		}

		// For the host: the user opens the list and picks option `index`; ignored when inactive or not interactable.
		public void Choose(int index)
		{
			if (!IsActive() || !IsInteractable() || index < 0 || index >= options.Count) return;
			value = index;
		}
	}
}
