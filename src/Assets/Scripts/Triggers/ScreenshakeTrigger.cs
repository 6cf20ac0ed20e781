using RSG;
using UnityEngine;

/// <summary>
/// While active, shakes the camera every frame with a strength that eases toward
/// amountToScreenShakeMax. If durationToScreenShake is positive, a promise timer calls Deactivate
/// after that many seconds; otherwise the shake runs until Deactivate is called.
/// </summary>
public class ScreenshakeTrigger : Trigger
{
	[Dependency]
	public IPromiseTimer PromiseTimer { get; set; }

	[Tooltip("Screen shake amount will lerp to this value")]
	[SerializeField]
	float amountToScreenShakeMax = 1;

	[SerializeField]
	float amountToScreenShakeLerpValue = 1;

	[SerializeField, Tooltip("0 means until disabled")]
	float durationToScreenShake = 0;

	/// <summary>
	/// Not reset by Deactivate, so a later activation eases from the last value reached.
	/// </summary>
	float currentAmountToScreenShake;

	bool screenShaking = false;

	void Update ()
	{
		if (screenShaking)
		{
			// With max 1, lerp 0.5 and a start of 0, successive frames give 0.5, 0.75, 0.875.
			currentAmountToScreenShake = Mathf.Lerp (currentAmountToScreenShake, amountToScreenShakeMax, amountToScreenShakeLerpValue);
			CameraController.Instance.ScreenShakeOnce (currentAmountToScreenShake);
		}
	}

	public override bool IsActive {
		get {
			return false;
		}
	}

	void Start()
	{
		App.ResolveDependencies (this);
	}

	public override void Activate(AbstractSwitch activator)
	{
		screenShaking = true;
		if(durationToScreenShake > 0)
		{
			PromiseTimer.WaitFor(durationToScreenShake).Then(() => Deactivate(null));
		}
	}

	public override void Deactivate(AbstractSwitch activator)
	{
		screenShaking = false; 
	}
}
