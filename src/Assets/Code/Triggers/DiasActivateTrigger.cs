/*
 * Fires the linked scene switch and track change only when all five key objects are active in the
 * hierarchy. Otherwise activation does nothing.
 */
using UnityEngine;

public class DiasActivateTrigger : Trigger
{
    public GameObject keyOne;
    public GameObject keyTwo;
    public GameObject keyThree;
    public GameObject keyFour;
    public GameObject keyFive;

    public SwitchSceneTrigger sceneSwitch;
    public TrackChangeTrigger trackChange;

    public override bool IsActive => false;

    public override void Activate(AbstractSwitch activator)
    {
        if (keyOne.activeInHierarchy && keyTwo.activeInHierarchy && keyThree.activeInHierarchy && keyFour.activeInHierarchy && keyFive.activeInHierarchy)
        {
            // Both targets are activated with a null activator.
            sceneSwitch.Activate(null);
            trackChange.Activate(null);
        }
    }

    public override void Deactivate(AbstractSwitch activator)
    {

    }
}
