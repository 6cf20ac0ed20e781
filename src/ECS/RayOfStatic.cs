/*
 * While shown, this casts a ray forward every frame against the player layer and damages a player
 * it hits, at most once per showing.
 */
using UnityEngine;

public class RayOfStatic : MonoBehaviour {
	CapsuleCollider capsuleCollider;
	MeshRenderer meshRenderer;
	bool hitPlayer;
	int playerLayerMask;

	[SerializeField]
	int rayOfStaticDamage = 20;
	[SerializeField]
	float maxRayLength = 30.0f;

	public bool Visible { get; private set; }

	public float RayLength {
		get {
			return maxRayLength;
		}
	}

	void Start () {
		// The mask has only the player layer's bit set, so the raycast ignores everything else.
		playerLayerMask = 1 << LayerMask.NameToLayer("player");
		meshRenderer = gameObject.ExpectComponentInChildren<MeshRenderer>();
	}

	public void Show() {
		Visible = true;
		meshRenderer.enabled = true;
	}

	public void Hide() {
		Visible = false;
		meshRenderer.enabled = false;
		// Clearing the flag lets the next showing deal damage again.
		hitPlayer = false;
	}
	
	// Update is called once per frame
	void Update () {
		if (Visible) {
			Debug.DrawLine(transform.position, transform.position + (transform.forward * maxRayLength));
			RaycastHit[] hitObjects = Physics.RaycastAll(transform.position, transform.forward, maxRayLength, playerLayerMask);
			foreach (RaycastHit hit in hitObjects) {
				Player player = hit.transform.GetComponent<Player> ();
				// hitPlayer stops repeat damage on later frames, or from several hits in one
				// frame.
				if (player != null && !hitPlayer) {
					player.TakeHit (this.gameObject, rayOfStaticDamage);
					hitPlayer = true;
				}
			}
		}	
	}
}
