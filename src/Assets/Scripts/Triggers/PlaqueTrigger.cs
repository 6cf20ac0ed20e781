/*
 * Starts the object amountToRise units below where it was placed, and after activation moves it
 * back up toward that spot. Update covers lerpValue of the remaining distance each frame. From 1
 * unit below with 0.05, the first frame moves it 0.05 and leaves 0.95, so it only approaches the
 * goal. The speed depends on frame rate, and Deactivate does not lower it again.
 */
using UnityEngine;

public class PlaqueTrigger : Trigger
{
		[SerializeField]
		float amountToRise = 1f;
	[SerializeField]
	float lerpValue = 0.05f;
	bool rising = false;

	Vector3 goalVector;

	public void Start()
	{
		// The placed position is taken as the goal before the object is moved down.
		goalVector = transform.position;
		transform.Translate(Vector3.down * amountToRise);
	}
	public override bool IsActive {
		get {
				return false;
		}
	}

	public override void Activate (AbstractSwitch activator)
	{
		rising = true;
	}

	public override void Deactivate (AbstractSwitch activator)
	{
	}

	void Update()
	{
		if(rising)
		{
			transform.position = Vector3.Lerp(transform.position, goalVector, lerpValue);
		}
	}
}
