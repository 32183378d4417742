// Stand-in for uGUI's InputField (UnityEngine.UI): holds the text, validates typed characters by content type,
// fires onValueChanged / onEndEdit, and writes the shown label (masked for passwords) into textComponent.
// The host types with Type(string).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class InputField : Selectable, IPointerClickHandler
	{
		public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
		public enum InputType { Standard, AutoCorrect, Password }
		public enum CharacterValidation { None, Integer, Decimal, Alphanumeric, Name, EmailAddress }
		public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }

		public delegate char OnValidateInput(string text, int charIndex, char addedChar);
		[Serializable] public class SubmitEvent : UnityEvent<string> { }
		[Serializable] public class OnChangeEvent : UnityEvent<string> { }

		public Text textComponent;
		public Graphic placeholder;
		[SerializeField] string m_Text = "";
		[SerializeField] ContentType m_ContentType = ContentType.Standard;
		[SerializeField] int m_CharacterLimit;
		/// <summary>
		/// These are plain fields in this stub, so assigning inputType, characterValidation or
		/// lineType leaves contentType unchanged; Unity's setters for those three switch
		/// contentType to Custom.
		/// </summary>
		public InputType inputType = InputType.Standard;
		public CharacterValidation characterValidation = CharacterValidation.None;
		public LineType lineType = LineType.SingleLine;
		public char asteriskChar = '*';
		public bool readOnly;
		public OnValidateInput onValidateInput;

		[SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
		[SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();
		public OnChangeEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
		public SubmitEvent onEndEdit { get => m_OnEndEdit; set => m_OnEndEdit = value; }

		bool m_Focused;
		public bool isFocused => m_Focused;

		public int characterLimit
		{
			get => m_CharacterLimit;
			set { m_CharacterLimit = Math.Max(0, value); SetText(m_Text); }
		}

		// As in Unity, a content type sets the line type, input type and validation that go with it.
		public ContentType contentType
		{
			get => m_ContentType;
			set
			{
				m_ContentType = value;
				switch (value)
				{
					case ContentType.Standard: inputType = InputType.Standard; characterValidation = CharacterValidation.None; break;
					case ContentType.Autocorrected: inputType = InputType.AutoCorrect; characterValidation = CharacterValidation.None; break;
					case ContentType.IntegerNumber: lineType = LineType.SingleLine; inputType = InputType.Standard; characterValidation = CharacterValidation.Integer; break;
					case ContentType.DecimalNumber: lineType = LineType.SingleLine; inputType = InputType.Standard; characterValidation = CharacterValidation.Decimal; break;
					case ContentType.Alphanumeric: lineType = LineType.SingleLine; inputType = InputType.Standard; characterValidation = CharacterValidation.Alphanumeric; break;
					case ContentType.Name: lineType = LineType.SingleLine; inputType = InputType.Standard; characterValidation = CharacterValidation.Name; break;
					case ContentType.EmailAddress: lineType = LineType.SingleLine; inputType = InputType.Standard; characterValidation = CharacterValidation.EmailAddress; break;
					case ContentType.Password: lineType = LineType.SingleLine; inputType = InputType.Password; characterValidation = CharacterValidation.None; break;
					case ContentType.Pin: lineType = LineType.SingleLine; inputType = InputType.Password; characterValidation = CharacterValidation.Integer; break;
				}
			}
		}

		public string text
		{
			get => m_Text;
			set => SetText(value);
		}

		void SetText(string value, bool sendCallback = true)
		{
			value ??= "";
			// Unity removes '\0' for every line type and, for a single line, also removes '\n' and
			// '\t'. This stub removes '\0' only for a single line, and it removes '\r' where Unity
			// removes '\t'.
			if (lineType == LineType.SingleLine) value = value.Replace("\0", "").Replace("\n", "").Replace("\r", "");
			// Text assigned through the property is only cut to the limit here. Unity also passes
			// each assigned character through onValidateInput or the character validation, as it
			// does for typed keys.
			if (m_CharacterLimit > 0 && value.Length > m_CharacterLimit) value = value.Substring(0, m_CharacterLimit);
			if (value == m_Text) return;
			m_Text = value;
			if (sendCallback) onValueChanged.Invoke(m_Text);
			ForceLabelUpdate();
		}

		protected override void Awake()
		{
			base.Awake();
			if (textComponent == null) textComponent = DefaultChild<Text>("Text");
		}

		protected override void OnEnable() { ForceLabelUpdate(); }

		// The label shows the text, masked when the input type is a password; the placeholder shows when empty.
		public void ForceLabelUpdate()
		{
			if (textComponent != null)
				textComponent.text = inputType == InputType.Password ? new string(asteriskChar, m_Text.Length) : m_Text;
			if (placeholder != null) placeholder.enabled = m_Text.Length == 0;
		}

		public void ActivateInputField()
		{
			if (!IsActive() || !IsInteractable()) return;
			// The field takes focus at once in this stub. Unity activates it on its next
			// LateUpdate, so there isFocused turns true a frame later.
			m_Focused = true;
		}

		public void DeactivateInputField()
		{
			if (!m_Focused) return;
			m_Focused = false;
			onEndEdit.Invoke(m_Text);
		}

		public override void Select()
		{
			base.Select();
			ActivateInputField();
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button == PointerEventData.InputButton.Left) ActivateInputField();
		}

		public override void OnDeselect(BaseEventData eventData) => DeactivateInputField();

		// For the host: the user selects the field, replaces its text by typing `typed` character by character
		// (each one validated as Unity validates keystrokes, each change firing onValueChanged) and leaves it,
		// which fires onEndEdit. Nothing happens when the field is inactive, not interactable or read-only.
		public void Type(string typed)
		{
			if (!IsActive() || !IsInteractable() || readOnly) return;
			m_Focused = true;
			SetText("");
			foreach (var ch in typed ?? "")
			{
				if (m_CharacterLimit > 0 && m_Text.Length >= m_CharacterLimit) break;
				char c = onValidateInput != null ? onValidateInput(m_Text, m_Text.Length, ch) : Validate(m_Text, m_Text.Length, ch);
				if (c != '\0') SetText(m_Text + c);
			}
			DeactivateInputField();
		}

		protected char Validate(string text, int pos, char ch)
		{
			if (characterValidation == CharacterValidation.None) return ch;
			switch (characterValidation)
			{
				case CharacterValidation.Integer:
					if (ch >= '0' && ch <= '9') return ch;
					return ch == '-' && pos == 0 && !text.Contains("-") ? ch : '\0';
				case CharacterValidation.Decimal:
					if (ch >= '0' && ch <= '9') return ch;
					if (ch == '-' && pos == 0 && !text.Contains("-")) return ch;
					return (ch == '.' || ch == ',') && !text.Contains(".") && !text.Contains(",") ? ch : '\0';
				case CharacterValidation.Alphanumeric:
					return (ch >= 'A' && ch <= 'Z') || (ch >= 'a' && ch <= 'z') || (ch >= '0' && ch <= '9') ? ch : '\0';
				case CharacterValidation.Name:
					if (char.IsLetter(ch)) return pos == 0 || text[pos - 1] == ' ' ? char.ToUpper(ch) : char.ToLower(ch);
					return (ch == ' ' || ch == '\'') && pos > 0 && text[pos - 1] != ' ' && text[pos - 1] != '\'' ? ch : '\0';
				case CharacterValidation.EmailAddress:
					if ((ch >= 'A' && ch <= 'Z') || (ch >= 'a' && ch <= 'z') || (ch >= '0' && ch <= '9')) return ch;
					if (ch == '@' && text.IndexOf('@') == -1) return ch;
					if ("!#$%&'*+-/=?^_`{|}~".IndexOf(ch) != -1) return ch;
					return ch == '.' && pos > 0 && text[pos - 1] != '.' ? ch : '\0';
			}
			return ch;
		}
	}
}
