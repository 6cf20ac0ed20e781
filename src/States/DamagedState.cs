/*
 * Plays the reaction to a hit. SetUpNCCinematic starts the camera cinematic and records the start
 * time. Each OnUpdate then shakes the camera with a growing amount, and once the time is up it
 * resets the shake and pops this state.
 */
using RSG;
using UnityEngine;

public class DamagedState : AbstractState {
    [SerializeField]
    private float SCREEN_SHAKE_GOAL = 0.25f;
    private float SCREEN_SHAKE_ACCELERATION = 0.0009f;
    private float currentScreenShakeAmount;

    private float startingTime;
    private float ncCinematicDuration;
    private float knockBackDuration;

    private float hitsLeft;

    public DamagedState() {

    }
    public void SetUpNCCinematic(float duration, int hitsLeft)
    {
        startingTime = Time.time;
        this.ncCinematicDuration = duration;
        this.hitsLeft = hitsLeft;

        CameraController.Instance.ShowDamagedCinematic(duration);
        SpotlightController.SetSpotlightHitsModifier(hitsLeft);

    }
    public void OnUpdate() {
        if (Time.time > startingTime + knockBackDuration + ncCinematicDuration) {
            currentScreenShakeAmount = 0.0f;
            Parent.PopState();
            return;
        }
        // Covers 0.09% of the remaining gap toward the goal each frame, e.g. from 0 toward 0.25
        // the first shake is 0.000225.
        currentScreenShakeAmount = Mathf.Lerp(currentScreenShakeAmount, SCREEN_SHAKE_GOAL, SCREEN_SHAKE_ACCELERATION);
        CameraController.Instance.ScreenShakeOnce(currentScreenShakeAmount);
    }
}
