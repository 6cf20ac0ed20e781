/*
 * Holds a stun for a set duration measured with Time.time. When it expires, the grandparent state
 * pops.
 */
using RSG;
using UnityEngine;

public class DashAttackStunState : AbstractState {
    float duration;
    float startTime;

    public void StartStun(Rigidbody playerRigidbody, float duration) {
        this.duration = duration;
        startTime = Time.time;
    }

    internal void OnUpdate() {
        if (Time.time > startTime + duration)
        {
            this.Parent.Parent.PopState();
        }
    }
}
