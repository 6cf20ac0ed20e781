using UnityEngine;
using RSG;

public class QueenBee : Enemy 
{
	Animator animator;
	Rigidbody rigidbody;
	bool alreadyDead;

	GuiltDecal[] guiltDecals;

	[Dependency]
	public IPromiseTimer PromiseTimer { get; set; }

	void Start()
	{
		base.Start();
		animator = Utils.ExpectComponent<Animator>(gameObject);
		rigidbody = Utils.ExpectComponent<Rigidbody>(gameObject);
		guiltDecals = FindObjectsOfType<GuiltDecal>();  //These are the large decals that appear under the queen.
	}


    //When the queen takes damage change boolean in animator, once she has fallen below half health set the animator to the next phase with a new boolean.
    public override void DealDamage(float damageToDeal, IAttacker attacker)
    {
        Health -= damageToDeal;
        GuiltController.IncreaseGuiltValue(10f);
        animator.SetBool("Hit", true);
        if (Health <= 0f && !alreadyDead)
        {
            animator.SetBool("Dead", true);

            alreadyDead = true;
            rigidbody.constraints = RigidbodyConstraints.FreezeRotation;
            KnockBack(attacker);
            PromiseTimer.WaitFor(1f).Then(() =>
            {
                OnDeath();
            });
        }
        if (Health < StartingHealth / 2f)
        {
            animator.SetBool("Low Health", true);
            KnockBack(attacker);
        }

        for (int i = 0; i < guiltDecals.Length; i++)
        {
            guiltDecals[i].AttemptToSpawn();
        }
    }
}
