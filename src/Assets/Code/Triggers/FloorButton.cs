/*
 * Presses down when the player enters its trigger and activates the switch. On exit it
 * deactivates, and it plays the raise animation only if ableToTurnInactive allows it.
 */
using UnityEngine;

public class FloorButton : RenderableSwitch
{
    /// <summary>
    /// buttonUp tracks the animation pose so each animation plays only from the opposite pose.
    /// Activate and Deactivate still run on every player enter and exit.
    /// </summary>
    bool buttonUp = true;

    void OnTriggerEnter(Collider collider)
    {
        Player player = collider.gameObject.GetComponent<Player>();
        if (player != null)
        {
            if (buttonUp == true)
            {
                GetComponent <Animation>().Play("ButtonDown");
                buttonUp = false;
            }
            Activate();
        }
    }

    void OnTriggerExit(Collider collider)
    {
        Player player = collider.gameObject.GetComponent<Player>();
        if (player != null)
        {
            if ((ableToTurnInactive == true) && (buttonUp == false))
            {
                GetComponent <Animation>().Play("ButtonUp");
                buttonUp = true;
            }
            Deactivate();
        }
    }
}
