/*
 * Fires the death cutscene and the remote trigger, with no activator, only when all five keyholes
 * report their key found. Otherwise nothing happens, and a later activation checks again.
 */
using UnityEngine;

public class CheckIfJaShouldDieTrigger : Trigger
{
    public CutsceneTrigger jaDeathCutscene;

    public KeyholeTrigger keyOne;
    public KeyholeTrigger keyTwo;
    public KeyholeTrigger keyThree;
    public KeyholeTrigger keyFour;
    public KeyholeTrigger keyFive;
    public RemoteTrigger jaIsDeadRemoteTrigger;

    bool turnOff = false;

    public override bool IsActive => false;

    public override void Activate(AbstractSwitch activator)
    {
        if (!turnOff)
        {
            if (keyOne.GetIfKeyFound() && keyTwo.GetIfKeyFound() && keyThree.GetIfKeyFound() && keyFour.GetIfKeyFound() && keyFive.GetIfKeyFound())
            {
                jaDeathCutscene.Activate(null);
                jaIsDeadRemoteTrigger.Activate(null);
                // Latches so that any later activation does nothing after the first success.
                turnOff = true;
            }
        }
    }


    public override void Deactivate(AbstractSwitch activator)
    {

    }
}
