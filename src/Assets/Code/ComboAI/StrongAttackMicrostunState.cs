/*
 * Briefly stuns the player. StartStun zeroes the player rigidbody's velocity and starts a timer,
 * and OnUpdate pops the grandparent state once the timer expires.
 */
using UnityEngine;
using RSG;

public class StrongAttackMicrostunState : AbstractState
{
    private float duration;
    private float startTime;

    public void StartStun(Rigidbody playerRigidbody, float duration)
    {
        this.duration = duration;
        startTime = Time.time;
        playerRigidbody.velocity = Vector3.zero;
    }

    internal void OnUpdate()
    {
        if (Time.time > startTime + duration)
        {
            Parent.Parent.PopState();
        }
    }
}
