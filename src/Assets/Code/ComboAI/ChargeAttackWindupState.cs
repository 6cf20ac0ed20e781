/*
 * Holds a windup timer set by StartWindup. Each OnUpdate call keeps the transform facing the
 * player and, once the duration has passed, switches to the sibling ChargeAttackState by its type
 * name.
 */
using RSG;
using UnityEngine;

public class ChargeAttackWindupState : AbstractState
{
    private float windupDuration;
    private float startingTime;

    public void StartWindup(float duration)
    {
        windupDuration = duration;
        startingTime = Time.time;
    }

    public void OnUpdate(Transform swarmerTransform, Player player)
    {
        if (Time.time > startingTime + windupDuration)
        {
            ChangeState(typeof(ChargeAttackState).Name);
        }
        swarmerTransform.LookAt(player.transform.position);
    }
}
