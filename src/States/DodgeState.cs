/*
 * Records when a dodge or broken-leg knock-down starts and how long it lasts, and applies one
 * force to the rigidbody along a direction.
 */
using System.Collections;
using RSG;
using UnityEngine;

public class DodgeState : AbstractState {
    public IEnumerator staggerCoroutine;

    public float StartingTime { get; private set; }
    public float Duration { get; private set; }

    public void StartDodge(Rigidbody playerRigidbody, Vector3 direction, float duration, float dodgeThrust) {
        StartingTime = Time.time;
        this.Duration = duration;
        // The force is applied once per call, scaled by the thrust. The direction's length also
        // scales it.
        playerRigidbody.AddForce(direction * dodgeThrust);
    }

    public void BrokenLegKnockDown(Rigidbody playerRigidbody, Vector3 direction, float knockDownDuration, float knockDownForce) {
        StartingTime = Time.time;
        this.Duration = knockDownDuration;
        playerRigidbody.AddForce(direction * knockDownForce);
    }

}
