/*
 * Exercises the game's trigger components end to end. Each test passes a setup lambda to
 * Scenes.Boot that creates objects, sets trigger fields and binds triggers to switches at chosen
 * positions. The test then drives the scene by walking the player onto switches, dealing damage to
 * hit switches and stepping frames. Finally it asserts on player, camera, HUD, audio and scene
 * state. Add<T> supplies the bare trigger objects that the setup lambdas wire together.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static SwitchTests;

public class TriggerTests
{
    // the stairs pan the camera to their other end and move the player there, unless honey covers that end.
    [Fact]
    public void StairsTakeThePlayerToTheOtherEnd()
    {
        // The whole scenario runs once without honey and once with it, and each pass calls Boot
        // again so both start from their own setup.
        foreach (bool honey in new[] { false, true })
        {
            // Declared outside the setup lambda so the camera assertion can read the top's
            // position after Boot returns.
            GameObject top = null;
            Scenes.Boot(() =>
            {
                top = Scenes.Obj("Stairs Top", new Vector3(10, 3, 10));
                var stairs = Scenes.Obj("Stairs").AddComponent<StairTrigger>();
                Host.SetField(stairs, "endOfStairs", top);
                Switch<CollisionEnterSwitch>(new Vector3(5, 0, 0), stairs);
                if (honey)
                {
                    Scenes.Obj("Honey", new Vector3(0, 2, 0)).AddComponent<HoneyPool>();
                }
            });
            var player = Object.FindObjectOfType<Player>();
            Walk(new Vector3(5, 0, 0));
            // Without honey the stairs start a cinematic and hide the player; with honey neither
            // happens and the refusal is logged instead.
            Assert.Equal(!honey, player.CinematicActive);
            Assert.Equal(honey, player.gameObject.activeSelf);
            Assert.Equal(honey, Host.Log.Any(l => l.Contains("not above the Honey Pool")));
            if (!honey)
            {
                // The player reappears at the far end within 45 steps, which bounds how long the
                // stair move may take.
                Assert.True(Scenes.StepUntil(() => player.gameObject.activeSelf, 45));
                // The arrival point is the top (10,3,10) moved three units along negative z.
                Assert.Equal(new Vector3(10, 3, 7), player.transform.position);
                var camera = CameraController.Instance;
                Assert.True(Vector3.Distance(top.transform.position + camera.FollowOffset, camera.transform.position) < 0.01f);
            }
        }
    }

    // camera zoom, dolly, screen shakes (timed, and until the switch is left) and a pan with its sound.
    [Fact]
    public void CameraTriggersMoveTheCamera()
    {
        // Kept so Assert.Same can later prove the pan handed this exact clip to the camera's
        // AudioSource.
        var clip = new AudioClip("pan");
        // Held outside the setup so the test can hit these switches directly instead of walking
        // onto them.
        HitSwitch timedShake = null, shake = null;
        Scenes.Boot(() =>
        {
            var zoom = Add<CameraZoomTrigger>();
            Host.SetField(zoom, "targetFieldOfView", 50f);
            Switch<CollisionEnterSwitch>(new Vector3(5, 0, 0), zoom);
            var dolly = Add<CameraDollyTrigger>();
            Host.SetField(dolly, "newFollowDistance", 40f);
            Switch<CollisionEnterSwitch>(new Vector3(-5, 0, 0), dolly);
            var timed = Add<ScreenshakeTrigger>();
            Host.SetField(timed, "durationToScreenShake", 0.5f);
            timedShake = Switch<HitSwitch>(new Vector3(0, 0, 5), timed);
            // This shake keeps the default duration, unlike the timed one set to 0.5 above.
            shake = Switch<HitSwitch>(new Vector3(0, 0, -5), Add<ScreenshakeTrigger>());
            var pan = Add<CameraPanTrigger>();
            Host.SetField(pan, "objectToPanTo", Scenes.Obj("Far", new Vector3(-10, 0, 10)));
            Host.SetField(pan, "panInDuration", 1f);
            Host.SetField(pan, "waitOnTargetDuration", 1f);
            Host.SetField(pan, "clipToPlay", clip);
            Switch<CollisionEnterSwitch>(new Vector3(5, 0, 5), pan);
        });
        var camera = CameraController.Instance;
        var player = Object.FindObjectOfType<Player>();
        // Distance of the camera from its resting follow spot; anything above 0.01 means a shake
        // or pan is moving it.
        System.Func<float> offTarget = () => Vector3.Distance(camera.transform.position, player.transform.position + camera.FollowOffset);

        Walk(new Vector3(5, 0, 0));
        Host.Step(Scenes.Frame, 61);
        Assert.Equal(50, Camera.main.fieldOfView);
        // Stepping off and back onto the zoom switch is expected to restore the field of view from
        // 50 to 30.
        Walk(Vector3.zero);
        Walk(new Vector3(5, 0, 0));
        Host.Step(Scenes.Frame, 61);
        Assert.Equal(30, Camera.main.fieldOfView);

        Walk(new Vector3(-5, 0, 0));
        Host.Step(Scenes.Frame, 90);
        // The dolly sets the camera-to-player distance to 40, checked to two decimal places.
        Assert.Equal(40, Vector3.Distance(camera.transform.position, player.transform.position), 2);
        Assert.True(offTarget() < 0.01f);

        // The timed shake moves the camera within 2 frames and has settled again 60 frames later.
        timedShake.DealDamage(1, player);
        Host.Step(Scenes.Frame, 2);
        Assert.True(offTarget() > 0.01f);
        Host.Step(Scenes.Frame, 60);
        Assert.True(offTarget() < 0.01f);
        // With this flag set, the second hit on the untimed shake switch stops the shake that the
        // first hit started.
        shake.ableToTurnInactive = true;
        shake.DealDamage(1, player);
        Host.Step(Scenes.Frame, 60);
        Assert.True(offTarget() > 0.01f);
        shake.DealDamage(1, player);
        Host.Step(Scenes.Frame, 60);
        Assert.True(offTarget() < 0.01f);

        Walk(new Vector3(5, 0, 5));
        Assert.True(player.CinematicActive);
        // The pan trigger's object is gone as soon as it fires.
        Assert.Null(Object.FindObjectOfType<CameraPanTrigger>());
        Host.Step(Scenes.Frame, 30);
        // After 30 frames of a 1-second pan-in, the camera rests at the Far target (-10,0,10) plus
        // the follow offset.
        Assert.True(Vector3.Distance(new Vector3(-10, 0, 10) + camera.FollowOffset, camera.transform.position) < 0.01f);
        Assert.Same(clip, camera.GetComponent<AudioSource>().clip);
        Assert.True(camera.GetComponent<AudioSource>().isPlaying);
        // The cinematic must end within 35 more steps, covering the 1-second wait on the target
        // and the return.
        Assert.True(Scenes.StepUntil(() => !player.CinematicActive, 35));
    }

    // a key picked up counts on the HUD and adds guilt; keyholes show their keys, and the fifth starts the cutscene
    // (again in a new game).
    [Fact]
    public void KeysCountAndTheFifthKeyholeEndsJa()
    {
        for (int game = 0; game < 2; game++)
        {
            var keys = new GameObject[5];
            CheckIfJaShouldDieTrigger check = null;
            IncrementKeyCounterTrigger counter = null;
            Scenes.Boot(() =>
            {
                counter = Add<IncrementKeyCounterTrigger>();
                Switch<CollisionEnterSwitch>(new Vector3(-5, 0, 0), counter);
                check = Add<CheckIfJaShouldDieTrigger>();
                check.jaDeathCutscene = Add<CutsceneTrigger>();
                // The cutscene is a single 5-second pause, so it is still active when the final
                // assertions run.
                Host.SetField(check.jaDeathCutscene, "cutsceneConfigJSON", new TextAsset("{\"Sequence\":[{\"Type\":\"Pause\",\"Duration\":5}]}"));
                check.jaIsDeadRemoteTrigger = Add<RemoteTrigger>();
                Host.SetField(check.jaIsDeadRemoteTrigger, "id", "JaIsDead");
                var holes = new KeyholeTrigger[5];
                for (int i = 0; i < 5; i++)
                {
                    holes[i] = Add<KeyholeTrigger>();
                    holes[i].cutsceneCheck = check;
                    holes[i].spawnPrefabTrigger = Add<SpawnPrefabTrigger>();
                    // Each keyhole's spawn trigger reveals its own key object, so keys[i] can
                    // confirm which hole fired.
                    holes[i].spawnPrefabTrigger.objectToSpawn = keys[i] = Scenes.Obj("Key " + i);
                    keys[i].SetActive(false);
                    // Keyholes sit in a row at x = -6, -3, 0, 3, 6 on z = 5, away from the counter
                    // switch at (-5,0,0).
                    Switch<CollisionEnterSwitch>(new Vector3(3 * i - 6, 0, 5), holes[i]);
                }
                check.keyOne = holes[0]; check.keyTwo = holes[1]; check.keyThree = holes[2]; check.keyFour = holes[3]; check.keyFive = holes[4];
            });
            var hud = Object.FindObjectOfType<KeyUIController>();
            // The key HUD image stays hidden until the first key is collected.
            Assert.False(hud.GetComponent<Image>().enabled);

            Walk(new Vector3(-5, 0, 0));
            Assert.Equal("1/5", hud.GetComponentInChildren<Text>().text);
            Assert.True(hud.GetComponent<Image>().enabled);
            // One collected key raises guilt to 5.
            Assert.Equal(5, counter.GuiltController.Guilt);

            for (int i = 0; i < 5; i++)
            {
                // Before each hole is touched, its key is hidden and the cutscene has not started,
                // so the first four holes never start it.
                Assert.False(check.jaDeathCutscene.IsActive || keys[i].activeSelf);
                Walk(new Vector3(3 * i - 6, 0, 5));
                Assert.True(keys[i].activeSelf);
            }
            // Only after the fifth hole do both the death cutscene and the JaIsDead remote trigger
            // become active.
            Assert.True(check.jaDeathCutscene.IsActive && check.jaIsDeadRemoteTrigger.IsActive);
            Assert.True(Object.FindObjectOfType<Player>().CinematicActive);
        }
    }

    // the dodge tutorial's gate ticks open until its timer ends; the dais takes the player on once all keys are placed.
    [Fact]
    public void DodgeTutorialAndDais()
    {
        var theme = new AudioClip("Dais theme");
        var keys = new GameObject[5];
        DodgeTuteTrigger tute = null;
        Scenes.Boot(() =>
        {
            tute = Add<DodgeTuteTrigger>();
            tute.switchA = Switch<HitSwitch>(new Vector3(0, 0, -5), tute);
            tute.gateToOpen = Opener(AddGate(new Vector3(8, 0, 0)));
            tute.tickingSoundTrigger = Sound("Ticking");
            tute.successSoundTrigger = Sound("Success");
            // A timer of 2 keeps the gate open at 55 frames and lets it close by 65.
            tute.switchTimer = 2;
            var dais = Add<DiasActivateTrigger>();
            for (int i = 0; i < 5; i++)
            {
                (keys[i] = Scenes.Obj("Key " + i)).SetActive(false);
            }
            dais.keyOne = keys[0]; dais.keyTwo = keys[1]; dais.keyThree = keys[2]; dais.keyFour = keys[3]; dais.keyFive = keys[4];
            dais.sceneSwitch = Add<SwitchSceneTrigger>();
            Host.SetField(dais.sceneSwitch, "sceneName", Scenes.SecondRoom);
            dais.trackChange = Add<TrackChangeTrigger>();
            dais.trackChange.trackToChangeTo = theme;
            Switch<CollisionEnterSwitch>(new Vector3(-5, 0, 0), dais);
        });

        tute.switchA.DealDamage(1, Object.FindObjectOfType<Player>());
        // The hit opens the gate and starts the ticking sound at once.
        Assert.True(tute.gateToOpen.IsActive && Playing(tute.tickingSoundTrigger));
        Host.Step(Scenes.Frame, 55);
        Assert.True(tute.gateToOpen.IsActive && tute.switchA.GetActive());
        Host.Step(Scenes.Frame, 10);
        // When the timer runs out, the gate closes, the ticking stops and the switch resets.
        Assert.False(tute.gateToOpen.IsActive || Playing(tute.tickingSoundTrigger) || tute.switchA.GetActive());

        var music = Object.FindObjectOfType<SceneAudioController>().MusicAudioSource;
        // With only one key active, the dais must not change the music.
        keys[4].SetActive(true);
        Walk(new Vector3(-5, 0, 0));
        // Stepping back to the origin lets the next Walk enter the dais switch again.
        Walk(Vector3.zero);
        Assert.Null(music.clip);
        foreach (var key in keys)
        {
            key.SetActive(true);
        }
        Walk(new Vector3(-5, 0, 0));
        // With all five keys active, the dais swaps in its theme and then moves to the second
        // room.
        Assert.Same(theme, music.clip);
        Assert.True(Scenes.StepUntil(() => SceneManager.GetActiveScene().name == Scenes.SecondRoom));
    }

    /// <summary>
    /// Names the new object after the component type, e.g. Add&lt;DodgeTuteTrigger&gt;() creates an
    /// object named "DodgeTuteTrigger".
    /// </summary>
    static T Add<T>() where T : Component
    {
        return Scenes.Obj(typeof(T).Name).AddComponent<T>();
    }
}
