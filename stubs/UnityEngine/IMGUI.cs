// Stand-in for the Unity engine: the immediate-mode GUI (GUI, GUILayout, GUISkin, Event). Nothing is
// drawn. The engine calls OnGUI once a frame with a non-key event, then once per key that went down
// this frame (Event.current.isKey, keyCode). A TextField returns its text plus what Host.TypeText typed
// since the last OnGUI. Every Label drawn in the last OnGUI call is kept in Host.GuiLabels.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum EventType
	{
		MouseDown = 0,
		MouseUp = 1,
		MouseMove = 2,
		MouseDrag = 3,
		KeyDown = 4,
		KeyUp = 5,
		ScrollWheel = 6,
		Repaint = 7,
		Layout = 8,
		Used = 12,
		Ignore = 11
	}

	public sealed class Event
	{
		public static Event current { get; set; } = new Event();

		public EventType type { get; set; } = EventType.Repaint;
		public KeyCode keyCode { get; set; }
		public char character { get; set; }
		public bool isKey { get { return type == EventType.KeyDown || type == EventType.KeyUp; } }
		public bool isMouse { get { return type == EventType.MouseDown || type == EventType.MouseUp || type == EventType.MouseDrag || type == EventType.MouseMove; } }

		public void Use() { type = EventType.Used; }
	}

	public class GUIStyle
	{
		public GUIStyle() { }
		public GUIStyle(GUIStyle other) { }
		public static GUIStyle none { get { return new GUIStyle(); } }
	}

	public sealed class GUISkin : ScriptableObject
	{
		public GUISkin() { }
		public GUIStyle label { get; set; } = new GUIStyle();
		public GUIStyle button { get; set; } = new GUIStyle();
		public GUIStyle textField { get; set; } = new GUIStyle();
		public GUIStyle window { get; set; } = new GUIStyle();
		public GUIStyle box { get; set; } = new GUIStyle();
	}

	public sealed class GUILayoutOption
	{
		internal readonly string kind;
		internal readonly object value;
		internal GUILayoutOption(string kind, object value) { this.kind = kind; this.value = value; }
	}

	public static class GUI
	{
		public delegate void WindowFunction(int id);

		static string nextControlName;
		static string focusedControl = "";
		internal static string typedText = "";

		public static GUISkin skin { get; set; }
		public static Color color { get; set; } = Color.white;
		public static Color backgroundColor { get; set; } = Color.white;
		public static Color contentColor { get; set; } = Color.white;
		public static bool enabled { get; set; } = true;
		public static int depth { get; set; }

		internal static void Reset()
		{
			nextControlName = null;
			focusedControl = "";
			typedText = "";
			skin = null;
			Event.current = new Event();
		}

		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
		{
			func?.Invoke(id);
			return clientRect;
		}

		public static void DragWindow() { }
		public static void DragWindow(Rect position) { }

		public static void SetNextControlName(string name) { nextControlName = name; }
		public static void FocusControl(string name) { focusedControl = name ?? ""; }
		public static string GetNameOfFocusedControl() { return focusedControl; }

		public static void Label(Rect position, string text) { Host.GuiLabels.Add(text); }
		public static bool Button(Rect position, string text) { return false; }
		public static void Box(Rect position, string text) { }

		internal static string TakeControlName()
		{
			string name = nextControlName;
			nextControlName = null;
			return name;
		}

		// One frame's OnGUI calls (called by Engine after the render step).
		internal static void RunOnGUI()
		{
			List<MonoBehaviour> targets = Engine.EnabledBehaviours("OnGUI");
			Host.GuiLabels.Clear();
			Pass(targets, new Event { type = EventType.Repaint });
			foreach (KeyCode key in Input.KeysDownThisFrame())
			{
				if (key >= KeyCode.Mouse0) continue;   // mouse and joystick buttons are not key events
				Pass(targets, new Event { type = EventType.KeyDown, keyCode = key });
			}
			Event.current = new Event { type = EventType.Layout };
			typedText = "";
		}

		static void Pass(List<MonoBehaviour> targets, Event e)
		{
			Event.current = e;
			Host.GuiLabels.Clear();
			foreach (MonoBehaviour mb in targets)
			{
				if (mb.destroyed || !mb.enabledState || !mb.gameObject.IsLive) continue;
				Messages.Send(mb, "OnGUI");
			}
		}
	}

	public static class GUILayout
	{
		public static void Label(string text, params GUILayoutOption[] options) { Host.GuiLabels.Add(text); }

		public static bool Button(string text, params GUILayoutOption[] options)
		{
			GUI.TakeControlName();
			return false;
		}

		/// The text plus whatever Host.TypeText typed since the last OnGUI.
		public static string TextField(string text, params GUILayoutOption[] options)
		{
			GUI.TakeControlName();
			string typed = GUI.typedText;
			GUI.typedText = "";
			return (text ?? "") + typed;
		}

		public static string TextArea(string text, params GUILayoutOption[] options) { return TextField(text, options); }

		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
		public static void EndScrollView() { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static void FlexibleSpace() { }
		public static void Space(float pixels) { }

		public static GUILayoutOption ExpandWidth(bool expand) { return new GUILayoutOption("expandWidth", expand); }
		public static GUILayoutOption ExpandHeight(bool expand) { return new GUILayoutOption("expandHeight", expand); }
		public static GUILayoutOption Width(float width) { return new GUILayoutOption("width", width); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption("height", height); }
	}
}
