// Stand-in for the Unity engine: Component (a part attached to a GameObject) and Behaviour (a component
// that can be enabled and disabled).
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		// The GameObject that AddComponent/Instantiate is creating this component for (read by the constructor).
		internal static GameObject pendingOwner;

		GameObject m_GameObject;
		internal bool awoken;        // Awake has run
		internal bool awakePending;  // created during a scene build; Awake runs when the build returns
		internal bool started;       // Start has run

		public Component() { m_GameObject = pendingOwner; }

		internal void SetGameObject(GameObject go) { m_GameObject = go; }

		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject?.transform; } }

		internal override string GetObjectName() { return m_GameObject != null ? m_GameObject.name : base.GetObjectName(); }
		internal override void SetObjectName(string value)
		{
			if (m_GameObject != null) m_GameObject.name = value;
			else base.SetObjectName(value);
		}

		public string tag
		{
			get { return m_GameObject.tag; }
			set { m_GameObject.tag = value; }
		}

		public bool CompareTag(string tag) { return m_GameObject.CompareTag(tag); }

		public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
		public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }
	}

	public class Behaviour : Component
	{
		internal bool enabledValue = true;
		internal bool enabledState;   // OnEnable has been sent and OnDisable not yet

		public bool enabled
		{
			get { return enabledValue; }
			set { Engine.SetEnabled(this, value); }
		}

		public bool isActiveAndEnabled { get { return enabledValue && gameObject != null && gameObject.activeInHierarchy; } }
	}
}
