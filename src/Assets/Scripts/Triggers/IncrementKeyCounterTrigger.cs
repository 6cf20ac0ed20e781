/*
 * Adds one to the key counter shown in the UI and tells the guilt controller that a key was picked
 * up. Start resolves dependencies and finds the UI controller, so Activate relies on Start having
 * run first.
 */
using UnityEngine;
using RSG;

public class IncrementKeyCounterTrigger : Trigger
{
	[Dependency]
	public GuiltController GuiltController { get; set; }

	KeyUIController keyUIController;

	void Start ()
	{
		App.ResolveDependencies (this);
		keyUIController = Utils.ExpectComponentInLoadedScenes<KeyUIController>();
	}

	public override void Activate (AbstractSwitch activator)
	{
		keyUIController.IncrementKeyCounter();
		GuiltController.RegisterKeyPickup();
	}

	public override void Deactivate (AbstractSwitch activator)
	{
	}

	public override bool IsActive {
		get {
			return false;
		}
	}
}
