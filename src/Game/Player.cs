/*
 * The bee's controller: each frame it runs a hierarchical state machine whose root holds one
 * "normal" state, and UpdateNormal (the normal state's update) reads InputManager, moves the body
 * and pushes a child state for a dodge, dash attack, strong attack or cinematic. Hits come in
 * through TakeHit or TakeFallDamage and end in TakeDamage, which switches to a stunned, damaged or
 * dead child state. The enter and exit handlers of those states set the flags (stunned,
 * dashAttacking, inCinematic, dashTargetHit) that collision handlers and public queries read. The
 * death state's exit calls Respawn, and the Apply*Buff methods permanently change the tuning
 * fields.
 */
using RSG;
using UnityEngine;

/// <summary>
/// The bee. Moves, dodges, dash attacks and strong attacks through InputManager, driven by a state machine of the
/// states in States/ and Assets/Code/ComboAI. Takes hits, gains negative conditions every few hits, dies and respawns.
/// </summary>
public class Player : MonoBehaviour, IAttacker {
	// The order of the values matters: None is the default (0) the NegativeConditionsUIController starts from.
	public enum NegativeCondition {
		None,
		BrokenLeg,
		Exhaustion,
		Panic
	}

	// The NegativeConditionsUIController has two slots to show conditions in.
	private const int maxNegativeConditions = 2;

	[Header("Movement")]
	[Tooltip("The speed the player moves at.")]
	[SerializeField]
	private float movementSpeed = 8.0f;
	[Tooltip("Below this vertical speed (downwards) the player is falling.")]
	[SerializeField]
	private float fallingSpeed = 1.0f;

	[Header("Dodge")]
	[SerializeField]
	private float dodgeDuration = 0.3f;
	[SerializeField]
	private float dodgeThrust = 8000.0f;
	[Tooltip("With a broken leg the dodge becomes a knock-down of this duration.")]
	[SerializeField]
	private float knockDownDuration = 1.0f;
	[SerializeField]
	private float knockDownForce = 3000.0f;

	[Header("Dash attack")]
	[SerializeField]
	private float dashWindupDuration = 0.2f;
	[SerializeField]
	private float dashDuration = 0.35f;
	[Tooltip("The force pushing the player along the dash every frame.")]
	[SerializeField]
	private float dashVelocity = 2500.0f;
	[Tooltip("How far away a target of the aim assist can be.")]
	[SerializeField]
	private float maxDashDistance = 8.0f;
	[Tooltip("How far (in degrees) from the aim a target of the aim assist can be.")]
	[SerializeField]
	private float maxDashAimAssistAngle = 30.0f;
	[SerializeField]
	private int dashDamage = 25;
	[Tooltip("How long the player is stunned after a dash that hit nothing.")]
	[SerializeField]
	private float dashStunDuration = 0.5f;
	[Tooltip("How long after a dash that hit the next dash skips the windup.")]
	[SerializeField]
	private float dashComboDuration = 1.0f;

	[Header("Strong attack")]
	[SerializeField]
	private float strongAttackWindupDuration = 0.4f;
	[SerializeField]
	private float strongAttackDuration = 0.2f;
	[SerializeField]
	private float strongAttackHitDistance = 3.0f;
	[Tooltip("How far (in degrees) from the player's forward the strong attack reaches.")]
	[SerializeField]
	private float strongAttackAngle = 60.0f;
	[SerializeField]
	private int strongAttackDamage = 50;
	[SerializeField]
	private float strongAttackThrust = 3000.0f;
	[Tooltip("How long the player is stunned after a strong attack that hit nothing.")]
	[SerializeField]
	private float strongAttackMicrostunDuration = 0.6f;

	[Header("Hit points and hits")]
	[SerializeField]
	private int maxHitPoints = 100;
	[Tooltip("The knock-back force of a hit that gives none.")]
	[SerializeField]
	private float hitKnockBackForce = 2000.0f;
	[Tooltip("How long the player staggers after a hit.")]
	[SerializeField]
	private float hitStunDuration = 0.3f;
	[Tooltip("How long after a hit no other hit counts.")]
	[SerializeField]
	private float invulnerabilityDuration = 0.5f;
	[SerializeField]
	private int fallDamage = 10;
	[Tooltip("How many hits the player can take before the next one gives a negative condition.")]
	[SerializeField]
	private int hitsBeforeNegativeCondition = 2;
	[Tooltip("The duration of the damaged cinematic when a negative condition is gained.")]
	[SerializeField]
	private float ncCinematicDuration = 7.0f;
	[SerializeField]
	private float deathDuration = 6.0f;

	[Header("Negative conditions")]
	[Tooltip("Exhaustion slows movement and dodge by this factor.")]
	[SerializeField]
	private float exhaustionSpeedMultiplier = 0.7f;
	[Tooltip("Creepiness each condition adds to the camera's condition effects.")]
	[SerializeField]
	private float brokenLegCreepiness = 0.25f;
	[SerializeField]
	private float exhaustionCreepiness = 0.25f;
	[SerializeField]
	private float panicCreepiness = 0.5f;
	[Tooltip("Creepiness at zero hit points (scaled by the hit points lost).")]
	[SerializeField]
	private float lowHitPointsCreepiness = 0.5f;

	[Header("Royal jelly buffs")]
	[SerializeField]
	private float aerodynamicSpeedMultiplier = 1.3f;
	[SerializeField]
	private int maxHitPointsIncrease = 15;
	[SerializeField]
	private int initiationExtraHits = 3;
	[SerializeField]
	private int bloodthirstyHealAmount = 5;

	private Rigidbody playerRigidbody;
	private Animator animator;
	private IState rootState;
	private IState normalState;

	/// <summary>
	/// cinematicFlag is set from outside through SetCinematicFlag and makes UpdateNormal push
	/// CinematicState; inCinematic is true between StartCinematic and EndCinematic in the damaged,
	/// dead and cinematic states, and it makes TakeHit ignore hits.
	/// </summary>
	private bool cinematicFlag;
	private bool inCinematic;
	private bool dead;
	private bool stunned;
	private bool dashAttacking;
	private bool dashTargetHit;
	private bool strongAttacking;
	/// <summary>
	/// Seconds left in the dash combo window. UpdateDashCombo counts it down, the windup's enter
	/// handler zeroes it, and the windup's exit handler sets it to dashComboDuration after a dash
	/// that hit.
	/// </summary>
	private float currentDashComboDuration;
	/// <summary>
	/// A Time.time stamp set by TakeDamage, so fall damage also starts this window, though only
	/// TakeHit checks it.
	/// </summary>
	private float invulnerableUntil;
	private Vector3 aimPosition;
	private Vector3 dodgeDirection;

	/// <summary>
	/// Drops by one on each hit that isn't fatal. With the default of 2, the first two hits leave 1
	/// and 0, and the third makes it -1, which gains a condition.
	/// </summary>
	private int hitsLeftBeforeNegativeCondition;
	private int brokenLegCounter;
	private int exhaustionCounter;
	private int panicCounter;
	/// <summary>
	/// Starts at None (0), so the first condition gained is None + 1, the broken leg.
	/// </summary>
	private NegativeCondition lastNegativeCondition;

	private bool metamorphomancyApplied;
	private bool bloodthirsty;

	private NegativeConditionsUIController negativeConditionsUI;

	public int HitPoints { get; private set; }

	public int MaxHitPoints {
		// Reads and writes the serialized field, so the max-hit-point buffs change the same value
		// that Awake and Respawn use.
		get { return maxHitPoints; }
		private set { maxHitPoints = value; }
	}

	public bool CinematicActive {
		get { return cinematicFlag; }
	}

	public bool Drowning { get; set; }

	public bool PlayerStunned {
		get { return stunned; }
	}

	public bool Dashing { get; private set; }

	public GameObject DashTargetObject { get; private set; }

	// Winding up or swinging a strong attack.
	public bool StrongAttacking {
		get { return strongAttacking && !stunned; }
	}

	private NegativeConditionsUIController NegativeConditionsUI {
		get {
			if (negativeConditionsUI == null) {
				negativeConditionsUI = Utils.ExpectComponentInLoadedScenes<NegativeConditionsUIController>();
			}
			return negativeConditionsUI;
		}
	}

	private int NegativeConditionCount {
		// Counts the kinds held rather than adding the counters. TryGainNegativeCondition only
		// raises a counter that is at 0, so on that path each counter is 0 or 1.
		get { return (brokenLegCounter > 0 ? 1 : 0) + (exhaustionCounter > 0 ? 1 : 0) + (panicCounter > 0 ? 1 : 0); }
	}

	private float CurrentMovementSpeed {
		// With the defaults, exhaustion gives 8 * 0.7 = 5.6 units per second; CurrentDodgeThrust
		// below uses the same factor.
		get { return exhaustionCounter > 0 ? movementSpeed * exhaustionSpeedMultiplier : movementSpeed; }
	}

	private float CurrentDodgeThrust {
		get { return exhaustionCounter > 0 ? dodgeThrust * exhaustionSpeedMultiplier : dodgeThrust; }
	}

	void Awake() {
		playerRigidbody = Utils.ExpectComponent<Rigidbody>(gameObject);
		animator = Utils.ExpectComponent<Animator>(gameObject);
		HitPoints = maxHitPoints;
		hitsLeftBeforeNegativeCondition = hitsBeforeNegativeCondition;

		// Building the machine in Awake means rootState exists before the first Update runs.
		SetUpStateMachine();
	}

	void Update() {
		rootState.Update(Time.deltaTime);
		UpdateDashCombo();
	}

	private void SetUpStateMachine() {
		rootState = new StateMachineBuilder()
			.State("normal")
				.Enter(state => normalState = state)
				.Update((state, deltaTime) => UpdateNormal())
				.State<DodgeState>()
					.Enter(state => {
						// Clearing the velocity first makes the dodge or knock-down force start
						// from rest instead of adding to the running speed.
						playerRigidbody.velocity = Vector3.zero;
						if (brokenLegCounter > 0) {
							state.BrokenLegKnockDown(playerRigidbody, dodgeDirection, knockDownDuration, knockDownForce);
						} else {
							state.StartDodge(playerRigidbody, dodgeDirection, dodgeDuration, CurrentDodgeThrust);
						}
					})
					.Update((state, deltaTime) => {
						// Leaves the dodge once Time.time passes the state's start plus its
						// duration, whichever of the two set-ups started it.
						if (Time.time > state.StartingTime + state.Duration) {
							state.Parent.PopState();
						}
					})
				.End()
				.State<DashAttackWindupState>()
					.Enter(state => {
						dashAttacking = true;
						dashTargetHit = false;
						playerRigidbody.velocity = Vector3.zero;
						// The windup is given the combo window before the next line clears it, so
						// it can still see an open window from the last dash that hit.
						state.StartWindup(Time.time, dashWindupDuration, currentDashComboDuration, aimPosition, playerRigidbody);
						// The combo window waits while dashing; a dash that hits opens it again
						currentDashComboDuration = 0.0f;
					})
					.Update((state, deltaTime) => {
						if (dashTargetHit) {
							// The dash hit in its last frame and only ended itself
							state.Parent.PopState();
						} else {
							state.UpdateWindup();
						}
					})
					.Exit(state => {
						dashAttacking = false;
						// A dash that hit reopens the combo window; a windup left without a hit,
						// for example after a stun, resets the combo at once.
						if (dashTargetHit) {
							currentDashComboDuration = dashComboDuration;
						} else {
							ComboController.Instance.Reset();
						}
					})
					.State<DashAttackState>()
						.Enter(state => {
							Dashing = true;
							dashTargetHit = false;
							// Whatever StartDash returns is kept as the target; the exit handler
							// clears it, so it only has a value while Dashing is true.
							DashTargetObject = state.StartDash(playerRigidbody, dashDuration, dashVelocity, maxDashDistance, maxDashAimAssistAngle, aimPosition);
						})
						.Update((state, deltaTime) => state.UpdateDashAttackAttack(dashTargetHit))
						.Exit(state => {
							Dashing = false;
							DashTargetObject = null;
						})
					.End()
					.State<DashAttackStunState>()
						.Enter(state => {
							stunned = true;
							state.StartStun(playerRigidbody, dashStunDuration);
						})
						.Update((state, deltaTime) => state.OnUpdate())
						.Exit(state => stunned = false)
					.End()
				.End()
				.State<StrongAttackState>()
					.Enter(state => {
						strongAttacking = true;
						state.StartStrongAttack(playerRigidbody, strongAttackWindupDuration, transform, aimPosition);
					})
					.Update((state, deltaTime) => state.UpdateStrongAttack())
					.Exit(state => strongAttacking = false)
					.State<StrongAttackAttackingState>()
						.Enter(state => state.StartAttack(strongAttackDuration, strongAttackHitDistance, strongAttackAngle, strongAttackDamage, playerRigidbody, transform, strongAttackThrust))
						.Update((state, deltaTime) => state.CheckTimeout())
					.End()
					.State<StrongAttackMicrostunState>()
						.Enter(state => {
							stunned = true;
							state.StartStun(playerRigidbody, strongAttackMicrostunDuration);
						})
						.Update((state, deltaTime) => state.OnUpdate())
						.Exit(state => stunned = false)
					.End()
				.End()
				.State<StunnedState>()
					.Enter(state => {
						stunned = true;
						state.SetUpStun(hitStunDuration);
					})
					.Update((state, deltaTime) => state.OnUpdate())
					.Exit(state => stunned = false)
				.End()
				.State<DamagedState>()
					.Enter(state => {
						StartCinematic();
						state.SetUpNCCinematic(ncCinematicDuration, hitsLeftBeforeNegativeCondition);
					})
					.Update((state, deltaTime) => state.OnUpdate())
					.Exit(state => EndCinematic())
				.End()
				.State<DeadState>()
					.Enter(state => {
						StartCinematic();
						state.Die(deathDuration);
					})
					.Update((state, deltaTime) => state.OnUpdate())
					.Exit(state => {
						EndCinematic();
						Respawn();
					})
				.End()
				.State<CinematicState>()
					.Enter(state => {
						playerRigidbody.velocity = Vector3.zero;
						StartCinematic();
					})
					.Update((state, deltaTime) => state.OnUpdate(cinematicFlag))
					.Exit(state => EndCinematic())
				.End()
			.End()
			.Build();

		// The machine starts in "normal", and every action state above is a child of it.
		rootState.ChangeState("normal");
	}

	// Movement and the start of every action. Runs only while no other player state is active.
	private void UpdateNormal() {
		if (cinematicFlag) {
			// The animator is left to the cinematic (PlayerMovementAction sets "Running")
			normalState.PushState(typeof(CinematicState).Name);
			return;
		}

		InputManager inputManager = InputManager.Instance;

		Vector3 movement = new Vector3(inputManager.GetHorizontalMovement(), 0.0f, inputManager.GetVerticalMovement());
		// Only inputs longer than 1 are normalized. Diagonal keys (1, 0, 1) have length 1.41 and
		// become (0.71, 0, 0.71), while a half-tilted stick at (0.3, 0, 0.4) keeps length 0.5 and
		// moves at half speed.
		if (movement.sqrMagnitude > 1.0f) {
			movement.Normalize();
		}
		// The horizontal velocity is replaced every frame, but the vertical part is kept, so
		// falling and IsFalling still work while the player walks.
		playerRigidbody.velocity = movement * CurrentMovementSpeed + Vector3.up * playerRigidbody.velocity.y;
		bool running = movement != Vector3.zero;
		if (running) {
			transform.rotation = Quaternion.LookRotation(movement);
		}
		animator.SetBool("Running", running);

		if (inputManager.GetDodgeButtonDown()) {
			// With no movement input, the dodge goes the way the bee faces.
			dodgeDirection = running ? movement.normalized : transform.forward;
			PushPlayerState(typeof(DodgeState).Name);
		} else if (inputManager.GetDashAttackButtonDown()) {
			// The aim is read only once, when the button is pressed; the windup and the dash get
			// this stored point, not the live cursor.
			aimPosition = inputManager.GetAimPosition(transform.position);
			FaceTowards(aimPosition);
			PushPlayerState(typeof(DashAttackWindupState).Name);
		} else if (inputManager.GetStrongAttackButtonDown()) {
			aimPosition = inputManager.GetAimPosition(transform.position);
			FaceTowards(aimPosition);
			PushPlayerState(typeof(StrongAttackState).Name);
		} else if (inputManager.GetHealButtonDown() && NegativeConditionCount > 0) {
			// The heal button removes no hit points here; it only enables removing conditions in
			// the UI, and only while at least one condition is held.
			NegativeConditionsUI.SetRemovingConditionsEnabled(true);
		}
	}

	private void FaceTowards(Vector3 position) {
		Vector3 direction = position - transform.position;
		direction.y = 0.0f;
		if (direction != Vector3.zero) {
			transform.rotation = Quaternion.LookRotation(direction);
		}
	}

	private void PushPlayerState(string stateName) {
		// Clears "Running", because UpdateNormal, the only code that sets it, stops running while
		// the pushed state is active.
		animator.SetBool("Running", false);
		normalState.PushState(stateName);
	}

	// Ends whatever the player is doing.
	private void ChangePlayerState(string stateName) {
		animator.SetBool("Running", false);
		normalState.ChangeState(stateName);
	}

	private void StartCinematic() {
		inCinematic = true;
		// Each StartCinematic is paired with an EndCinematic in the same state's exit handler, so
		// enemies stay frozen only while one of those states is active.
		EnemyFreezeController.Instance.Freeze();
	}

	private void EndCinematic() {
		inCinematic = false;
		EnemyFreezeController.Instance.Unfreeze();
	}

	// The combo ends when no dash hits within the combo window.
	private void UpdateDashCombo() {
		if (currentDashComboDuration > 0.0f) {
			// With the default 1.0 s window, a kill within one second after a dash that hit still
			// counts toward the combo in RegisterKill; after that, the combo resets.
			currentDashComboDuration -= Time.deltaTime;
			if (currentDashComboDuration <= 0.0f) {
				currentDashComboDuration = 0.0f;
				ComboController.Instance.Reset();
			}
		}
	}

	void OnCollisionEnter(Collision collision) {
		TryDashHit(collision.gameObject);
		// Honey's bottom layer sinks a player without Metamorphomancy: drowning until warped back to the spawner.
		var poolBottomLayer = collision.gameObject.GetComponent<PoolBottomLayer>();
		// A pool that is lowering doesn't drown the player, and neither does any pool once
		// Metamorphomancy is applied.
		if (poolBottomLayer != null && !IsMetamorphomancyApplied() && !poolBottomLayer.PoolLowering) {
			Drowning = true;
		}
	}

	void OnCollisionStay(Collision collision) {
		TryDashHit(collision.gameObject);
	}

	void OnTriggerEnter(Collider other) {
		TryDashHit(other.gameObject);
	}

	// A dash hits the first hittable it runs into (dead enemies are passed through).
	private void TryDashHit(GameObject other) {
		// Because dashTargetHit is set on the first hit, a dash damages at most one object, even
		// if it stays in contact over several frames.
		if (!Dashing || dashTargetHit || other.CompareTag("Dead")) {
			return;
		}
		IHittable hittable = other.GetComponent<IHittable>();
		if (hittable != null) {
			hittable.DealDamage(dashDamage, this);
			dashTargetHit = true;
		}
	}

	public Vector3 GetPosition() {
		return transform.position;
	}

	public void SetCinematicFlag(bool cinematicActive) {
		cinematicFlag = cinematicActive;
	}

	public bool IsFalling() {
		return playerRigidbody.velocity.y < -fallingSpeed;
	}

	public bool IsMetamorphomancyApplied() {
		return metamorphomancyApplied;
	}

	// The same distance and angle test as StrongAttackAttackingState's.
	public bool IsObjectInStrongAttackDangerArea(GameObject other) {
		Vector3 playerToObject = other.transform.position - transform.position;
		return playerToObject.magnitude <= strongAttackHitDistance
			&& Vector3.Angle(transform.forward, Vector3.Normalize(playerToObject)) <= strongAttackAngle;
	}

	public void TakeHit(GameObject attacker, int damage) {
		TakeHit(attacker, damage, hitKnockBackForce);
	}

	public void TakeHit(GameObject attacker, int damage, float knockBackForce) {
		// Hits during death, a cinematic or the invulnerability window are dropped entirely, with
		// no knock-back and no damage.
		if (dead || inCinematic || Time.time < invulnerableUntil) {
			return;
		}

		Vector3 awayFromAttacker = transform.position - attacker.transform.position;
		// Flattening the direction keeps the knock-back horizontal. If the attacker is at the same
		// spot, the normalized zero vector gives no push.
		awayFromAttacker.y = 0.0f;
		playerRigidbody.AddForce(awayFromAttacker.normalized * knockBackForce);

		TakeDamage(damage);
	}

	public void TakeFallDamage() {
		if (!dead) {
			TakeDamage(fallDamage);
		}
	}

	private void TakeDamage(int damage) {
		invulnerableUntil = Time.time + invulnerabilityDuration;
		// The value is clamped at 0, so 20 hit points and a 25-damage hit give 0 and death; the
		// return skips the condition count entirely.
		HitPoints = Mathf.Max(0, HitPoints - damage);
		if (HitPoints == 0) {
			dead = true;
			ChangePlayerState(typeof(DeadState).Name);
			return;
		}

		hitsLeftBeforeNegativeCondition--;
		// A failed gain happens when two conditions are already held. In that case the counter
		// stays at 0, so every later hit tries again until a condition is removed.
		if (hitsLeftBeforeNegativeCondition < 0) {
			if (TryGainNegativeCondition()) {
				hitsLeftBeforeNegativeCondition = hitsBeforeNegativeCondition;
				ChangePlayerState(typeof(DamagedState).Name);
				return;
			}
			hitsLeftBeforeNegativeCondition = 0;
		}

		// The spotlight is told how many hits remain before the next condition. This also runs for
		// fall damage.
		SpotlightController.SetSpotlightHitsModifier(hitsLeftBeforeNegativeCondition);
		// ChangeState replaces any running attack or dodge with the hit stun.
		ChangePlayerState(typeof(StunnedState).Name);
	}

	// Gains the next condition in turn (broken leg, exhaustion, panic, broken leg, ...) the player hasn't got, while
	// the UI has a free slot.
	private bool TryGainNegativeCondition() {
		// With both UI slots full, no condition is gained, which is also why the loop below always
		// finds a free kind.
		if (NegativeConditionCount >= maxNegativeConditions) {
			return false;
		}

		NegativeCondition condition = lastNegativeCondition;
		do {
			// Panic wraps round to BrokenLeg, and held kinds are skipped. For example, if the last
			// was BrokenLeg and Exhaustion is held, the loop goes BrokenLeg, Exhaustion, Panic and
			// gains panic.
			condition = condition == NegativeCondition.Panic ? NegativeCondition.BrokenLeg : condition + 1;
		} while (condition == NegativeCondition.BrokenLeg ? brokenLegCounter > 0
			: condition == NegativeCondition.Exhaustion ? exhaustionCounter > 0 : panicCounter > 0);
		lastNegativeCondition = condition;

		if (condition == NegativeCondition.BrokenLeg) {
			brokenLegCounter++;
		} else if (condition == NegativeCondition.Exhaustion) {
			exhaustionCounter++;
		} else {
			panicCounter++;
		}

		NegativeConditionsUI.ShowCondition(condition);
		return true;
	}

	public void RemoveBrokenLeg() {
		// Removing a condition that isn't held leaves the counter at 0, but the healing sound
		// still plays.
		brokenLegCounter = Mathf.Max(0, brokenLegCounter - 1);
		NegativeConditionsUI.PlayHealingSound();
	}

	public void RemoveExhaustion() {
		exhaustionCounter = Mathf.Max(0, exhaustionCounter - 1);
		NegativeConditionsUI.PlayHealingSound();
	}

	public void RemovePanic() {
		panicCounter = Mathf.Max(0, panicCounter - 1);
		NegativeConditionsUI.PlayHealingSound();
	}

	// 0 when the player is well, up to 1 as conditions are gained and hit points lost.
	public float GetCreepinessValue() {
		// With 100 max and 50 hit points, this gives 0.5 * 0.5 = 0.25, and panic adds 0.5 for
		// 0.75. All three conditions at low hit points can go past 1, hence the clamp.
		float creepiness = lowHitPointsCreepiness * (1.0f - (float)HitPoints / MaxHitPoints);
		if (brokenLegCounter > 0) {
			creepiness += brokenLegCreepiness;
		}
		if (exhaustionCounter > 0) {
			creepiness += exhaustionCreepiness;
		}
		if (panicCounter > 0) {
			creepiness += panicCreepiness;
		}
		return Mathf.Clamp01(creepiness);
	}

	public void Heal(int amount) {
		if (!dead) {
			// Healing is capped at the current MaxHitPoints and ignored while dead, so orbs picked
			// up during the death cinematic are wasted.
			HitPoints = Mathf.Min(MaxHitPoints, HitPoints + amount);
		}
	}

	// Called when the player has killed an enemy.
	public void RegisterKill() {
		// A kill adds to the combo during the windup, the dash or the stun under it, or while the
		// window after a dash that hit is open.
		if (dashAttacking || currentDashComboDuration > 0.0f) {
			ComboController.Instance.AddToCombo();
		}
		if (bloodthirsty) {
			Heal(bloodthirstyHealAmount);
		}
	}

	// After the death cinematic: back to the last spawn point, well again.
	private void Respawn() {
		dead = false;
		HitPoints = MaxHitPoints;
		// The reset uses hitsBeforeNegativeCondition, so Initiation's extra hits still apply after
		// death.
		hitsLeftBeforeNegativeCondition = hitsBeforeNegativeCondition;
		SpotlightController.SetSpotlightHitsModifier(hitsLeftBeforeNegativeCondition);
		// All condition counters are zeroed and the UI sprites are removed; the UI is only touched
		// when something was held.
		if (NegativeConditionCount > 0) {
			brokenLegCounter = 0;
			exhaustionCounter = 0;
			panicCounter = 0;
			NegativeConditionsUI.RemoveNegativeConditionSprites();
		}
		RespawnController.Instance.RespawnNow();
	}

	public void ApplyAerodynamicBuff() {
		// The change is permanent and compounds: 8 becomes 10.4, and applying the buff a second
		// time gives 13.52.
		movementSpeed *= aerodynamicSpeedMultiplier;
		dodgeThrust *= aerodynamicSpeedMultiplier;
	}

	public void ApplyPluckyBuff() {
		IncreaseMaxHitPoints();
	}

	public void ApplyCheerfulBuff() {
		IncreaseMaxHitPoints();
	}

	public void ApplyFriendlyBuff() {
		IncreaseMaxHitPoints();
	}

	public void ApplyBeeSenseBuff() {
		// A static field, so it changes the map for every MapController rather than one instance.
		MapController.showUnvisitedRooms = true;
	}

	public void ApplyInitiationBuff() {
		// Both the limit and the current count are raised, so the extra hits apply at once and
		// also after each reset.
		hitsBeforeNegativeCondition += initiationExtraHits;
		hitsLeftBeforeNegativeCondition += initiationExtraHits;
	}

	public void ApplyMetamorphomancyBuff() {
		metamorphomancyApplied = true;
	}

	public void ApplyBloodthirstyBuff() {
		bloodthirsty = true;
	}

	private void IncreaseMaxHitPoints() {
		MaxHitPoints += maxHitPointsIncrease;
		// Current hit points rise with the max, so 100/100 becomes 115/115 and 60/100 becomes
		// 75/115.
		HitPoints += maxHitPointsIncrease;
		Utils.ExpectComponentInLoadedScenes<PlayerHitPointsUI>().IncreasePlayerHealthBar();
	}
}
