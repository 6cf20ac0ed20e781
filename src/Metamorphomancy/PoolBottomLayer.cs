using System.Linq;
using UnityEngine;

public class PoolBottomLayer : MonoBehaviour {
	Vector3 initialPosition;
	Vector3 targetPosition;
	float distanceToMove;
	float startTime;

	[SerializeField, Tooltip("Set the target height being Lerp'd towards. This is a better parameter for speed.")]
	float targetHeight = 3.5f;

	[Tooltip("Set the movement speed here, though altering this value is not recommended.")]
	[SerializeField]
	float movementSpeed = 0.75f;

	RespawnController respawnController;
	float respawnHeight;
	bool canMove;
	bool poolLowering;
	Transform topLayer;
	Player player;
	DynamicSpawnerController dynamicSpawner;

	public bool PoolLowering {
		get { return poolLowering; }
		set { poolLowering = value; }
	}

	// Use this for initialization
	void Start () {
		respawnController = RespawnController.Instance;
		startTime = Time.time;
		initialPosition = this.transform.localPosition; //distance between point A (current top level of bottom layer) and point B (target)
		// Local space, targetHeight below the parent's origin: y = -3.5 by default.
		targetPosition = new Vector3(this.transform.localPosition.x, -targetHeight, this.transform.localPosition.z);
		distanceToMove = Vector3.Distance(this.transform.localPosition, targetPosition);
		// Single throws unless exactly one active Transform under the parent, the parent included,
		// is named "Top Layer".
		topLayer = this.transform.parent.GetComponentsInChildren<Transform>().Where(topLayerTransform => topLayerTransform.name == "Top Layer").Single(); //searches for child named "Top Layer" and grabs its Transform component
		player = Utils.ExpectComponentInLoadedScenes<Player>();
		dynamicSpawner = Utils.ExpectComponentInLoadedScenes<DynamicSpawnerController>();

		// One unit short of the Lerp target: 2.5 by default.
		respawnHeight = targetHeight - 1;
	}
	
	// Update is called once per frame
	void Update () {
		if (canMove == true) {
			MoveToHeight();
		}
			if (Vector3.Distance(topLayer.position, transform.position) >= respawnHeight) {
				//move the player to the dynamic spawner
				player.transform.position = dynamicSpawner.transform.position;
				player.TakeFallDamage();
				player.Drowning = false;

				//reset the bottom layer back to the starting position
				transform.position = topLayer.position;
				canMove = false;
			}
	}

	void OnCollisionEnter (Collision collision) { //might need to change this to a child to guarantee it doesn't enter a normal enemy trigger
		Player player = collision.gameObject.GetComponent<Player> ();
		if (player != null) {
			if(!player.IsMetamorphomancyApplied() && !poolLowering) {
				canMove = true;
			}
		}
	}

	void MoveToHeight () {
		// distance covered = speed * time elapsed
		//fraction of distance covered = distance covered / distance to move
		float distCovered = (Time.deltaTime) * movementSpeed;
		// Lerp starts from the current position, so each frame closes a fixed share of what is
		// left. With distanceToMove 3.5 at 60 fps that is 0.75 / 60 / 3.5 ≈ 0.0036 per frame, and
		// the movement slows near the target.
		float fractionOfJourney = distCovered / distanceToMove;

		this.transform.localPosition = Vector3.Lerp (this.transform.localPosition, targetPosition, fractionOfJourney);
	}
}
