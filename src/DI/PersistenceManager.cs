using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps state in memory for as long as the game runs, so it survives scene switches.
/// Global keys are used as they are; object keys are prefixed with "scene name/object name/".
/// </summary>
[RSG.LazySingleton(typeof(IPersistenceManager))]
public class PersistenceManager : IPersistenceManager {
	Dictionary<string, object> entries = new Dictionary<string, object>();

	public bool TryGetEntry<T>(string key, out T value) {
		object entry;
		if (entries.TryGetValue(key, out entry) && entry is T) {
			value = (T)entry;
			return true;
		}
		value = default(T);
		return false;
	}

	public void RecordEntryGlobal<T>(string key, T value) {
		entries[key] = value;
	}

	public bool TryGetEntryForObject<T>(string key, GameObject gameObject, out T value) {
		return TryGetEntry(ObjectKey(key, gameObject), out value);
	}

	public void RecordEntryForObject<T>(string key, GameObject gameObject, T value) {
		entries[ObjectKey(key, gameObject)] = value;
	}

	string ObjectKey(string key, GameObject gameObject) {
		return gameObject.scene.name + "/" + gameObject.name + "/" + key;
	}
}
