/*
 * Times one static ray attack begun by InitiateRayOfStaticAttack. Once UpdateAttack sees the
 * duration has passed, it either re-enters the grandparent's "ray of static" state for a follow-up
 * or pops the grandparent state.
 */
using RSG;
using UnityEngine;

public class RayOfStaticState : AbstractState
{
    private float startingTime;
    private float attackDuration;

    public void InitiateRayOfStaticAttack(float attackDuration, bool frozen)
    {
        this.attackDuration = attackDuration;
        startingTime = Time.time;
    }

    public void UpdateAttack(bool startFollowUpAttack)
    {
        if (Time.time > startingTime + attackDuration)
        {
            if (startFollowUpAttack)
            {
                Parent.Parent.ChangeState("ray of static");
            }
            else
            {
                Parent.Parent.PopState();
            }
        }
    }
}
