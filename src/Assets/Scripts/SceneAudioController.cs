using UnityEngine;

// Plays a scene's music and its chime. The first AudioSource on this object plays the music; the last one
// plays the sounds (the music source too, if there is only one). A music change fades the old track out to
// the fade-out threshold, then starts the new track and fades it in; with no new track the music just fades out.
// A change to the track already playing fades it toward the new volume.
public class SceneAudioController : MonoBehaviour
{
    [SerializeField]
    private AudioClip chimeSound;

    private AudioSource musicAudioSource;
    private AudioSource soundEffectAudioSource;

    // volume to end the previous clip at
    private float fadeOutThreshold = 0.01f;
    // volume change per second when fading
    private float fadeSpeed = 0.05f;

    private AudioClip nextTrack;
    private float nextTrackVolume;
    private bool fadingOut, fadingIn;

    public AudioSource MusicAudioSource
    {
        get { return musicAudioSource; }
    }

    void Awake()
    {
        AudioSource[] audioSources = GetComponents<AudioSource>();
        musicAudioSource = audioSources[0];
        soundEffectAudioSource = audioSources[audioSources.Length - 1];
    }

    void Update()
    {
        if (fadingOut)
        {
            musicAudioSource.volume = Mathf.MoveTowards(musicAudioSource.volume, 0.0f, fadeSpeed * Time.unscaledDeltaTime);
            if (musicAudioSource.volume <= fadeOutThreshold)
            {
                fadingOut = false;
                StartNextTrack();
            }
        }
        else if (fadingIn)
        {
            musicAudioSource.volume = Mathf.MoveTowards(musicAudioSource.volume, nextTrackVolume, fadeSpeed * Time.unscaledDeltaTime);
            if (musicAudioSource.volume == nextTrackVolume)
            {
                fadingIn = false;
            }
        }
    }

    // A music change fades to the clip (none: fades the music out); otherwise the clip is played once over the music.
    public void ChangeToNewTrack(bool changingMusic, AudioClip clip, float volume)
    {
        if (!changingMusic)
        {
            soundEffectAudioSource.PlayOneShot(clip, volume);
            return;
        }

        if (!fadingOut && musicAudioSource.isPlaying && musicAudioSource.clip == clip)
        {
            // the track is already playing: keep it, fading toward the asked volume
            nextTrackVolume = volume;
            fadingIn = true;
            return;
        }

        nextTrack = clip;
        nextTrackVolume = volume;
        fadingIn = false;
        if (musicAudioSource.isPlaying)
        {
            fadingOut = true;
        }
        else
        {
            musicAudioSource.volume = 0.0f;
            StartNextTrack();
        }
    }

    public void SetUpFadeParameters(float fadeOutThreshold, float fadeSpeed)
    {
        this.fadeOutThreshold = fadeOutThreshold;
        this.fadeSpeed = fadeSpeed;
    }

    public void PlayChimeSound()
    {
        soundEffectAudioSource.PlayOneShot(chimeSound);
    }

    private void StartNextTrack()
    {
        if (nextTrack == null)
        {
            musicAudioSource.volume = 0.0f;
            musicAudioSource.Stop();
        }
        else
        {
            musicAudioSource.clip = nextTrack;
            musicAudioSource.Play();
            fadingIn = true;
        }
    }
}
