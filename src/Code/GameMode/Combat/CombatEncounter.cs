using System.Linq;
using System.Collections.Generic;
using RSG;
using RSG.Factory;
using RSG.Scene.Query;
using UnityEngine;

/// <summary>
/// A set of waves for the player to complete.
/// </summary>
[FactoryCreatable]
public class CombatEncounter
{
	/// <summary>
	/// The set of waves this encounter contains.
	/// </summary>
	private CombatWave[] waves;

	/// <summary>
	/// Which triggers will be activated when the waves are completed.
	/// </summary>
	private IEnumerable<Trigger> activateOnAllEnemiesDefeated;

	/// <summary>
	/// Flag to save the state if the encounter has activated the end trigger already.
	/// </summary>
	private bool activatedEndTrigger;

	/// <summary>
	/// If state is being persisted, it stores the next wave to trigger.
	/// </summary>
	private int nextWaveToTrigger;

	/// <summary>
	/// The index of the wave that we're currently in.
	/// </summary>
	private int currentWave;

	/// <summary>
	/// Identifier for persistence management.
	/// </summary>
	private string identifier;

	/// <summary>
	/// Responsible for persistence of state.
	/// </summary>
	private IPersistenceManager persistenceManager;

	/// <summary>
	/// Flag determining if state of encounter is persisted.
	/// </summary>
	private bool persistState = true;

	public CombatEncounter(string identifier, CombatEncounterData data, IPersistenceManager persistenceManager, IFactory factory, ISceneQuery sceneQuery)
	{
		this.persistenceManager = persistenceManager;
		this.identifier = identifier;
		this.waves = data.Waves.Select(waveData => factory.Create<CombatWave>("CombatWave", waveData)).ToArray();

		if (data.TriggersOnAllEnemiesDefeated != null)
		{
			this.activateOnAllEnemiesDefeated = data.TriggersOnAllEnemiesDefeated.Select(triggerName => sceneQuery.ExpectComponent<Trigger>(triggerName));
		}
		else
		{
			this.activateOnAllEnemiesDefeated = Enumerable.Empty<Trigger>();
		}

		this.persistState = data.PersistState;

		if (persistState)
		{
            int state;
            if(persistenceManager.TryGetEntry<int>(identifier, out state))
            {
                nextWaveToTrigger = state;
            }

            bool hasEndTriggered;

            if(persistenceManager.TryGetEntry<bool>(identifier+"_EndTriggered", out hasEndTriggered))
            {
                activatedEndTrigger = hasEndTriggered;
            }
		}
	}

	/// <summary>
	/// Call every tick to update the combat encounter.
	/// </summary>
	public void Update()
	{
		if (EnemyFreezeController.Instance.Frozen)
		{
			return;
		}

		this.waves[this.currentWave].Update(Time.deltaTime);

		if (this.nextWaveToTrigger < this.waves.Length && this.waves[this.nextWaveToTrigger].CheckAllTriggers(waves[currentWave]))
		{
			this.currentWave = this.nextWaveToTrigger;
			this.waves[this.nextWaveToTrigger].Start();
			this.nextWaveToTrigger++;

			if (persistState)
			{
                this.persistenceManager.RecordEntryGlobal(identifier, nextWaveToTrigger);
            }
		}

		//Check if all of the waves have been defeated.
		if (!this.activatedEndTrigger)
		{
			if (this.waves.All(wave => wave.AllEnemiesDefeated))
			{
				this.ActivateAllEnemiesDefeatedTriggers();
			}
		}
	}

	/// <summary>
	/// Activates all possible triggers set by level designer.
	/// </summary>
	private void ActivateAllEnemiesDefeatedTriggers()
	{
        foreach(var trigger in activateOnAllEnemiesDefeated)
        {
            trigger.Activate(null);
            activatedEndTrigger = true;

            if (persistState)
            {
                this.persistenceManager.RecordEntryGlobal(identifier + "_EndTriggered", true);
            }
        }
	}
}

/// <summary>
/// Contains the data for a combat encounter.
/// </summary>
public class CombatEncounterData
{
	/// <summary>
	/// The waves within the combat encounter.
	/// </summary>
	public IEnumerable<CombatWaveData> Waves { get; set; }

	/// <summary>
	/// Identifiers for trigger objects to activate for this combat encounter.
	/// </summary>
	public IEnumerable<string> TriggersOnAllEnemiesDefeated { get; set; }

	private bool persistState = true;

	public bool PersistState 
	{
		get { return this.persistState; }
		set { this.persistState = value; }
	}
}
