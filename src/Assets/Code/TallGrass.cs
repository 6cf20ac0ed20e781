/*
 * Plays a randomly chosen rustling clip at half volume whenever the player enters the grass
 * trigger.
 */
using UnityEngine;

public class TallGrass : MonoBehaviour
{

	private AudioSource tallGrassAudioSource;

    [SerializeField]
    public AudioClip[] rustlingSounds;
	// Use this for initialization
	void Start ()
	{
		tallGrassAudioSource = Utils.ExpectComponent<AudioSource>(gameObject);
	}

	void OnTriggerEnter(Collider collider)
	{
		Player player = collider.gameObject.GetComponent<Player>();

		if (player != null)
		{
            // Pitch varies between 1.0 and 1.2. The integer Range excludes its upper bound, so the
            // chosen index stays inside rustlingSounds.
            tallGrassAudioSource.pitch = Random.Range(1.0f, 1.2f);
            tallGrassAudioSource.volume = 0.5f;
            tallGrassAudioSource.clip = rustlingSounds[Random.Range(0, rustlingSounds.Length)];
            tallGrassAudioSource.Play();
        }
	}
}
