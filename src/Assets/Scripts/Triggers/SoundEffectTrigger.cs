/*
 * Plays a chosen clip at a set volume through the AudioSource that RequireComponent puts on the
 * same object.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class SoundEffectTrigger : Trigger
{
	[Range(0, 1), Tooltip("The volume at which the AudioClip will be played at")] [SerializeField]
	float audioSourceVolume = 0.75f;

	AudioSource audioSource;

	[SerializeField]
	AudioClip audioClipToPlay;

	void Start ()
	{
		audioSource = Utils.ExpectComponent<AudioSource>(gameObject);
	}

	public override void Activate (AbstractSwitch activator)
	{
		// Volume and clip are set on every activation, so other code that changes the source
		// between plays is overridden.
		audioSource.volume = audioSourceVolume;
		audioSource.clip = audioClipToPlay;
		// Play starts the clip from the beginning, even if it is already playing.
		audioSource.Play ();
	}

	public override void Deactivate (AbstractSwitch activator)
	{
		audioSource.Stop ();
	}

	/// <summary>
	/// Always false, even while the clip is playing.
	/// </summary>
	public override bool IsActive {
		get {
			return false;
		}
	}
}
