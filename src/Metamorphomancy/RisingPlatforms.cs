	/*
	 * Moves a platform between its starting height and maxDepth below it, pausing between strokes
	 * with promise timers. Start picks the first direction, optionally after startDelay. Update
	 * moves toward the current target. On arrival it clears the direction flag and schedules the
	 * opposite direction after a delay. While neither flag is set, the platform stays still.
	 */
	using CallbackHandler = System.Action;
using RSG;
using UnityEngine;
using UnityEngine.UI;

public class RisingPlatforms : MonoBehaviour {
	/// <summary>
	/// Top of travel, taken from the starting y in Start.
	/// </summary>
	float maxHeight;
	bool goingUp;
	bool goingDown;
	float startingY;

	[Tooltip("The relative depth that the platform will sink to.")]
	[SerializeField]
	private float maxDepth = 5.0f;
	[Tooltip("The speed at which the platform will move.")]
	[SerializeField]
	private float movementSpeed = 0.5f;
	[Tooltip("Delay to Fall")]
	[SerializeField]
	private float fallingDelay = 1f;
	
	[Tooltip("Delay to Rise")]
	[SerializeField]
	private float risingDelay = 1f;
	[Tooltip("Whether to start by rising or falling.")]
	[SerializeField]
	private bool startByRising;
	[Tooltip("Delay to start rising / falling")]
	[SerializeField]
	private float startDelay;

	[RSG.Dependency]
    public IPromiseTimer PromiseTimer { get; set; }

	void Start () {
		App.ResolveDependencies(this);
		if (startByRising == true) {
			if (startDelay != 0f) {
				PromiseTimer.WaitFor(startDelay).Then(() => {
					this.goingUp = true;
				});
			}
			else {
				this.goingUp = true;
			}
			// When rising first, the platform is moved down to the bottom. For example, start y 10
			// with maxDepth 5 places it at 5. At speed 0.5 it then takes 10 seconds to climb back
			// to 10.
			this.maxHeight = this.gameObject.transform.position.y;
			this.gameObject.transform.position = new Vector3(this.transform.position.x, this.gameObject.transform.position.y - this.maxDepth, this.gameObject.transform.position.z); 
		}
		else {
			if (startDelay != 0f) {
				PromiseTimer.WaitFor(startDelay).Then(() => {
					this.goingDown = true;
				});
			}
			else {
				this.goingDown = true;
			}
			this.maxHeight = this.gameObject.transform.position.y;
		}
	}
	
	void Update () {
		if (this.goingUp == true) {
			// Arrival counts as being within 0.1 of the target. Clearing goingUp before the wait
			// stops movement, so the timer is scheduled only once.
			if (this.maxHeight - this.gameObject.transform.position.y <= 0.1f && this.maxHeight - this.gameObject.transform.position.y >= -0.1f) {
				goingUp = false;
				PromiseTimer.WaitFor(fallingDelay).Then(() => {
					this.goingDown = true;
				});
			}
			else {
				this.gameObject.transform.position = Vector3.MoveTowards (this.gameObject.transform.position, 
					new Vector3(this.gameObject.transform.position.x, this.maxHeight, this.gameObject.transform.position.z), this.movementSpeed * Time.deltaTime);
			}
		}
		else if (this.goingDown == true) {
			// The same check at the bottom, maxHeight minus maxDepth.
			if (this.maxHeight - this.maxDepth - this.gameObject.transform.position.y <= 0.1f && this.maxHeight - this.maxDepth - this.gameObject.transform.position.y >= -0.1f) {
				goingDown = false;
				PromiseTimer.WaitFor(risingDelay).Then(() => {
					this.goingUp = true;
				});
			}
			else {
				this.gameObject.transform.position = Vector3.MoveTowards (this.gameObject.transform.position, 
					new Vector3 (this.gameObject.transform.position.x, this.maxHeight - this.maxDepth, this.gameObject.transform.position.z), this.movementSpeed * Time.deltaTime);
			}
		}
	}
}
