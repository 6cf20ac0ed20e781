/*
 * Stores values by string key, either globally or tied to one GameObject, and reads them back by
 * key.
 */
using UnityEngine;

public interface IPersistenceManager {
	bool TryGetEntry<T>(string key, out T value);
	void RecordEntryGlobal<T>(string key, T value);
	bool TryGetEntryForObject<T>(string key, GameObject gameObject, out T value);
	void RecordEntryForObject<T>(string key, GameObject gameObject, T value);
}
