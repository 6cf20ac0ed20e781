using UnityEngine;
using RSG;

/// <summary>
/// Melee enemy that chases the player and lunges with a physics charge. Its states are nested the
/// same way as the sniper's.
/// </summary>
public class Swarmer : Enemy 
{
	[SerializeField]
	private float attackPursueThreshold = 3.0f;
	[SerializeField]
	private float maxDistPursue = 7.5f;
	[SerializeField]
	private float attackWindupDuration = 0.5f;
	[SerializeField]
	private float chargeDuration = 0.3f;
	[SerializeField]
	private float chargeThrust = 1000.0f;
	[SerializeField]
	private float minDistAttack;
	[SerializeField]
	private float screenKickDistance = 1.5f;
	[SerializeField]
	private float durationToDestruction = 3.0f;
	[SerializeField]
	private float attackHitForce = 5000.0f;
	[SerializeField]
	private int chargeDamage = 10;

	private AudioSource[] swarmerAudioSources;
	private AudioSource swarmerAudioSource;
	private AudioSource swarmerSFXAudioSource;
	public AudioClip[] attackSounds;
	public AudioClip[] deathSounds;
	public AudioClip[] hitImpactSounds;
	private IState rootState;
	private NavMeshAgent agent;
	private Transform target;
	private Rigidbody swarmerRigidbody;

	private Animator animator;
	private Collider swarmerCollider;
	private Player player;

	[Dependency]
	public IPlayerManager PlayerManager { get; set; }


	void Start()
	{
		base.Start();
		player = PlayerManager.Player;
		agent = Utils.ExpectComponent<NavMeshAgent>(gameObject);
		swarmerRigidbody = Utils.ExpectComponent<Rigidbody>(gameObject);
		animator = Utils.ExpectComponent<Animator>(gameObject);
		target = player.transform;
		swarmerAudioSources = GetComponents<AudioSource>();
		// Needs at least two AudioSource components. The first plays attack and death clips, and
		// the second plays impact effects.
		swarmerAudioSource = swarmerAudioSources[0];
		swarmerSFXAudioSource = swarmerAudioSources[1];

		swarmerCollider = Utils.ExpectComponentInChildren<Collider>(gameObject);

		SetUpBehaviour();
	}

	private void SetUpBehaviour()
	{
		rootState = new StateMachineBuilder()
			.State("idle")
				.Enter((state) =>
				{//Top behaviour state, this will always be running and is the navigation for evaluating behaviour conditions
					agent.Stop();
				})
				.Condition(() => IsDead(), (state) =>
				{
					state.Parent.ChangeState("dead");
					//no need to add deathstate here because the fluent state machine already knows about it
				})
				.Condition(() => IsTargetInRange(attackPursueThreshold, maxDistPursue) && !Frozen,
					(state) =>
					{
						state.PushState("pursue");
						//Switch to a pursuit/follow state
					})
			.State("pursue")
				.Enter((state) =>
				{//Pursue player when within attack range
					agent.Resume();
				})
				.Update((state, deltaTime) =>
				{
					animator.SetBool("Hover", true);

					if(Frozen)
					{
						// state.Parent is "idle", which owns "frozen".
						state.Parent.ChangeState("frozen");
						return;
					}


					if(IsTargetInRange(0.0f, maxDistPursue))
					{
						agent.destination = target.position;
					}
					else
					{
						// Beyond maxDistPursue it heads back to its starting position and hands
						// control back to idle.
						agent.destination = StartingPosition;
						state.Parent.PopState();
					}

				})
				.Condition(() => IsDead(), (state) =>
				{
					state.Parent.Parent.ChangeState("dead");
				})
				.Condition(() => IsTargetAttackable(),
					(state) =>
					{
						state.PushState("charge attack");
					})

				.Exit((state) =>
				{
					animator.SetBool("Hover", false);
				})
				.State<ChargeAttackWindupState>("charge attack")
					.Enter((state) =>
					{
						animator.SetBool("Attack", true);
						agent.Stop();
						swarmerRigidbody.velocity = Vector3.zero;
						// Forces only move a non-kinematic body, so the charge needs this. The
						// exit makes it kinematic again so the agent can move it.
						swarmerRigidbody.isKinematic = false;
						state.StartWindup(attackWindupDuration);
					})
					.Update((state, deltaTime) =>
					{
						state.OnUpdate(transform, player);
					})
					.Exit((state) =>
					{
						agent.Resume();
						swarmerRigidbody.isKinematic = true;
					})
					.Condition(() => Frozen,
						(state) =>
						{
							state.Parent.Parent.ChangeState("frozen");
						})
					.Condition(() => IsDead(), (state) =>
					{
						// "dead" sits under the root, so it is changed there directly from this
						// depth.
						rootState.ChangeState("dead");
					})
					.State<ChargeAttackState>()
						.Enter((state) =>
						{
							//Swarmer charges towards the player by applying a forward force
							state.ChargeAttack(swarmerRigidbody, transform.forward, chargeDuration, chargeThrust, Frozen);
							swarmerAudioSource.pitch = Random.Range(0.7f, 1.2f);
							swarmerAudioSource.clip = attackSounds[Random.Range(0, attackSounds.Length)];
							swarmerAudioSource.Play();
						})
						.Event<PlayerHitEventArgs>("hit-player", (state, eventArgs) =>
						{
							// Only the charge state defines a "hit-player" handler, so contact
							// damage is tied to the charge.
							eventArgs.Player.TakeHit(gameObject, chargeDamage, attackHitForce);
							//Player takes damage 
						})
						.Update((state, deltaTime) =>
						{
							state.UpdateChargeAttack();
						})
						.Condition(() => Frozen,
							(state) =>
							{
								// Three hops up from the charge reach "idle", which owns "frozen".
								state.Parent.Parent.Parent.ChangeState("frozen");
							})
						.Condition(() => IsDead(), (state) =>
						{
							rootState.ChangeState("dead");
						})
						.Exit((state) =>
						{
							animator.SetBool("Attack", false);
						})
					.End ()
				.End ()
			.End ()
			.State ("frozen")
				.Enter ((state) => 
				{ //Transition into the frozen state and stop moving
					agent.Stop();
					swarmerRigidbody.velocity = Vector3.zero;
				})
				.Condition (() => !Frozen, 
					(state) => 
					{
						// Triggers to fresh evaluation from "idle" state
						state.Parent.PopState();
					})
				.Exit((state) => { //Once the enemy is unfrozen, pursue again
					agent.Resume();
				})
			.End ()
			.End ()
			.State<DeathState>("dead")
				.Enter((state) => 
				{
					animator.SetBool("Dead", true);
					if (dropOrbOfHoney)
					{
						SpawnOrbOfHoney();
					}
					//The enemy has been killed
					//State will override any previous state that is currently running (empties stack)
					swarmerAudioSource.pitch = deathSoundInitialPitch + CalculateAdditionToHitImpactPitch();
					// Volume stays at 0.2 on this source from here on.
					swarmerAudioSource.volume = 0.2f;
					// Requires at least one clip. Random.Range with ints never returns the array
					// length.
					swarmerAudioSource.clip = deathSounds[Random.Range(0, deathSounds.Length)];
					swarmerAudioSource.Play();

					swarmerSFXAudioSource.pitch = Random.Range(0.7f, 1.2f);
					swarmerSFXAudioSource.clip = hitImpactSounds [Random.Range (0, hitImpactSounds.Length)];
					swarmerSFXAudioSource.Play ();

					OnDeath();
					agent.Stop();
					swarmerCollider.enabled = false;
					//The forward vector will point in the *same* direction as the vector between the enemy and the camera, we use this to determine
					//the direction that the camera should be kicked.


                    Vector3 forwardVector = transform.position - player.transform.position;
					CameraController.Instance.ScreenKick(forwardVector, screenKickDistance);
					state.StartDeathSequence(durationToDestruction);

				})
				.Update((state, deltaTime) => 
				{
					state.OnUpdate();
				})
				.Exit((state) => {
					Destroy(gameObject);
					//Destroy enemy because no more behaviour to evaluate
				})
			.End()
			.Build();

		rootState.ChangeState("idle");
	}

	private bool IsTargetInRange(float lowerRange, float higherRange)
	{
		//Returns true if the player (target) is between the lower and higher range, false if otherwise
		return ((Vector3.Distance(transform.position, target.position) >= lowerRange) & (Vector3.Distance(transform.position, target.position) <= higherRange));
	}

	private bool IsTargetAttackable()
	{
		//Checks for an object in the line of sight of the swarmer, if it is the target, returns TRUE, else FALSE

		RaycastHit[] hits = Physics.RaycastAll(transform.position, transform.forward, attackPursueThreshold);
		foreach(RaycastHit hit in hits)
		{
			if(hit.transform == target)
			{
				return true;
			}
		}
		return false;
	}

	void Update()
	{
		//Update the state machine
		rootState.Update(Time.deltaTime);
	}

	void OnCollisionEnter(Collision collision)
	{
		//Check if the swarmer has collided with the player
		Player player = collision.gameObject.GetComponent<Player>();
		if(player != null)
		{
			//Notify the state machine that the player has been hit
			PlayerHitEventArgs eventArgs = new PlayerHitEventArgs();
			eventArgs.Player = player;
			// The event goes through the root, so whichever state is active decides what it does.
			rootState.TriggerEvent("hit-player", eventArgs);

		}
	}

   /// <summary>
   /// Carries the hit player from OnCollisionEnter to the charge state's event handler.
   /// </summary>
   private class PlayerHitEventArgs : System.EventArgs
	{
		public Player Player { get; set; }

	}

}
