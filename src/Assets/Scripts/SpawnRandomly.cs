/*
 * Spawns enemyToSpawn by chance at this object's position and rotation, rolling each time a timer
 * reaches spawnInterval. It also draws an editor icon at the same spot.
 */
using UnityEngine;

public class SpawnRandomly : MonoBehaviour {
    public GameObject enemyToSpawn;

    private float timeSinceLastSpawn;
    public float defaultChanceToSpawn = .6f;
    [SerializeField] private float spawnInterval = 10f;

    // Use this for initialization
    void Start() {
        // Starting at the interval makes the first frame roll at once.
        timeSinceLastSpawn = spawnInterval;
    }

    // Update is called once per frame
    void Update() {
        timeSinceLastSpawn += UnityEngine.Time.deltaTime;
        if(timeSinceLastSpawn >= spawnInterval) {
            if(UnityEngine.Random.value < defaultChanceToSpawn) {
                Instantiate(enemyToSpawn, this.transform.position, this.transform.rotation);
                timeSinceLastSpawn = 0;
            }
            else {
                // A failed roll pulls the timer back by up to 3 seconds before the next roll. For
                // example, 10 drops to 8.5 on a roll of 0.5. Only a success resets it to 0.
                timeSinceLastSpawn -= UnityEngine.Random.value * 3;
            }
        }
    }

    private
    void
    OnDrawGizmos() {
        Gizmos.DrawIcon(this.transform.position, "bee.png", true);
    }
}
