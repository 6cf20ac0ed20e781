/*
 * Drives a boss enemy through a behaviour tree that is built once in Start and ticked every
 * Update. In priority order, the tree tries these branches: dying, continuing an ongoing
 * jump-slam, continuing a jump or a slam, reacting to a nearby player, and acting at range. Near
 * the player it slams if the player is stunned and otherwise leaps to a fixed jump target. At
 * range it either summons swarmers or jump-slams onto the player. Each tick walks the tree from
 * the root, so progress is kept in flag and timestamp fields that condition nodes test to skip
 * stages already started, and the Reset methods clear them and start cooldowns. Update counts
 * those cooldowns down, FixedUpdate turns fixedUpdateForce into velocity, and collisions deal
 * damage while isAttacking is set.
 */
using System.Collections.Generic;
using FluentBehaviourTree;
using RSG;
using UnityEngine;

/// <summary>
/// Implements IAttacker so it can pass itself as the source when it damages other enemies on
/// contact.
/// </summary>
public class EffigyOfSin : Enemy, IAttacker
{
    // ---- General ----
    [SerializeField]
    [Header("General")]
    [Tooltip("The distance that the effigy will note the player as close to them.")]
    private float closeDistance = 3.91f;

    [Header("Audio")]
    public AudioClip jumpStartSound;
    public AudioClip jumpEndSound;
    public AudioClip slamSound;
    public AudioClip spawnSwarmersSound;
    public AudioClip breathingSound;
    public AudioClip[] hurtSounds;
    public AudioClip deathSound;

    [SerializeField]
    private float rotationSpeed = 7.0f;

    /// <summary>
    /// Marked for injection; Start reads the Player from it, so it must be set before Start runs.
    /// </summary>
    [Dependency]
    public IPlayerManager PlayerManager { get; set; }

    // ---- Private Variables ----

    private AudioSource[] effigyAudioSources;
    /// <summary>
    /// Start splits three AudioSource components by index. Default carries jump, landing, hurt and
    /// death clips, secondary carries slam and summon clips, and breathing carries the stun and
    /// recovery breath.
    /// </summary>
    private AudioSource defaultAudioSource;
    private AudioSource secondaryAudioSource;
    private AudioSource breathingAudioSource;
    private Renderer[] renderers;
    private Animator animator;
    /// <summary>
    /// Root of the tree built in Start; ticked once per Update with the frame's delta time.
    /// </summary>
    IBehaviourTreeNode EffigyAI;
    /// <summary>
    /// Fixed destination used when retreating from a nearby, non-stunned player; Start finds it by
    /// the object name "Effigy Jump Target".
    /// </summary>
    private Transform jumpTarget;

    private Rigidbody rigidbody;
    private NavMeshObstacle navMeshObstacle;

    /// <summary>
    /// True while a slam lunge or a jump is under way; it gates collision damage in OnCollisionStay
    /// and disables the NavMeshObstacle in Update.
    /// </summary>
    private bool isAttacking;
    /// <summary>
    /// Damage each collision deals while attacking; both the slam and the jump set it to
    /// slamDamage.
    /// </summary>
    private int attackDamage;

    private Player player;

    private float slamWindUpStartTime;
    private bool alreadyWindingUpSlam;
    /// <summary>
    /// Enemies already damaged by the current attack, so each takes damage at most once per slam or
    /// jump; cleared when a slam windup or a jump begins.
    /// </summary>
    private IList<Enemy> enemiesHit = new List<Enemy>();
    /// <summary>
    /// Set when the current attack hits the player; a slam that finishes with this still false
    /// leads to the post-slam stun.
    /// </summary>
    private bool hitPlayer;
    private float slamStunStartTime;
    private bool stunnedAfterSlam;
    private float slamAnimationStartTime;

    private bool currentlySlamming;

    // ---- Slam Jump ----
    [Header("Slam")]

    [Tooltip("The duration of the slam windup")]
    [SerializeField]
    private float slamWindUpDuration = 0.2f;

    [Tooltip("Duration of the main part of the slam attack")]
    [SerializeField]
    private float slamDuration = 1.0f;

    [Tooltip("Force to propel the effigy forward with during the slam")]
    [SerializeField]
    private float slamMovementForce = 500.0f;

    [Tooltip("The distance away from the effigy that the player will be damaged/enemies knocked back by it's slam.")]
    [SerializeField]
    private float slamEffectDistance = 3.91f;

    [Tooltip("The angle from the effigy's forward direction that the player will be damged and enemies will be knocked back by it's slam. ")]
    [SerializeField]
    private float slamEffectAngle = 40.0f;

    [SerializeField]
    [Tooltip("The damage that the slam will do to slammed targets.")]
    private int slamDamage = 15;

    [Tooltip("The duration that the effigy's slam animation will run for.")]
    [SerializeField]
    private float slamAnimationDuration = 1.0f;

    [SerializeField]
    [Tooltip("The force applied to the player when they are hit by a slam.")]
    private float slamKnockBackForce = 10000.0f;

    [SerializeField]
    [Tooltip("The duration of the slam cooldown.")]
    private float slamCooldown = 5.0f;

    /// <summary>
    /// Set by ResetSlam and cleared by UpdateSlamCooldown; while set, SlamTree fails at its first
    /// node.
    /// </summary>
    private bool slamCooldownActive;
    private float slamCooldownRemaining;

    [Tooltip("Duration the Effigy is stunned for after slamming and not hitting the player")]
    [SerializeField]
    private float slamStunDuration = 2.0f;

    [Header("Jump")]
    [Tooltip("Duration of the windup for the jump")]
    [SerializeField]
    private float jumpWindupDuration = .3f;

    [SerializeField]
    private AnimationCurve jumpElevationCurve;

    [Tooltip("The horizontal position the jump should be at throughout its duration.")]
    [SerializeField]
    private AnimationCurve jumpMovementCurve;

    [Tooltip("The duration of the jump from jumping to landing.")]
    [SerializeField]
    private float jumpDuration = 1.0f;

    [SerializeField]
    private float jumpHeight = 10.0f;

    [SerializeField]
    [Tooltip("The duration that the effigy will slide forwards after a jump.")]
    private float slideDuration;

    [SerializeField]
    [Tooltip("The speed at which the effigy will slide after a jump")]
    private float slideSpeed;

    [SerializeField]
    [Tooltip("The duration of the jump cooldown.")]
    private float jumpCooldown = 5.0f;

    private float jumpWindupStartTime;
    private bool windingUpJump;

    private bool currentlyJumping;
    /// <summary>
    /// Destination of the current jump, set before JumpTree runs: the player's position for
    /// jump-slams, or jumpTarget's position for retreats.
    /// </summary>
    private Vector3 currentJumpTarget;
    private float jumpStartTime;
    private Vector3 jumpStartPosition;
    private float slideStartTime;
    private bool slideStarted;

    private bool jumpCooldownActive;
    private float jumpCooldownRemaining;

    // ---- Bee ----
    [Header("Summon")]
    [SerializeField]
    [Tooltip("The radius away from the effigy that swarmers will be summoned.")]
    private float beeSummonRadius = 5f;

    [SerializeField]
    [Tooltip("The number of swarmers to summon when NOT on low health")]
    private int normalBeeCount = 4;

    [SerializeField]
    [Tooltip("The number of swarmers to summon when on low health.")]
    private int lowHealthBeeCount = 8;

    [SerializeField]
    [Range(0.01f, 1.0f)]
    [Tooltip("The threshold (percentage of health) that the effigy enters low health.")]
    private float lowHealthThreshold = 0.2f;

    private bool alreadySummoned;

    // ---- Death ----
    [Header("Death")]
    [Tooltip("The duration of the death animation.")]
    [SerializeField]
    private float deathDuration = 3.0f;

    private bool deathStarted;
    private float deathStartTime;

    // ---- General Behaviour ----
    private Vector3 fixedUpdateForce = Vector3.zero;

    /// <summary>
    /// Where the effigy is put back if CheckFallenOffEdge finds it below the floor.
    /// </summary>
    private Vector3 startingPosition;

    /// <summary>
    /// 1 picks summoning and 2 picks a jump-slam; rolled only when every ranged option is free.
    /// </summary>
    private int randomChoiceIndex;

    /// <summary>
    /// Keeps a combined jump-then-slam going across ticks, because the branch that continues it is
    /// checked before the distance-based branches.
    /// </summary>
    private bool currentlyJumpSlamming;

    private BossHitPointsUI healthBar;

    // ---- Unity Methods ----

    void Start()
    {
        base.Start();
        GuiltController.RegisterEffigyStart();
        player = PlayerManager.Player;
        rigidbody = GetComponent<Rigidbody>();

        navMeshObstacle = GetComponent<NavMeshObstacle>();

        healthBar = Utils.ExpectComponentInLoadedScenes<BossHitPointsUI>();

        effigyAudioSources = GetComponents<AudioSource>();

        // The index order of the components decides each source's role, so this object needs at
        // least three AudioSource components.
        defaultAudioSource = effigyAudioSources[0];
        secondaryAudioSource = effigyAudioSources[1];
        breathingAudioSource = effigyAudioSources[2];

        healthBar.ShowBossHealth(this);
        startingPosition = transform.position;
        jumpTarget = Utils.ExpectComponentInLoadedScenes<Transform>("Effigy Jump Target");

        renderers = GetComponentsInChildren<Renderer>();
        animator = Utils.ExpectComponent<Animator>(this.gameObject);

        // The root selector tries its branches in order and stops at the first that succeeds or is
        // still running, so an earlier branch such as death overrides every later one.
        EffigyAI = new BehaviourTreeBuilder()
            .Selector("effigy-logic")
            // Start: Check for death
            .Sequence("die")
            .Condition(
                "out-of-health",
                time => CheckForDeath()
            )
            .Do(
                "Die",
                time => Die()
            )
            .End()
            // End: Check for death

            // Start: Check if an ongoing Jump slam
            .Sequence("continue-jump-slamming")
            .Condition(
                "currently-jump-slamming",
                time => currentlyJumpSlamming
            )
            .Selector("jump-or-slam")
            .Sequence("jump")
            .Inverter(
                "cooldown-means-jump-finished"
            )
            .Condition(
                "cooling-down",
                t => jumpCooldownActive
            )
            .End()
            .Splice(JumpTree())
            .End()
            .Splice(SlamTree())
            // Mark the jump slam as finished
            .Do(
                "mark-jump-slam-as-complete",
                time =>
                {
                    // Reached only when both the jump branch and SlamTree fail, which means both
                    // the jump cooldown and the slam cooldown are running. Clearing the flag hands
                    // control back to the lower branches.
                    currentlyJumpSlamming = false;
                    return BehaviourTreeStatus.Success;
                }
            )
            .End()
            .End()
            // End: Check if an ongoing Jump slam

            // Start: Check if an ongoing jump
            .Sequence("continue-jump")
            .Condition("currently-jumping", time => currentlyJumping)
            .Splice(JumpTree())
            .End()
            // End: Check if an ongoing jump

            // Start: Check if an ongoing slam
            .Sequence("continue-slam")
            .Condition("currently-slamming", time => currentlySlamming)
            .Splice(SlamTree())
            .End()
            // End: Check if an ongoing slam

            // Start: Player is close
            .Sequence("player-is-close")
            .Condition(
                "is-player-close",
                time => CheckIfPlayerIsClose()
            )
            .Selector("is-player-stunned")
            // Start: Player is stunned
            .Sequence("player-is-stunned")
            .Condition(
                "is-player-stunned",
                time => player.PlayerStunned
            )
            .Splice(SlamTree())
            .End()
            // End: Player is stunned
            // Start: Player is not stunned
            .Sequence("jump-to-safety")
            .Do(
                "pick-destination",
                time =>
                {
                    // If JumpTree then fails on an active jump cooldown, this sequence fails. The
                    // root then falls through to the far-player branch, which has no distance
                    // check of its own.
                    currentJumpTarget = jumpTarget.position;
                    return BehaviourTreeStatus.Success;
                }
            )
            .Splice(JumpTree())
            .End()
            // End: Player is not stunned
            .End()
            .End()
            // End: Player is close

            // Start: Player is far away
            .Sequence("player-is-far")
            .Selector("pick-course-of-action")
            // Start: Summon bees OR start jump slam sequence
            .Sequence("bees-and-jumpSlam-available")
            .Condition(
                "is-everything-available",
                time => !jumpCooldownActive && !slamCooldownActive && !CheckForSwarmers()
            )
            // Choose a course of action
            .Do(
                "pick-ranged-option",
                time =>
                {
                    // Unity's integer Random.Range excludes the upper bound, so the roll is 1 or 2
                    // with equal odds.
                    randomChoiceIndex = Random.Range(1, 3);
                    return BehaviourTreeStatus.Success;
                }
            )
            // Follow course of action
            .Selector("act")
            // Summon bees
            .Sequence("spawn-bees")
            .Condition(
                "chose-spawn-bees",
                time => randomChoiceIndex == 1
            )
            .Do(
                "spawn-bees",
                time => SpawnBees()
            )
            .End()
            // End: Summon bees
            // Jump Slam to player
            .Sequence("jump-slam")
            .Do(
                "set-target-as-player",
                time =>
                {
                    // From the next tick the flag lets the continue-jump-slamming branch take
                    // over, so the slam still follows even if the player is close by then.
                    currentlyJumpSlamming = true;
                    currentJumpTarget = player.transform.position;
                    return BehaviourTreeStatus.Success;
                }
            )
            .Splice(JumpTree())
            .Splice(SlamTree())
            .End()
            // End: Jump Slam to player
            .End()
            .End()
            // End: Summon bees OR start jump slam sequence

            // Start: Only bees available
            .Sequence("only-bees-available")
            .Inverter("no-bees-should-be-active")
            .Condition(
                "bees-active",
                time => CheckForSwarmers()
            )
            .End()
            .Do(
                "spawn-bees",
                time => SpawnBees()
            )
            .End()
            // End: Only bees available

            // Start: Only jump slam available
            .Sequence("only-jumpSlam-available")
            .Condition(
                "can-jumpSlam",
                time => !jumpCooldownActive && !slamCooldownActive
            )
            // Jump Slam to player
            .Do(
                "set-player-as-target",
                time =>
                {
                    // Reached when swarmers are still alive, since the only-bees branch before
                    // this one failed, and both cooldowns are free; it starts the same jump-slam
                    // as the random branch.
                    currentlyJumpSlamming = true;
                    currentJumpTarget = player.transform.position;
                    return BehaviourTreeStatus.Success;
                }
            )
            .Splice(JumpTree())
            .Splice(SlamTree())
            .End()
            // End: Jump Slam to player
            // End: Only jump slam available

            // Nothing available
            .Do(
                "wait-for-cooldowns",
                time => BehaviourTreeStatus.Running
            )
            // End : Nothing available
            .End()
            .End()
            .End()
            .Build();
    }

    /// <summary>
    /// Builds the slam stages: wind up while turning to the player, lunge forward for slamDuration,
    /// then either stun (when the lunge missed the player) or reset at once, which starts the slam
    /// cooldown. Each stage is guarded by a flag or timestamp so later ticks skip finished steps.
    /// </summary>
    private IBehaviourTreeNode SlamTree()
    {
        return new BehaviourTreeBuilder()
            .Sequence("slam-logic")
            .Inverter("must-not-be-cooling-down")
            .Condition(
                "slam-cooldown-active",
                t => slamCooldownActive
            )
            .End()
            .Selector("start-slam-windup")
            .Condition(
                "already-started-windup",
                time => alreadyWindingUpSlam
            )
            .Do(
                "start-slam-windup",
                time => StartSlamWindup()
            )
            .End()
            .Do(
                "look-at-player",
                time =>
                {
                    // Once the windup time has passed this node succeeds immediately, so later
                    // ticks stop turning and move on to PerformSlam.
                    if (CheckSlamWindupCompletion())
                    {
                        return BehaviourTreeStatus.Success;
                    }
                    LookAtSmoothly(player.transform.position);
                    return BehaviourTreeStatus.Running;
                }
            )
            .Do(
                "perform-slam",
                time => PerformSlam()
            )
            .Selector("stun")
            .Sequence("should-stun")
            .Condition(
                "stun-not-already-in-progress",
                time => !stunnedAfterSlam
            )
            .Condition(
                "didn't-hit-player",
                time => !hitPlayer
            )
            .Do(
                "start-stun",
                time =>
                {
                    // The breath only starts if it is not already playing, so repeated calls do
                    // not restart the clip.
                    if (!breathingAudioSource.isPlaying)
                    {
                        breathingAudioSource.clip = breathingSound;
                        breathingAudioSource.Play();
                    }

                    // Zeroing fixedUpdateForce stops FixedUpdate from writing velocity. Clearing
                    // isAttacking ends collision damage and lets Update turn the NavMeshObstacle
                    // back on.
                    stunnedAfterSlam = true;
                    slamStunStartTime = Time.time;
                    fixedUpdateForce = Vector3.zero;
                    isAttacking = false;
                    return BehaviourTreeStatus.Success;
                }
            )
            .End()
            .Condition(
                "should-still-be-stunned",
                time => stunnedAfterSlam && Time.time <= slamStunStartTime + slamStunDuration
            )
            .Sequence("reset")
            .Do(
                "slam-finished",
                time => CheckSlamAnimationCompletion()
            )
            .Do(
                "reset",
                time => ResetSlam()
            )
            .End()
            .End()
            .End()
            .Build();
    }

    /// <summary>
    /// Builds the jump stages in order: start the windup, turn toward the player until
    /// jumpWindupDuration passes, launch, follow the curves until landing, then slide forward for
    /// slideDuration and reset, which starts the jump cooldown. The tree returns Running on every
    /// tick of flight and slide.
    /// </summary>
    private IBehaviourTreeNode JumpTree()
    {
        return new BehaviourTreeBuilder()
            .Sequence("jump-logic")
            .Inverter("should-not-be-cooling-down")
            .Condition(
                "engaged",
                t => jumpCooldownActive
            )
            .End()
            .Selector("initiate-jump-windup")
            .Condition(
                "already-initiated",
                time => windingUpJump
            )
            .Do(
                "initiate-jump-windup",
                time => InitiateJumpWindup()
            )
            .End()
            .Selector("jump-windup")
            .Condition(
                "already-wound-up",
                time => Time.time - jumpWindupStartTime >= jumpWindupDuration
            )
            .Do(
                "look-at-player",
                time =>
                {
                    // Turns toward the player, not toward currentJumpTarget, even during a
                    // retreat.
                    LookAtSmoothly(player.transform.position);
                    return Time.time - jumpWindupStartTime >= jumpWindupDuration ? BehaviourTreeStatus.Success : BehaviourTreeStatus.Running;
                }
            )
            .End()
            .Selector("initiate-jump")
            .Condition(
                "already-initiated",
                time => currentlyJumping
            )
            .Do(
                "initiate-jump",
                time => InitiateJump()
            )
            .End()
            .Selector("jump-update")
            .Condition(
                "slide-started",
                time => slideStarted
            )
            .Sequence("end-jump")
            .Condition(
                "landed-jump",
                time => CheckJumpLanded()
            )
            .Do(
                "start-slide",
                time => InitiateSlide()
            )
            .End()
            .Do(
                "update-jump",
                time => UpdateJump()
            )
            .End()

            // Start: Handle landing the jump
            .Selector("slide")
            .Sequence("end-slide")
            .Condition(
                "is-slide-complete",
                time => CheckSlideCompletion()
            )
            .Do(
                "end-slide",
                time => ResetJump()
            )
            .End()
            .Do(
                "slide",
                time => UpdateSlide()
            )
            .End()
            // End: Handle landing the jump
            .End()
            .Build();
    }

    void Update()
    {
        // Ticks first, so flags set by the tree this frame are seen by the obstacle toggle and
        // cooldown updates below.
        EffigyAI.Tick(new TimeData(Time.deltaTime));

        // Disabled while isAttacking, so the effigy stops acting as a NavMesh obstacle during
        // slams and jumps.
        navMeshObstacle.enabled = !isAttacking;

        CheckFallenOffEdge();
        UpdateJumpCooldown();
        UpdateSlamCooldown();
    }

    void FixedUpdate()
    {
        if (fixedUpdateForce != Vector3.zero)
        {
            // Velocity is the force scaled by the fixed step; with slamMovementForce 500 and a
            // 0.02 s step the effigy moves forward at 10 units per second. A zero force leaves
            // velocity untouched.
            rigidbody.velocity = fixedUpdateForce * Time.fixedDeltaTime;
        }
    }

    /// <summary>
    /// Runs on every physics step while in contact, so the hitPlayer flag and the enemiesHit list
    /// are what limit damage to one hit per target per attack.
    /// </summary>
    private void OnCollisionStay(Collision collision)
    {
        if (!isAttacking)
        {
            return;
        }
        // This local hides the player field and holds whichever Player was touched.
        Player player = collision.collider.GetComponent<Player>();

        if (player != null && !hitPlayer)
        {
            player.TakeHit(gameObject, attackDamage, slamKnockBackForce);
            hitPlayer = true;
        }

        Enemy enemy = collision.collider.GetComponent<Enemy>();

        if (enemy != null && !enemiesHit.Contains(enemy))
        {
            // Passes this as the attacker, which relies on the IAttacker implementation.
            enemy.DealDamage(attackDamage, this);
            enemiesHit.Add(enemy);
        }
    }

    private void LookAtSmoothly(Vector3 objectToFace)
    {
        Vector3 destination = objectToFace;
        // Flattening the height keeps the rotation to yaw only.
        destination.y = transform.position.y;

        Vector3 target = destination - transform.position;
        // Each frame the rotation moves a fraction Time.deltaTime * rotationSpeed of the way
        // there: about 0.12 at 60 frames per second with rotationSpeed 7, so the turn eases in
        // rather than snapping.
        transform.rotation = Quaternion.Lerp(
            transform.rotation,
            Quaternion.LookRotation(target),
            Time.deltaTime * rotationSpeed
        );
    }

    private bool CheckIfPlayerIsClose()
    {
        return Vector3.Distance(transform.position, player.transform.position) < closeDistance;
    }

    /// <summary>
    /// Runs once per slam. It sets currentlySlamming so the continue-slam branch keeps the slam
    /// going, resets hit tracking for the new attack and fires the Slam animation trigger.
    /// </summary>
    private BehaviourTreeStatus StartSlamWindup()
    {
        secondaryAudioSource.clip = slamSound;
        secondaryAudioSource.Play();

        // Started windup
        currentlySlamming = true;
        slamWindUpStartTime = Time.time;
        // Animation timing shares the windup start, so CheckSlamAnimationCompletion measures
        // slamAnimationDuration from the same moment.
        slamAnimationStartTime = Time.time;

        alreadyWindingUpSlam = true;
        hitPlayer = false;
        enemiesHit.Clear();

        animator.SetTrigger("Slam");
        return BehaviourTreeStatus.Success;
    }

    private bool CheckSlamWindupCompletion()
    {
        return Time.time > slamWindUpStartTime + slamWindUpDuration;
    }

    private BehaviourTreeStatus PerformSlam()
    {
        // The lunge runs from the end of the windup for slamDuration; with the defaults 0.2 and
        // 1.0 it ends 1.2 s after StartSlamWindup.
        if (Time.time > slamWindUpStartTime + slamWindUpDuration + slamDuration)
        {
            return BehaviourTreeStatus.Success;
        }

        // Set on every running tick; FixedUpdate applies it as velocity along the current facing.
        fixedUpdateForce = transform.forward * slamMovementForce;
        isAttacking = true;
        attackDamage = slamDamage;

        return BehaviourTreeStatus.Running;
    }
    private BehaviourTreeStatus CheckSlamAnimationCompletion()
    {
        // With default values the animation (1.0 s) ends before the lunge does (1.2 s), so this
        // usually succeeds on the first check.
        return Time.time > slamAnimationDuration + slamAnimationStartTime ? BehaviourTreeStatus.Success : BehaviourTreeStatus.Running;
    }

    /// <summary>
    /// Ends a slam by clearing every slam flag and timestamp, stopping the lunge force and damage,
    /// and starting the slam cooldown. CheckFallenOffEdge also calls it, and then it starts the
    /// cooldown even if no slam was under way.
    /// </summary>
    private BehaviourTreeStatus ResetSlam()
    {
        if (!breathingAudioSource.isPlaying)
        {
            breathingAudioSource.clip = breathingSound;
            breathingAudioSource.Play();
        }

        slamWindUpStartTime = 0;
        alreadyWindingUpSlam = false;

        slamAnimationStartTime = 0;

        currentlySlamming = false;

        slamCooldownActive = true;
        slamCooldownRemaining = slamCooldown;

        stunnedAfterSlam = false;

        isAttacking = false;

        fixedUpdateForce = Vector3.zero;

        return BehaviourTreeStatus.Success;
    }

    private void UpdateSlamCooldown()
    {
        if (slamCooldownActive)
        {

            // The flag clears on the first frame after the remaining time drops below zero, so the
            // cooldown lasts slightly longer than slamCooldown.
            if (slamCooldownRemaining >= 0)
            {
                slamCooldownRemaining -= Time.deltaTime;
            }
            else
            {
                slamCooldownActive = false;
            }
        }
    }

    private BehaviourTreeStatus InitiateJumpWindup()
    {
        // Windup timing starts here; the next JumpTree node waits on jumpWindupStartTime.
        windingUpJump = true;
        jumpWindupStartTime = Time.time;
        return BehaviourTreeStatus.Success;
    }

    /// <summary>
    /// Launches the jump. Contact damage uses the same damage and per-target tracking as a slam,
    /// and the start time and position recorded here are what UpdateJump interpolates from.
    /// </summary>
    private BehaviourTreeStatus InitiateJump()
    {
        defaultAudioSource.clip = jumpStartSound;
        defaultAudioSource.Play();
        isAttacking = true;
        attackDamage = slamDamage;
        hitPlayer = false;
        enemiesHit.Clear();

        animator.SetTrigger("Leap");

        currentlyJumping = true;
        jumpStartTime = Time.time;
        jumpStartPosition = transform.position;

        return BehaviourTreeStatus.Success;

    }

    private BehaviourTreeStatus UpdateJump()
    {
        // Normalised progress fed to both curves; 0.5 s into a 1.0 s jump gives 0.5.
        float time = (Time.time - jumpStartTime) / jumpDuration;
        // Clamping keeps the horizontal position between the start and the target even if the
        // curve overshoots.
        float translateTime = Mathf.Clamp01(jumpMovementCurve.Evaluate(time));

        Vector3 newPosition = Vector3.Lerp(jumpStartPosition, currentJumpTarget, translateTime);
        // Height is absolute, not relative to the start: the elevation curve scaled by jumpHeight
        // and never below zero. For example, a curve value of 0.5 with height 10 gives y = 5.
        newPosition.y = Mathf.Max(jumpElevationCurve.Evaluate(time) * jumpHeight, 0.0f);

        rigidbody.MovePosition(newPosition);

        return BehaviourTreeStatus.Running;
    }

    private bool CheckJumpLanded()
    {

        // A jump that runs past jumpDuration snaps to height 1 and counts as landed, even if the
        // curves never reached the target.
        if (Time.time > jumpDuration + jumpStartTime)
        {
            transform.position = new Vector3(transform.position.x, 1f, transform.position.z);
            return true;
        }

        // Otherwise the jump lands within 0.5 units of the target in 3D, so the target's height
        // counts as well.
        return Vector3.Distance(currentJumpTarget, transform.position) < 0.5;
    }

    private BehaviourTreeStatus InitiateSlide()
    {

        defaultAudioSource.clip = jumpEndSound;
        defaultAudioSource.Play();

        // Damage stops at landing, so the slide does not hurt anything.
        isAttacking = false;
        slideStartTime = Time.time;
        slideStarted = true;

        return BehaviourTreeStatus.Success;
    }

    private BehaviourTreeStatus UpdateSlide()
    {
        // Moves forward along the current facing at slideSpeed units per second, directly on the
        // transform.
        transform.position = Vector3.MoveTowards(
            transform.position,
            transform.position + transform.forward,
            slideSpeed * Time.deltaTime
        );

        return BehaviourTreeStatus.Running;
    }

    private bool CheckSlideCompletion()
    {
        return Time.time >= slideStartTime + slideDuration;
    }

    /// <summary>
    /// Clears every jump flag so the next JumpTree starts from the windup, and starts the jump
    /// cooldown. While that cooldown runs JumpTree fails at its first node, which is how the
    /// jump-slam branch moves on to the slam.
    /// </summary>
    private BehaviourTreeStatus ResetJump()
    {
        windingUpJump = false;
        currentlyJumping = false;
        jumpStartTime = 0.0f;
        slideStartTime = 0.0f;
        slideStarted = false;
        jumpCooldownActive = true;
        jumpCooldownRemaining = jumpCooldown;
        return BehaviourTreeStatus.Success;
    }

    private void UpdateJumpCooldown()
    {
        if (jumpCooldownActive)
        {

            // Counts down the same way as UpdateSlamCooldown, clearing the flag once the remaining
            // time is negative.
            if (jumpCooldownRemaining >= 0)
            {
                jumpCooldownRemaining -= Time.deltaTime;
            }
            else
            {
                jumpCooldownActive = false;
            }
        }
    }

    private BehaviourTreeStatus SpawnBees()
    {
        // Checked again here, so no swarmers are added while any exist; the summon sound plays
        // either way.
        if (!CheckForSwarmers())
        {
            int beeCount;
            // Low health means at or below StartingHealth * lowHealthThreshold. With 100 starting
            // health and 0.2, 21 health summons normalBeeCount and 20 summons lowHealthBeeCount.
            if (Health > StartingHealth * lowHealthThreshold)
            {
                beeCount = normalBeeCount;
            }
            else
            {
                beeCount = lowHealthBeeCount;
            }

            for (int i = 0; i < beeCount; i++)
            {
                Vector3 pos = PlaceInCircle(transform.position, beeSummonRadius);
                // Loads the resource named swarmer and instantiates it once per bee.
                Instantiate(Resources.Load("swarmer"), pos, Quaternion.identity);
            }
        }

        secondaryAudioSource.clip = spawnSwarmersSound;
        secondaryAudioSource.Play();

        return BehaviourTreeStatus.Success;
    }

    private Vector3 PlaceInCircle(Vector3 center, float radius)
    {
        // A random angle in degrees; sine and cosine put the point on the circle's edge at exactly
        // radius. For example, 90 degrees with radius 5 gives center plus 5 on x and 0 on z, at a
        // fixed height of 1.
        float angle = Random.value * 360;
        return new Vector3()
        {
            x = center.x + radius * Mathf.Sin(angle * Mathf.Deg2Rad),
            y = 1,
            z = center.z + radius * Mathf.Cos(angle * Mathf.Deg2Rad),
        };
    }

    private bool CheckForSwarmers()
    {
        // Scans every active Swarmer in the loaded scenes, including ones this effigy did not
        // summon; the far-player branch can call this several times in one tick.
        Swarmer[] swarmers = FindObjectsOfType<Swarmer>();

        if (swarmers.Length == 0)
        {
            return false;
        }

        return true;
    }

    private bool CheckForDeath()
    {
        return Health <= 0;
    }

    /// <summary>
    /// The first call starts the death and returns Success; later calls return Running until
    /// deathDuration has passed, then Success. The death branch is first in the root selector, so
    /// nothing else runs once Health reaches zero.
    /// </summary>
    private BehaviourTreeStatus Die()
    {
        if (!deathStarted)
        {
            deathStarted = true;
            deathStartTime = Time.time;

            animator.SetTrigger("Dead");
            healthBar.HideBossHealth();

            isAttacking = false;

            defaultAudioSource.Stop();
            secondaryAudioSource.Stop();
            breathingAudioSource.Stop();

            defaultAudioSource.clip = deathSound;
            defaultAudioSource.Play();

            // Called only once, guarded by deathStarted.
            OnDeath();

            return BehaviourTreeStatus.Success;
        }

        return Time.time < deathDuration + deathStartTime ? BehaviourTreeStatus.Running : BehaviourTreeStatus.Success;
    }

    private void CheckFallenOffEdge()
    {
        // Below y = -5 the effigy is put back at its starting position and both attacks are reset,
        // which also starts both cooldowns.
        if (transform.position.y <= -5.0f)
        {
            transform.position = startingPosition;
            ResetJump();
            ResetSlam();
        }
    }



    /// <summary>
    /// IAttacker member that returns the effigy's current position.
    /// </summary>
    public Vector3 GetPosition()
    {
        return transform.position;
    }


    public override void DealDamage(float damageToDeal, IAttacker attacker)
    {
        // The Hurt trigger is set on every hit, before the base class applies the damage.
        animator.SetTrigger("Hurt");
        base.DealDamage(damageToDeal, attacker);

        // Hurt sounds share the default source and play only when it is idle, so they never cut
        // off jump, landing or death clips on that source.
        if (!defaultAudioSource.isPlaying)
        {
            defaultAudioSource.clip = hurtSounds[Random.Range(0, hurtSounds.Length)];
            defaultAudioSource.Play();
        }
    }
}
