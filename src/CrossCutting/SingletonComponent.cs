/*
 * Gives each MonoBehaviour type T a static Instance that searches the loaded scenes for a T on
 * first access and caches the result.
 */
using System;
using System.Linq;
using UnityEngine;

public class SingletonComponent <T>: MonoBehaviour where T: MonoBehaviour {
	private static T instance;
	private static object _lock = new object();

	public static T Instance {
		get {
			lock (_lock) {
				// The search runs only while the cache is empty; if several exist, an error is
				// logged and the first is kept.
				if (instance == null) {
					T[] objects = FindObjectsOfType<T>();
					if (objects.Length > 1) {
						Debug.LogError("Multiple instances of singleton '" + typeof(T).Name + "'. Make sure there is only once instance of it in the scene.");
						instance = objects.First();
					}
					else if (objects.Length == 0) {
                        throw new ApplicationException("Could not find instance of '" + typeof(T).Name + "' in any loaded scene.");
					}
					else {
						instance = objects.First();
					}
				}
			}
			return instance;
		}
	}
}
