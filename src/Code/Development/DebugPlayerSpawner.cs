using UnityEngine;

/// <summary>
/// Used in development to spawn the player in a specific location.
/// </summary>
public class DebugPlayerSpawner : MonoBehaviour
{
	[SerializeField]
	public GameObject player;

    // Start is called before the first frame update
    void Start()
    {
		player.transform.position = this.gameObject.transform.position;
    }
}
