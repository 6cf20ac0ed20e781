/*
 * Opens the gate on Activate and closes it on Deactivate. IsActive reports the gate's own open
 * state.
 */
using UnityEngine;

public class OpenGateTrigger : Trigger
{
	[SerializeField]
	Gate gate;

	public override void Activate(AbstractSwitch activator)
	{
		gate.Open();
	}

	public override void Deactivate(AbstractSwitch activator)
	{
		gate.Close();
	}

	public override bool IsActive {
		get {
			return gate.IsOpen;
		}
	}
}
