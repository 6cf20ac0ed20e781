/*
 * Opens a gate and starts a ticking sound for switchTimer seconds when activated. Update then
 * closes the gate, stops the ticking and deactivates switchA once the time since level load passes
 * the deadline.
 */
using UnityEngine;

public class DodgeTuteTrigger : Trigger
{

    public OpenGateTrigger gateToOpen;
    public HitSwitch switchA;
    public SoundEffectTrigger successSoundTrigger;
    public SoundEffectTrigger tickingSoundTrigger;
    public float switchTimer;
    float timeToCloseDoor;
    float timeToDeactivateSwitchB;

    public override void Activate(AbstractSwitch activator)
    {
        gateToOpen.Activate(activator);
        tickingSoundTrigger.Activate(activator);
        // Each activation moves the deadline, so activating again restarts the countdown.
        timeToCloseDoor = Time.timeSinceLevelLoad + switchTimer;
    }

    public void Update()
    {
        if (gateToOpen.IsActive && Time.timeSinceLevelLoad > timeToCloseDoor)
        {
            gateToOpen.Deactivate(null);
            tickingSoundTrigger.Deactivate(null);
            switchA.Deactivate();
        }
    }

    public override void Deactivate(AbstractSwitch activator)
    {

    }
    public override bool IsActive => false;
}
