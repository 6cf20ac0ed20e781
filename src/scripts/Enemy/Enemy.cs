using System;
using UnityEngine;
using System.Collections;
using RSG;
using System.Collections.Generic;

[RequireComponent(typeof(HealthOrbDropper))]
public abstract class Enemy : MonoBehaviour, IHittable
{
	#region Public Properties
	// Whether the enemy is frozen (not moving)
	public bool Frozen
	{
		get; set;
	}
	// The time to freeze the game when enemy is killed (in seconds).
	[SerializeField]
	private float screenFreezeTime = 0.04f;
	// Keep track of when the game was last frozen (so that we don't freeze multiple times for overlapping hits).
	private static float lastScreenFreezeTime;
	// The enemy's starting health
	[SerializeField]
	private float startingHealth = 50;

	public float StartingHealth { get { return startingHealth; } }

	[SerializeField]
	private bool isBoss;

	public bool IsBoss
	{
		get
		{
			return isBoss;
		}

		private set
		{
			isBoss = value;
		}
	}

	// The force with which the enemy will be knocked back when taking a non-lethal hit.
    [Tooltip("The force with which the enemy will be knocked back when taking a non-lethal hit.")]
    [SerializeField]
    private float knockedBackForce = 3000;
	// The initial pitch of that sound.
	protected static readonly float deathSoundInitialPitch = 0.8f;
    // Enemy death mat
    public Material enemyDeathMat;
    // enemy's renderers
    protected Renderer[] renderersToTurnToDeathMat;
    // Material for OrbOfHoney. If dropOrbOfHoney is true then set enemies meshrenderer's material to this material.
    public Material orbOfHoneyMat;
    public GameObject orbOfHoney;
    public bool dropOrbOfHoney = false;
    [SerializeField]
    private HealthOrbDropper hpOrbDropper;
    // Last object to have attacked the enemy. for momentum usage.
    private IAttacker lastAttacker;

    #endregion Public Properties

    #region Private Properties

    [Dependency] public GuiltController GuiltController { get; set; }

    // The currrent health the enemy has.
    private float health = 50;
	// The enemy's starting position
	public Vector3 StartingPosition { get; private set; }

    private Rigidbody enemyRigidbody;
    private Animator animator;
    private CombatWave combatWave;
    private GameObject userInterface;

    [SerializeField]
   	private ParticleSystem hitSparksEmitter;
	[SerializeField]
	private ParticleSystem deathSmokeEmitter;
    [SerializeField]
    private Trigger onDeathTrigger;

    #endregion Private Properties

    #region Public Methods

    public bool IsDead() {
		// Zero health counts as dead.
		return health <= 0;
	}

	public float Health
	{
		get
		{
			return health;
		}

		protected set
		{
			health = value;
		}
	}

	public virtual void SetCombatWave(CombatWave wave) {
		this.combatWave = wave;
	}
	protected bool hitReceived = false;

    #endregion Public Methods

    #region Protected Methods

    protected virtual void Awake() {
		// The serialized starting value replaces the field's default of 50.
		health = startingHealth;
        if (dropOrbOfHoney)
        {
            // Only the first Renderer found in the children gets the honey material.
            GetComponentInChildren<Renderer>().material = orbOfHoneyMat;
        }
        enemyRigidbody = Utils.ExpectComponent<Rigidbody>(gameObject);
		animator = Utils.ExpectComponentInChildren<Animator>(gameObject);
		userInterface = GameObject.Find("UI");
        // find all renderers and turn them to enemyDeathMat
        SkinnedMeshRenderer[] skinnedMeshRenderers = GetComponentsInChildren<SkinnedMeshRenderer>();
        MeshRenderer[] meshRenderers = GetComponentsInChildren<MeshRenderer>();
        // Skinned renderers come first, then mesh renderers from offset
        // skinnedMeshRenderers.Length.
        renderersToTurnToDeathMat = new Renderer[skinnedMeshRenderers.Length + meshRenderers.Length];
        Array.Copy(skinnedMeshRenderers, renderersToTurnToDeathMat, skinnedMeshRenderers.Length);
        Array.Copy(meshRenderers, 0, renderersToTurnToDeathMat, skinnedMeshRenderers.Length, meshRenderers.Length);
        StartingPosition = transform.position;
	}

	protected void Start() {
		// GuiltController is injected here, so it is still unset during Awake.
		App.ResolveDependencies(this);
	}

	protected void OnDeath() {

		if (combatWave != null) {
			combatWave.NotifyEnemyDied();
		}

		// Freeze the game for screenFreezeTime seconds
		Time.timeScale = 0.0f;
		// timeSinceLevelLoad stops while timeScale is 0, so a second death during a running freeze
		// sees a zero gap and gets half the freeze (0.04 becomes 0.02).
		if (Time.timeSinceLevelLoad - lastScreenFreezeTime > 0.0f)
		{
			StartCoroutine(ResumeAfterSeconds(screenFreezeTime));
		}
		else {
			StartCoroutine(ResumeAfterSeconds(screenFreezeTime / 2));
		}
		// Static, so the stamp is shared by all enemies; it must be taken after the comparison
		// above.
		lastScreenFreezeTime = Time.timeSinceLevelLoad;

        // set object tag to dead to mark it for momentum usage
        gameObject.tag = "Dead";

        deathSmokeEmitter.Play ();

        if (onDeathTrigger != null)
        {
            onDeathTrigger.Activate(null);
        }
        
        // drop health orbs
        if(hpOrbDropper != null)
        {
            Vector3 directionToAttacker;
            if (lastAttacker != null)
            {
                directionToAttacker = lastAttacker.GetPosition() - transform.position;
                // Only the horizontal direction is kept. If the attacker shares the enemy's x and
                // z, Normalize gives a zero vector.
                directionToAttacker.y = 0.0f; // maintaining y distance
                directionToAttacker.Normalize();
                // Flipped so the direction points away from the attacker.
                directionToAttacker *= -1;
            }
            else
            {
                // With no recorded attacker, orbs are sent straight up.
                directionToAttacker = Vector3.up;
            }
            hpOrbDropper.randomChanceToSpawnHpOrbs(directionToAttacker);
        }

        // turn the enemies mats to death mat
        foreach (Renderer iRenderer in renderersToTurnToDeathMat)
        {
            Material[] temp = iRenderer.materials;
            for (int j = 0; j < iRenderer.materials.Length; ++j)
            {
                temp[j] = enemyDeathMat;
            }
            // Renderer.materials hands back a copy, so the edited array must be assigned back to
            // take effect.
            iRenderer.materials = temp;
        }

        GuiltController.RegisterEnemyDeath();
        if (lastAttacker is Player)
        {
            ((Player)lastAttacker).RegisterKill();
        }
    }

    // Resume time after 'seconds' seconds. NOTE: the enemy will still count down even in the freeze.
    IEnumerator ResumeAfterSeconds(float seconds) {
		// Save the start time
		float start = Time.realtimeSinceStartup;
		// and wait until we've passed it
		while (Time.realtimeSinceStartup < start + seconds) {
			// Real time is polled because scaled time does not advance at timeScale 0; yielding
			// null still resumes every frame.
			yield return null;
		}
        // Whichever freeze coroutine finishes first restores time for everyone.
        Time.timeScale = 1.0f;
    }

    public virtual void DealDamage(float damageToDeal, IAttacker attacker)
    {
        DealDamage(damageToDeal);
        KnockBack(attacker);
        // Recorded after the knockback, so OnDeath can use it for orb direction and kill credit.
        lastAttacker = attacker;
    }

    /// <summary>
    /// Deals damage to the enemy
    /// </summary>
    public virtual void DealDamage(float damageToDeal) {
		// Reduce the enemy's health by the damge taken.
		health -= damageToDeal;
		hitReceived = true;
		hitSparksEmitter.Play();
	}

    #endregion Protected Methods

    #region Private Methods

    public void SpawnOrbOfHoney()
    {
        Instantiate(orbOfHoney, gameObject.transform.position, Quaternion.identity);
    }

    // Knocks an enemy back by applying a force
    public void KnockBack(IAttacker attacker) {
		// Forces have no effect on a kinematic body, so this is cleared before the push.
		enemyRigidbody.isKinematic = false;
		// Calculate a vector to the attacking player
        Vector3 directionTowardsAttacker = attacker.GetPosition() - transform.position;
        // maintaining y distance
        directionTowardsAttacker.y = 0.0f; directionTowardsAttacker.Normalize(); directionTowardsAttacker *= -1;
        // Apply a force away from the attacker
        enemyRigidbody.AddForce(directionTowardsAttacker * knockedBackForce);
	}

    public float CalculateAdditionToHitImpactPitch()
    {
        // Adds 0.1 per kill; three kills add 0.3.
        return ComboController.Instance.EnemiesKilled * 0.1f;
    }
    #endregion
}
