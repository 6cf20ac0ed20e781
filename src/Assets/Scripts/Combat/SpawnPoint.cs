/*
 * Marks an enemy spawn location with an icon in the editor.
 */
using UnityEngine;

class SpawnPoint : MonoBehaviour {
    private
    void
    OnDrawGizmos() {
        Gizmos.DrawIcon(this.transform.position, "bee.png", true);
    }
}
