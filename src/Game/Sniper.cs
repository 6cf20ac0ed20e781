using UnityEngine;
using RSG;

/// <summary>
/// Enemy that keeps between minAttackRange and maxAttackRange, winds up, then fires the ray of
/// static. The state machine nests "movement" and "frozen" under "idle", and puts "dead" directly
/// under the root.
/// </summary>
public class Sniper : Enemy
{
	[SerializeField]
	[Header("Attack Settings")]
	private float minAttackRange = 12.0f;
	[SerializeField]
	private float maxAttackRange = 17.5f;
	[SerializeField]
	private float initialAttackWindupDuration = 2.5f;
	[SerializeField]
	private float followUpAttackWindupDuration = 1.2f;
	[SerializeField]
	[Header("Ray of Static Settings")]
	private float rayOfStaticDelay = 0.1f;
	[SerializeField]
	private float rayOfStaticDuration = 0.4f;
	[SerializeField]
	private float maxLightIntensity = 0.5f;
	[SerializeField]
	[Tooltip("The base interpolation value that is divided by the wind up time of the sniper. It is recommended that this value stays at 1.0f")]
	private float baseIntensityInterpolation = 1.0f;
	[SerializeField]
	[Header("Other behaviour Settings")]
	private float knockBackForce = 5000.0f;
	[SerializeField]
	private float fleeSpeed = 5.0f;
	[SerializeField]
	private float screenKickDistance = 1.5f;
	[SerializeField]
	private float durationToDestruction = 3.0f;

	private IState rootState;
	private NavMeshAgent agent;
	private Animator animator;
	private Transform target;
	private Rigidbody sniperRigidbody;
	private RayOfStatic rayOfStatic;
	private Collider sniperCollider;
	private int navMeshArea;
	private bool initialAttack;

	private ParticleSystem lensFlare;
	private Light lensFlareLight;
	private float lightIntensifySpeed;

	public Vector3 startPosition;

	[Dependency]
	public IPlayerManager PlayerManager { get; set; }

	[Header("Audio")]
	public AudioClip[] deathSounds;
	public AudioClip[] hitImpactSounds;
	public AudioClip rayOfStaticSound;
	public AudioClip shotChargingSound;
	public AudioClip shotIndicatorSound;
	private AudioSource[] sniperAudioSources;
	private AudioSource sniperAudioSource;
	private AudioSource sniperSFXAudioSource;

	private Player player;

	void Start()
	{
		base.Start();
		player = PlayerManager.Player;
		agent = Utils.ExpectComponent<NavMeshAgent>(gameObject);
		target = player.transform;
		sniperRigidbody = Utils.ExpectComponent<Rigidbody>(gameObject);
		animator = Utils.ExpectComponent<Animator>(gameObject);
		sniperAudioSources = gameObject.GetComponents<AudioSource>();
		// Needs at least two AudioSource components. The first plays charge, ray and death clips,
		// and the second plays impact effects, so their order on the object matters.
		sniperAudioSource = sniperAudioSources[0];
		sniperSFXAudioSource = sniperAudioSources[1];
		rayOfStatic = Utils.ExpectComponentInChildren<RayOfStatic>(gameObject);
		sniperCollider = Utils.ExpectComponent<Collider>(gameObject);
		// The area index is turned into a bit mask in FleeFromPlayer, so fleeing only picks points
		// on this area.
		navMeshArea = NavMesh.GetAreaFromName("Walkable");
		startPosition = transform.position;


		lensFlare = Utils.ExpectComponentInChildren<ParticleSystem>(gameObject, "SniperLensFlare");
		lensFlareLight = Utils.ExpectComponentInChildren<Light>(gameObject);
		
		SetUpBehaviour();
	}

	void Update()
	{
		//Update the state machine
		rootState.Update(Time.deltaTime);
	}

	private void SetUpBehaviour()
	{
		rootState = new StateMachineBuilder()
			.State("idle")
				.Enter((state) =>
				{ //Enter state: Stop the NavMeshAgent and do nothing
					agent.Stop();
				})
				.Update((state, deltaTime) => 
				{
					transform.LookAt(target);
				})
				.Condition(() => IsDead(), 
					(state) =>
					{ //Big "IF" on top level to check IF the enemy is DEAD then transition to this state
						state.Parent.ChangeState("dead");
					})
				.Condition(() => !IsSniperInAttackRange() && !Frozen, 
					(state) =>
					{ //If the enemy is not in attack range and not FROZEN then PUSH the "movement" state (to the top of the stack, State-stack)
						state.PushState("movement");
					})
			.State("movement")
				.Enter((state) =>
				{ //Enter state "movement": Resume the NavMeshAgent's movement
					agent.Resume();
				})
				.Update((state, deltaTime) =>
				{
					// This is set on every movement tick, so any attack begun after repositioning
					// uses the longer initial wind-up. The exit of the ray of static clears it, so
					// back-to-back attacks use the follow-up wind-up.
					initialAttack = true;
					if(Frozen)
					{
						state.Parent.ChangeState("frozen");
						return;
					}
					
					// Between the two ranges no new destination is set, and the agent keeps
					// whatever it last had.
					if(CheckDistanceToPlayer() >= maxAttackRange)
					{
						agent.destination = target.position;
					}

					if(CheckDistanceToPlayer() <= minAttackRange) 
					{
						FleeFromPlayer();
					}
				})
				.Condition(() => IsDead(), 
					(state) =>
					{ //If the enemy has died during pursuit, the dead state is triggered
						// movement.Parent is "idle" and its Parent is the root, which owns "dead".
						// Each Parent hop climbs one nesting level, so the hop count must match
						// the state's depth.
						state.Parent.Parent.ChangeState("dead");
					})
				.Condition(() => IsSniperInAttackRange() && !Frozen, 
					(state) =>
					{ //If the enemy is in attack range and not FROZEN then PUSH the "ray of static attack state" (to the top of the stack, State-stack)
						state.PushState("ray of static");
					})
				.State<RayOfStaticWindUpState>("ray of static")
					.Enter((state) => { //Set up the ray of static wind up and begin the wind up
						// Reset so every wind-up ramps the light up from zero.
						lightIntensifySpeed = 0;

						sniperAudioSource.clip = shotChargingSound;
						sniperAudioSource.Play();

						animator.SetBool("Charge", true);
						agent.Stop();
						sniperRigidbody.velocity = Vector3.zero;
						if(initialAttack)
						{
							state.StartWindup(initialAttackWindupDuration, rayOfStaticDelay);
						}
						else
						{
							state.StartWindup(followUpAttackWindupDuration, rayOfStaticDelay);
						}
						
					})
					.Update((state, deltaTime) =>
					{ //With the ray of static wind up onUpdate method being called and constantly checking for whether the enemy is being aimed at
						state.OnUpdate(transform, player, sniperAudioSource, shotIndicatorSound, animator, lensFlare);

						if (initialAttack)
						{
							// The ramp reaches baseIntensityInterpolation when the wind-up ends.
							// For example, 1.0 / 2.5 = 0.4 per second reaches 1.0 after 2.5 s,
							// giving the full 0.5 intensity. Mathf.Lerp clamps t, so later ticks
							// stay at the maximum.
							lightIntensifySpeed += baseIntensityInterpolation / initialAttackWindupDuration * Time.deltaTime;
						}
						else
						{
							lightIntensifySpeed += baseIntensityInterpolation / followUpAttackWindupDuration * Time.deltaTime;
						}

						lensFlareLight.intensity = Mathf.Lerp(0, maxLightIntensity, lightIntensifySpeed);

					})
					.Condition(() => Frozen,
						(state) => {
							// Two hops from the wind-up state reach "idle", which owns "frozen".
							state.Parent.Parent.ChangeState("frozen");
						})
					.Condition(() => IsDead(), 
						(state) =>
						{ //If the enemy dies during the wind up, trigger the dead state
							rootState.ChangeState("dead");
						})
					.State<RayOfStaticState>()
						.Enter((state) => 
						{ //Set up the ray of static State, show the ray of static light and begin the ray of static attack
							animator.SetBool("Charge", false);
							animator.SetBool("Flash", true);
							animator.SetBool("Zap", true);
							rayOfStatic.Show();

							sniperAudioSource.clip = rayOfStaticSound;
							sniperAudioSource.Play();

							// The attack is not started at all if the sniper is already frozen on
							// entry.
							if (!Frozen)
							{
								state.InitiateRayOfStaticAttack(rayOfStaticDuration, Frozen);
							}
						})
						.Update((state, deltaTime) => 
						{ //While the ray of static attack is not complete, continue to evaluate whether or not the player is being hit
							// Hits only count while the player is inside the attack range and the
							// sniper is not frozen.
							state.UpdateAttack(IsSniperInAttackRange() && !Frozen);
						})
						.Condition(() => Frozen, 
							(state) =>
							{ //FROZEN check, if the enemy is FROZEN, it will change to the frozen state
								// Three hops up from the attack reach "idle", which owns "frozen".
								state.Parent.Parent.Parent.ChangeState("frozen");
							})
						.Condition(() => IsDead(), 
							(state) =>
							{ //If the enemy is dead during the ray of static attack state, trigger the dead state
								rootState.ChangeState("dead");
							})
						.Exit((state) => { 
							animator.SetBool("Flash", false);
							animator.SetBool("Zap", false);
							agent.Resume();
							initialAttack = false; //The Ray of Static atatck state is finished and the enemy can start its "movement" state again
							rayOfStatic.Hide();

							// Clears the wind-up glow however the attack ends, including by
							// freezing.
							lensFlareLight.intensity = 0;
						})
						.End ()
					.End ()
				.End()
			.State ("frozen")
				.Enter ((state) => 
				{ //Enter "frozen" state, make the enemy stop moving
					agent.Stop();
					sniperRigidbody.velocity = Vector3.zero;
				})
				.Condition (() => !Frozen, 
					(state) => 
					{ //Triggers to "steady state" again, removing the ST-state and taking the top state again
						// Popping "frozen" off idle's stack returns control to idle, which
						// re-evaluates its conditions.
						state.Parent.PopState();
					})
				.Exit((state) => { //Once unfrozen, resume movement
					agent.Resume();
				}) 
			.End ()
			.End()
			.State<DeathState>("dead")
				.Enter((state) =>
				{ //Enter dead state: show the dying animation and begin the death sequence
					animator.SetBool("Dead", true);
					if (dropOrbOfHoney)
					{
						SpawnOrbOfHoney();
					}

					lensFlareLight.intensity = 0;
					
					sniperAudioSource.pitch = deathSoundInitialPitch + CalculateAdditionToHitImpactPitch();
					// Random.Range with ints excludes the upper bound, so any clip can be picked.
					// The array must hold at least one clip.
					sniperAudioSource.clip = deathSounds[Random.Range(0, deathSounds.Length)];
					sniperAudioSource.Play();

					sniperSFXAudioSource.pitch = Random.Range(0.7f, 1.5f);
					sniperSFXAudioSource.volume = 0.3f;
					sniperSFXAudioSource.clip = hitImpactSounds[Random.Range(0, hitImpactSounds.Length)];
					sniperSFXAudioSource.Play ();

					// Runs before the collider is disabled. It also makes the body non-kinematic
					// so the force takes effect.
					KnockBackOnDeath();
					OnDeath();
					agent.Stop();
					sniperCollider.enabled = false;

					//The forward vector will point in the *same* direction as the vector between the enemy and the camera, we use this to determine
					//the direction that the camera should be kicked.

					Vector3 forwardVector = transform.position - player.transform.position;
					CameraController.Instance.ScreenKick(forwardVector, screenKickDistance);
					state.StartDeathSequence(durationToDestruction);
				})
				.Update((state, deltaTime) => 
				{ //Constantly update, checking whether it is time to destroy the enemy
					state.OnUpdate();
				})
				.Exit((state) => {
					// The object is destroyed only when the dead state is left.
					Destroy(gameObject);
					//Destroy enemy because no more behaviour to evaluate
				})
			.End ()
			.Build();

		// The machine does nothing until a state is entered, so idle is entered explicitly.
		rootState.ChangeState ("idle");
	}

	bool IsSniperInAttackRange()
	{
		//returns whether the sniper is within its attack range
		return (Vector3.Distance(transform.position, target.position) >= minAttackRange) && (Vector3.Distance(transform.position, target.position) <= maxAttackRange);
	}

	void FleeFromPlayer()
	{
		// Face directly away from the player, so forward points away from it.
		transform.rotation = Quaternion.LookRotation(transform.position - target.position);

		// With fleeSpeed 5 this tries a point 5 units straight away from the player.
		Vector3 positionToTry = transform.position + (transform.forward * fleeSpeed);
		
		NavMeshHit hit;
		
		// Snaps to the nearest walkable point within 5 units. If none is found, the previous
		// destination is kept.
		if (NavMesh.SamplePosition(positionToTry, out hit, 5.0f, 1 << navMeshArea))
		{
			agent.SetDestination(hit.position);
		}
	}

	float CheckDistanceToPlayer()
	{
		return Vector3.Distance(transform.position, target.position);
	}

	void KnockBackOnDeath()
	{
		sniperRigidbody.isKinematic = false;
		Vector3 forceDirection = player.gameObject.transform.position - gameObject.transform.position;
		// Flattening before normalising keeps the full force horizontal. If the player is directly
		// above, the vector becomes zero and no push is applied.
		forceDirection.y = 0;
		forceDirection.Normalize();
		// Reversed so the body is pushed away from the player.
		forceDirection *= -1;
		sniperRigidbody.AddForce(forceDirection * knockBackForce);
	}
}
