/*
 * Each frame, turns the object to face the same direction as the camera found at start, and uses
 * the camera's up direction as its own up.
 */
using UnityEngine;

public class CameraFacingBillboard : MonoBehaviour
{
	private CameraController cameraController;

	void Start()
	{
		cameraController = Utils.ExpectComponentInLoadedScenes<CameraController>();
	}

	void Update()
	{
		transform.LookAt(transform.position + (cameraController.transform.rotation * Vector3.forward),
			cameraController.transform.rotation * Vector3.up);
	}
}
