/*
 * Plays cutscenes described in JSON through CutsceneTrigger and checks the camera pans, fades,
 * player lock and closing dialogue they drive. AddCutscene puts a CutsceneTrigger on a fresh
 * object and sets its private config asset. The first test fires it from a CollisionEnterSwitch
 * the player walks into; the second test loads malformed configs and calls Activate directly.
 */
using System;
using Assets.Code.Triggers;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class CutsceneTests
{
	// walking into a switch plays a cutscene from JSON: its actions in order, the camera frozen, the player locked.
	[Fact]
	public void CutsceneFromJsonPlaysItsActionsInOrder()
	{
		GameObject lamp = null, ja = null, spot = null;
		Scenes.Boot(() =>
		{
			var door = Scenes.Obj("Door", new Vector3(0, 0, 2));
			door.AddComponent<BoxCollider>().isTrigger = true;
			// The sequence runs in order: pan to Lamp Post for 1 second; activate Lamp Trigger; a
			// composite that holds a 3-second pause and Ja's walk to Spot together; fade out; move
			// the player to Spot; fade in; pan back to the player; then dialogue from resource
			// "ja".
			Host.SetField(door.AddComponent<CollisionEnterSwitch>(), "triggers", new Trigger[] { AddCutscene(@"{'Sequence':[
				{'Type':'PanToObject','ObjectSelector':'Lamp Post','Duration':1},
				{'Type':'ActivateTrigger','ObjectSelector':'Lamp Trigger'},
				{'Type':'CompositeAction','Actions':[{'Type':'Pause','Duration':3},
					{'Type':'CharacterMovement','CharacterSelector':'Ja','ObjectSelector':'Spot','MovementSpeed':3,'AnimationBoolean':'Walking'}]},
				{'Type':'Fade','fadeType':'FadeOut','Duration':0.5},
				{'Type':'PlayerMovement','ObjectSelector':'Spot','MovementSpeed':4},
				{'Type':'Fade','fadeType':'FadeIn','Duration':0.5},
				{'Type':'PanToPlayer','Duration':0.5},
				{'Type':'DialogueBox','CharacterName':'Ja','TextFileFileName':'ja'}]}") });
			Scenes.Obj("Lamp Post", new Vector3(-8, 0, 0));
			lamp = Scenes.Obj("Lamp");
			lamp.SetActive(false);
			var lampTrigger = Scenes.Obj("Lamp Trigger").AddComponent<SetActiveTrigger>();
			Host.SetField(lampTrigger, "active", true);
			Host.SetField(lampTrigger, "objectToActivate", lamp);
			ja = Scenes.Obj("Ja", new Vector3(4, 0, 0));
			ja.AddComponent<Animator>();
			spot = Scenes.Obj("Spot", new Vector3(4, 0, 6));
			// Two lines, so the dialogue closes after exactly two E presses.
			Host.RegisterResource("ja", new TextAsset("Hello\nBye"));
		});
		var camera = CameraController.Instance;
		var fade = camera.GetComponent<CameraFade>();
		var player = Object.FindObjectOfType<Player>();

		// Vertical stays held through the cutscene, which lets the test show that the player does
		// not move on its own while locked.
		Host.SetAxis("Vertical", 1);
		Assert.True(Scenes.StepUntil(() => player.CinematicActive));
		Host.Step(Scenes.Frame);
		// The position is recorded one frame after the lock; the player must stay here despite the
		// held input until the PlayerMovement action.
		var lockedAt = player.transform.position;
		Assert.False(camera.FollowPlayer);
		Assert.True(Scenes.StepUntil(() => lamp.activeSelf));
		// The camera already sits over Lamp Post when the lamp turns on, so the pan ends before
		// ActivateTrigger runs.
		Assert.Equal(new Vector3(-8, 0, 0) + camera.FollowOffset, camera.transform.position);
		Assert.True(Scenes.StepUntil(() => ja.transform.position == spot.transform.position));
		Assert.False(ja.GetComponent<Animator>().GetBool("Walking"));
		// At speed 3, Ja covers the 6 units to Spot in about 2 seconds, inside the 3-second pause,
		// so the fade must not have started yet.
		Host.Step(Scenes.Frame, 15);
		Assert.False(fade.enabled); // the composite waits for its pause too
		Assert.True(Scenes.StepUntil(() => fade.fadeAmount == 1));
		Assert.Equal(lockedAt, player.transform.position);
		Host.SetAxis("Vertical", 0);
		Assert.True(Scenes.StepUntil(() => !fade.enabled));
		// The player takes Spot's x and z but keeps its own height.
		Assert.Equal(new Vector3(4, lockedAt.y, 6), player.transform.position);

		// A time scale of 0 marks the open dialogue box; by then PanToPlayer has put the camera
		// back over the player.
		Assert.True(Scenes.StepUntil(() => Time.timeScale == 0));
		Assert.Equal(player.transform.position + camera.FollowOffset, camera.transform.position);
		Assert.True(player.CinematicActive);
		// Each press is held for one frame and released, once for each of the two lines.
		for (int i = 0; i < 2; i++)
		{
			Host.SetKey(KeyCode.E, true);
			Host.Step(Scenes.Frame);
			Host.SetKey(KeyCode.E, false);
			Host.Step(Scenes.Frame);
		}
		Assert.True(camera.FollowPlayer);
		Assert.False(player.CinematicActive);
	}

	// an unknown action type fails when the cutscene loads, an action missing its fields when it plays; both say why.
	// An empty cutscene ends at once and leaves the camera and the player free.
	[Fact]
	public void BadCutsceneJsonGivesClearErrors()
	{
		CutsceneTrigger missing = null, empty = null;
		Scenes.Boot(() =>
		{
			// The unknown type "Dance" is only logged when the scene loads; it does not throw.
			AddCutscene("{'Sequence':[{'Type':'Dance'}]}");
			// This Fade lacks fadeType, which passes loading but throws when the cutscene plays.
			missing = AddCutscene("{'Sequence':[{'Type':'Fade','Duration':1}]}");
			empty = AddCutscene("{'Sequence':[]}");
		});
		Host.Step(Scenes.Frame);
		Assert.Contains(Host.Log, line => line.Contains("unknown type \"Dance\""));
		var error = Assert.Throws<ApplicationException>(() => missing.Activate(null));
		Assert.Contains("Fade type was not specified", error.Message);

		empty.Activate(null);
		Host.Step(Scenes.Frame, 2);
		// Two frames after an empty sequence starts, neither the trigger nor the player's
		// cinematic lock is active.
		Assert.False(empty.IsActive || Object.FindObjectOfType<Player>().CinematicActive);
		Assert.True(CameraController.Instance.FollowPlayer);
	}

	static CutsceneTrigger AddCutscene(string json)
	{
		var trigger = Scenes.Obj("Cutscene").AddComponent<CutsceneTrigger>();
		Host.SetField(trigger, "cutsceneConfigJSON", new TextAsset(json));
		return trigger;
	}
}
