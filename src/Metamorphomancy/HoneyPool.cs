using UnityEngine;

// A pool of honey whose surface is this object's height. AlterHoneyPoolsTrigger raises or lowers it;
// its children (the "Top Layer" and the PoolBottomLayer) move with it.
public class HoneyPool : MonoBehaviour {
	[Tooltip("The height of the honey surface when the pool is raised.")]
	[SerializeField]
	private float raisedHeight = 0f;
	[Tooltip("The height of the honey surface when the pool is lowered.")]
	[SerializeField]
	private float loweredHeight = -3f;
	[Tooltip("The speed at which the honey rises or lowers.")]
	[SerializeField]
	private float movementSpeed = 1f;
	[Tooltip("Whether only an AlterHoneyPoolsTrigger linked to this pool raises or lowers it.")]
	[SerializeField]
	private bool independent;

	bool raised;
	bool moving;
	PoolBottomLayer poolBottomLayer;

	void Start () {
		// the pool starts at whichever of its two heights it is placed nearer
		raised = Mathf.Abs(transform.position.y - raisedHeight) <= Mathf.Abs(transform.position.y - loweredHeight);
		poolBottomLayer = GetComponentInChildren<PoolBottomLayer>();
	}

	void Update () {
		if (moving) {
			float targetHeight = raised ? raisedHeight : loweredHeight;
			float height = Mathf.MoveTowards(transform.position.y, targetHeight, movementSpeed * Time.deltaTime);
			transform.position = new Vector3(transform.position.x, height, transform.position.z);
			if (height == targetHeight) {
				moving = false;
				SetPoolLowering(false);
			}
		}
	}

	public bool IsIndependent () {
		return independent;
	}

	public void RaiseOrLower () {
		raised = !raised;
		moving = true;
		SetPoolLowering(!raised);
	}

	// while the honey lowers, the bottom layer must not start sinking the player
	void SetPoolLowering (bool lowering) {
		if (poolBottomLayer != null) {
			poolBottomLayer.PoolLowering = lowering;
		}
	}
}
