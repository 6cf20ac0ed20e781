using UnityEngine;

/// <summary>
/// A switch that drives Animator bool parameters in step with its state. Activate sets
/// goingDownAnim true and goingUpAnim false, and Deactivate does the reverse.
/// </summary>
public class RenderableSwitch : AbstractSwitch
{
	public Material switchOnMat;
	public Material switchOffMat;
	// Animator references
	[SerializeField] string goingDownAnim;
	[SerializeField] string goingUpAnim;
	Animator animator;

	protected void Awake()
	{
		// Awake fetches the Animator from children before any Activate or Deactivate call can use
		// it.
		animator = Utils.ExpectComponentInChildren<Animator> (gameObject);
	}

	public override void Activate()
	{
		base.Activate ();
		PlaySwitchAnim (true);
	}

	public override void Deactivate()
	{
		base.Deactivate ();
		PlaySwitchAnim (false);
	}

	/// <summary>
	/// Each parameter name is optional; an empty name skips that SetBool call, so an animator can
	/// use just one of the two bools.
	/// </summary>
	private void PlaySwitchAnim (bool down)
	{
		if(!string.IsNullOrEmpty(goingDownAnim))
			animator.SetBool (goingDownAnim, down);
		if (!string.IsNullOrEmpty(goingUpAnim))
			animator.SetBool (goingUpAnim, !down);
	}
}
