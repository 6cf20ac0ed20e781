using RSG;
using UnityEngine;

public class StairTrigger : Trigger
{
	[Dependency]
	public IPromiseTimer PromiseTimer { get; set; }

	[SerializeField, Tooltip("The stair object that this stairway takes the player to.")] GameObject endOfStairs;
	[SerializeField, Tooltip("How far in the x axis you want to offset the players destination position from the destination object.")] float xOffset = 2;
	[SerializeField, Tooltip("How far in the z axis you want to offset the players destination position from the destination object.")] float zOffset = 2;
    // amount that Honey Pool wants to be able to reach, keep lower than player height since stairs are higher than what player could otherwise reach
    private float yPositionOffset = 2.5f;
	[SerializeField] private float pauseTime = 0.5f;
	[Tooltip("The length of time that the camera pan takes, should be realistic to distance between doors")]
	[SerializeField] private float cameraPanDuration = 1f;

	bool isActive = false;

	OpenGateTrigger gateTrigger;

	/// <summary>
	/// Static, so the value is shared by every StairTrigger in the scene.
	/// </summary>
	static float waitTime;

	HoneyPool honeyPoolInScene;

	public GameObject EndOfStairs
	{
		get { return endOfStairs; }
	}

	void Start ()
	{
		honeyPoolInScene = FindObjectOfType<HoneyPool> ();
		gateTrigger = GetComponentInChildren<OpenGateTrigger>();
	}

	void Update()
	{
		if (honeyPoolInScene != null) {
			// Only if Honey pool doesn't exist will this gate be open.
			if (this.transform.position.y - 0.25f < honeyPoolInScene.transform.position.y
				|| EndOfStairs.transform.position.y - 0.25f < honeyPoolInScene.transform.position.y) {
				// The IsActive check keeps the gate from being deactivated again every frame.
				if (gateTrigger != null && gateTrigger.IsActive) {
					Utils.ExpectComponentInChildren<OpenGateTrigger> (gameObject).Deactivate (null);
				}
			} else if (honeyPoolInScene != null && gateTrigger != null && !gateTrigger.IsActive) {
				Utils.ExpectComponentInChildren<OpenGateTrigger> (gameObject).Activate (null);
			}
		}
	}

	#region implemented abstract members of Trigger
	public override void Activate (AbstractSwitch activator)
	{
		// Bail if Honey Pool is below desired transporting location; if one exists.
		if (honeyPoolInScene != null) {
			// The destination must stand at least yPositionOffset above the pool. For example,
			// stairs at y=3 and the pool at y=1 give 3-2.5=0.5, which is below 1, so the move is
			// refused.
			if (EndOfStairs.transform.position.y - yPositionOffset < honeyPoolInScene.transform.position.y) {
				Debug.Log ("StairTrigger: The desired location to move to is not above the Honey Pool in this scene.");
				return;
			}
		}

		// pause so more then one player is not trigger the activate
		waitTime = pauseTime;

		// PromiseTimer is needed below, so it is resolved here if it was not injected.
		if (PromiseTimer == null)
			App.ResolveDependencies (this);

		var player = Utils.ExpectComponentInLoadedScenes<Player> ();
		// Show to camera

		CameraController.Instance.ShowCameraPan(cameraPanDuration, waitTime, endOfStairs);

		player.SetCinematicFlag(true);

		player.gameObject.SetActive (false);

		// Do the deactivate middle way through the camera pan
		StartCoroutine (Utils.DoAfterSeconds (cameraPanDuration + waitTime / 2, () => {
			player.transform.position = endOfStairs.transform.position - endOfStairs.transform.forward * 3;
			player.gameObject.SetActive (true);
		}));

		// This clears after waitTime alone, regardless of the pan length.
		PromiseTimer.WaitFor (waitTime).Then (() => {
			player.SetCinematicFlag(false);
		});
	}

	public override void Deactivate (AbstractSwitch activator) {}

	public override bool IsActive {
		get {
			return isActive;
		}
	}
	#endregion
}
