/*
 * Wind-up phase of a strong attack. StartStrongAttack stops the player and, with mouse and
 * keyboard, turns them toward the mouse position. UpdateStrongAttack pushes
 * StrongAttackAttackingState once the wind-up duration has passed.
 */
using UnityEngine;
using RSG;

public class StrongAttackState : AbstractState
{
    private float windUpDuration;
    private float startTime;

    public void StartStrongAttack(Rigidbody playerRigidbody, float duration, Transform player, Vector3 mousePosition)
    {
        windUpDuration = duration;
        startTime = Time.time;
        playerRigidbody.velocity = Vector3.zero;
        if(InputManager.Instance.CurrentControlScheme == InputManager.ControlScheme.MouseAndKeyboard)
        {
            player.transform.LookAt(mousePosition);
        }
    }

    internal void UpdateStrongAttack()
    {
        if (Time.time > startTime + windUpDuration)
        {
            PushState(typeof(StrongAttackAttackingState).Name);
        }
    }
}
