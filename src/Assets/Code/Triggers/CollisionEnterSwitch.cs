/*
 * Turns the switch on when the player starts touching it, by collision or trigger, and off when
 * the player leaves. switchActive keeps repeated enter or exit events from calling Activate or
 * Deactivate twice in a row.
 */
using UnityEngine;

public class CollisionEnterSwitch : AbstractSwitch
{
    private bool switchActive = false;


    private void OnCollisionEnter(Collision collision)
    {
        CollisionOrTriggerEnter(collision.gameObject);

    }

    private void OnCollisionExit(Collision collision)
    {

        CollisionOrTriggerExit(collision.gameObject);

    }

    private void OnTriggerEnter(Collider collider)
    {

        CollisionOrTriggerEnter(collider.gameObject);


    }

    private void OnTriggerExit(Collider collider)
    {
        CollisionOrTriggerExit(collider.gameObject);

    }

    /// <summary>
    /// Objects without a Player component are ignored, so only the player's contacts change the
    /// switch.
    /// </summary>
    void CollisionOrTriggerEnter(GameObject go)
    {
        Player player = go.GetComponent<Player>();
        if (!switchActive)
        {
            if (player != null)
            {
                Activate();
                switchActive = true;


            }
        }
    }

    /// <summary>
    /// Exit only deactivates after a matching activation, which keeps Deactivate paired with
    /// Activate.
    /// </summary>
    void CollisionOrTriggerExit(GameObject go)
    {
        Player player = go.GetComponent<Player>();
        if (switchActive)
        {
            if (player != null)
            {
                Deactivate();
                switchActive = false;
            }
        }
    }
}
