/*
 * Holds a pause before the dash. StartWindup sets its length and turns mouse-and-keyboard players
 * toward the click position. UpdateWindup pushes DashAttackState once that time has passed.
 */
using UnityEngine;
using RSG;

public class DashAttackWindupState : AbstractState {
	float startTime;
	float duration;

	public void StartWindup(float startingTime, float windupDuration, float currentDashComboDuration, Vector3 clickPosition, Rigidbody playerRigidbody) {
		startTime = startingTime;
		// Any positive combo time sets the length to zero, so the next UpdateWindup pushes the
		// dash at once.
		if (currentDashComboDuration <= 0.0f) {
			duration = windupDuration;
		} else {
			duration = 0.0f;
		}

		if (InputManager.Instance.CurrentControlScheme == InputManager.ControlScheme.MouseAndKeyboard) {
			playerRigidbody.MoveRotation(Quaternion.LookRotation((clickPosition - playerRigidbody.transform.position).normalized));
		}
	}

	public void UpdateWindup() {
		if (Time.time > startTime + duration) {
			PushState(typeof(DashAttackState).Name);
		}
	}
}
