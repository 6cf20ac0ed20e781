/*
 * Spins the object each frame by rotationSpeed degrees per second.
 */
using UnityEngine;

public class RotateSelf : MonoBehaviour {
	[SerializeField]
	Vector3 rotationSpeed;
	
	void Update () {
		transform.Rotate(rotationSpeed * Time.deltaTime);
	}
}
