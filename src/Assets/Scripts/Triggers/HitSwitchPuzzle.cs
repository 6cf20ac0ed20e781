/*
 * Checks whether a set of switches was pressed in a required order. Each switch that activates
 * this trigger is added once to activatedSwitches, and a switch that deactivates it is removed.
 * When as many entries as required switches are recorded, the sequence is compared position by
 * position. A match fires triggerOnFinish. A mismatch starts a coroutine that, after resetDelay
 * seconds, turns every recorded switch back off, clears the record and then fires triggerOnFailure
 * if one is assigned.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class HitSwitchPuzzle : Trigger
{
	// switches in the order they should be pressed to solve the puzzle!
	[Tooltip("Switches in the order they should be pressed to solve the puzzle")]
	[SerializeField] AbstractSwitch[] switches;
	[SerializeField, Tooltip("Trigger to activate once the puzzle has been solved")] Trigger triggerOnFinish;
	[SerializeField, Tooltip("Trigger to activate if an incorrect solution is inputted")] Trigger triggerOnFailure;
	[Tooltip("Number of seconds to wait before resetting the puzzle if it is completed incorrectly"), SerializeField] float resetDelay = 5f;
	/// <summary>
	/// Switches in the order they arrived; the index of each entry is what CheckPuzzle compares
	/// against switches.
	/// </summary>
	private List<AbstractSwitch> activatedSwitches = new List<AbstractSwitch>();

	public override bool IsActive {
		get {
			return false;
		}
	}
	public override void Activate (AbstractSwitch activator)
	{
		// A switch that is already recorded is ignored, so a repeated press cannot take up a
		// second place in the sequence.
		if (activatedSwitches.Contains (activator))
			return;

		activatedSwitches.Add(activator);

		if (activatedSwitches.Count() >= switches.Length)
		{
			if (CheckPuzzle())
				triggerOnFinish.Activate(null);
			else
				StartCoroutine(ResetAfterDelay());
		}
	}

	/// <summary>
	/// Compares position i of both lists; for switches [A,B,C] and presses B,A,C the first
	/// comparison (A vs B) fails and returns false.
	/// </summary>
	private bool CheckPuzzle()
	{
		for (int i = 0; i < switches.Count(); i++ )
		{
			if (switches[i] != activatedSwitches.ElementAt(i))
				return false;
		}
		return true;
	}

	IEnumerator ResetAfterDelay()
	{
		yield return new WaitForSeconds(resetDelay);
		Reset();
		// activate a trigger if correct solution is not inputted
		if (triggerOnFailure)
			triggerOnFailure.Activate(null);
	}

	void Reset()
	{
		// ToList loops over a snapshot, so the loop still works if a switch turning off changes
		// activatedSwitches through Deactivate below.
		foreach (AbstractSwitch s in activatedSwitches.ToList())
			s.Deactivate();

		activatedSwitches.Clear();
	}

	public override void Deactivate (AbstractSwitch activator)
	{
		activatedSwitches.Remove(activator);
	}
}
