/*
 * Shows the death cinematic for a given time, then pops this state once that time has passed since
 * Die was called.
 */
using RSG;
using UnityEngine;

public class DeadState : AbstractState {
    private float startingTime;
    private float deathDuration;

    public DeadState() {

    }

    public void Die(float duration) {
        startingTime = Time.time;
        deathDuration = duration;
        CameraController.Instance.ShowDeathCinematic(duration);

    }

    public void OnUpdate() {
        if (Time.time > startingTime + deathDuration) {
            Parent.PopState();
        }
    }

}
