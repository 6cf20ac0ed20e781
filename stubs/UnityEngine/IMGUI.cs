// Stand-in for the Unity engine: the immediate-mode GUI (GUI, GUILayout, GUISkin, Event). Nothing is
// drawn. The engine calls OnGUI once a frame with a non-key event, then once per key that went down
// this frame (Event.current.isKey, keyCode). A TextField returns its text plus what Host.TypeText typed
// since the last OnGUI. Every Label drawn in the last OnGUI call is kept in Host.GuiLabels.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum EventType
	{
		KeyDown = 4,
		KeyUp = 5,
		Repaint = 7,
		Layout = 8,
	}

	public sealed class Event
	{
		public static Event current { get; set; } = new Event();

		public EventType type { get; set; } = EventType.Repaint;
		public KeyCode keyCode { get; set; }
		public bool isKey { get { return type == EventType.KeyDown || type == EventType.KeyUp; } }
	}

	public sealed class GUISkin : ScriptableObject
	{
	}

	public sealed class GUILayoutOption
	{
		internal GUILayoutOption() { }
	}

	public static class GUI
	{
		public delegate void WindowFunction(int id);

		static string nextControlName;
		internal static string typedText = "";

		public static GUISkin skin { get; set; }

		internal static void Reset()
		{
			nextControlName = null;
			typedText = "";
			skin = null;
			Event.current = new Event();
		}

		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
		{
			func?.Invoke(id);
			return clientRect;
		}

		public static void DragWindow(Rect position) { }

		public static void SetNextControlName(string name) { nextControlName = name; }
		public static void FocusControl(string name) { }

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
			// Unity also sends a Layout event before each event; here only this one Repaint pass
			// runs a frame.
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

		/// The text plus whatever Host.TypeText typed since the last OnGUI.
		public static string TextField(string text, params GUILayoutOption[] options)
		{
			GUI.TakeControlName();
			// The first TextField drawn takes all the typed text, focused or not; in Unity only
			// the focused control gets keys.
			string typed = GUI.typedText;
			GUI.typedText = "";
			return (text ?? "") + typed;
		}

		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
		public static void EndScrollView() { }
		public static void FlexibleSpace() { }

		public static GUILayoutOption ExpandWidth(bool expand) { return new GUILayoutOption(); }
	}
}
