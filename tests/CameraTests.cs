using UnityEngine;
using UnityEngine.SceneManagement;
using UnityStandardAssets.ImageEffects;
using Xunit;

public class CameraTests
{
	// the camera follows the player, kicks, shakes, pans, plays the damaged and death cinematics and
	// sets its condition effects from the player's creepiness (no bloom in the effigy scene).
	[Fact]
	public void CameraFollowsKicksShakesPansAndPlaysCinematics()
	{
		// The point the camera pans to below.
		Scenes.Boot(() => Scenes.Obj("Target", new Vector3(10, 0, 0)));
		var camera = CameraController.Instance;
		var lens = camera.GetComponent<Camera>();
		var bloom = camera.GetComponent<Bloom>();
		var player = Object.FindObjectOfType<Player>();
		// Exact equality: following means no lag is left at all.
		System.Func<bool> following = () => camera.transform.position == player.transform.position + camera.FollowOffset;

		Host.SetAxis("Horizontal", 1);
		Host.Step(Scenes.Frame, 20);
		Host.SetAxis("Horizontal", 0);
		Assert.True(player.transform.position.x > 1);
		Assert.True(Scenes.StepUntil(following));

		var rest = camera.transform.position;
		// Worked: the kick (1, 3, 0) at strength 2 moves the camera by (2, 0, 0); the y part does
		// not move it.
		camera.ScreenKick(new Vector3(1, 3, 0), 2);
		Host.Step(Scenes.Frame);
		Assert.True(camera.transform.position == rest + new Vector3(2, 0, 0));
		Assert.True(Scenes.StepUntil(following));
		camera.ScreenShakeOnce(1);
		Host.Step(Scenes.Frame);
		var shake = camera.transform.position - rest;
		// A shake of 1 stays within [0, 1] on x and z and never moves y.
		Assert.True(shake != Vector3.zero && shake.y == 0 && shake.x >= 0 && shake.x <= 1 && shake.z >= 0 && shake.z <= 1);

		player.SetCinematicFlag(true);
		camera.ShowCameraPan(1, 0.5f, GameObject.Find("Target"));
		Assert.True(Scenes.StepUntil(() => camera.transform.position == new Vector3(10, 0, 0) + camera.FollowOffset, 40));
		Assert.True(Scenes.StepUntil(() => !player.CinematicActive, 20));
		Assert.True(Scenes.StepUntil(following));

		// The third hit gives a broken leg and the damaged cinematic: zoom in, hold, zoom out.
		for (int i = 0; i < 3; i++)
		{
			// Three hits of 10, twenty frames apart; the third gives the broken leg.
			player.TakeHit(new GameObject("Swarmer"), 10);
			Host.Step(Scenes.Frame, 20);
		}
		// 15.01 leaves room for float error around a zoom to 15.
		Assert.True(Scenes.StepUntil(() => lens.fieldOfView < 15.01f));
		Assert.True(Scenes.StepUntil(() => lens.fieldOfView == 30));
		Assert.True(bloom.bloomIntensity > 1);
		Assert.True(camera.GetComponent<Fisheye>().strengthX > 0.1f);

		// Loading the effigy scene additively must bring the bloom down to 0.
		Host.RegisterScene(CameraController.effigySceneName, 5, () => { });
		SceneManager.LoadScene(CameraController.effigySceneName, LoadSceneMode.Additive);
		Assert.True(Scenes.StepUntil(() => bloom.bloomIntensity == 0, 1000));

		// The death cinematic zooms in and holds until it ends.
		camera.ShowDeathCinematic(6);
		// 165 frames into a 6-unit cinematic it still holds the zoom.
		Host.Step(Scenes.Frame, 165);
		Assert.True(lens.fieldOfView < 15.01f);
		Assert.True(Scenes.StepUntil(() => lens.fieldOfView == 30, 20));
	}
}
