/*
 * Describes one enemy spawn by a resource name and a spawn-point name. Spawning loads that prefab
 * from Resources, creates it at the spawn point's position and rotation, and returns its Enemy
 * component.
 */
using System;
using UnityEngine;

public class EnemySpawnEvent {
    public string EnemyType { get; set; }
    public string SpawnPoint { get; set; }

    private Transform spawnPointTransform;
    private Transform SpawnPointTransform {
        get {
            // The lookup runs on first use and is then cached. If it fails, the error is rethrown
            // with the spawn point's name, and nothing is cached.
            if(spawnPointTransform == null) {
                try {
                    spawnPointTransform = Utils.ExpectComponentInLoadedScenes<SpawnPoint>(SpawnPoint).transform;
                }
                catch(ApplicationException e) {
                    throw new ApplicationException($"Could not find spawn point \"{SpawnPoint}\"", e);
                }
            }

            return spawnPointTransform;
        }
    }

    public Enemy SpawnEnemy() {
        var prefab = Resources.Load(EnemyType);
        if(prefab == null) {
            throw new ApplicationException($"Could not find enemy type \"{EnemyType}\"");
        }
        var spawnedEnemy = (GameObject)UnityEngine.Object.Instantiate(prefab, SpawnPointTransform.position, SpawnPointTransform.rotation);
        return spawnedEnemy.GetComponent<Enemy>();
    }
}
