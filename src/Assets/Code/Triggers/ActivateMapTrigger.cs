/*
 * Activates the map through MapController when a switch fires. Deactivation does nothing, and
 * IsActive always reports false.
 */
using UnityEngine;

public class ActivateMapTrigger : Trigger
{

	// Use this for initialization
	void Start ()
	{

	}

    public override void Activate(AbstractSwitch activator)
    {
        MapController.ActivateMap();
    }

    public override void Deactivate(AbstractSwitch activator)
    {
    }
    public override bool IsActive => false;
}
