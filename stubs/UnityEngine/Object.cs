// Stand-in for the Unity engine: UnityEngine.Object — the base of every engine object and asset.
// Destroyed objects compare equal to null; Destroy is deferred to the end of the frame; Instantiate
// clones a GameObject with its children and components (copying fields, remapping references to the
// original's own objects onto the clone).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int nextInstanceId;

		int instanceId = ++nextInstanceId;
		string objectName = "";
		internal bool destroyed;

		public string name
		{
			get { return GetObjectName(); }
			set { SetObjectName(value); }
		}

		internal virtual string GetObjectName() { return objectName; }
		internal virtual void SetObjectName(string value) { objectName = value; }

		public int GetInstanceID() { return instanceId; }

		public override string ToString() { return (IsNull(this) ? "null" : name) + " (" + GetType().FullName + ")"; }
		public override bool Equals(object other) { return other is Object o ? this == o : (other == null && IsNull(this)); }
		public override int GetHashCode() { return instanceId; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = IsNull(a), bNull = IsNull(b);
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object exists) { return !IsNull(exists); }

		// ---- Destroy ----

		public static void Destroy(Object obj) { Engine.ScheduleDestroy(obj, 0f); }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go == null) return;
			SceneManagement.SceneManager.MoveToDontDestroyOnLoad(go.transform.root.gameObject);
		}

		// ---- Find ----

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
		}

		public static Object FindObjectOfType(Type type)
		{
			return FindObjectsOfType(type).FirstOrDefault();
		}

		/// Components (of any kind, interfaces allowed) and GameObjects on active objects of the loaded scenes.
		public static Object[] FindObjectsOfType(Type type)
		{
			var found = new List<Object>();
			foreach (GameObject go in Engine.LiveGameObjects())
			{
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (Component c in go.components)
				{
					if (!c.destroyed && type.IsInstanceOfType(c)) found.Add(c);
				}
			}
			return found.ToArray();
		}

		// ---- Instantiate ----

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Clone(original, null, true, position, rotation, true);
		}
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Instantiate((Object)original, position, rotation);
		}

		static Object Clone(Object original, Transform parent, bool placed, Vector3 position, Quaternion rotation, bool worldSpace)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");

			GameObject sourceRoot = original as GameObject ?? (original as Component)?.gameObject;
			if (sourceRoot == null)
			{
				// A plain asset: a shallow copy with its own identity.
				Object copy = (Object)original.MemberwiseClone();
				copy.instanceId = ++nextInstanceId;
				copy.destroyed = false;
				copy.name = original.name + "(Clone)";
				return copy;
			}

			var map = new Dictionary<Object, Object>();
			GameObject cloneRoot = CloneHierarchy(sourceRoot, map);
			cloneRoot.name = sourceRoot.name + "(Clone)";
			foreach (var pair in map)
			{
				if (pair.Key is Component source && !(source is Transform)) CopyFields(source, (Component)pair.Value, map);
			}

			// The clone starts where the original is in the world, then goes under its parent and/or to the given pose.
			Transform t = cloneRoot.transform;
			t.localPosition = sourceRoot.transform.position;
			t.localRotation = sourceRoot.transform.rotation;
			t.localScale = sourceRoot.transform.lossyScale;
			Engine.PlaceInstantiatedRoot(cloneRoot, parent, worldSpace, placed, position, rotation);
			return map[original];
		}

		// Creates the clone's objects (no messages yet); the transforms' local values are copied.
		static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map)
		{
			var clone = new GameObject(source.name, true);
			map[source] = clone;
			clone.tag = source.tag;
			clone.layer = source.layer;
			clone.activeSelfValue = source.activeSelf;
			Transform st = source.transform;
			if (st is RectTransform) clone.ReplaceTransform(new RectTransform());
			Transform ct = clone.transform;
			map[st] = ct;
			ct.CopyLocalFrom(st);
			foreach (Component c in source.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component copy = clone.CreateComponent(c.GetType());
				map[c] = copy;
			}
			foreach (Transform child in st.children)
			{
				GameObject childClone = CloneHierarchy(child.gameObject, map);
				childClone.transform.AttachTo(ct);
			}
			return clone;
		}

		static readonly Type[] engineBases = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour) };

		// The game's scripts: Unity copies serialized fields (public or [SerializeField]). The engine's own
		// components (this assembly): their whole state, with their own collections and helper objects copied.
		static void CopyFields(Component source, Component target, Dictionary<Object, Object> map)
		{
			if (source is Behaviour sb) ((Behaviour)target).enabledValue = sb.enabledValue;
			var copies = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			for (Type type = source.GetType(); type != null && Array.IndexOf(engineBases, type) < 0; type = type.BaseType)
			{
				bool engineType = type.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo field in type.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (!engineType && !IsSerialized(field)) continue;
					field.SetValue(target, CopyValue(field.GetValue(source), map, copies, engineType));
				}
			}
		}

		static bool IsSerialized(FieldInfo field)
		{
			if (field.IsInitOnly || field.IsNotSerialized) return false;
			if (typeof(Delegate).IsAssignableFrom(field.FieldType)) return false;
			return field.IsPublic || field.IsDefined(typeof(SerializeField), false);
		}

		static object CopyValue(object value, Dictionary<Object, Object> map, Dictionary<object, object> copies, bool engineState)
		{
			// A null field value stays null in the clone, where Unity's serializer gives a
			// serialized array, List or [Serializable] class field an empty instance instead.
			if (value == null) return null;
			if (value is Object obj) return map.TryGetValue(obj, out Object mapped) ? mapped : obj;
			Type type = value.GetType();
			if (type.IsValueType || value is string || value is Delegate || value is Type) return value;
			if (copies.TryGetValue(value, out object done)) return done;

			if (value is Array array)
			{
				Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
				copies[value] = copy;
				for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map, copies, engineState), i);
				return copy;
			}
			// For game scripts, this also copies Dictionary, HashSet and other such collections
			// held in public or [SerializeField] fields. Unity does not serialize those types, so
			// its Instantiate does not carry their contents over.
			if (type.IsGenericType && type.Namespace == "System.Collections.Generic" && type.GetConstructor(Type.EmptyTypes) != null)
			{
				object copy = Activator.CreateInstance(type);
				copies[value] = copy;
				if (value is IDictionary dictionary)
				{
					foreach (DictionaryEntry entry in dictionary)
					{
						((IDictionary)copy)[CopyValue(entry.Key, map, copies, engineState)] = CopyValue(entry.Value, map, copies, engineState);
					}
					return copy;
				}
				MethodInfo add = type.GetMethod("Add", new[] { type.GetGenericArguments()[0] });
				if (add == null) return value;
				foreach (object item in (IEnumerable)value) add.Invoke(copy, new[] { CopyValue(item, map, copies, engineState) });
				return copy;
			}
			if (engineState && type.Assembly == typeof(Object).Assembly)
			{
				// A helper object of an engine component (e.g. an animation state): copied field by field.
				object copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
				copies[value] = copy;
				for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
				{
					foreach (FieldInfo field in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					{
						field.SetValue(copy, CopyValue(field.GetValue(value), map, copies, true));
					}
				}
				return copy;
			}
			if (!engineState && type.IsSerializable && type.GetConstructor(Type.EmptyTypes) != null)
			{
				object copy = Activator.CreateInstance(type);
				copies[value] = copy;
				for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
				{
					foreach (FieldInfo field in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					{
						if (IsSerialized(field)) field.SetValue(copy, CopyValue(field.GetValue(value), map, copies, false));
					}
				}
				return copy;
			}
			return value;
		}
	}
}
