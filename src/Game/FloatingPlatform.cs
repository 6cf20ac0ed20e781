/*
 * Each frame, sets the platform's height to the HoneyPool's height plus yOffset (a pool at 2 with
 * the default offset gives 2.25), leaving x and z unchanged.
 */
using UnityEngine;

public class FloatingPlatform : MonoBehaviour 
{
	[Tooltip("The height above the honey pool that the platform will sit.")]
	[SerializeField]
	private float yOffset = 0.25f;

	private Transform honeypool;

	void Start()
	{
		honeypool = Utils.ExpectComponentInLoadedScenes<HoneyPool>().transform;
	}

	void Update()
	{
		transform.position = new Vector3(transform.position.x, honeypool.position.y + yOffset, transform.position.z);
	}
}
