/*
 * Counts down a death delay started by StartDeathSequence. OnUpdate pops the parent state once
 * Time.time exceeds the start time plus that duration.
 */
using RSG;
using UnityEngine;

public class DeathState : AbstractState
{
    private float startingTime;
    private float duration;

    public void StartDeathSequence(float durationToDestruction)
    {
        startingTime = Time.time;
        duration = durationToDestruction;
    }

    public void OnUpdate()
    {
        if (Time.time > startingTime + duration)
        {
            Parent.PopState();
        }
    }
}
