// Stand-in for UnityEngine.Input and KeyCode: keys the host types; the mouse the host moves (its position, left button
// and wheel, one frame's worth at a time); touch stays at rest.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32, Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Percent = 37, Ampersand = 38, Quote = 39,
		LeftParen = 40, RightParen = 41, Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
		LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		LeftCurlyBracket = 123, Pipe = 124, RightCurlyBracket = 125, Tilde = 126, Delete = 127,
		Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
		KeypadPeriod = 266, KeypadDivide = 267, KeypadMultiply = 268, KeypadMinus = 269, KeypadPlus = 270, KeypadEnter = 271, KeypadEquals = 272,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
		Numlock = 300, CapsLock = 301, ScrollLock = 302, RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
		RightCommand = 309, RightApple = 309, LeftCommand = 310, LeftApple = 310, LeftWindows = 311, RightWindows = 312, AltGr = 313, Help = 315, Print = 316, SysReq = 317, Break = 318, Menu = 319,
		Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
		JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5, JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public enum TouchType { Direct, Indirect, Stylus }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 rawPosition { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
		public TouchType type { get; set; }
		public float pressure { get; set; }
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> s_Queued = new HashSet<KeyCode>(), s_Down = new HashSet<KeyCode>(), s_Up = new HashSet<KeyCode>();
		internal static void Press(KeyCode key) { lock (s_Queued) s_Queued.Add(key); }
		static Vector3 s_Mouse, s_MouseNext, s_MouseDelta;
		static bool s_Held, s_HeldNext, s_WasHeld;
		static float s_Scroll, s_ScrollNext;
		// The mouse for the next frame: where it is, whether the left button is held, wheel notches turned.
		internal static void Pointer(Vector3 position, bool held, float scroll) { lock (s_Queued) { s_MouseNext = position; s_HeldNext = held; s_ScrollNext += scroll; } }
		internal static void BeginFrame()
		{
			s_Up.Clear(); s_Up.UnionWith(s_Down); s_Down.Clear();
			lock (s_Queued)
			{
				s_Down.UnionWith(s_Queued); s_Queued.Clear();
				s_WasHeld = s_Held; s_Held = s_HeldNext;
				s_MouseDelta = s_MouseNext - s_Mouse; s_Mouse = s_MouseNext;
				s_Scroll = s_ScrollNext; s_ScrollNext = 0;
			}
			s_Up.ExceptWith(s_Down);
		}
		public static bool GetKeyDown(KeyCode key) => s_Down.Contains(key);
		/// <summary>
		/// Here GetKey is the same as GetKeyDown: a key sent through Press counts as down only for
		/// the one frame after it is queued. Unity's GetKey stays true for as long as the key is
		/// held.
		/// </summary>
		public static bool GetKey(KeyCode key) => s_Down.Contains(key);
		public static bool GetKeyUp(KeyCode key) => s_Up.Contains(key);
		public static bool GetKeyDown(string name) => GetKeyDown(Parse(name));
		public static bool GetKey(string name) => GetKey(Parse(name));
		public static bool GetKeyUp(string name) => GetKeyUp(Parse(name));
		/// <summary>
		/// A name that no rule below matches gives KeyCode.None here, so the query returns false.
		/// Unity throws an ArgumentException for a key name it does not know.
		/// </summary>
		static KeyCode Parse(string name)
		{
			if (string.IsNullOrEmpty(name)) return KeyCode.None;
			switch (name.ToLowerInvariant())
			{
				case "enter": case "return": return KeyCode.Return;
				case "esc": case "escape": return KeyCode.Escape;
				case "space": return KeyCode.Space;
				case "backspace": return KeyCode.Backspace;
				case "tab": return KeyCode.Tab;
				case "up": return KeyCode.UpArrow;
				case "down": return KeyCode.DownArrow;
				case "left": return KeyCode.LeftArrow;
				case "right": return KeyCode.RightArrow;
			}
			if (name.Length == 1 && char.IsLetterOrDigit(name[0])) return char.IsDigit(name[0]) ? KeyCode.Alpha0 + (name[0] - '0') : (KeyCode)char.ToLowerInvariant(name[0]);
			return Enum.TryParse(name, true, out KeyCode k) ? k : KeyCode.None;
		}
		public static bool anyKey => s_Down.Count > 0;
		public static bool anyKeyDown => s_Down.Count > 0;
		/// <summary>
		/// Always empty here, unlike Unity, which gives the characters typed during this frame.
		/// </summary>
		public static string inputString => "";
		/// <summary>
		/// Only the left button (0) is tracked, so buttons 1 and 2 are always false here. Unity
		/// also reports the right and middle buttons.
		/// </summary>
		public static bool GetMouseButton(int button) => button == 0 && s_Held;
		public static bool GetMouseButtonDown(int button) => button == 0 && s_Held && !s_WasHeld;
		public static bool GetMouseButtonUp(int button) => button == 0 && !s_Held && s_WasHeld;
		public static Vector3 mousePosition => s_Mouse;
		public static Vector2 mouseScrollDelta => new Vector2(0, s_Scroll);
		public static bool mousePresent => true;
		public static int touchCount => 0;
		public static Touch[] touches => new Touch[0];
		public static Touch GetTouch(int index) => throw new ArgumentException("Index out of bounds.");
		public static bool touchSupported => false;
		public static bool multiTouchEnabled { get; set; } = true;
		// The default axes: the wheel and the mouse's movement at their sensitivity 0.1, the arrow (and WASD) keys as -1..1.
		public static float GetAxis(string axisName)
		{
			switch (axisName)
			{
				case "Mouse ScrollWheel": return s_Scroll * 0.1f;
				case "Mouse X": return s_MouseDelta.x * 0.1f;
				case "Mouse Y": return s_MouseDelta.y * 0.1f;
				case "Horizontal": return Axis(KeyCode.RightArrow, KeyCode.D) - Axis(KeyCode.LeftArrow, KeyCode.A);
				case "Vertical": return Axis(KeyCode.UpArrow, KeyCode.W) - Axis(KeyCode.DownArrow, KeyCode.S);
				default: return 0f;
			}
		}
		static float Axis(KeyCode key, KeyCode alt) => GetKey(key) || GetKey(alt) ? 1f : 0f;
		/// <summary>
		/// Always 0 here for every axis name. Unity returns the unsmoothed value of the axis.
		/// </summary>
		public static float GetAxisRaw(string axisName) => 0f;
		public static bool GetButton(string buttonName) => false;
		public static bool GetButtonDown(string buttonName) => false;
		public static bool GetButtonUp(string buttonName) => false;
		public static IMECompositionMode imeCompositionMode { get; set; }
		public static string compositionString => "";
		public static Vector2 compositionCursorPos { get; set; }
		public static DeviceOrientation deviceOrientation => DeviceOrientation.Unknown;
	}

	public enum IMECompositionMode { Auto, On, Off }
	public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }

	public static class GUIUtility
	{
		/// <summary>
		/// In this stub this is a plain in-memory string. Unity reads and writes the system
		/// clipboard.
		/// </summary>
		public static string systemCopyBuffer { get; set; } = "";
	}
}
