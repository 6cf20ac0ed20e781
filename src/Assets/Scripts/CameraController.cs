/*
 * Drives one camera each frame through a behaviour tree that picks, in priority order, a damage or
 * death zoom cinematic, a timed pan to an object, a screen shake, or smooth following of the
 * player. After the tree ticks, Update adds any pending one-frame kick offset. It then eases the
 * tilt shift, fisheye, vignette and bloom effects toward targets interpolated from the player's
 * creepiness value. ShowDamagedCinematic, ShowDeathCinematic, ShowCameraPan, ScreenKick and
 * ScreenShakeOnce only set fields that the tree or Update reads on later frames. FadeIn and
 * FadeOut drive the fade component through the injected promise timer.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityStandardAssets.ImageEffects;
using System.Collections;
using RSG;
using FluentBehaviourTree;

public class CameraController : SingletonComponent<CameraController>
{
	/// <summary>
	/// Scales the normalized followDirection in FollowOffset. Start sets it from
	/// defaultFollowDistance.
	/// </summary>
	public float FollowDistance { get; set; }

	[Dependency]
	public RSG.IPromiseTimer PromiseTimer { get; set; }

	// General options
	[SerializeField]
	private Vector3 followDirection;
	[SerializeField]
	private float defaultFollowDistance = 27.5f;
	/// <summary>
	/// Total length of the hit cinematic in seconds. ShowDamagedCinematic and ShowDeathCinematic
	/// overwrite it, so the serialized value only matters until one of them is called.
	/// </summary>
	[Header("General options")]
	[Header("Negative condition cinematic values")]
	[SerializeField]
	private float playerHitTimerInitialDuration = 10.0f;
	private Player player;
	private Camera camera;
	private TiltShift mTiltShift;
	private Fisheye mFishEye;
	private VignetteAndChromaticAberration mVignette;
	private Bloom mBloom;
	private CameraFade cameraFade;
	private float initialFieldOfView;
	private IBehaviourTreeNode behaviour;

	// Negative condition cinematic values
	[SerializeField]
	private float ncCinematicZoom = 15.0f;
	[SerializeField]
	private float ncCinematicZoomInDuration = 4.0f;
	[SerializeField]
	private float ncCinematicZoomOutDuration = 2.0f;
	/// <summary>
	/// Derived in Start as zoom divided by duration, e.g. 15 / 4 = 3.75 with the defaults.
	/// </summary>
	private float ncCinematicZoomInSpeed;
	private float ncCinematicZoomOutSpeed;
	private bool playerHit = false;
	/// <summary>
	/// One timer shared by the zoom-in, wait and zoom-out steps. Each step compares it against a
	/// cumulative threshold, so a finished step returns Success at once and the next one runs.
	/// </summary>
	private float ncCinematicElapsedDuration = 0.0f;

	// screen shake properties
	private static Vector3 screenKickOffset = Vector3.zero;
	private static Vector3 screenShakeOffset = Vector3.zero;

	/// <summary>
	/// Set only by ShowDeathCinematic. While true, the zoom-out step keeps the zoomed field of
	/// view.
	/// </summary>
	private static bool gameOver = false;

	private bool followPlayer = true;

	/// <summary>
	/// One value per effect. Three copies exist: min (the effects' settings at Start), max (the
	/// serialized maxima) and target (rebuilt every frame).
	/// </summary>
	private struct ConditionState
	{
		public float tiltShiftVal;
		public float fishEyeVal;
		public float vignetteVal;
		public float bloomVal;
	}

	/// <summary>
	/// Fraction of the remaining gap closed per Update call, not per second. At 0.01, a gap of 2.0
	/// shrinks to 1.98 after one frame, so the easing rate depends on frame rate.
	/// </summary>
	[SerializeField]
	private float TILT_SHIFT_LERP_SPEED = 0.01f;
	[SerializeField]
	private float FISHEYE_LERP_SPEED = 0.01f;
	[SerializeField]
	private float VIGNETTE_LERP_SPEED = 0.01f;
	[SerializeField]
	private float BLOOM_LERP_SPEED = 0.01f;

	private ConditionState targetConditionState;
	private ConditionState minConditionState;
	private ConditionState maxConditionState;

	// Condition visual effects
	[SerializeField]
	[Header("Condition visual effects")]
	private float maxConditionBloom = 8.0f;
	[SerializeField]
	private float maxConditionFisheye = 0.5f;
	[SerializeField]
	private float maxConditionVignette = 0.45f;
	[SerializeField]
	private float maxConditionTiltShift = 3.86f;

	/// <summary>
	/// When a loaded scene has this name, the bloom target is forced to 0.
	/// </summary>
	public static readonly string effigySceneName = "Effigy_start";

	/// <summary>
	/// For example, a followDirection of (0, 1, -1) with a distance of 27.5 gives about (0, 19.45,
	/// -19.45).
	/// </summary>
	public Vector3 FollowOffset { get { return Vector3.Normalize(followDirection) * FollowDistance; } }

	void Start()
	{
		// Fills PromiseTimer, which FadeIn and FadeOut need.
		App.ResolveDependencies(this);

		FollowDistance = defaultFollowDistance;
		camera = GetComponent<Camera>();

		// The tree lambdas and UpdateConditionIntensity dereference player, so a Player must exist
		// when Start runs.
		player = FindObjectOfType<Player>();

		AudioSource = Utils.ExpectComponent<AudioSource>(gameObject);

		ncCinematicZoomInSpeed = ncCinematicZoom / ncCinematicZoomInDuration;
		ncCinematicZoomOutSpeed = ncCinematicZoom / ncCinematicZoomOutDuration;

		// Captured before any cinematic changes it. Both zoom steps and ResetAfterPlayerHit lerp
		// or reset to this value.
		initialFieldOfView = camera.fieldOfView;

		mTiltShift = Utils.ExpectComponent<TiltShift>(gameObject);
		mFishEye = Utils.ExpectComponent<Fisheye>(gameObject);
		mVignette = Utils.ExpectComponent<VignetteAndChromaticAberration>(gameObject);
		mBloom = Utils.ExpectComponent<Bloom>(gameObject);
		cameraFade = Utils.ExpectComponent<CameraFade>(gameObject);
        var mAntiAliasing = Utils.ExpectComponent<Antialiasing>(gameObject);

		// Antialiasing stays on except at quality level 0.
		if (QualitySettings.GetQualityLevel() < 1)
		{
			mAntiAliasing.enabled = false;
		}

		cameraFade.enabled = false;

		// With a creepiness of 0, the targets equal these captured values, so the configured look
		// is kept.
		minConditionState.tiltShiftVal = mTiltShift.blurArea;
		minConditionState.fishEyeVal = mFishEye.strengthX;
		minConditionState.vignetteVal = mVignette.intensity;
		minConditionState.bloomVal = mBloom.bloomIntensity;

		maxConditionState.tiltShiftVal = maxConditionTiltShift;
		maxConditionState.fishEyeVal = maxConditionFisheye;
		maxConditionState.vignetteVal = maxConditionVignette;
		maxConditionState.bloomVal = maxConditionBloom;

		targetConditionState = minConditionState;

		// The selector tries branches in order and stops at the first that does not fail. A hit
		// cinematic therefore overrides panning, shake and following, and a pan overrides shake
		// and following.
		behaviour = new BehaviourTreeBuilder()
			.Selector("camera-logic")
				.Sequence("player-damaged-cinematic")
					.Condition("is-player-damaged", t =>
						playerHit
					)
					.Do("follow-player", t =>
					{
						// Returns Success every tick, so the camera keeps tracking the player
						// while the cinematic steps after it run.
						Vector3 targetPosition = player.transform.position;
						camera.transform.position = Vector3.Lerp(camera.transform.position, targetPosition + FollowOffset, 0.1f);
						return BehaviourTreeStatus.Success;
					})
					.Sequence("cinematics")
						.Do("zoom-in", t =>
						{
							// Eases the field of view from its initial value to ncCinematicZoom.
							// With a 4 s zoom-in at 2 s elapsed, t is 0.5 before the sine easing.
							if (ncCinematicElapsedDuration < ncCinematicZoomInDuration)
							{
								ncCinematicElapsedDuration += t.deltaTime;

								float fieldOfViewT = Mathf.Clamp01(ncCinematicElapsedDuration / ncCinematicZoomInDuration);
								camera.fieldOfView = Mathf.Lerp(initialFieldOfView, ncCinematicZoom, Utils.Sinerp(fieldOfViewT));

								return BehaviourTreeStatus.Running;
							}

							return BehaviourTreeStatus.Success;
						})
						.Do("wait", t =>
						{
							// With the defaults 10, 4 and 2, the threshold is 4, the same moment
							// zoom-in ends, so this step finishes at once. If the duration is
							// shorter than zoom-in plus zoom-out, the threshold is negative and
							// the step is skipped.
							if (ncCinematicElapsedDuration < playerHitTimerInitialDuration - (ncCinematicZoomInDuration + ncCinematicZoomOutDuration))
							{
								ncCinematicElapsedDuration += t.deltaTime;
								return BehaviourTreeStatus.Running;
							}

							return BehaviourTreeStatus.Success;
						})
						.Do("zoom-out", t =>
						{
							if (ncCinematicElapsedDuration < playerHitTimerInitialDuration)
							{
								ncCinematicElapsedDuration += t.deltaTime;

								if (!gameOver)
								{
									// t stays clamped at 0 until elapsed reaches duration minus
									// zoom-out time. With the defaults, the view holds the zoom
									// until 8 s and then eases back by 10 s.
									float fieldOfViewT = Mathf.Clamp01((ncCinematicElapsedDuration - (playerHitTimerInitialDuration - ncCinematicZoomOutDuration)) / ncCinematicZoomOutDuration);
									camera.fieldOfView = Mathf.Lerp(ncCinematicZoom, initialFieldOfView, Utils.SmootherStep(fieldOfViewT));
                                }

								return BehaviourTreeStatus.Running;
							}

							// Restores the field of view and clears playerHit, so this branch's
							// condition fails on the next tick.
							ResetAfterPlayerHit();

							return BehaviourTreeStatus.Success;
						})
					.End()
				.End()
				.Sequence("panning-on-trigger")
					.Condition("is-panning", t =>
						panningToObject
					)
					.Do("move-to-object", t =>
					{
						// Interpolates along the straight line captured in ShowCameraPan, with the
						// current shake offset added on top.
						if (panElapsedTime <= panTowardsDuration)
						{
							panElapsedTime += t.deltaTime;

							float panPercentage = Mathf.Clamp01(Utils.SmootherStep(panElapsedTime / panTowardsDuration));
							transform.position = Vector3.Lerp(initialCameraPanPosition, positionPanningTo, panPercentage) + screenShakeOffset;
							return BehaviourTreeStatus.Running;
						}

						return BehaviourTreeStatus.Success;
					})
					.Do("wait", t =>
					{
						// Holds the camera at the target until both durations have passed. It then
						// ends the pan and clears the player's cinematic flag.
						if (panElapsedTime < panTowardsDuration + panWaitDuration)
						{
							panElapsedTime += t.deltaTime;
							return BehaviourTreeStatus.Running;
						}

						panningToObject = false;
						player.SetCinematicFlag(false);

						return BehaviourTreeStatus.Success;
					})
				.End()
				.Sequence("screen-shake")
					.Condition("should-shake-screen", t =>
					{
						// Shake is skipped while a cutscene pan is flagged.
						return screenShakeOffset != Vector3.zero && !cutscenePanningToObject;
					})
                    .Do("shake-the-screen", t => 
                    {
                        var targetPosition = player.transform.position;
                        camera.transform.position = targetPosition + FollowOffset + screenShakeOffset;
                        // The offset becomes a quarter of the pending kick, which Update normally
                        // clears each frame. A shake therefore usually lasts a single tick.
                        screenShakeOffset = Vector3.Lerp(Vector3.zero, screenKickOffset, 0.25f);
                        return BehaviourTreeStatus.Success;
                    })
				.End()
				.Sequence("follow-player")
					.Condition("following-player", t =>            
						FollowPlayer
					)
					.Do("move-towards-player", t =>
					{
						Vector3 targetPosition = player.transform.position;
                        // Closes 10% of the gap per tick: a camera 10 units from its target ends
                        // up 9 units away.
                        camera.transform.position = Vector3.Lerp(camera.transform.position, targetPosition + FollowOffset, 0.1f);
                        return BehaviourTreeStatus.Success;
                    })
				.End()
			.End()
			.Build();
	}

	public bool FollowPlayer
	{
		get { return followPlayer; }
		set { followPlayer = value; }
	}

	private void ResetAfterPlayerHit()
	{
		camera.fieldOfView = initialFieldOfView;
		playerHit = false;
		gameOver = false;
	}

	private void Update()
	{
		// The tree runs first so the kick below lands on top of this frame's position. Following
		// then pulls the camera back on later frames.
		behaviour.Tick(new FluentBehaviourTree.TimeData(Time.deltaTime));

       
        if (screenKickOffset != Vector3.zero)
		{
			camera.transform.position += screenKickOffset;
			screenKickOffset = Vector3.zero;
		}

		UpdateCameraEffects();
	}

	private void UpdateCameraEffects()
	{
		UpdateConditionIntensity();

		// Tilt shift snaps to its target within 0.1; the other effects snap within 0.01. For
		// example, blurArea 1 toward 3.86 at 0.01 becomes 1.0286.
		if (mTiltShift.blurArea != targetConditionState.tiltShiftVal)
		{
			mTiltShift.blurArea = Mathf.Lerp(mTiltShift.blurArea, targetConditionState.tiltShiftVal, TILT_SHIFT_LERP_SPEED);

			// Round new value to target if close enough.
			if (mTiltShift.blurArea - targetConditionState.tiltShiftVal > -0.1f && mTiltShift.blurArea - targetConditionState.tiltShiftVal < 0.1f)
				mTiltShift.blurArea = targetConditionState.tiltShiftVal;
		}

		// Only strengthX is compared, but the eased value is written to both axes.
		if (mFishEye.strengthX != targetConditionState.fishEyeVal)
		{
			float lerpedValue = Mathf.Lerp(mFishEye.strengthX, targetConditionState.fishEyeVal, FISHEYE_LERP_SPEED);

			// Round new value to target if close enough.
			if (targetConditionState.fishEyeVal - lerpedValue > -0.01f && targetConditionState.fishEyeVal - lerpedValue < 0.01f)
				lerpedValue = targetConditionState.fishEyeVal;

			mFishEye.strengthX = lerpedValue;
			mFishEye.strengthY = lerpedValue;
		}

		if (mVignette.intensity != targetConditionState.vignetteVal)
		{
			mVignette.intensity = Mathf.Lerp(mVignette.intensity, targetConditionState.vignetteVal, VIGNETTE_LERP_SPEED);

			// Round new value to target if close enough.
			if (mVignette.intensity - targetConditionState.vignetteVal > -0.01f && mVignette.intensity - targetConditionState.vignetteVal < 0.01f)
				mVignette.intensity = targetConditionState.vignetteVal;
		}

		if (mBloom.bloomIntensity != targetConditionState.bloomVal)
		{
			mBloom.bloomIntensity = Mathf.Lerp(mBloom.bloomIntensity, targetConditionState.bloomVal, BLOOM_LERP_SPEED);

			// Round new value to target if close enough.
			if (mBloom.bloomIntensity - targetConditionState.bloomVal > -0.01f && mBloom.bloomIntensity - targetConditionState.bloomVal < 0.01f)
				mBloom.bloomIntensity = targetConditionState.bloomVal;
		}
	}

	/// <summary>
	/// Restarts the shared timer, so calling this mid-cinematic starts the zoom sequence over.
	/// </summary>
	public void ShowDamagedCinematic(float duration)
	{
		ncCinematicElapsedDuration = 0.0f;
		playerHitTimerInitialDuration = duration;
		playerHit = true;
	}

	public void ShowDeathCinematic(float duration)
	{
		ncCinematicElapsedDuration = 0.0f;
		playerHitTimerInitialDuration = duration;
		playerHit = true;
		gameOver = true;
	}

	// panInfo state variables
	private float panElapsedTime = 0.0f;
	private float panTowardsDuration;
	private float panWaitDuration;
	private GameObject panningTowards;
	private Vector3 initialCameraPanPosition;
	private float panInSpeed;
	private Vector3 positionPanningTo;
	private bool panningToObject = false;
	/// <summary>
	/// Public flag read only by the shake condition, where it suppresses shaking.
	/// </summary>
	public bool cutscenePanningToObject = false;
	private AudioSource AudioSource;

	[SerializeField]
	private float panicFisheyeIncrease;

	[SerializeField]
	private float panicVignetteIncrease;

	/// <summary>
	/// The target is the object's position plus FollowOffset, so the object is framed like the
	/// player. The target is captured once, so later movement of the object is not followed.
	/// </summary>
	public void ShowCameraPan(float panTowardsDuration, float panWaitDuration, GameObject objectToPanTo)
	{
		panElapsedTime = 0.0f;
		this.panTowardsDuration = panTowardsDuration;
		this.panWaitDuration = panWaitDuration;
		panningTowards = objectToPanTo;
		initialCameraPanPosition = this.gameObject.transform.position;
		positionPanningTo = panningTowards.transform.position + FollowOffset;
		panInSpeed = Vector3.Distance(initialCameraPanPosition, positionPanningTo) / panTowardsDuration;
		panningToObject = true;
	}

	/// <summary>
	/// Snaps immediately, including any current shake offset.
	/// </summary>
	public void MoveToPosition(Vector3 target)
	{
		transform.position = target + FollowOffset + screenShakeOffset;
	}

	/// <summary>
	/// Inverse of the follow offset, giving the point the camera is framing; any shake offset is
	/// still included.
	/// </summary>
	public Vector3 GetPositionWithoutOffset()
	{
		return transform.position - FollowOffset;
	}

	/// <summary>
	/// A coroutine, so it must be started with StartCoroutine. It plays the clip on this object's
	/// AudioSource after the delay.
	/// </summary>
	public IEnumerator PlayPanSound(float panDuration, AudioClip clipToPlay)
	{
		yield return new WaitForSeconds(panDuration);

		AudioSource.clip = clipToPlay;
		AudioSource.Play();
	}

	/// <summary>
	/// Flattened to the XZ plane before normalizing. For example, direction (3, 5, 4) with distance
	/// 2 gives (1.2, 0, 1.6). A purely vertical direction normalizes to zero, so no kick occurs.
	/// </summary>
	public void ScreenKick(Vector3 direction, float distance)
	{
		direction.y = 0.0f;
		direction.Normalize();
		direction *= distance;

		screenKickOffset = direction;
	}

	public void ScreenShakeOnce(float distance)
	{
		// Both components are between 0 and 1, so the shake always points toward positive X and Z,
		// with a length of up to distance times √2.
		Vector3 randomVector = new Vector3(UnityEngine.Random.value, 0.0f, UnityEngine.Random.value);
		screenShakeOffset = distance * randomVector;
	}

	private void UpdateConditionIntensity()
	{
		// The creepiness value is the lerp factor. Mathf.Lerp clamps it, so values outside 0 to 1
		// act as the nearest end.
		SetCameraToConditionIntensity(player.GetCreepinessValue());
	}

	private void SetCameraToConditionIntensity(float lerpValue)
	{
		// A fresh struct starts at zero; all four fields are then assigned below.
		targetConditionState = new ConditionState();

		if (!IsEffigySceneLoaded())
		{
			targetConditionState.bloomVal = Mathf.Lerp(minConditionState.bloomVal, maxConditionState.bloomVal, lerpValue);
		}
		else
		{
			targetConditionState.bloomVal = 0.0f;
		}
		targetConditionState.fishEyeVal = Mathf.Lerp(minConditionState.fishEyeVal, maxConditionState.fishEyeVal, lerpValue);
		targetConditionState.tiltShiftVal = Mathf.Lerp(minConditionState.tiltShiftVal, maxConditionState.tiltShiftVal, lerpValue);
		targetConditionState.vignetteVal = Mathf.Lerp(minConditionState.vignetteVal, maxConditionState.vignetteVal, lerpValue);
	}

	private bool IsEffigySceneLoaded()
	{
		// Checks every loaded scene, including additively loaded ones.
		for (int i = 0;i < SceneManager.sceneCount;i++)
		{
			if (SceneManager.GetSceneAt(i).name == effigySceneName)
			{
				return true;
			}
		}

		return false;
	}

	public RSG.IPromise FadeIn(float fadeDuration)
	{
		var fadeTimeElapsed = 0f;
		cameraFade.enabled = true;

		return PromiseTimer.WaitUntil(time =>
		{
			fadeTimeElapsed += time.deltaTime;
			// fadeAmount runs from 1 to 0. With a 2 s fade at 0.5 s elapsed it is 0.75.
			cameraFade.fadeAmount = Mathf.Clamp01(1.0f - (fadeTimeElapsed / fadeDuration));
			return fadeTimeElapsed >= fadeDuration;
		}).Then(() =>
		{
			// The component is disabled only once the fade completes.
			cameraFade.enabled = false;
		});
	}

	public RSG.IPromise FadeOut(float fadeDuration)
	{
		var fadeTimeElapsed = 0f;
		cameraFade.enabled = true;

		return PromiseTimer.WaitUntil(time =>
		{
			fadeTimeElapsed += time.deltaTime;
			// fadeAmount runs from 0 to 1, and the component stays enabled afterward, so the
			// screen remains faded until FadeIn runs.
			cameraFade.fadeAmount = Mathf.Clamp01(fadeTimeElapsed / fadeDuration);
			return fadeTimeElapsed >= fadeDuration;
		});
	}
}
