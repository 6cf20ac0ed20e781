using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using RSG;
using RSG.Utils;
using RSG.Factory;
using RSG.Scene.Query;

/// <summary> 
/// A grouping of enemies or triggers during combat.
/// </summary>
[FactoryCreatable]
public class CombatWave
{
	/// <summary>
	/// Elapsed time since the wave started.
	/// </summary>
	/// <value>The elapsed time.</value>
	public float ElapsedTime { get; private set; }

	/// <summary>
	/// Contains the triggers that need to be met before starting this wave.
	/// </summary>
	private IEnumerable<ICombatWaveTrigger> triggers;

	/// <summary>
	/// The enemies spawn conditions when they show up in the game.
	/// </summary>
	private EnemySpawnEvent[] enemySpawnEvents;

    /// <summary>
    /// Objects to activate (for example "activate the cutscene trigger when the boss dies"). 
    /// </summary>
    private IEnumerable<Trigger> objectsToActivate;
	
	/// <summary>
	/// Gets the enemies defeated in this wave in total.
	/// </summary>
	/// <value>The enemies defeated.</value>
	public int EnemiesDefeated { get; private set; }

	public bool AllEnemiesDefeated
	{
		// Exact equality needs one NotifyEnemyDied per spawn event. A wave with no spawn events
		// counts as defeated at once.
		get { return this.EnemiesDefeated == this.enemySpawnEvents.Length; }
	}

	public CombatWave(CombatWaveData data, ISceneQuery sceneQuery)
	{
		this.EnemiesDefeated = 0;

		// With no triggers, Any over an empty list makes CheckAllTriggers always false.
		this.triggers = data.Triggers ?? Enumerable.Empty<ICombatWaveTrigger>();
		
		if (data.EnemySpawnEvents != null)
		{
			this.enemySpawnEvents = data.EnemySpawnEvents.ToArray();
		}
		else
		{
			this.enemySpawnEvents = new EnemySpawnEvent[0];
		}

		if (data.ObjectsToActivate != null)
		{
			// Select is lazy, so each selector is looked up in the scene when Start enumerates it,
			// not here.
			this.objectsToActivate = data.ObjectsToActivate.Select(selector => Utils.ExpectComponent<Trigger>(sceneQuery.SelectOne(selector)));
		}
		else
		{
			this.objectsToActivate = Enumerable.Empty<Trigger>();
		}
	}

	/// <summary>
	/// Should be called by an enemy when it dies. Counts the enemy as defeated.
	/// </summary>
	public void NotifyEnemyDied()
	{
		EnemiesDefeated++;
	}

	/// <summary>
	/// Checks the conditions on all triggers for wave criterion
	/// to see if they can spawn.
	/// </summary>
	/// <returns><c>true</c>, if any trigger is met, <c>false</c> otherwise.</returns>
	public bool CheckAllTriggers(CombatWave waveToCheck)
	{
		// One met trigger is enough. waveToCheck is passed to each trigger unchanged.
		return this.triggers.Any(trigger => trigger.Check(waveToCheck));
	}

	/// <summary>
	/// Updates the specified delta time.
	/// </summary>
	/// <param name="deltaTime">Delta time.</param>
	public void Update(float deltaTime)
	{
		this.ElapsedTime += deltaTime;			
	}

	/// <summary>
	/// Start the spawn trigger.
	/// </summary>
	public void Start()
	{
		// EnemiesDefeated is not reset here, only ElapsedTime.
		this.ElapsedTime = 0;
		
		// Each spawned enemy is handed this wave so it can report its death back through
		// NotifyEnemyDied.
		this.enemySpawnEvents.Each(enemySpawn => enemySpawn.SpawnEnemy().SetCombatWave(this));

		this.objectsToActivate.Each(trigger => trigger.Activate(null));
	}
}

/// <summary>
/// Data structure for a combat wave.
/// </summary>
public class CombatWaveData
{
	/// <summary>
	/// The enemies spawning in the data wave.
	/// </summary>
	public IEnumerable<EnemySpawnEvent> EnemySpawnEvents { get; set; }

	/// <summary>
	/// The triggers in this wave.
	/// </summary>
	public IEnumerable<ICombatWaveTrigger> Triggers { get; set; }

	/// <summary>
	/// Objects to activate (for example "activate the cutscene trigger when the boss dies", 
	/// or perhaps "activate the gate trigger if the player beats this armoured wave"). 
	/// </summary>
	/// <value>The selectors for Trigger objects to activate.</value>
	public IEnumerable<string> ObjectsToActivate { get; set; }
}
