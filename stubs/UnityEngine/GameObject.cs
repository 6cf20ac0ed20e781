// Stand-in for the Unity engine: GameObject — a named, tagged, layered holder of components (attach
// order kept, the Transform first) that lives in a scene (or, for a prefab, in none).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfValue = true;
		internal SceneData sceneData;   // null: a prefab (or a clone being built), never updated nor found
		Transform m_Transform;
		string m_Tag = "Untagged";

		public GameObject(string name) : this(name, true)
		{
			Engine.RegisterNewRoot(this);
		}

		// A GameObject in no scene yet (Instantiate and prefabs place it afterwards).
		internal GameObject(string name, bool detached)
		{
			this.name = name;
			m_Transform = (Transform)CreateComponent(typeof(Transform));
		}

		public Transform transform { get { return m_Transform; } }

		/// <summary>
		/// Any int is kept here, while Unity rejects a layer outside 0 to 31 with an error.
		/// </summary>
		public int layer { get; set; }

		public string tag
		{
			get { return m_Tag; }
			set { m_Tag = value ?? "Untagged"; }
		}

		/// <summary>
		/// An undefined tag just compares false here, while Unity reports that the tag is not
		/// defined.
		/// </summary>
		public bool CompareTag(string tag) { return m_Tag == tag; }

		public bool activeSelf { get { return activeSelfValue; } }

		public bool activeInHierarchy
		{
			get { return activeSelfValue && (m_Transform.parent == null || m_Transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value) { Engine.SetActive(this, value); }

		public Scene scene { get { return sceneData != null ? new Scene(sceneData.handle) : default(Scene); } }

		// True when the engine runs this object's messages: in a loaded scene and active.
		internal bool IsLive { get { return !destroyed && sceneData != null && sceneData.isLoaded && activeInHierarchy; } }

		// ---- components ----

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type componentType)
		{
			if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
			{
				Debug.LogError("AddComponent asking for invalid type '" + componentType + "' on " + name);
				return null;
			}
			if (componentType == typeof(Transform)) return m_Transform;
			if (componentType == typeof(RectTransform))
			{
				if (!(m_Transform is RectTransform)) ReplaceTransform((Transform)CreateComponent(typeof(RectTransform), false));
				return m_Transform;
			}
			Component component = CreateComponent(componentType);
			Engine.OnComponentAdded(component);
			return component;
		}

		internal Component CreateComponent(Type type, bool attach = true)
		{
			GameObject previous = Component.pendingOwner;
			Component.pendingOwner = this;
			Component component;
			try
			{
				component = (Component)Activator.CreateInstance(type, true);
			}
			catch (System.Reflection.TargetInvocationException e)
			{
				throw e.InnerException;
			}
			finally
			{
				Component.pendingOwner = previous;
			}
			component.SetGameObject(this);
			if (attach) components.Add(component);
			return component;
		}

		// Swaps the Transform for a RectTransform keeping its place, pose, parent and children.
		internal void ReplaceTransform(Transform replacement)
		{
			Transform old = m_Transform;
			replacement.SetGameObject(this);
			replacement.TakeOver(old);
			components[components.IndexOf(old)] = replacement;
			m_Transform = replacement;
			old.destroyed = true;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components)
			{
				if (c is T match) return match;
			}
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
			{
				if (type.IsInstanceOfType(c)) return c;
			}
			return null;
		}

		public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			if (includeInactive || activeInHierarchy)
			{
				T own = GetComponent<T>();
				if (own != null) return own;
			}
			foreach (Transform child in m_Transform.children)
			{
				T found = child.gameObject.GetComponentInChildren<T>(includeInactive);
				if (found != null) return found;
			}
			return default(T);
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var results = new List<T>();
			CollectInChildren(results, includeInactive);
			return results.ToArray();
		}

		void CollectInChildren<T>(List<T> results, bool includeInactive)
		{
			if (includeInactive || activeInHierarchy) results.AddRange(components.OfType<T>());
			foreach (Transform child in m_Transform.children) child.gameObject.CollectInChildren(results, includeInactive);
		}

		public T GetComponentInParent<T>()
		{
			for (Transform t = m_Transform; t != null; t = t.parent)
			{
				if (!t.gameObject.activeInHierarchy) continue;
				T found = t.gameObject.GetComponent<T>();
				if (found != null) return found;
			}
			return default(T);
		}

		// ---- finding ----

		/// An active GameObject by name, or by path ("Parent/Child", "/Root/Child") when the name holds a '/'.
		public static GameObject Find(string name)
		{
			foreach (GameObject go in Engine.LiveGameObjects())
			{
				if (name.Contains("/") ? MatchesPath(go, name) : go.name == name) return go;
			}
			return null;
		}

		static bool MatchesPath(GameObject go, string path)
		{
			bool rooted = path.StartsWith("/");
			string[] parts = path.Trim('/').Split('/');
			Transform t = go.transform;
			for (int i = parts.Length - 1; i >= 0; i--)
			{
				if (t == null || t.name != parts[i]) return false;
				t = t.parent;
			}
			return !rooted || t == null;
		}

		/// <summary>
		/// An undefined tag gives an empty array here, while Unity throws a UnityException.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return Engine.LiveGameObjects().Where(go => go.tag == tag).ToArray();
		}
	}
}
