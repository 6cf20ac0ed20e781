/*
 * Keeps a spotlight above the player. Its height is scaled by a static modifier that can be set
 * from the number of hits remaining.
 */
using UnityEngine;

public class SpotlightController : MonoBehaviour {
    public GameObject spotlight;
    public GameObject player;
    public float initialSpotlightYOffset;
    private float spotlightYOffset;
	private float initialSpotlightHitsModifier = 1;
	private static float spotlightHitsModifier;

	void Start () {
		spotlightYOffset = initialSpotlightYOffset;
		spotlightHitsModifier = initialSpotlightHitsModifier;
	}

	void Update () {
		spotlightYOffset = initialSpotlightYOffset * spotlightHitsModifier;
		Vector3 playerPosition = player.transform.position;
		spotlight.transform.position = new Vector3(playerPosition.x, playerPosition.y + spotlightYOffset, playerPosition.z);
	}

	public static void SetSpotlightHitsModifier(int hitsRemaining) {
		var staggerCount = 1;
		// For example, 2 hits remaining gives (2+1)/3 = 1.0 and 5 gives 2.0. The value is shared
		// by every instance and set back to 1 in Start.
		spotlightHitsModifier = (hitsRemaining + staggerCount) * (1.0f / 3.0f);

	}
}
