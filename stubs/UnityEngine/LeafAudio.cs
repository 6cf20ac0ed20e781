// Stand-in for Unity's audio (UnityEngine.AudioSource, UnityEngine.AudioClip).
// Nothing is heard: the source keeps what the game sets so that a run can read it back.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public AudioClip(string name)
		{
			this.name = name;
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool isPlaying { get; private set; }

		// Not Unity: the clip last given to PlayOneShot, for a run to read back.
		public AudioClip LastOneShot { get; private set; }

		public void Play()
		{
			isPlaying = true;
		}

		public void Stop()
		{
			isPlaying = false;
		}

		public void PlayOneShot(AudioClip clip)
		{
			LastOneShot = clip;
		}

		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			LastOneShot = clip;
		}
	}
}
