/*
 * Tests that boot the shared scenes through Scenes.Boot, build extra objects inside its setup
 * callbacks, then drive the player with Host input and frame steps and check what the environment
 * scripts did. Each test keeps the built objects in locals that the setup lambdas fill, so the
 * asserts can read them only after Boot has run those lambdas. Kit gathers helpers that the other
 * test classes call too: a walk-in switch, a swarmer, moving the player, and presses that hold a
 * key or virtual button for one frame and then release it for one frame.
 */
using System;
using UnityEngine;
using Assets.Code.Triggers;
using Xunit;
using Object = UnityEngine.Object;

public class EnvironmentTests
{
    /// <summary>
    /// Gives the object an orb dropper with the given prefab, reusing a dropper already on it
    /// instead of adding a second one; a chanceToSpawn of 1 makes each drop certain rather than
    /// random.
    /// </summary>
    static void DropsOrbs(GameObject go, GameObject orb)
    {
        var dropper = go.GetComponent<HealthOrbDropper>() ?? go.AddComponent<HealthOrbDropper>();
        Host.SetField(dropper, "healthOrbPrefab", orb);
        Host.SetField(dropper, "chanceToSpawn", 1f);
    }

    // one strong attack cuts a flower and kills a swarmer; each drops an orb; picking them up heals.
    [Fact]
    public void KilledEnemiesAndCutFlowersDropHealingOrbs()
    {
        // These stay null until the Boot setup lambda assigns them, and the asserts below depend
        // on that.
        GameObject flower = null;
        Swarmer swarmer = null;
        Scenes.Boot(() =>
        {
            var orb = Host.CreatePrefab("Health Orb", "Health Orb");
            orb.AddComponent<HealthOrb>();
            flower = Scenes.Obj("Flower", new Vector3(0, 0, 2));
            flower.AddComponent<CapsuleCollider>();
            flower.AddComponent<AudioSource>();
            flower.AddComponent<Animator>();
            DropsOrbs(flower, orb);
            flower.AddComponent<CuttableFlower>();
            swarmer = Kit.Swarmer(new Vector3(1, 0, 2));
        });
        var player = Object.FindObjectOfType<Player>();
        // From a starting 100, this 30-point hit leaves 70, so the final 80 shows that the
        // picked-up orbs added 10 between them.
        player.TakeHit(Scenes.Obj("Stinger", new Vector3(0, 0, -1)), 30);
        // Putting the player back at the origin and waiting 15 frames lets the hit's effects
        // settle before the attack is aimed.
        Kit.Move(player, Vector3.zero);
        Host.Step(Scenes.Frame, 15);
        // Aims at the flower's screen point; mouse button 1 is the strong attack, and the swarmer
        // at x 1 sits beside the flower.
        Host.MousePosition = Camera.main.WorldToScreenPoint(new Vector3(0, 0, 2));
        Host.SetMouseButton(1, true);
        Host.Step(Scenes.Frame);
        Host.SetMouseButton(1, false);
        // flower == null uses Unity's null check for a destroyed object, so the wait ends once the
        // flower is gone and the swarmer is dead.
        Assert.True(Scenes.StepUntil(() => flower == null && swarmer.IsDead()));
        // One more frame before the orbs are searched for.
        Host.Step(Scenes.Frame);
        // FindObjectsOfType returns an array, so orbs that are picked up and destroyed during the
        // loop do not disturb the iteration.
        foreach (var orb in Object.FindObjectsOfType<HealthOrb>())
        {
            Kit.Move(player, orb.transform.position);
        }
        // Every orb must have been consumed by walking onto it.
        Assert.Empty(Object.FindObjectsOfType<HealthOrb>());
        Assert.Equal(80, player.HitPoints);
    }

    /// <summary>
    /// Builds a music trigger whose clip is named after the object, so the asserts can identify the
    /// track by clip.name; with changingMusic true it swaps the music with fades, and with false it
    /// plays the clip as a one-shot.
    /// </summary>
    static Trigger Track(string clip, bool changingMusic)
    {
        var track = Scenes.Obj(clip).AddComponent<TrackChangeTrigger>();
        track.trackToChangeTo = new AudioClip(clip);
        Host.SetField(track, "changingMusic", changingMusic);
        Host.SetField(track, "fadeSpeed", 0.5f);
        return track;
    }

    /// <summary>
    /// The target starts inactive, so the trigger's activation can be observed; the test also
    /// relies on the target being hidden again when the switch turns inactive.
    /// </summary>
    static SetActiveTrigger Shows(GameObject target)
    {
        var show = Scenes.Obj("Show " + target.name).AddComponent<SetActiveTrigger>();
        Host.SetField(show, "active", true);
        Host.SetField(show, "objectToActivate", target);
        target.SetActive(false);
        return show;
    }

    // a switch's triggers play a sound, show an object, raise a plaque, destroy an object, change
    // the music with fades (or play a one-shot), and set a remote switch in another room.
    [Fact]
    public void TriggersDoWhatTheySay()
    {
        AudioSource sound = null;
        GameObject bridge = null, vase = null, plaque = null, ladder = null;
        Scenes.Boot(() =>
        {
            var sfx = Scenes.Obj("Gong");
            sound = sfx.AddComponent<AudioSource>();
            Host.SetField(sfx.AddComponent<SoundEffectTrigger>(), "audioClipToPlay", new AudioClip("gong"));
            bridge = Scenes.Obj("Bridge");
            vase = Scenes.Obj("Vase");
            plaque = Scenes.Obj("Plaque", new Vector3(0, 0, -5));
            // One switch at x 6 fires six triggers at once, so a single step onto it has to
            // produce every effect asserted below.
            Kit.Switch(new Vector3(6, 0, 0), sfx.GetComponent<Trigger>(), Shows(bridge), plaque.AddComponent<PlaqueTrigger>(),
                vase.AddComponent<DestroySelfTrigger>(), Track("Hive Theme", true), Track("Sting", false));
            var remote = Scenes.Obj("Remote").AddComponent<RemoteTrigger>();
            Host.SetField(remote, "id", "ladder");
            // ableToTurnInactive is false here, so stepping off this switch does not undo its
            // triggers.
            Kit.Switch(new Vector3(-6, 0, 0), remote, Track("Boss Theme", true)).ableToTurnInactive = false;
        }, () =>
        {
            // The second setup lambda builds the other room, whose RemoteSwitch has the same
            // "ladder" id as the remote trigger in the first room.
            ladder = Scenes.Obj("Ladder");
            var sw = Scenes.Obj("Ladder Switch").AddComponent<RemoteSwitch>();
            Host.SetField(sw, "id", "ladder");
            Host.SetField(sw, "triggers", new Trigger[] { Shows(ladder) });
        });
        var player = Object.FindObjectOfType<Player>();
        var music = Object.FindObjectOfType<SceneAudioController>().MusicAudioSource;
        // The plaque starts at y -1 and is expected to rise close to 0 after its trigger fires.
        Assert.Equal(-1, plaque.transform.position.y);

        Kit.Move(player, new Vector3(6, 0, 0));
        Assert.True(sound.isPlaying);
        Assert.Equal(0.75f, sound.volume);
        Assert.True(bridge.activeSelf);
        Assert.False(vase.activeSelf);
        // The "Sting" track has changingMusic false, so it shows up as the last one-shot and does
        // not become the music clip.
        Assert.Equal("Sting", music.LastOneShot.name);
        // Waiting for the volume to come back up to 0.8 lets the fade finish, after which the clip
        // is the "Hive Theme" track.
        Assert.True(Scenes.StepUntil(() => music.volume == 0.8f));
        Assert.Equal("Hive Theme", music.clip.name);
        Assert.True(Scenes.StepUntil(() => plaque.transform.position.y > -0.01f));
        // Leaving the switch turns it inactive (Kit.Switch sets ableToTurnInactive true), which
        // stops the sound and hides the bridge again.
        Kit.Move(player, new Vector3(0, 0, -3));
        Assert.False(sound.isPlaying);
        Assert.False(bridge.activeSelf);

        Kit.Move(player, new Vector3(-6, 0, 0));
        // Just after the second switch the volume is already falling while the old clip still
        // plays, which shows that the fade out comes before the swap.
        Assert.True(music.volume < 0.8f && music.clip.name == "Hive Theme");
        Assert.True(Scenes.StepUntil(() => music.clip.name == "Boss Theme"));
        Assert.True(Scenes.StepUntil(() => music.volume == 0.8f));
        // Walking north loads the other room, where the remote id must have been applied and the
        // ladder shown.
        Kit.Move(player, new Vector3(0, 0, 10), () => ladder != null && ladder.activeSelf);
    }

    // grass rustles, a fan turns, a shadow copies the player (and goes with its target), a sign faces
    // the camera, the cell light turns to a lamp the player enters, the spotlight follows, the UI is
    // deactivated on load, the debug spawner places the player.
    [Fact]
    public void EnvironmentPiecesDoTheirThing()
    {
        GameObject fan = null, shadow = null, leafShadow = null, leaf = null, sign = null, ui = null;
        AudioSource grass = null;
        Scenes.Boot(() =>
        {
            var tall = Scenes.Obj("Tall Grass", new Vector3(-6, 0, -6));
            tall.AddComponent<BoxCollider>().isTrigger = true;
            grass = tall.AddComponent<AudioSource>();
            tall.AddComponent<TallGrass>().rustlingSounds = new[] { new AudioClip("rustle") };
            fan = Scenes.Obj("Fan");
            // 90 degrees a second about y; the assert after 30 frames expects 90 degrees, which
            // holds when 30 frames make one second.
            Host.SetField(fan.AddComponent<RotateSelf>(), "rotationSpeed", new Vector3(0, 90, 0));
            shadow = Scenes.Obj("Shadow", new Vector3(0, 0.1f, 0));
            var copy = shadow.AddComponent<CopyPositionOfObject>();
            copy.objectToFollow = Object.FindObjectOfType<Player>().gameObject;
            // With copyY off the shadow keeps its own y of 0.1 and copies only x and z, so at (-6,
            // 0, -6) it sits at (-6, 0.1, -6).
            copy.copyY = false;
            leaf = Scenes.Obj("Leaf");
            leafShadow = Scenes.Obj("Leaf Shadow");
            // Leaf shadow follows the leaf; destroying the leaf later is expected to destroy this
            // shadow too.
            leafShadow.AddComponent<CopyPositionOfObject>().objectToFollow = leaf;
            sign = Scenes.Obj("Sign");
            sign.AddComponent<CameraFacingBillboard>();
            var lamp = Scenes.Obj("Lamp", new Vector3(-12, 1, 0));
            lamp.AddComponent<SphereCollider>().isTrigger = true;
            // A radius of 3 around (-12, 1, 0) takes in the player standing at (-10, 0, 0).
            lamp.GetComponent<SphereCollider>().radius = 3;
            lamp.AddComponent<EnvironmentPointLight>();
            ui = Scenes.Obj("UI");
            Scenes.Obj("Menu Loader").AddComponent<DeactivateUIonLoad>();
        });
        var player = Object.FindObjectOfType<Player>();
        var cellLight = player.transform.Find("Cell Light");
        float turned = fan.transform.eulerAngles.y;
        Host.Step(Scenes.Frame, 30);
        // DeltaAngle measures the signed shortest turn, so a wrap from 350 to 80 degrees still
        // reads as 90; the tolerance is 1 degree.
        Assert.Equal(90, Mathf.DeltaAngle(turned, fan.transform.eulerAngles.y), 1);
        Assert.Equal(Camera.main.transform.rotation, sign.transform.rotation);
        // Outside any lamp, the cell light sits more than 0.5 to the player's right.
        Assert.True(cellLight.position.x > 0.5f);
        Assert.False(ui.activeSelf);
        Assert.Equal(player.transform.position + new Vector3(0, 10, 0), GameObject.Find("Spotlight").transform.position);

        Kit.Move(player, new Vector3(-6, 0, -6));
        Assert.True(grass.isPlaying);
        Assert.Equal("rustle", grass.clip.name);
        Assert.Equal(new Vector3(-6, 0.1f, -6), shadow.transform.position);
        Object.Destroy(leaf);
        Kit.Move(player, new Vector3(-10, 0, 0));
        // Sixty frames give the cell light time to move toward the lamp and the orphaned shadow
        // time to be destroyed.
        Host.Step(Scenes.Frame, 60);
        Assert.True(leafShadow == null);
        // Inside the lamp's sphere, the cell light has moved to the player's left, toward the lamp
        // at x -12.
        Assert.True(cellLight.position.x < player.transform.position.x - 0.5f);

        var spawner = Scenes.Obj("Debug Spawner", new Vector3(3, 0, -3)).AddComponent<DebugPlayerSpawner>();
        spawner.player = player.gameObject;
        // One frame is enough for the spawner to place the player at its own position.
        Host.Step(Scenes.Frame);
        Assert.Equal(new Vector3(3, 0, -3), player.transform.position);
    }
}

/// <summary>Test helpers: a walk-in switch, a swarmer as a room holds it, moving the player, a key press.</summary>
public static class Kit
{
    /// <summary>
    /// Walk-in switch: a 2 by 4 by 2 trigger box whose triggers fire when the player enters;
    /// ableToTurnInactive defaults to true, so leaving it turns it off.
    /// </summary>
    public static CollisionEnterSwitch Switch(Vector3 at, params Trigger[] triggers)
    {
        var go = Scenes.Obj("Switch", at);
        var box = go.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(2, 4, 2);
        var sw = go.AddComponent<CollisionEnterSwitch>();
        Host.SetField(sw, "triggers", triggers);
        sw.ableToTurnInactive = true;
        return sw;
    }

    public static Swarmer Swarmer(Vector3 at)
    {
        return EnemyTests.AddEnemy<Swarmer>(Scenes.Obj("Swarmer", at));
    }

    /// <summary>Puts the player there and steps a frame (or until the condition holds).</summary>
    public static void Move(Player player, Vector3 to, Func<bool> until = null)
    {
        // Teleports, then steps two frames so that trigger enter events and the scripts reacting
        // to them can run before the caller asserts.
        player.transform.position = to;
        Host.Step(Scenes.Frame, 2);
        if (until != null)
        {
            Assert.True(Scenes.StepUntil(until));
        }
    }

    /// <summary>
    /// Holds the key for one frame and releases it for one frame, so scripts see both the press and
    /// the release.
    /// </summary>
    public static void Press(KeyCode key)
    {
        Host.SetKey(key, true);
        Host.Step(Scenes.Frame);
        Host.SetKey(key, false);
        Host.Step(Scenes.Frame);
    }

    /// <summary>Holds a virtual button, or an axis at the value, for a frame, then lets go for a frame.</summary>
    public static void Press(string input, float axis = 0)
    {
        // An axis of 0 means a plain button press; any other value holds the axis with the button
        // up, so Press("Submit") presses the button and Press("Vertical", -1) moves the axis down.
        Host.SetButton(input, axis == 0);
        Host.SetAxis(input, axis);
        Host.Step(Scenes.Frame);
        Host.SetButton(input, false);
        Host.SetAxis(input, 0);
        Host.Step(Scenes.Frame);
    }
}
