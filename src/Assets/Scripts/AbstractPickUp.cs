using UnityEngine;

// Something the player picks up by coming close to it. Subclasses find the player themselves.
public abstract class AbstractPickUp : MonoBehaviour
{
	[Tooltip("How close the player has to come to pick this up.")]
	[SerializeField]
	private float pickUpRange = 1.5f;

	protected Player player;

	protected bool CheckIfInRange()
	{
		return Vector3.Distance(player.transform.position, transform.position) < pickUpRange;
	}
}
