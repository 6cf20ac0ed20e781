/*
 * Drives a boss enemy with a behaviour tree that is built once in Start and ticked from Update
 * while the enemy is not frozen. The root selector tries branches in priority order: death,
 * fade-away after a hit, dodge, strong attack, dash attack, ray of static, and finally idle
 * chasing. Branches coordinate through shared flags (currentlyDashing, currentlyStrongAttacking,
 * currentlyDodging, rayOfStaticActive) and cooldown flags, so an attack in progress keeps its
 * branch selected and the other attack branches refuse to start. Timers advance by the tick's
 * deltaTime, and cooldowns count down in Update after each tick. FixedUpdate and OnCollisionEnter
 * supply the physics side: the eased dash force, hit detection and clash knockback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FluentBehaviourTree;
using RSG;
using UnityEngine;

/// <summary>
/// Unity adds these components when the script is attached; Awake then fetches each one and assumes
/// it is present.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(NavMeshAgent))]
[RequireComponent(typeof(Collider))]
[RequireComponent(typeof(AudioSource))]
[RequireComponent(typeof(Animator))]
public class NewQueen : Enemy
{
    /// <summary>
    /// Passed to the strong-attack Parallel node as its failure threshold; that node has two
    /// children (movement and swing).
    /// </summary>
    private const int numFailedStrongAttackNodesToFail = 2;
    /// <summary>
    /// Passed as the Parallel success threshold; with two children, both movement and swing must
    /// succeed before the aftermath steps run.
    /// </summary>
    private const int numSuccessfulStrongAttackNodesToSucceed = 2;

    /// <summary>
    /// Peak force per physics step at the start of the dash; FixedUpdate scales it down along a
    /// cosine curve to zero at dashDuration.
    /// </summary>
    [Header("Dash Attack")]
    [SerializeField]
    [Tooltip("The amount of force to move the new queen forward by in the dash attack.")]
    private float dashForce = 1500f;

    /// <summary>
    /// Sets both when FinishedDashAttackDash reports the dash over and the time scale of the force
    /// ease-out in FixedUpdate.
    /// </summary>
    [SerializeField]
    [Tooltip("The duration of the dash part of the dash attack.")]
    private float dashDuration = 0.3f;

    /// <summary>
    /// Also used by the ray of static, which skips its second ray when the player is within this
    /// distance.
    /// </summary>
    [Tooltip("The distance that the new queen will dash attack within.")]
    [SerializeField]
    private float maxDashDistance = 12f;

    [SerializeField]
    [Tooltip("The distance from the new queen that slash will damage the player")]
    private float slashDistance = 5f;

    /// <summary>
    /// Vector3.Angle is unsigned, so the hit cone is twice this wide: 20 degrees allows 20 either
    /// side of forward, 40 in total.
    /// </summary>
    [SerializeField]
    [Tooltip("The angle infront of the new queen that the slash will hit targets.")]
    private float slashAngle = 20f;

    [SerializeField]
    [Tooltip("The damage that the new queen's slash deals on a hit.")]
    private int slashDamage = 20;

    [SerializeField]
    [Tooltip("Duration to wait while charging up for the dash attack.")]
    private float dashWindupDuration = 0.5f;

    [SerializeField] [Tooltip("The amount of time, in seconds, that the new queen will be stunned if they miss a dash attack.")]
    private float dashStunDuration = 2f;
    
    [Tooltip("The minimum time between dash attack attempts in seconds.")] [SerializeField]
    private float dashAttackCooldown = 5f;
    /// <summary>
    /// Not serialized; after a landed slash the dash attack waits this long from slashStartTime
    /// before ending.
    /// </summary>
    private float slashDuration = 0.1f;

    /// <summary>
    /// Also bounds the dash from below: the dash branch needs the player farther than this and no
    /// farther than maxDashDistance, e.g. between 2.2 and 12 units.
    /// </summary>
    [Tooltip("The distance that the new queen will strong attack within.")]
    [SerializeField]
    [Header("Strong Attack")]
    private float maxStrongAttackDistance = 2.2f;

    [Tooltip("The distance from the new queen that the strong attack's swing will damage the player")]
    [SerializeField]
    private float strongAttackSwingDistance = 5.0f;

    /// <summary>
    /// Unsigned angle as with slashAngle: 35 gives a 70-degree cone in front of the queen.
    /// </summary>
    [Tooltip("The angle infront of the new queen that the strong attack's swing will hit targets.")]
    [SerializeField]
    private float strongAttackSwingAngle = 35f;

    [SerializeField]
    [Tooltip("The damage that the new queen's strong attack's swing deals on a hit.")]
    private int strongAttackDamage = 30;

    [Tooltip("The amount of time, in seconds, that the new queen will be stunned if they miss a strong attack.")]
    [SerializeField]
    private float strongAttackStunDuration = 2f;

    /// <summary>
    /// Only used in Awake to derive strongAttackMovementSpeed; the movement step itself stops on
    /// distance covered, not on elapsed time.
    /// </summary>
    [Tooltip("The amount of time that the queen moves forward when strong attacking.")]
    [SerializeField]
    private float strongAttackMovementDuration = 0.9f;

    [SerializeField] [Tooltip("The distance that the strong attack will move the new queen forward.")]
    private float strongAttackMovementDistance = 0.4f;

    /// <summary>
    /// Measured from strongAttackStartTime; the swing child of the Parallel node returns Running
    /// until this has passed.
    /// </summary>
    [Tooltip("The time from the start of the strong attack until the queen swings her sword.")] [SerializeField]
    private float timeUntilStrongAttackSwordSwing = 0.2f;

    [Tooltip("The minimum time between strong attack attempts in seconds.")] [SerializeField]
    private float strongAttackCooldown = 5f;

    private float strongAttackMovementThisFrame;
    private Vector3 strongAttackTargetPosition;
    /// <summary>
    /// Set when the swing misses; the stunned step waits strongAttackStunDuration from here before
    /// ending the attack.
    /// </summary>
    private float strongAttackStunStartTime;
    /// <summary>
    /// After a landed swing, the attack waits this long from swingStartTime before ending.
    /// </summary>
    private float swingDuration = 0.05f;
    private Vector3 strongAttackDestination;
    /// <summary>
    /// Derived in Awake: 0.4 / 0.9 gives about 0.44 units per second.
    /// </summary>
    private float strongAttackMovementSpeed;

    /// <summary>
    /// Ray timings chain: the first ray charges 1 s, winds up 0.1 s and shows for 0.4 s, so with
    /// defaults it hides 1.5 s after it starts.
    /// </summary>
    [SerializeField]
    [Header("Ray of static")]
    private float firstRayOfStaticChargeTime = 1f;

    /// <summary>
    /// The second ray uses the same windup and duration, so with defaults it hides 0.5 + 0.1 + 0.4
    /// = 1.0 s after it starts.
    /// </summary>
    [SerializeField]
    private float secondRayOfStaticChargeTime = 0.5f;

    [SerializeField]
    private float rayOfStaticWindupTime = 0.1f;

    [SerializeField]
    private float rayOfStaticDuration = 0.4f;

    /// <summary>
    /// Length of the stun after the ray attack, counted in timeSinceRayOfStaticStun, before
    /// rayOfStaticActive is cleared.
    /// </summary>
    [SerializeField]
    private float rayOfStaticCooldownDuration = 2f;

    /// <summary>
    /// Filled in by the RSG dependency attribute and read in Start, so it has to be set before
    /// Start runs.
    /// </summary>
    [RSG.Dependency]
    public IPlayerManager PlayerManager { get; set; }
    
    /// <summary>
    /// Accumulated by DashAttackDash in Update and read by FixedUpdate to ease the dash force.
    /// </summary>
    private float dashTimeElapsed;
    private Vector3 dashDirection;
    /// <summary>
    /// Zero means the windup has not begun; the dash tree plays the windup animation only when this
    /// is zero or less.
    /// </summary>
    private float timeSinceDashWindupStarted;
    /// <summary>
    /// Zero is used as a marker for "stun not started"; ResetDashAttack puts it back to zero.
    /// </summary>
    private float dashStunStartTime;
    /// <summary>
    /// Set at the end of the windup and cleared in ResetDashAttack; it keeps the dash branch
    /// selected and blocks the dodge and strong-attack branches.
    /// </summary>
    private bool currentlyDashing;
    /// <summary>
    /// While true, FixedUpdate applies the dash force each physics step.
    /// </summary>
    private bool inDashAttackDash;
    private float dashAttackCooldownRemaining;
    private bool dashAttackCooldownActive;

    public bool CurrentlyDashing => currentlyDashing;
    private bool alreadySlashed;
    private float slashStartTime;
    /// <summary>
    /// Set by Slash when the player is outside the cone; it sends the dash branch into its miss
    /// stun even though a collision hit was recorded.
    /// </summary>
    private bool slashMissed;
    private bool currentlyStrongAttacking;
    private bool alreadySwung;
    private Vector3 strongAttackStartingPosition;
    private float strongAttackStartTime;
    private float strongAttackCooldownRemaining;
    private bool strongAttackCooldownActive;
    private float swingStartTime;
    
    /// <summary>
    /// Set on the first charge tick and cleared only after the post-ray stun; while true the ray
    /// branch stays selected even when the player leaves range, and the dodge, dash and
    /// strong-attack guards all fail.
    /// </summary>
    private bool rayOfStaticActive;
    private float timeSinceRayOfStaticStarted;
    /// <summary>
    /// Marks that the ray sequence is in its second ray, so the first-attack step is skipped and
    /// the second-ray steps keep running.
    /// </summary>
    private bool firingSecondRay;
    private float timeSinceSecondRayStarted;
    /// <summary>
    /// Set on the first stun tick; it also makes the second-ray condition fail so the tree goes
    /// straight to the stun.
    /// </summary>
    private bool stunnedAfterRayOfStatic;
    private float timeSinceRayOfStaticStun;
    /// <summary>
    /// Makes the Fire animation trigger once per ray; cleared again when the second ray starts
    /// charging.
    /// </summary>
    private bool startedRayOfStaticWait;
    private float dodgeStartTime;
    /// <summary>
    /// True from threat detection until EndDodge; it keeps the dodge branch selected and blocks the
    /// dash and strong attacks.
    /// </summary>
    private bool currentlyDodging;
    private bool playerDashingAtQueen;
    private bool playerStrongAttackingAtQueen;
    /// <summary>
    /// Stops the dodge force being applied again on later ticks; while true the tree moves on to
    /// waiting for dodgeDuration.
    /// </summary>
    private bool inDodgeMotion;
    private float dodgeCooldownRemaining;
    private bool dodgeCooldownActive;

    /// <summary>
    /// Applied in a single AddForce call with the default force mode, so it acts for one physics
    /// step.
    /// </summary>
    [Tooltip("The force that will be applied to the queen for her to dodge attacks.")]
    [SerializeField]
    [Header("Dodge")]
    private float dodgeForce = 3900f;

    [Tooltip("This is the amount of time before the queen can choose another action after initiating her dodge.")]
    [SerializeField]
    private float dodgeDuration = 0.5f;

    /// <summary>
    /// Stays zero if neither threat flag is set when the direction is picked, and the dodge then
    /// applies no force.
    /// </summary>
    private Vector3 dodgeDirection = Vector3.zero;

    [Tooltip("The minimum time between dodge attempts in seconds.")]
    [SerializeField]
    private float dodgeCooldown = 5f;

    [Tooltip("The object the new queen will appear above after a fadeaway.")] [SerializeField]
    private GameObject returnPlatform;

    [Tooltip("The platform that the new queen will teleport to after a fadeaway.")] [SerializeField]
    private GameObject safePlatform;
    /// <summary>
    /// Found among the child objects in Awake; hidden by several branches before they take over.
    /// </summary>
    private RayOfStatic rayOfStatic;
    /// <summary>
    /// Lets the death branch return Success on later ticks without calling Die again.
    /// </summary>
    private bool deathStarted;

    /// <summary>
    /// Root of the tree; ticked once per Update.
    /// </summary>
    private FluentBehaviourTree.IBehaviourTreeNode queenAI;

    /// <summary>
    /// Shared by two attacks: OnCollisionEnter sets it during a dash, and StrongAttackSwing sets it
    /// on a landed swing. Both reset methods clear it.
    /// </summary>
    private bool playerHit;
    private BossHitPointsUI healthBar;

    /// <summary>
    /// Copied into fadesRemaining; each Fade spawns one bee and uses up one fade.
    /// </summary>
    [SerializeField]
    [Header("Fade Away")]
    [Tooltip("The number of fades that the new queen will complete during a fade away sequence.")]
    private int numberOfFades = 4;

    /// <summary>
    /// Counted only among bees spawned in the current fade-away; with 4 fades and a threshold of 3,
    /// three of the four bees must be dead before the queen drops.
    /// </summary>
    [Tooltip("Number of enemies that need to be killed before the new queen will drop down.")] [SerializeField]
    private int dropDownThreshold = 3;

    /// <summary>
    /// Radius of the circle around the player on which fade targets are picked (see
    /// TryFindRandomNavMeshPosition).
    /// </summary>
    [Tooltip("The distance away from the player that the new queen will fade to during a fade away.")] [SerializeField]
    private float fadeAwayRadius = 10;

    /// <summary>
    /// Bees summoned during the current fade-away; replaced with a new list when the fade-away
    /// finishes.
    /// </summary>
    private IList<Enemy> spawnedEnemies = new List<Enemy>();
    private int fadesRemaining;

    /// <summary>
    /// Cleared after each Fade so the next fade picks a new destination.
    /// </summary>
    private bool hasFadeTarget;
    /// <summary>
    /// Where the queen stood when she last faded; SummonBee spawns the bee here.
    /// </summary>
    private Vector3 previousFadeLocation = Vector3.zero;
    private bool alreadyAtSafePlatform;
    private bool alreadyDroppedFromPlatform;

    /// <summary>
    /// Used for three waits: before jumping to the safe platform, before dropping back, and after
    /// landing before the fade-away resets.
    /// </summary>
    [Tooltip("How long to wait before teleporting.")] [SerializeField]
    private float teleportWindupDuration = 0.5f;

    private float timeSinceTeleportWindupStarted;
    private float timeSinceLandWindupStarted;
    private Animator animator;
    private Rigidbody rigidbody;
    private NavMeshAgent navMeshAgent;

    /// <summary>
    /// Applied as an impulse, away from the player, when both are dashing into each other.
    /// </summary>
    [Header("Clash with player")]
    [SerializeField]
    [Tooltip("The force that the new queen will be knocked back with when they collide with a dashing player during a dash.")]
    private float clashKnockBackForce = 3000;

    /// <summary>
    /// Attack and dodge sounds play as one-shots at pitch 2; hurt sounds play through the source's
    /// clip at pitch 1.
    /// </summary>
    [Header("Audio")]
    public AudioClip dodgeSound;
    public AudioClip dashMovementSound;
    public AudioClip dashMissSound;
    public AudioClip dashHitSound;
    public AudioClip strongAttackSound;
    public AudioClip rayOfStaticSound;
    public AudioClip[] hurtSounds;

    private AudioSource newQueenAudioSource;

    private Player player;
    private ParticleSystem teleportInParticles;
    private ParticleSystem teleportOutParticles;

    /// <summary>
    /// Caches components, derives the strong-attack speed and primes the fade counter before any
    /// tick can run.
    /// </summary>
    private void Awake()
    {
        base.Awake();
        strongAttackMovementSpeed = strongAttackMovementDistance / strongAttackMovementDuration;

        this.animator = this.gameObject.ExpectComponent<Animator>();
        this.rigidbody = this.gameObject.ExpectComponent<Rigidbody>();
        this.navMeshAgent = this.gameObject.ExpectComponent<NavMeshAgent>();
        this.rayOfStatic = this.gameObject.ExpectComponentInChildren<RayOfStatic>();
        fadesRemaining = numberOfFades;

        newQueenAudioSource = this.gameObject.ExpectComponent<AudioSource>();
        // The two particle systems are looked up by child name, so the children must be named
        // exactly like this.
        teleportInParticles = this.gameObject.ExpectComponentInChildren<ParticleSystem>("Teleport In");
        teleportOutParticles = this.gameObject.ExpectComponentInChildren<ParticleSystem>("Teleport Out");
    }

    /// <summary>
    /// Needs PlayerManager to be injected already; shows the boss health bar and builds the tree.
    /// </summary>
    private void Start()
    {
        base.Start();
        this.player = PlayerManager.Player;
        this.healthBar = Utils.ExpectComponentInLoadedScenes<BossHitPointsUI>();
        this.healthBar.ShowBossHealth(this);

        // The Selector picks the first branch that does not fail, so earlier branches preempt
        // later ones on any tick where their conditions hold.
        queenAI = new FluentBehaviourTree.BehaviourTreeBuilder()
            .Selector("new-queen-logic")
                .Splice(DeathTree())
                .Splice(FadeAwayTree())
                .Splice(DodgeTree())
                .Splice(StrongAttackTree())
                .Splice(DashAttackTree())
                .Splice(RayOfStaticTree())
                .Splice(IdleTree())
                .End()
            .Build();
    }

    /// <summary>
    /// Fallback branch: it clears attack animations, hands movement to the NavMeshAgent and sets
    /// the player as destination on each tick it is reached, so the path follows the player as they
    /// move.
    /// </summary>
    private FluentBehaviourTree.IBehaviourTreeNode IdleTree()
    {
        return new FluentBehaviourTree.BehaviourTreeBuilder()
                .Sequence("idle")
                    .Do("stop-animations", t =>
                    {
                        this.animator.SetBool("Running", false);
                        this.animator.SetBool("Teleporting", false);
                        this.animator.SetBool("Dashing", false);
                        this.animator.SetBool("Slashing", false);
                        return BehaviourTreeStatus.Success;
                    })
                    .Do("enable-navigation", t => SetNavigationEnabled(true))
                    .Do("set-target-player", t =>
                    {
                        this.navMeshAgent.SetDestination(player.transform.position);
                        return BehaviourTreeStatus.Success;
                    })
                .End()
                .Build();
    }

    /// <summary>
    /// Once IsDead holds, this branch wins every tick; the first tick runs the die sequence, and
    /// later ticks stop at the already-dead check because Die sets deathStarted.
    /// </summary>
    private FluentBehaviourTree.IBehaviourTreeNode DeathTree()
    {
        return new FluentBehaviourTree.BehaviourTreeBuilder()
                .Sequence("death")
                    .Condition("health-out", t => IsDead())
                    .Selector("die")
                        .Condition("already-dead", t => deathStarted)
                        .Sequence("die")
                            .Do("hide-ray-of-static", t => HideRayOfStatic())
                            .Do("disable-davigation", t => SetNavigationEnabled(false))
                            .Do("die", t => Die())
                        .End()
                    .End()
                .End()
                .Build();
    }

    /// <summary>
    /// Runs while hitReceived is set. Phase one repeats fadesRemaining times: walk to a random
    /// point near the player, then Fade (spawn a bee). Fade returns Running, so each fade ends that
    /// tick and the next tick starts again from the top. Phase two plays the teleport windup and
    /// jumps to the safe platform. Phase three waits for enough bees to die, winds up again, drops
    /// onto returnPlatform and waits before ResetFadeAway clears hitReceived. The
    /// alreadyDroppedFromPlatform check matters because Drop resets the windup timer to zero;
    /// without it the windup would replay after the drop.
    /// </summary>
    private FluentBehaviourTree.IBehaviourTreeNode FadeAwayTree()
    {
        return new FluentBehaviourTree.BehaviourTreeBuilder()
                .Sequence("fade-away")
                    .Condition("hit-received", t => hitReceived)
                    .Do("hide-ray-of-static", t => HideRayOfStatic())
                    .Selector("fade-or-wait")
                        .Condition("finished-fading", t => fadesRemaining <= 0)
                        .Sequence("fade")
                            .Do("enable-NavMeshAgent", t => SetNavigationEnabled(true))
                            .Selector("find-target")
                                .Condition("has-target", t => hasFadeTarget)
                                .Do("set-target", t => SetFadeTarget())
                            .End()
                            .Do("wait-till-at-target", t => IsWithinThresholdOfDestination(1f)
                                ? BehaviourTreeStatus.Success
                                : BehaviourTreeStatus.Running)
                            .Do("fade", t => Fade())
                        .End()
                    .End()
                    .Selector("run-away-and-wait")
                        .Sequence("run-away")
                            .Condition("not-on-safe-platform", t => !alreadyAtSafePlatform)
                            .Do("disable-navigation", t => SetNavigationEnabled(false))
                            .Selector("wait")
                                .Condition("finished-waiting", t => timeSinceTeleportWindupStarted >= teleportWindupDuration)
                                .Do("wait", PlayWindupAnimAndWait)
                            .End()
                            .Do("jump-to-safe-platform", t => JumpToSafePlatform())
                        .End()
                        .Sequence("wait-then-drop")
                            .Do("wait-till-enough-enemies-have-been-killed", t => WaitTillReadyToDrop())
                            .Selector("wait")
                                .Condition("finished-waiting", t => timeSinceTeleportWindupStarted >= teleportWindupDuration  || alreadyDroppedFromPlatform)
                                .Do("wait", PlayWindupAnimAndWait)
                            .End()
                            .Do("drop", t => Drop())
                            .Do("wait-and-reset", FinishFadeAway)
                        .End()
                    .End()
                .End()
                .Build();
    }

    /// <summary>
    /// Checks the dash threat first, so when the player is both dashing and strong attacking at the
    /// queen only the dash is registered. On the tick the dodge starts, the initiate sequence
    /// succeeds and ends the branch. From the next tick, inDodgeMotion makes that sequence fail, so
    /// the tree falls through to waiting until dodgeStartTime + dodgeDuration, then EndDodge starts
    /// the cooldown.
    /// </summary>
    private FluentBehaviourTree.IBehaviourTreeNode DodgeTree()
    {
        return new FluentBehaviourTree.BehaviourTreeBuilder()
                .Sequence("dodge")
                    .Inverter("queen-should-be-ready-to-dodge")
                        .Condition("is-queen-already-engaged", t => currentlyDashing || 
                                                                    currentlyStrongAttacking || dodgeCooldownActive
                                                                                               || rayOfStaticActive)
                    .End()
                    .Selector("should-queen-dodge")
                        .Condition("is-queen-already-dodging", t => currentlyDodging)
                        .Selector("check-for-threat")
                            .Sequence("check-player-dash-attack")
                                .Condition("is-player-targeting-the-queen", t => IsPlayerDashingTowardsNewQueen())
                                .Do("queen-is-dash-target", t => RegisterPlayerDashThreat())
                            .End()
                            .Sequence("check-player-strong-attack")
                                .Condition("is-player-strong-attacking-the-queen", t =>
                                    IsPlayerStrongAttackingNewQueen())
                                .Do("queen-is-strong-attack-target", t => RegisterPlayerStrongAttackThreat())
                            .End()
                        .End()
                    .End()
                    .Do("hide-ray-of-static", t => HideRayOfStatic())
                    .Do("disable-navigation", t => SetNavigationEnabled(false))
                    .Selector("initiate-dodge-or-wait")
                        .Sequence("initiate-dodge")
                            .Inverter("must-only-initiate-once")
                                .Condition("is-in-motion", t => inDodgeMotion)
                            .End()
                            .Do("pick-a-direction", t => SetDodgeDirection())
                            .Do("dodge", t => InitiateDodge())
                        .End()
                        .Do("wait-until-dodge-ends", t =>
                        {
                            if (Time.time >= dodgeStartTime + dodgeDuration)
                            {
                                EndDodge();
                                return BehaviourTreeStatus.Success;
                            }
                            else return BehaviourTreeStatus.Running;
                        })
                    .End()
                .End()
                .Build();
    }

    /// <summary>
    /// Sequence of first ray, optional second ray, then stun. Each wait step plays the Fire trigger
    /// once through PlayFireAnimationAndWait, which returns Running; later ticks skip it because
    /// startedRayOfStaticWait is set. The second ray runs only if the player is still in ray range
    /// and outside dash distance. When the second ray finishes, back-to-stun clears firingSecondRay
    /// and fails, so the outer selector reaches the stun on the same tick. On later ticks,
    /// stunnedAfterRayOfStatic sends control straight to the stun. After the stun,
    /// rayOfStaticActive is cleared, and ChargeFirstRayOfStatic restarts the timer the next time
    /// the ray is used.
    /// </summary>
    private FluentBehaviourTree.IBehaviourTreeNode RayOfStaticTree()
    {
        return new FluentBehaviourTree.BehaviourTreeBuilder()
            .Sequence("ray-of-static")
            .Condition("in-range-or-already-active", t =>
            {
                // PlayerInRange compares squared distances; the ray's own length sets the trigger
                // range.
                return rayOfStaticActive || PlayerInRange(rayOfStatic.RayLength);
            })
            .Do("disable-navigation", t => SetNavigationEnabled(false))
            .Do("charge-first-attack", t => ChargeFirstRayOfStatic(t))
            .Selector("wait")
            .Condition("wait-finished",
                t => timeSinceRayOfStaticStarted >= firstRayOfStaticChargeTime + rayOfStaticWindupTime)
            .Sequence("start-wait")
            .Condition("hasn't-already-started-wait", t => !startedRayOfStaticWait)
            .Do("play-animation", t => PlayFireAnimationAndWait())
            .End()
            .Do("wait", t =>
            {
                timeSinceRayOfStaticStarted += t.deltaTime;
                return BehaviourTreeStatus.Running;
            })
            .End()
            .Selector("first-attack")
            .Condition("already-in-second-attack", t => firingSecondRay)
            .Do("first-attack", t => ExecuteFirstRayOfStatic(t))
            .End()
            .Selector("finish-or-do-second-attack")
            .Sequence("should-do-second-attack")
            .Condition("already-engaged-or-isn't-too-close-to-player",
                t => firingSecondRay || !stunnedAfterRayOfStatic && !IsPlayerWithinDashDistance() && PlayerInRange(rayOfStatic.RayLength))
            .Selector("charge-again")
            .Sequence("start-charging")
            .Condition("not-firing-second-ray", t => !firingSecondRay)
            .Do("start-firing", t =>
            {
                // Returns Running so the new second-ray state takes effect from the next tick;
                // clearing startedRayOfStaticWait lets the Fire trigger play again for this ray.
                firingSecondRay = true;
                timeSinceSecondRayStarted = 0f;
                startedRayOfStaticWait = false;
                return BehaviourTreeStatus.Running;
            })
            .End()
            .Condition("finished-charging", t => timeSinceSecondRayStarted >= secondRayOfStaticChargeTime)
            .Do("charge-and-look-at-player", t =>
            {
                timeSinceSecondRayStarted += t.deltaTime;
                LookAtPlayer();
                return BehaviourTreeStatus.Running;
            })
            .End()
            .Selector("wait")
            .Condition("finished-wait",
                t => timeSinceSecondRayStarted >= secondRayOfStaticChargeTime + rayOfStaticWindupTime)
            .Sequence("start-wait")
            .Condition("hasn't-already-started-wait", t => !startedRayOfStaticWait)
            .Do("play-animation", t => PlayFireAnimationAndWait())
            .End()
            .Do("wait", t =>
            {
                timeSinceSecondRayStarted += t.deltaTime;
                return BehaviourTreeStatus.Running;
            })
            .End()
            .Selector("second-attack")
            .Sequence("attack-finished")
            .Condition("attack-finished", t =>
                timeSinceSecondRayStarted >= secondRayOfStaticChargeTime + rayOfStaticWindupTime + rayOfStaticDuration)
            .Do("hide", t =>
            {
                rayOfStatic.Hide();
                return BehaviourTreeStatus.Success;
            })
            .End()
            .Do("show-ray-of-static", t =>
            {
                rayOfStatic.Show();
                timeSinceSecondRayStarted += t.deltaTime;
                return BehaviourTreeStatus.Running;
            })
            .End()
            .Do("back-to-stun", t =>
            {
                // Failing here is what lets the enclosing selector move on to stun-and-finish.
                firingSecondRay = false;
                return BehaviourTreeStatus.Failure;
            })
            .End()
            .Do("stun-and-finish", t =>
            {
                // The first stun tick starts the stun timer; later ticks only advance it.
                if (!stunnedAfterRayOfStatic)
                {
                    stunnedAfterRayOfStatic = true;
                    timeSinceRayOfStaticStun = 0f;
                }

                if (timeSinceRayOfStaticStun >= rayOfStaticCooldownDuration)
                {
                    // Clearing these flags frees the other attack branches and lets the ray start
                    // over from its first charge next time.
                    rayOfStaticActive = false;
                    firingSecondRay = false;
                    stunnedAfterRayOfStatic = false;
                    startedRayOfStaticWait = false;

                    return BehaviourTreeStatus.Success;
                }

                timeSinceRayOfStaticStun += t.deltaTime;
                return BehaviourTreeStatus.Running;
            })
            .End()
            .End()
            .Build();
    }

    /// <summary>
    /// The distance check holds while the player is between strong-attack and dash range, or while
    /// a dash is already under way. The windup counts timeSinceDashWindupStarted up to
    /// dashWindupDuration, and StartDashAttack then fixes the direction. The result selector then
    /// chooses a slash if a collision hit was recorded and the slash did not miss; a stun if the
    /// dash time ran out without a hit or the slash missed; and otherwise keeps dashing.
    /// </summary>
    private FluentBehaviourTree.IBehaviourTreeNode DashAttackTree()
    {
        return new FluentBehaviourTree.BehaviourTreeBuilder()
            .Sequence("dash-attack")
            .Inverter("queen-should-be-ready-to-attack")
            .Condition("is-queen-already-engaged", t => currentlyStrongAttacking || currentlyDodging || dashAttackCooldownActive
                                                        || rayOfStaticActive)
            .End()
            .Condition("is-player-at-dash-distance", t => (IsPlayerWithinDashDistance() &&
                                                           !IsPlayerWithinStrongAttackDistance()) || currentlyDashing)
            .Selector("start-dash")
            .Condition("already-dashing", t => currentlyDashing)
            .Sequence("start-dash")
            .Do("disable-navigation", t =>
            {
                // Turns off the agent and makes the rigidbody non-kinematic so the dash force in
                // FixedUpdate can move the queen.
                return SetNavigationEnabled(false);
            })
            .Do("hide-ray-of-static", t => HideRayOfStatic())
            .Selector("windup")
            .Condition("windup-finished", t => timeSinceDashWindupStarted >= dashWindupDuration)
            .Sequence("start-windup")
            .Condition("windup-starting", t => timeSinceDashWindupStarted <= 0)
            .Do("play-animation", t => StartDashAttackWindup(t))
            .End()
            .Do("wait", t =>
            {
                // The first windup tick goes through StartDashAttackWindup, which also adds
                // deltaTime, so the timer is above zero and later ticks land here.
                timeSinceDashWindupStarted += t.deltaTime;
                return BehaviourTreeStatus.Running;
            })
            .End()
            .Do("set-target-location", t => StartDashAttack())
            .End()
            .End()
            .Selector("hit-miss-or-dash")
            .Sequence("player-hit")
            .Condition("is-player-hit", t => playerHit && !slashMissed)
            .Selector("slash-or-wait")
            .Sequence("slash")
            .Inverter("can-only-slash-once")
            .Condition("already-slashed", t => alreadySlashed)
            .End()
            .Do("slash", t => DashAttackSlash())
            .End()
            .Do("wait-for-animation", t =>
            {
                // DashAttackSlash returned Running on the slash tick, so this wait begins on the
                // following tick.
                if (Time.time >= slashStartTime + slashDuration)
                {
                    EndDashAttack();
                    return BehaviourTreeStatus.Success;
                }
                else return BehaviourTreeStatus.Running;
            })
            .End()
            .End()
            .Sequence("player-missed")
            .Condition("player-missed", t => (!playerHit && FinishedDashAttackDash())
                                             || slashMissed)
            .Do("stun-new-queen", t =>
            {
                // dashStunStartTime is zero until the stun starts, so the miss sound and start
                // time are set once.
                if (dashStunStartTime == 0)
                {
                    StartDashAttackMissStun();
                }

                return BehaviourTreeStatus.Success;
            })
            .Do("stunned", t =>
            {
                if (Time.time >= (dashStunStartTime + dashStunDuration))
                {
                    EndDashAttack();
                    return BehaviourTreeStatus.Success;
                }
                else return BehaviourTreeStatus.Running;
            })
            .End()
            .Sequence("target-position-not-reached")
            .Condition("target-position-not-reached",
                t => (!playerHit && !FinishedDashAttackDash()))
            .Do("dash-at-target", t => DashAttackDash(t))
            .End()
            .Do("stop-dashing", t =>
            {
                inDashAttackDash = false;
                return BehaviourTreeStatus.Success;
            })
            .End()
            .End()
            .Build();
    }

    private FluentBehaviourTree.IBehaviourTreeNode StrongAttackTree()
    {
        return new FluentBehaviourTree.BehaviourTreeBuilder()
            .Sequence("strong-attack")
            .Inverter("queen-should-be-ready-to-attack")
            .Condition("is-queen-already-engaged", t => currentlyDashing || currentlyDodging ||
                                                        strongAttackCooldownActive || rayOfStaticActive)
            .End()
            .Selector("should-queen-strong-attack")
            .Condition("is-queen-already-strong-attacking", t => currentlyStrongAttacking)
            .Sequence("start-strong-attack")
            .Condition("is-queen-at-the-correct-distance", t => IsPlayerWithinStrongAttackDistance())
            .Do("disable-navigation", t =>
            {
                return SetNavigationEnabled(false);
            })
            .Do("hide-ray-of-static", t => HideRayOfStatic())
            .Do("set-up-strong-attack", t => SetUpStrongAttack())
            .End()
            .End()
            .Parallel("strong-attack", numFailedStrongAttackNodesToFail, numSuccessfulStrongAttackNodesToSucceed)
            .Do("movement",
                t =>
                {
                    // Moves forward each tick until the queen is strongAttackMovementDistance from
                    // where she started; at about 0.44 units per second, 0.4 units take roughly
                    // 0.9 s if nothing else moves her.
                    if (Vector3.Distance(strongAttackStartingPosition, transform.position) <
                        strongAttackMovementDistance)
                    {
                        MoveForStrongAttackMomentum();
                        return BehaviourTreeStatus.Running;
                    }

                    return BehaviourTreeStatus.Success;
                })
            .Do("swing", t =>
            {
                if (Time.time < strongAttackStartTime + timeUntilStrongAttackSwordSwing)
                {
                    return BehaviourTreeStatus.Running;
                }

                // The Parallel node ticks this child again after the swing, so alreadySwung keeps
                // the damage and sound to one swing per attack.
                if (!alreadySwung)
                {
                    StrongAttackAttack();
                }

                return BehaviourTreeStatus.Success;
            })
            .End()
            .Selector("attack-aftermarth")
            .Sequence("missed")
            .Inverter("need-to-have-missed")
            .Condition("is-player-hit", t => playerHit)
            .End()
            .Do("stunned", t =>
            {
                // Reached only when the swing missed; StrongAttackSwing set the stun start time on
                // that miss.
                if (Time.time >= (strongAttackStunStartTime + strongAttackStunDuration))
                {
                    EndStrongAttack();
                    return BehaviourTreeStatus.Success;
                }
                else return BehaviourTreeStatus.Running;
            })
            .End()
            .Do("wait-for-animation", t =>
            {
                if (Time.time < (swingStartTime + swingDuration))
                {
                    return BehaviourTreeStatus.Running;
                }
                else
                {
                    EndStrongAttack();
                    return BehaviourTreeStatus.Success;
                }
            })
            .End()
            .End()
            .Build();
    }

    /// <summary>
    /// Zeroes velocity so the eased force starts the dash from rest, and aims at the player's
    /// position at the moment the windup ends, not where the player goes afterwards.
    /// </summary>
    private BehaviourTreeStatus StartDashAttack()
    {
        Debug.Log("Starting dash attack");

        rigidbody.velocity = Vector3.zero;
        currentlyDashing = true;

        this.animator.SetBool("Dashing", true);
        this.animator.SetTrigger("StartDash");

        SetDashDirection(player.transform.position);

        // turn the queen around
        this.rigidbody.rotation = Quaternion.LookRotation(dashDirection);
        return BehaviourTreeStatus.Success;
    }

    /// <summary>
    /// Called when the windup timer is at zero; adding deltaTime here moves later ticks on to the
    /// plain wait step.
    /// </summary>
    private BehaviourTreeStatus StartDashAttackWindup(TimeData t)
    {
        this.animator.SetTrigger("StartDash");
        this.animator.SetBool("Dashing", true);

        timeSinceDashWindupStarted += t.deltaTime;
        return BehaviourTreeStatus.Running;
    }

    /// <summary>
    /// Returns Running so this tick ends after the slash; the next tick sees alreadySlashed and
    /// goes to the wait.
    /// </summary>
    private BehaviourTreeStatus DashAttackSlash()
    {
        this.animator.SetBool("Slashing", true);
        this.animator.SetBool("Dashing", false);
        Slash();
        alreadySlashed = true;
        slashStartTime = Time.time;
        newQueenAudioSource.pitch = 2.0f;
        newQueenAudioSource.PlayOneShot(dashHitSound) ;
        return BehaviourTreeStatus.Running;
    }

    /// <summary>
    /// The first call starts the dash state and sound; later calls only add time, which both
    /// FixedUpdate's easing and FinishedDashAttackDash read.
    /// </summary>
    private BehaviourTreeStatus DashAttackDash(TimeData t)
    {
        if (!inDashAttackDash)
        {
            inDashAttackDash = true;
            dashTimeElapsed = 0;
            newQueenAudioSource.pitch = 2.0f;
            newQueenAudioSource.PlayOneShot(dashMovementSound);
        }

        dashTimeElapsed += t.deltaTime;

        return BehaviourTreeStatus.Running;
    }

    private bool FinishedDashAttackDash() => dashTimeElapsed >= dashDuration;

    /// <summary>
    /// Flattens the target to the queen's height so the dash stays horizontal; e.g. a queen at
    /// (0,0,0) and target (3,5,4) gives direction (0.6,0,0.8).
    /// </summary>
    private void SetDashDirection(Vector3 targetPosition)
    {
        dashDirection =
            (new Vector3(targetPosition.x, this.transform.position.y, targetPosition.z) - this.transform.position)
            .normalized;
    }


    /// <summary>
    /// A full 3D distance, so height differences count, unlike the flattened dash direction.
    /// </summary>
    private bool IsPlayerWithinDashDistance()
    {
        return (Vector3.Distance(this.gameObject.transform.position, player.transform.position) <= maxDashDistance);
    }

    /// <summary>
    /// Range and cone test at the moment of the slash; e.g. a player 4 units away at 25 degrees off
    /// forward misses because 25 is not under 20, which sets slashMissed and leads to the stun.
    /// </summary>
    private void Slash()
    {
        float distance = Vector3.Distance(transform.position, player.transform.position);
        float angle = Vector3.Angle(transform.forward, Vector3.Normalize(player.transform.position - transform.position));

        if (distance < slashDistance && angle < slashAngle)
        {
            player.TakeHit(this.gameObject, slashDamage);
        }
        else
        {
            slashMissed = true;
            Debug.Log("Missed the slash! Distance: " + distance + " Angle: " + angle);
        }
    }

    /// <summary>
    /// Resets all dash state, then starts the cooldown that keeps the dash branch's guard failing
    /// for dashAttackCooldown seconds.
    /// </summary>
    private void EndDashAttack()
    {
        this.animator.SetBool("Dashing", false);
        this.animator.SetBool("Slashing", false);
        ResetDashAttack();
        this.dashAttackCooldownActive = true;
        dashAttackCooldownRemaining = dashAttackCooldown;
    }

    private void StartDashAttackMissStun()
    {
        SetDashStunStartTime(Time.time);
        newQueenAudioSource.pitch = 2.0f;
        newQueenAudioSource.PlayOneShot(dashMissSound);
    }

    private void SetDashStunStartTime(float time)
    {
        this.dashStunStartTime = time;
    }

    /// <summary>
    /// Putting the windup timer back to zero makes the next dash replay the windup animation;
    /// zeroing the stun start time lets the next miss start a fresh stun.
    /// </summary>
    private void ResetDashAttack()
    {
        SetDashStunStartTime(0);
        SetDashDirection(Vector3.zero);
        dashTimeElapsed = 0f;
        timeSinceDashWindupStarted = 0f;
        playerHit = false;
        currentlyDashing = false;
        inDashAttackDash = false;
        alreadySlashed = false;
        slashStartTime = 0;
        slashMissed = false;
    }

    /// <summary>
    /// Counts down with the frame delta; the flag clears on the first frame after the remaining
    /// time reaches zero or below, so the cooldown lasts about one frame longer than configured.
    /// </summary>
    private void UpdateDashAttackCooldown()
    {
        if (dashAttackCooldownActive)
        {
            if (dashAttackCooldownRemaining > 0)
            {
                dashAttackCooldownRemaining -= Time.deltaTime;
            }
            else
            {
                dashAttackCooldownActive = false;
            }
        }
    }

    private bool IsPlayerWithinStrongAttackDistance()
    {
        return (Vector3.Distance(transform.position, player.transform.position) <= maxStrongAttackDistance);
    }

    /// <summary>
    /// Records the start position and time that the movement and swing children measure against,
    /// and turns the queen toward the player.
    /// </summary>
    private BehaviourTreeStatus SetUpStrongAttack()
    {
        Debug.Log("Starting strong attack.");

        currentlyStrongAttacking = true;
        strongAttackStartingPosition = transform.position;
        strongAttackStartTime = Time.time;
        SetStrongAttackTargetLocation(player.transform.position);
        LookAtPlayer();

        return BehaviourTreeStatus.Success;
    }

    private void SetStrongAttackTargetLocation(Vector3 position)
    {
        strongAttackTargetPosition = position;
    }

    /// <summary>
    /// Moves the transform directly along the current facing rather than through forces or the
    /// agent.
    /// </summary>
    private void MoveForStrongAttackMomentum()
    {
        transform.position += transform.forward * Time.deltaTime * strongAttackMovementSpeed;
    }

    /// <summary>
    /// Resolves the hit first, then starts the animation and records swingStartTime for the
    /// post-hit wait.
    /// </summary>
    private void StrongAttackAttack()
    {
        StrongAttackSwing();
        this.animator.SetTrigger("StrongAttack");
        swingStartTime = Time.time;
        alreadySwung = true;
        newQueenAudioSource.pitch = 2.0f;
        newQueenAudioSource.PlayOneShot(strongAttackSound);
    }

    /// <summary>
    /// A hit sets playerHit, which makes the aftermath take the short wait; a miss records the stun
    /// start instead. Unlike Slash, no separate miss flag is used.
    /// </summary>
    private void StrongAttackSwing()
    {
        float distance = Vector3.Distance(transform.position, player.transform.position);
        float angle = Vector3.Angle(transform.forward,
            Vector3.Normalize(player.transform.position - transform.position));

        if (distance < strongAttackSwingDistance && angle < strongAttackSwingAngle)
        {
            player.TakeHit(this.gameObject, strongAttackDamage);
            playerHit = true;
        }
        else
        {
            Debug.Log("Missed the swing! Distance: " + distance + " Angle: " + angle);
            strongAttackStunStartTime = Time.time;
        }
    }

    /// <summary>
    /// Resets the strong-attack state and starts its cooldown, which blocks the branch for
    /// strongAttackCooldown seconds.
    /// </summary>
    private void EndStrongAttack()
    {
        ResetStrongAttack();
        this.strongAttackCooldownActive = true;
        strongAttackCooldownRemaining = this.strongAttackCooldown;
    }
    
    private void ResetStrongAttack()
    {
        alreadySwung = false;
        strongAttackStunStartTime = 0;
        SetStrongAttackTargetLocation(Vector3.zero);
        playerHit = false;
        currentlyStrongAttacking = false;
        swingStartTime = 0;
    }

    private void UpdateStrongAttackCooldown()
    {
        if (strongAttackCooldownActive)
        {
            if (strongAttackCooldownRemaining > 0)
            {
                strongAttackCooldownRemaining -= Time.deltaTime;
            }
            else strongAttackCooldownActive = false;
        }
    }

    
    /// <summary>
    /// True only while the player is dashing with this queen's object as the dash target.
    /// </summary>
    private bool IsPlayerDashingTowardsNewQueen()
    {
        return player.Dashing && player.DashTargetObject == gameObject;
    }

    /// <summary>
    /// Relies on the player's own danger-area test for the queen's object.
    /// </summary>
    private bool IsPlayerStrongAttackingNewQueen()
    {
        return player.StrongAttacking && player.IsObjectInStrongAttackDangerArea(gameObject);
    }

    /// <summary>
    /// Clears earlier dodge state first so a stale strong-attack flag cannot steer the direction.
    /// </summary>
    private BehaviourTreeStatus RegisterPlayerDashThreat()
    {
        ResetDodge();
        this.playerDashingAtQueen = true;
        this.currentlyDodging = true;
        return BehaviourTreeStatus.Success;
    }

    private BehaviourTreeStatus RegisterPlayerStrongAttackThreat()
    {
        this.playerStrongAttackingAtQueen = true;
        this.currentlyDodging = true;
        return BehaviourTreeStatus.Success;
    }
    
    /// <summary>
    /// Strong attacks are dodged by stepping back and dashes by side-stepping to the queen's right;
    /// the strong-attack check comes first.
    /// </summary>
    private BehaviourTreeStatus SetDodgeDirection()
    {
        if (playerStrongAttackingAtQueen)
        {
            dodgeDirection = -transform.forward;
        }
        else if (playerDashingAtQueen)
        {
            dodgeDirection = transform.right;
        }
        
        return BehaviourTreeStatus.Success;
    }
    
    
    /// <summary>
    /// Sets inDodgeMotion so later ticks skip this and wait for dodgeDuration instead.
    /// </summary>
    private BehaviourTreeStatus InitiateDodge()
    {
        this.animator.SetTrigger("Dodge");
        this.rigidbody.AddForce(dodgeDirection * dodgeForce);
        this.dodgeStartTime = Time.time;
        this.inDodgeMotion = true;
        this.newQueenAudioSource.pitch = 2.0f;
        this.newQueenAudioSource.PlayOneShot(this.dodgeSound);
        return BehaviourTreeStatus.Success;
    }

    private void EndDodge()
    {
        ResetDodge();
        this.dodgeCooldownActive = true;
        this.dodgeCooldownRemaining = this.dodgeCooldown;
    }

    /// <summary>
    /// Clears the flags and direction; used both when a dodge ends and when a new dash threat is
    /// registered.
    /// </summary>
    private void ResetDodge()
    {
        this.currentlyDodging = false;
        this.dodgeStartTime = 0;
        this.playerDashingAtQueen = false;
        this.playerStrongAttackingAtQueen = false;
        inDodgeMotion = false;
        dodgeDirection = Vector3.zero;
    }

    /// <summary>
    /// Same countdown pattern as the attack cooldowns; the dodge guard fails while
    /// dodgeCooldownActive holds.
    /// </summary>
    private void UpdateDodgeCooldown()
    {
        if (dodgeCooldownActive)
        {
            if (dodgeCooldownRemaining > 0)
            {
                dodgeCooldownRemaining -= Time.deltaTime;
            }
            else dodgeCooldownActive = false;
        }
    }
    
    /// <summary>
    /// The first call marks the ray active and restarts its timer; calls after that turn toward the
    /// player until firstRayOfStaticChargeTime has passed. During the second ray and the stun, the
    /// timer is already past the charge time, so this returns Success at once.
    /// </summary>
    private BehaviourTreeStatus ChargeFirstRayOfStatic(TimeData t)
    {
        if (!rayOfStaticActive)
        {
            rayOfStaticActive = true;
            timeSinceRayOfStaticStarted = 0f;
            animator.SetTrigger("BeamCharging");
        }

        if (timeSinceRayOfStaticStarted >= firstRayOfStaticChargeTime)
        {
            return BehaviourTreeStatus.Success;
        }

        timeSinceRayOfStaticStarted += t.deltaTime;
        LookAtPlayer();
        return BehaviourTreeStatus.Running;
    }

    /// <summary>
    /// Counts the first ray's timer on through the windup; returns Success once charge plus windup
    /// time has passed.
    /// </summary>
    private BehaviourTreeStatus WaitForFirstRayOfStatic(TimeData t)
    {
        if (timeSinceRayOfStaticStarted >= firstRayOfStaticChargeTime + rayOfStaticWindupTime)
        {
            return BehaviourTreeStatus.Success;
        }

        timeSinceRayOfStaticStarted += t.deltaTime;
        return BehaviourTreeStatus.Running;
    }

    /// <summary>
    /// Shows the ray until charge, windup and duration add up (1.0 + 0.1 + 0.4 = 1.5 s by default),
    /// then hides it. After that it keeps returning Success, hiding the ray on each call.
    /// </summary>
    private BehaviourTreeStatus ExecuteFirstRayOfStatic(TimeData t)
    {
        if (timeSinceRayOfStaticStarted >= firstRayOfStaticChargeTime + rayOfStaticWindupTime + rayOfStaticDuration)
        {
            rayOfStatic.Hide();
            return BehaviourTreeStatus.Success;
        }

        rayOfStatic.Show();
        timeSinceRayOfStaticStarted += t.deltaTime;
        return BehaviourTreeStatus.Running;
    }

    /// <summary>
    /// Returns Running so the trigger fires on its own tick; the flag routes later ticks to the
    /// timer step.
    /// </summary>
    private BehaviourTreeStatus PlayFireAnimationAndWait()
    {
        startedRayOfStaticWait = true;
        animator.SetTrigger("Fire");

        return BehaviourTreeStatus.Running;
    }

    /// <summary>
    /// A new list means bees from an earlier fade-away no longer count toward dropDownThreshold.
    /// </summary>
    private BehaviourTreeStatus ResetSpawnedEnemiesList()
    {
        this.spawnedEnemies = new List<Enemy>();
        return BehaviourTreeStatus.Success;
    }

    /// <summary>
    /// Stores the position before moving on, so the bee spawns where the queen faded. Clearing
    /// hasFadeTarget makes the next tick pick a new destination. Returning Running ends this tick
    /// here.
    /// </summary>
    private BehaviourTreeStatus Fade()
    {
        this.previousFadeLocation = this.transform.position;

        LookAtPlayer();
        this.spawnedEnemies.Add(SummonBee());
        fadesRemaining--;
        // Random.Range with integers excludes the upper bound, so the index stays valid;
        // hurtSounds needs at least one clip.
        newQueenAudioSource.clip = hurtSounds[UnityEngine.Random.Range(0, hurtSounds.Length)];
        newQueenAudioSource.pitch = 1.0f ;
        newQueenAudioSource.Play() ;
        
        navMeshAgent.ResetPath();
        hasFadeTarget = false;


        return BehaviourTreeStatus.Running;
    }

    /// <summary>
    /// Throws if no NavMesh point is found near the chosen spot, which stops this tick's
    /// evaluation.
    /// </summary>
    private BehaviourTreeStatus SetFadeTarget()
    {
        Vector3 position;
        bool found = TryFindRandomNavMeshPosition(player.transform.position, fadeAwayRadius, out position);

        if (!found)
        {
            throw new System.ApplicationException("Could not sample NavMesh position to go to in fade away action.");
        }
        navMeshAgent.SetDestination(position);
        hasFadeTarget = true;
        return BehaviourTreeStatus.Success;
    }

    /// <summary>
    /// Moves the rigidbody straight to the platform. Returning Running ends the tick; on the next
    /// tick alreadyAtSafePlatform sends the tree to the wait-then-drop sequence.
    /// </summary>
    private BehaviourTreeStatus JumpToSafePlatform()
    {
        rigidbody.position = safePlatform.transform.position;
        alreadyAtSafePlatform = true;

        PlayLandFromTeleportAnimation();

        return BehaviourTreeStatus.Running;
    }

    /// <summary>
    /// Resetting the windup timer to zero lets the next PlayWindupAnimAndWait call replay the
    /// teleport animation.
    /// </summary>
    private void PlayLandFromTeleportAnimation()
    {
        timeSinceTeleportWindupStarted = 0;
        animator.SetBool("Teleporting", false);
        this.teleportInParticles.Play();
    }

    /// <summary>
    /// Picks a point on a horizontal circle of the given radius around center, then asks the
    /// NavMesh for the nearest walkable point within radius of it. E.g. an angle of 90 turns
    /// forward into right, so with radius 10 the sample is center + (10,0,0).
    /// </summary>
    private bool TryFindRandomNavMeshPosition(Vector3 center, float radius, out Vector3 position)
    {
        float randomAngle = UnityEngine.Random.value * 360;
        Vector3 direction = Quaternion.AngleAxis(randomAngle, Vector3.up) * Vector3.forward;

        NavMeshHit navMeshHit;
        if (NavMesh.SamplePosition(center + direction * radius, out navMeshHit, radius, NavMesh.AllAreas))
        {
            position = navMeshHit.position;
            return true;
        }

        position = Vector3.zero;
        return false;
    }

    /// <summary>
    /// Checking pathPending first stops a path that is still being computed from being treated as
    /// already arrived.
    /// </summary>
    private bool IsWithinThresholdOfDestination(float threshold)
    {
        return !navMeshAgent.pathPending && navMeshAgent.remainingDistance < threshold;
    }

    /// <summary>
    /// Loads the prefab by resource name each time and spawns it unrotated where the queen last
    /// faded; throws if the prefab has no Enemy component.
    /// </summary>
    private Enemy SummonBee()
    {
        string resourceName = "swarmer";

        GameObject summonedBee = (GameObject) GameObject.Instantiate(Resources.Load(resourceName),
            this.previousFadeLocation,
            Quaternion.identity);

        Enemy enemyInstance = summonedBee.GetComponent<Enemy>();

        if (enemyInstance == null)
        {
            throw new System.ApplicationException(
                "New Queen: Tried to summon a bee but the specified resource '" + resourceName +
                "' didn't have an Enemy script on it.");
        }

        return enemyInstance;
    }

    /// <summary>
    /// Setting alreadyDroppedFromPlatform first keeps the windup check passing on later ticks,
    /// since PlayLandFromTeleportAnimation zeroes the windup timer.
    /// </summary>
    private BehaviourTreeStatus Drop()
    {
        alreadyDroppedFromPlatform = true;

        this.rigidbody.position = returnPlatform.transform.position;

        PlayLandFromTeleportAnimation();

        return BehaviourTreeStatus.Success;
    }
    
    
    /// <summary>
    /// Clearing hitReceived makes the fade-away branch's first condition fail, so the
    /// lower-priority branches run again.
    /// </summary>
    private void ResetFadeAway()
    {
        hitReceived = false;
        this.fadesRemaining = numberOfFades;
        alreadyAtSafePlatform = false;
        alreadyDroppedFromPlatform = false;
        previousFadeLocation = Vector3.zero;
        timeSinceLandWindupStarted = 0f;

        ResetSpawnedEnemiesList();
    }

    /// <summary>
    /// Returns Running until enough bees are dead; if fewer bees are spawned than
    /// dropDownThreshold, this keeps returning Running.
    /// </summary>
    private BehaviourTreeStatus WaitTillReadyToDrop()
    {
        int enemiesKilled = spawnedEnemies.Where(enemy => enemy.IsDead()).Count();
        return enemiesKilled >= dropDownThreshold ? BehaviourTreeStatus.Success : BehaviourTreeStatus.Running;
    }

    /// <summary>
    /// Plays the teleport-out animation and particles only when the timer is at zero, then counts
    /// time; callers check the timer against teleportWindupDuration.
    /// </summary>
    private BehaviourTreeStatus PlayWindupAnimAndWait(TimeData t)
    {
        if (timeSinceTeleportWindupStarted <= 0f)
        {
            animator.SetTrigger("StartTeleport");
            animator.SetBool("Teleporting", true);
            this.teleportOutParticles.Play();
        }

        timeSinceTeleportWindupStarted += t.deltaTime;
        return BehaviourTreeStatus.Running;
    }

    /// <summary>
    /// Waits teleportWindupDuration after landing, then resets the fade-away state so the next hit
    /// can start another one.
    /// </summary>
    private BehaviourTreeStatus FinishFadeAway(TimeData t)
    {
        if (timeSinceLandWindupStarted >= teleportWindupDuration)
        {
            ResetFadeAway();
            return BehaviourTreeStatus.Success;
        }

        timeSinceLandWindupStarted += t.deltaTime;
        return BehaviourTreeStatus.Running;
    }

    /// <summary>
    /// Sets deathStarted so the death branch skips this on later ticks.
    /// </summary>
    private BehaviourTreeStatus Die()
    {
        this.OnDeath();
        this.healthBar.HideBossHealth();

        this.animator.SetTrigger("Dead");
        deathStarted = true;
        return BehaviourTreeStatus.Success;
    }

    private BehaviourTreeStatus HideRayOfStatic()
    {
        rayOfStatic.Hide();

        return BehaviourTreeStatus.Success;
    }

    /// <summary>
    /// Compares squared lengths, which gives the same result as comparing distances without the
    /// square root.
    /// </summary>
    private bool PlayerInRange(float maxRange)
    {
        return (this.transform.position - player.transform.position).sqrMagnitude <= maxRange * maxRange;
    }

    /// <summary>
    /// Zeroes the vertical offset so the queen only turns about the up axis.
    /// </summary>
    private void LookAtPlayer()
    {
        Vector3 playerHorizontalPosition = player.transform.position - this.transform.position;
        playerHorizontalPosition.y = 0f;

        rigidbody.MoveRotation(Quaternion.LookRotation(playerHorizontalPosition));
    }

    /// <summary>
    /// The agent and a kinematic rigidbody drive movement while navigating; turning the agent off
    /// makes the rigidbody dynamic so dash and dodge forces can move it.
    /// </summary>
    private BehaviourTreeStatus SetNavigationEnabled(bool enabled)
    {
        this.animator.SetBool("Running", enabled);
        navMeshAgent.enabled = enabled;
        rigidbody.isKinematic = enabled;
        return BehaviourTreeStatus.Success;
    }

    /*!
     * Deal damage to the enemy.
     */
    public override void DealDamage(float damageToDeal)
    {
        // Plays the hit reaction, then leaves the damage handling to the base class.
        this.animator.SetTrigger("Hit");
        base.DealDamage(damageToDeal);
    }

    /// <summary>
    /// Frozen stops ticking and cooldowns alike. Cooldowns update after the tick, so one started
    /// during this tick already counts down this frame.
    /// </summary>
    private void Update()
    {
        if (this.Frozen)
        {
            return;
        }
        
        queenAI.Tick(new FluentBehaviourTree.TimeData(Time.deltaTime));
        UpdateDashAttackCooldown();
        UpdateStrongAttackCooldown();
        UpdateDodgeCooldown();
    }

    /// <summary>
    /// Runs on the physics step and applies the dash force only while the dash is active.
    /// </summary>
    private void FixedUpdate()
    {
        if (inDashAttackDash)
        {
            // easeout the dash force, https://www.wolframalpha.com/input/?i=plot+cos(x%2F2*pi)+from+0+to+1
            float durationRatio = Mathf.Clamp01(dashTimeElapsed / dashDuration);

            // Eases the force from full to zero: at ratio 0 it is 1500, at 0.5 cos(pi/4) gives
            // about 1061, and at 1 it is 0; the clamp keeps the cosine from going negative.
            float force = Mathf.Cos(durationRatio * 0.5f * Mathf.PI) * dashForce;
            rigidbody.AddForce(dashDirection * force);
        }
    }

    /// <summary>
    /// Collisions matter only while the queen is dashing: a player who is not dashing counts as
    /// hit, and a player who is also dashing knocks the queen back.
    /// </summary>
    private void OnCollisionEnter(Collision collision)
    {
        var collidedPlayer = collision.gameObject.GetComponent<Player>();
        if (collidedPlayer != null)
        {
            if (!collidedPlayer.Dashing && currentlyDashing)
            {
                playerHit = true;
            }
            else if (currentlyDashing)
            {
                var direction = collidedPlayer.transform.position - transform.position;
                // Flattening before normalizing keeps the knockback horizontal.
                direction.y = 0;
                direction.Normalize();
                direction *= -1; // now it's not the player direction, but our direction relative to the player
                
                this.rigidbody.AddForce(direction * clashKnockBackForce, ForceMode.Impulse);
            }
        }
    }
}
