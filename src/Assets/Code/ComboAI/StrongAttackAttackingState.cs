/*
 * Runs the strike phase of a strong attack as a state. StartAttack stores the attack's settings
 * and pushes the player forward. CheckTimeout, called repeatedly, sweeps for targets and ends the
 * state once the duration has passed: a hit pops two levels of states, and a miss hands over to
 * StrongAttackMicrostunState.
 */
using RSG;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class StrongAttackAttackingState : AbstractState
{
    private float duration;
    private float startTime;
    private int damageDealt;
    private Transform playerTransform;
    private float hitDistance;
    private float attackAngleDegrees;
    private bool hitEnemy;
    /// <summary>
    /// Targets already damaged by this attack. StartAttack replaces the set, so each attack can hit
    /// a given target only once.
    /// </summary>
    private HashSet<IHittable> alreadyHit;
    private float movementThrust;

    public void StartAttack(float duration, float hitDistance, float angleDegrees, int damage, Rigidbody playerRigidbody, Transform player, float thrust)
    {
        this.duration = duration;
        startTime = Time.time;
        playerTransform = player;
        this.hitDistance = hitDistance;
        damageDealt = damage;
        attackAngleDegrees = angleDegrees;
        alreadyHit = new HashSet<IHittable>();
        movementThrust = thrust;
        hitEnemy = false;
        playerRigidbody.AddForce(playerTransform.forward * movementThrust);
    }

    private void PerformStrongAttack()
    {
        var enemiesInRange = Physics.OverlapSphere(playerTransform.position, hitDistance).
            Where(collider => collider.GetComponent<IHittable>() != null).
            Where(enemy =>
            {
                Vector3 playerToEnemy = enemy.transform.position - playerTransform.position;
                // Keeps targets within attackAngleDegrees of the facing direction on either side,
                // so a value of 60 gives a 120 degree wedge.
                return Vector3.Angle(playerTransform.forward, Vector3.Normalize(playerToEnemy)) <= attackAngleDegrees;
                }).
            Select(collider => collider.GetComponent<IHittable>()).
            Where(hittable => !alreadyHit.Contains(hittable));
        foreach (var enemy in enemiesInRange)
        {
            enemy.DealDamage(damageDealt, Utils.ExpectComponent<Player>(playerTransform.gameObject));
            hitEnemy = true;
            alreadyHit.Add(enemy);
        }
    }

    public void CheckTimeout()
    {
        if (Time.time > startTime + duration)
        {
            Parent.PopState();
            if (hitEnemy)
            {
                Parent.Parent.PopState();
            }
            else
            {
                Parent.PushState(typeof(StrongAttackMicrostunState).Name);

            }
        }
        // The sweep runs on every call, including the one that pops the state.
        PerformStrongAttack();
    }
}
