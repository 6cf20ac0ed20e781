/*
 * Calls Activate on every enter and stay event while the player touches the switch, through
 * collisions or triggers, and calls Deactivate when the player leaves. No state is kept, so
 * Activate runs repeatedly during contact and Deactivate runs on each player exit event.
 */
using UnityEngine;

namespace Assets.Code.Triggers
{
    public class CollisionStaySwitch : AbstractSwitch
    {
        private void OnCollisionEnter(Collision collision)
        {
            CollisionOrTriggerEnter(collision.gameObject);

        }
        private void OnCollisionStay(Collision collision)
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
        private void OnTriggerStay(Collider collider)
        {
            CollisionOrTriggerEnter(collider.gameObject);
        }

        private void OnTriggerExit(Collider collider)
        {
            CollisionOrTriggerExit(collider.gameObject);

        }

        /// <summary>
        /// Any object carrying a Player component counts, and other objects are ignored.
        /// </summary>
        void CollisionOrTriggerEnter(GameObject go)
        {
            Player player = go.GetComponent<Player>();
            if (player != null)
            {
                Activate();
            }
        }

        /// <summary>
        /// Exit is not gated on an earlier enter, so each player exit calls Deactivate.
        /// </summary>
        void CollisionOrTriggerExit(GameObject go)
        {
            Player player = go.GetComponent<Player>();
            if (player != null)
            {
                Deactivate();
            }
        }
    
    }
}
