// Stand-in for the Unity engine: how the engine finds and sends messages (Awake, Start, Update, …) to
// MonoBehaviours. The class and then its bases are searched, declared members only (private ones too),
// and only the most-derived declaration runs. An exception from a message is logged and the frame goes on.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

		internal static MethodInfo Find(Type type, string name)
		{
			if (cache.TryGetValue((type, name), out MethodInfo found)) return found;
			found = null;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
			{
				foreach (MethodInfo method in t.GetMethods(Declared))
				{
					if (method.Name == name && !method.IsGenericMethodDefinition)
					{
						found = method;
						break;
					}
				}
			}
			cache[(type, name)] = found;
			return found;
		}

		internal static bool Has(MonoBehaviour target, string name) { return Find(target.GetType(), name) != null; }

		/// Sends a message; returns what the method returned (null if there is none).
		internal static object Send(MonoBehaviour target, string name, params object[] args)
		{
			MethodInfo method = Find(target.GetType(), name);
			if (method == null) return null;
			int count = method.GetParameters().Length;
			object[] callArgs = count == 0 ? null : count == args.Length ? args : null;
			if (count != 0 && callArgs == null) return null;
			try
			{
				return method.Invoke(target, callArgs);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e, target);
				return null;
			}
		}
	}
}
