/*
 * Drives an enemy slime through a behaviour tree that Start builds and Update ticks once per
 * frame. Each tick, the tree first checks for death: it plays the death effects once, waits, then
 * destroys the object. Failing that, it advances a hop in progress or starts a new one when the
 * player is within follow range. StartHop records the hop's start time, start position and landing
 * point. UpdateHop then moves the transform directly between those points along the animation
 * curve, while the nav agent supplies the path. Touching the player deals a damaging hit.
 */
using System;
using System.Linq;
using FluentBehaviourTree;
using UnityEngine;
using RSG;

public class HoneySlime : Enemy
{

    #region Constructor

    public HoneySlime() { }

    #endregion Constructor

    #region Properties

    /// <summary>
    /// Built once in Start; Update ticks it, so Start must run first.
    /// </summary>
    private IBehaviourTreeNode rootNode;

    // 0 - 1 curve controlling the movement speed throughout the hop
    [SerializeField]
    [Tooltip("0 - 1 curve controlling the movement speed throughout the hop.")]
    private AnimationCurve hopAnimationCurve;

    private UnityEngine.NavMeshAgent navMeshAgent;
    private Collider collider;
    private Animator animator;
    
    /// <summary>
    /// Shared hop state: StartHop writes these and UpdateHop reads them until the hop finishes.
    /// </summary>
    private float lastHopTime;
    private Vector3 lastHopStartingPosition;
    private bool hopping;
    private Vector3 hopTarget;
    
    /// <summary>
    /// deathStarted makes the death effects run once; timeSinceDeath counts up to
    /// durationTillDestruction.
    /// </summary>
    private bool deathStarted;
    private float timeSinceDeath;

    [Header("Honey Slime properties")]
    [SerializeField]
    private float hopRange = 1;
    [SerializeField]
    private float hopDuration = 0.3f;
    [SerializeField]
    private float followDistance = 10;
    [SerializeField]
    private float hugPlayerDuration = 2.5f;

    #region Attack

    [Header("Attack")]

    [SerializeField]
    private int attackHitDamage = 10;
    [SerializeField]
    private float attackHitForce = 2000;
    
    #endregion Attack

    [DependencyAttribute]
    public IPlayerManager PlayerManager { get; set; }
    private Player player;

    #region Sounds
    [Header("Audio")]
    public AudioClip hopStartClip;
    public AudioClip hopEndClip;
    public AudioClip hopOnPlayerClip;
    public AudioClip[] deathSounds;
    private AudioSource honeySlimeAudioSource;
    #endregion Sounds

    [SerializeField]
    [Tooltip("Time before the object will be destroyed after death")]
    private float durationTillDestruction = 3.0f;

#endregion Properties

#region Methods
	
    void Start()
    {
        base.Start();
        
        player = PlayerManager.Player;
        navMeshAgent = Utils.ExpectComponent<UnityEngine.NavMeshAgent>(gameObject);
        animator = Utils.ExpectComponent<Animator>(gameObject);
        collider = Utils.ExpectComponentInChildren<Collider>(gameObject);
        honeySlimeAudioSource = Utils.ExpectComponent<AudioSource>(gameObject);

        // The selector tries its children in order until one does not fail, so death wins over
        // hopping and hopping wins over following.
        rootNode = new BehaviourTreeBuilder()
            .Selector("slime behaviour")
                .Sequence("dead")
                    .Condition("is-dead", t => IsDead())
                    .Do("death", t => 
                    {
                        animator.SetBool("Dead", true);
                        // The tree re-enters this sequence from its first child every tick while
                        // the wait node is Running, so this guard stops the sound, collider and
                        // OnDeath work from repeating.
                        if(deathStarted) return BehaviourTreeStatus.Success;
                        deathStarted = true;
                        honeySlimeAudioSource.pitch = UnityEngine.Random.Range(0.7f, 1.5f);
                        // The int overload of Random.Range excludes its max, so the index stays
                        // within 0..Length-1.
                        honeySlimeAudioSource.clip = deathSounds[UnityEngine.Random.Range(0, deathSounds.Length)];
                        honeySlimeAudioSource.Play();
                        collider.enabled = false; 
                        navMeshAgent.Stop();     
                        OnDeath();
                        return BehaviourTreeStatus.Success;
                    })
                    .Do("wait-to-despawn", t =>
                    {
                        // Accumulates each tick's delta; with the default 3.0 s at 60 fps this
                        // returns Running for about 180 ticks before destroy-object runs.
                        timeSinceDeath += t.deltaTime;
                        return timeSinceDeath >= durationTillDestruction ? BehaviourTreeStatus.Success : BehaviourTreeStatus.Running;
                    })
                    .Do("destroy-object", t=> 
                    {
                        Destroy(gameObject);
                        return BehaviourTreeStatus.Success;
                    })
                .End()
                .Sequence("hop")
                    .Condition("is-hopping", t => hopping)
                    .Do("hop-towards-player", t => UpdateHop())
                    .Do("reset-hop-target", t => 
                        {
                            // Clearing hopping lets the follow branch start a fresh hop on a later
                            // tick.
                            hopping = false; 
                            animator.SetBool("Bouncing", false);
                            StopNavMeshAgent();
                            return BehaviourTreeStatus.Success;
                        }
                    )
                .End()
                .Selector("should-follow-player")
                    .Sequence("follow-player")
                        .Condition("is-player-in-range", t => Vector3.SqrMagnitude(transform.position - player.transform.position) <= followDistance * followDistance)
                        .Sequence("find-location-to-hop-to")
                            .Condition("not-currently-hopping", t => !hopping)
                            .Do("find-next-hop-position", t =>
                            {
                                StartHop(player.transform.position);
                                return BehaviourTreeStatus.Success;
                            })
                        .End()
                    .End()
                    .Do("stop-movement", t =>
                    {
                        // Reached when the follow sequence fails, for example when the player is
                        // farther than followDistance (squared distance above 100 at the default
                        // of 10).
                        StopNavMeshAgent();
                        return BehaviourTreeStatus.Success;
                    })
                .End()
            .End()
            .Build();            
    }

    void StartHop(Vector3 target)
    {
        StartNavMeshAgent(target);
        
        lastHopTime = Time.time;
        lastHopStartingPosition = transform.position;
        
        UnityEngine.NavMeshHit hit;
        // Walks the agent's path up to hopRange along it and takes that point as the landing spot,
        // so one hop covers at most hopRange of path.
        navMeshAgent.SamplePathPosition(UnityEngine.NavMesh.AllAreas, hopRange, out hit);
        hopTarget = hit.position;

        hopping = true;
        
        animator.SetBool("Bouncing", true);
        honeySlimeAudioSource.pitch = UnityEngine.Random.Range(0.7f, 1.5f);
        honeySlimeAudioSource.clip = hopStartClip;
        honeySlimeAudioSource.Play();
    }

	void Update() {
        // The TimeData delta is what wait-to-despawn adds up.
        rootNode.Tick(new TimeData(Time.deltaTime));
	}

    BehaviourTreeStatus UpdateHop()
    {
        // Keeps the agent's destination on the player's current position every frame of the hop.
        StartNavMeshAgent(player.transform.position);
        
        // For example, 0.15 s into a 0.3 s hop gives 0.5; the Min keeps the curve from being
        // sampled past 1 on late frames.
        float normalizedTime = Mathf.Min(1, (Time.time - lastHopTime) / hopDuration);
            
        transform.position = Vector3.Lerp(lastHopStartingPosition, hopTarget, hopAnimationCurve.Evaluate(normalizedTime));
        
        // Success hands control to reset-hop-target in the same sequence.
        if(normalizedTime >= 1) return BehaviourTreeStatus.Success;
        else return BehaviourTreeStatus.Running;
    }

	void StartNavMeshAgent(Vector3 destination)
	{
		navMeshAgent.Resume();
		navMeshAgent.destination = destination;
	}

	void StopNavMeshAgent()
	{
		navMeshAgent.Stop();
	}

	void OnCollisionEnter(Collision collision)
	{
		// This local hides the player field; any colliding object that has a Player component is
		// hit.
		Player player = collision.gameObject.GetComponent<Player>();
        if (player != null)
        {
            player.TakeHit(gameObject, attackHitDamage, attackHitForce);
            Debug.Log("HoneySlime: Hit player");
        }
	}
    #endregion Methods
}
