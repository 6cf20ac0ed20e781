/*
 * Runs a timed charge. ChargeAttack records the start time and, unless frozen, pushes the
 * rigidbody once along direction times chargeThrust. UpdateChargeAttack pops the grandparent state
 * once the duration has passed.
 */
using UnityEngine;
using RSG;

public class ChargeAttackState : AbstractState
{
    private float startingTime;
    private float duration;

    public void ChargeAttack(Rigidbody swarmerRigidbody, Vector3 direction, float duration, float chargeThrust, bool frozen)
    {
        startingTime = Time.time;
        this.duration = duration;
        if (!frozen)
        {
            swarmerRigidbody.AddForce(direction * chargeThrust);
        }
    }

    public void UpdateChargeAttack()
    {
        if (Time.time > startingTime + duration)
        {
            Parent.Parent.PopState();
        }
    }
}
