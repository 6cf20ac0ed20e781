// Stand-in for the Unity engine: the host side — what the Unity player does around the game's code.
// A run (the example, a test) registers scenes, prefabs and resources, sets input, and steps frames.
// Not part of Unity's API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Host
	{
		/// Every Debug.Log* line since the last Reset.
		public static List<string> Log { get; } = new List<string>();

		/// Every GUI/GUILayout Label text drawn in the last OnGUI call of the last frame.
		public static List<string> GuiLabels { get; } = new List<string>();

		/// Set by Application.Quit().
		public static bool QuitRequested { get; set; }

		/// Where the mouse is, in screen pixels (Input.mousePosition).
		public static Vector3 MousePosition { get; set; }

		/// A fresh engine: every live object destroyed (they compare == null), no scenes, registrations,
		/// resources, log or input; time 0, timeScale 1.
		public static void Reset()
		{
			Engine.Reset();
			SceneManager.Reset();
			Resources.Reset();
			Time.Reset();
			Input.Reset();
			GUI.Reset();
			Physics.Reset();
			LayerMask.Reset();
			Screen.Reset();
			QualitySettings.Reset();
			Log.Clear();
			GuiLabels.Clear();
			QuitRequested = false;
			MousePosition = Vector3.zero;
		}

		/// Registers a scene: `build` creates its objects; it runs when the scene is loaded, and the objects'
		/// Awake/OnEnable follow once it returns.
		public static void RegisterScene(string name, int buildIndex, Action build)
		{
			SceneManager.Register(name, buildIndex, build);
		}

		/// A GameObject in no scene (never updated nor found), returned by Resources.Load(resourcePath);
		/// Instantiate clones it into the active scene.
		public static GameObject CreatePrefab(string resourcePath, string name)
		{
			var prefab = new GameObject(name, true);
			Engine.RegisterPrefab(prefab);
			Resources.Register(resourcePath, prefab);
			return prefab;
		}

		/// An asset (text, sprite, clip, skin, …) for Resources.Load / Resources.Load<T>.
		public static void RegisterResource(string path, Object asset)
		{
			Resources.Register(path, asset);
		}

		/// One frame of the given length (seconds of real time).
		public static void Step(float deltaTime)
		{
			Engine.Frame(deltaTime);
		}

		public static void Step(float deltaTime, int frames)
		{
			for (int i = 0; i < frames; i++) Engine.Frame(deltaTime);
		}

		// ---- input (held until changed) ----

		public static void SetKey(KeyCode key, bool down)
		{
			Input.hostKeys.Remove(key);
			if (down) Input.hostKeys.Add(key);
		}

		public static void SetButton(string buttonName, bool down)
		{
			if (down) Input.hostButtons.Add(buttonName);
			else Input.hostButtons.Remove(buttonName);
		}

		public static void SetAxis(string axisName, float value)
		{
			Input.axes[axisName] = value;
		}

		public static void SetMouseButton(int button, bool down)
		{
			SetKey(KeyCode.Mouse0 + button, down);
		}

		/// Text typed into the IMGUI TextField on the next OnGUI.
		public static void TypeText(string text)
		{
			GUI.typedText += text;
		}

		// ---- scene data ----

		/// Sets a field (private and serialized ones too) or else a property of `target`, searching its
		/// base classes. Numbers are converted to the member's type; arrays and lists to its element type.
		public static void SetField(object target, string field, object value)
		{
			if (target == null) throw new ArgumentNullException(nameof(target));
			const BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
			for (Type type = target.GetType(); type != null; type = type.BaseType)
			{
				FieldInfo info = type.GetField(field, flags);
				if (info != null)
				{
					info.SetValue(info.IsStatic ? null : target, Convert(value, info.FieldType));
					return;
				}
				PropertyInfo property = type.GetProperty(field, flags);
				if (property != null && property.GetSetMethod(true) != null)
				{
					property.SetValue(target, Convert(value, property.PropertyType));
					return;
				}
			}
			throw new ArgumentException("No field or settable property '" + field + "' on " + target.GetType().Name);
		}

		static object Convert(object value, Type type)
		{
			if (value == null || type.IsInstanceOfType(value)) return value;
			if (type.IsEnum) return Enum.ToObject(type, value);
			if (type.IsArray && value is IEnumerable items)
			{
				var list = new List<object>();
				foreach (object item in items) list.Add(item);
				Array array = Array.CreateInstance(type.GetElementType(), list.Count);
				for (int i = 0; i < list.Count; i++) array.SetValue(Convert(list[i], type.GetElementType()), i);
				return array;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && value is IEnumerable elements)
			{
				var list = (IList)Activator.CreateInstance(type);
				foreach (object item in elements) list.Add(Convert(item, type.GetGenericArguments()[0]));
				return list;
			}
			if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type)) return System.Convert.ChangeType(value, type);
			return value;
		}
	}
}
