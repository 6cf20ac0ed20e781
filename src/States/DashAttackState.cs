/*
 * Runs the movement phase of a dash attack on the player's rigidbody. StartDash picks a direction,
 * preferring a nearby IHittable within the aim-assist angle of the aim direction, and returns that
 * target or null. UpdateDashAttackAttack is then called repeatedly with whether a target was hit.
 * It adds force toward the target, or along the fixed direction, until a hit or a timeout. A
 * timeout without a hit leads into DashAttackStunState.
 */
using RSG;
using UnityEngine;

public class DashAttackState : AbstractState {
    float startingTime;
    float velocity;
    Rigidbody player;
    Vector3 dashDirection;
    float duration;

    GameObject targetObject;

    public GameObject StartDash(Rigidbody playerRigidbody, float duration, float dashVelocity, float maxDashDistance, float maxDashAimAssistAngle, Vector3 mousePosition) {
        startingTime = Time.time;
        velocity = dashVelocity;
        player = playerRigidbody;
        // Cleared so that a target from a previous dash is not reused when none is found now.
        targetObject = null;
        this.duration = duration;

        TryFindingTargetObject(
            mousePosition, 
            maxDashDistance, 
            maxDashAimAssistAngle);

        // With a target, the direction points straight at it and the player's rotation is left
        // alone.
        if (targetObject != null) {
            dashDirection = GetDirectionToTarget();
            return targetObject;
        }


        // Without a target, mouse-and-keyboard players are turned toward the cursor first; the
        // dash then goes along player.transform.forward.
        if (InputManager.Instance.CurrentControlScheme == InputManager.ControlScheme.MouseAndKeyboard) {
            Quaternion lookRotation = Quaternion.LookRotation((mousePosition - player.transform.position).normalized, player.transform.up);
            player.rotation = lookRotation;
        }

        dashDirection = player.transform.forward;
        return null;
    }

    private Vector3 GetDirectionToTarget() {
        return (targetObject.transform.position - player.transform.position).normalized;
    }

    private void TryFindingTargetObject(Vector3 mousePosition, float maxDistance, float maxAimAssistAngle)
    {
        // Candidates are colliders with an IHittable component within maxDistance of the player.
        Collider[] hitColliders = Physics.OverlapSphere(player.transform.position, maxDistance);

        foreach (Collider collider in hitColliders) {
            var hittable = collider.GetComponent<IHittable>();
            if (hittable != null) {

                var distanceFromPlayerToEnemy = collider.transform.position - player.transform.position;
                Vector3 relevantMousePosition;

                // The aim direction runs from the player to the cursor for mouse and keyboard, and
                // is the player's forward for other schemes.
                if (InputManager.Instance.CurrentControlScheme == InputManager.ControlScheme.MouseAndKeyboard) {
                    relevantMousePosition = mousePosition - player.transform.position;
                } else {
                    relevantMousePosition = player.transform.forward;
                }
                var angleBetweenMouseAndEnemy = Vector3.Angle(relevantMousePosition, Vector3.Normalize(distanceFromPlayerToEnemy));

                // The first candidate only has to be inside the angle; later ones must also be
                // closer to the mouse position than the current target. E.g. with a 30 degree
                // limit, an enemy at 20 degrees and 2 units from the cursor replaces one that is 5
                // units away.
                if (targetObject == null) {
                    if (angleBetweenMouseAndEnemy < maxAimAssistAngle) {
                        targetObject = collider.gameObject;
                    }
                } else {
                    var distanceFromPlayerToClosestEnemy = targetObject.transform.position - player.transform.position;
                    var angleBetweenPlayerAndClosestEnemy = Vector3.Angle(player.transform.forward, Vector3.Normalize(distanceFromPlayerToClosestEnemy));

                    var distanceFromMouseToEnemy = Vector3.Distance(mousePosition, collider.transform.position);
                    var distanceFromMouseToTarget = Vector3.Distance(mousePosition, targetObject.transform.position);
                    if (angleBetweenMouseAndEnemy < maxAimAssistAngle && distanceFromMouseToEnemy < distanceFromMouseToTarget) {
                        targetObject = collider.gameObject;
                    }
                }


            }

        }

    }

    internal void UpdateDashAttackAttack(bool targetHit) {
        // On timeout, movement stops and this state is popped; with no hit, DashAttackStunState is
        // pushed in its place.
        if (Time.time - startingTime > duration) {
            Parent.PopState();
            player.velocity = Vector3.zero;
            // - Move to a stunned state
            if (!targetHit)
                Parent.PushState(typeof(DashAttackStunState).Name);

            return;
        }

        if (targetHit == true) {
            player.velocity = Vector3.zero;
            // A hit pops the state of the parent machine instead, which ends the whole dash attack
            // at once.
            Parent.Parent.PopState();
            return;
        }
        // Recomputed on every call so that the dash follows a target that moves.
        if ((targetObject != null)) {
            dashDirection = GetDirectionToTarget();
        }


        // Force is added on every call, so speed builds up over the dash rather than being set
        // once.
        player.AddForce(dashDirection * velocity);
    }
}
