/*
 * Helpers shared by the game's components. The Expect methods look up a component or a named
 * descendant and throw an ApplicationException naming the missing type and object instead of
 * returning null. Their child searches walk the transform tree depth-first over the transforms,
 * whether or not the objects are active. DoAfterSeconds is a coroutine body timed in real seconds.
 * The three curves map t from 0 to 1 onto 0 to 1 with different easing.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

public static class Utils {
	public static T ExpectComponent<T>(this GameObject gameObject) where T: Component {
		T component = gameObject.GetComponent<T>();
		if (component == null) {
			throw new ApplicationException("Could not find component '" + typeof(T).Name + "' on object '" + gameObject.name + "'.");
		}
		return component;
	}

	/// <summary>
	/// Checks the object's own components first, then each child subtree in order, stopping at the
	/// first match.
	/// </summary>
	public static T ExpectComponentInChildren<T>(this GameObject gameObject) where T: Component {
		T component = FindComponentInChildren<T>(gameObject.transform);
		if (component == null) {
			throw new ApplicationException("Could not find component '" + typeof(T).Name + "' in children of object '" + gameObject.name + "'.");
		}
		return component;
	}

	/// <summary>
	/// The first descendant with that name is found first, then the search runs from it and through
	/// its subtree.
	/// </summary>
	public static T ExpectComponentInChildren<T>(this GameObject gameObject, string childName) where T: Component {
		return ExpectObjectInChildren(gameObject, childName).ExpectComponentInChildren<T>();
	}

	public static GameObject ExpectObjectInChildren(this GameObject gameObject, string childName) {
		Transform child = FindChild(gameObject.transform, childName);
		if (child == null) {
			throw new ApplicationException("Could not find child '" + childName + "' of object '" + gameObject.name + "'.");
		}
		return child.gameObject;
	}

	public static T ExpectComponentInLoadedScenes<T>() where T: Component {
		T component = UnityEngine.Object.FindObjectOfType<T>();
		if (component == null) {
			throw new ApplicationException("Could not find component '" + typeof(T).Name + "' in any loaded scene.");
		}
		return component;
	}

	public static T ExpectComponentInLoadedScenes<T>(string objectName) where T: Component {
		// With several matches, the first one FindObjectsOfType returns wins.
		T component = UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(c => c.gameObject.name == objectName);
		if (component == null) {
			throw new ApplicationException("Could not find component '" + typeof(T).Name + "' on an object named '" + objectName + "' in any loaded scene.");
		}
		return component;
	}

	// Waits in unscaled time, so it also works while the game is paused.
	public static IEnumerator DoAfterSeconds(float seconds, Action action) {
		float endTime = Time.realtimeSinceStartup + seconds;
		// The do-while yields at least once, so even a zero or negative wait runs the action on a
		// later frame, never the starting one.
		do {
			yield return null;
		} while (Time.realtimeSinceStartup < endTime);
		action();
	}

	/// <summary>
	/// Eases out: t = 0.5 gives sin(pi/4), about 0.707.
	/// </summary>
	public static float Sinerp(float t) {
		return Mathf.Sin(t * Mathf.PI * 0.5f);
	}

	/// <summary>
	/// This is 6t^5 - 15t^4 + 10t^3, with zero slope and curvature at both ends; t = 0.5 gives 0.5.
	/// </summary>
	public static float SmootherStep(float t) {
		return t * t * t * (t * (6f * t - 15f) + 10f);
	}

	public static float SmoothSinerp(float t) {
		// Eases in and out: t = 0 gives 0, t = 0.5 gives 0.5, t = 1 gives 1.
		return 0.5f - 0.5f * Mathf.Cos(t * Mathf.PI);
	}

	public static bool StringIsNullOrWhiteSpace(string value) {
		return value == null || value.Trim().Length == 0;
	}

	static T FindComponentInChildren<T>(Transform transform) where T: Component {
		T component = transform.GetComponent<T>();
		for (int i = 0; component == null && i < transform.childCount; i++) {
			component = FindComponentInChildren<T>(transform.GetChild(i));
		}
		return component;
	}

	static Transform FindChild(Transform transform, string childName) {
		for (int i = 0; i < transform.childCount; i++) {
			Transform child = transform.GetChild(i);
			if (child.name == childName) {
				return child;
			}
			// A child's name is tested before its own subtree is searched; the starting object's
			// name is never compared.
			Transform found = FindChild(child, childName);
			if (found != null) {
				return found;
			}
		}
		return null;
	}
}
