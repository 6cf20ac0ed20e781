/*
 * Each frame, moves this object onto the followed object's position along the chosen axes and
 * leaves the other axes at their own values. Once the followed object is gone, this object
 * destroys itself.
 */
using UnityEngine;

public class CopyPositionOfObject : MonoBehaviour
{
    public GameObject objectToFollow;
    public bool copyX = true;
    public bool copyY = true;
    public bool copyZ = true;

    void Update ()
    {
        if (objectToFollow)
        {
            float newX = gameObject.transform.position.x;
            float newY = gameObject.transform.position.y;
            float newZ = gameObject.transform.position.z;

            if (copyX)
            {
                newX = objectToFollow.transform.position.x;
            }
            if (copyY)
            {
                newY = objectToFollow.transform.position.y;
            }
            if (copyZ)
            {
                newZ = objectToFollow.transform.position.z;
            }

            gameObject.transform.position = new Vector3(newX, newY, newZ);
        }
        else
        {
            // A destroyed followed object also tests false above, so the follower is removed along
            // with it.
            Destroy(gameObject);
        }
    }
}
