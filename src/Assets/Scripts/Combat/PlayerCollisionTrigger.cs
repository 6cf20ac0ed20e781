/*
 * Makes its collider a trigger and keeps a flag for whether a Player is inside it, which callers
 * read through IsPlayerInsideTrigger.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class PlayerCollisionTrigger : MonoBehaviour {
    CollisionEnterWaveTrigger combatWaveTrigger;

    bool playerEnteredTriggerArea;

    void Awake() {
        // This is set in Awake so that OnTriggerEnter and OnTriggerExit fire even when the
        // collider was not set up as a trigger.
        GetComponent<Collider>().isTrigger = true;
    }

    public bool IsPlayerInsideTrigger() {
        return playerEnteredTriggerArea;
    }

    private
    void
    OnTriggerEnter(Collider other) {
        var playerCharacter = other.GetComponent<Player>();

        if(playerCharacter != null) {
            playerEnteredTriggerArea = true;
        }
    }

    private
    void
    OnTriggerExit(Collider other) {
        var playerCharacter = other.GetComponent<Player>();

        if(playerCharacter != null) {
            playerEnteredTriggerArea = false;
        }
    }

    private
    void
    OnDrawGizmos() {
        Gizmos.DrawIcon(this.transform.position, "fist.png", true);
    }
}
