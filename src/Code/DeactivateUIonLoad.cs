using UnityEngine;

/// <summary>
/// This exists solely for the main menu UI, its only job is to find it in the scene and disable it
/// so it is not in play at the start of the game.
/// </summary>
public class DeactivateUIonLoad : MonoBehaviour {

	// Use this for initialization
	void Start () {
		GameObject.Find("UI").SetActive(false);
	}

}
