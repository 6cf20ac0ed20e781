/*
 * Holds a stun for the duration given to SetUpStun. OnUpdate pops the parent state once that time
 * has passed.
 */
using UnityEngine;
using RSG;

public class StunnedState : AbstractState
{
    private float startingTime;
    private float stunDuration;

    public void SetUpStun(float duration)
    {
        startingTime = Time.time;
        stunDuration = duration;
    }

    public void OnUpdate()
    {
        if(Time.time > startingTime + stunDuration)
        {
            Parent.PopState();
        }
    }
}
