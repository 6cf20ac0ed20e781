/*
 * Builds switches, triggers and gates in test rooms with helper factories. The tests then walk the
 * player, press keys or deal hits, and check the triggers' audio, animators and colliders.
 * Switch<T> wires a switch to its triggers, and Sound makes a SoundEffectTrigger whose AudioSource
 * Playing polls. AddGate and Opener build a gate driven by an OpenGateTrigger. Walk moves the
 * player and steps two frames, which each check after it relies on. Persistence tests cross to the
 * second room and back to see state survive.
 */
using Assets.Code.Triggers;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class SwitchTests
{
    // the player steps on, presses and hits switches; each drives its triggers.
    [Fact]
    public void SwitchesDriveTheirTriggers()
    {
        SoundEffectTrigger buttonSound = null, promptSound = null, hitSound = null, staySound = null;
        FloorButton button = null; ButtonPromptSwitch prompt = null; HitSwitch hit = null;
        // Distinct sprites and clips let Assert.Same tell which one a component was given.
        Sprite keys = new Sprite("E"), pad = new Sprite("A");
        AudioClip on = new AudioClip("on"), off = new AudioClip("off");
        Scenes.Boot(() =>
        {
            button = Switch<FloorButton>(new Vector3(5, 0, 0), buttonSound = Sound());
            button.gameObject.AddComponent<Animation>();
            // ableToTurnInactive lets the floor button come back up when the player steps off,
            // which the up clip and silenced sound confirm.
            button.ableToTurnInactive = true;
            prompt = Switch<ButtonPromptSwitch>(new Vector3(-5, 0, 0), promptSound = Sound());
            Scenes.Child(prompt.gameObject, "Prompt").AddComponent<SpriteRenderer>();
            Host.SetField(prompt, "mouseAndKeyboardSprite", keys);
            Host.SetField(prompt, "xboxControllerSprite", pad);
            // With canOnlyTriggerOnce set, the later E press must neither show the prompt nor play
            // the sound.
            Host.SetField(prompt, "canOnlyTriggerOnce", true);
            hit = Switch<HitSwitch>(new Vector3(0, 0, -5), hitSound = Sound());
            hit.onSound = on;
            hit.offSound = off;
            hit.ableToTurnInactive = true;
            Host.SetField(hit, "colliderOnlyActiveWhileUp", true);
            Switch<CollisionStaySwitch>(new Vector3(-5, 0, -5), staySound = Sound());
        });

        // The 2 m box at (5, 0, 0) contains the player at its centre; the origin is 5 m away,
        // outside it.
        Walk(new Vector3(5, 0, 0));
        Assert.Equal("ButtonDown", button.GetComponent<Animation>().PlayingClipName);
        Assert.True(button.GetComponent<Animator>().GetBool("Down") && Playing(buttonSound));
        Walk(Vector3.zero);
        Assert.Equal("ButtonUp", button.GetComponent<Animation>().PlayingClipName);
        Assert.False(button.GetComponent<Animator>().GetBool("Down") || Playing(buttonSound));

        Walk(new Vector3(-5, 0, 0));
        var promptSprite = prompt.GetComponentInChildren<SpriteRenderer>();
        Assert.True(promptSprite.enabled);
        Assert.Same(keys, promptSprite.sprite);
        // A controller button swaps the prompt to the pad sprite, fires the trigger and hides the
        // prompt.
        Kit.Press(KeyCode.JoystickButton0);
        Assert.True(Playing(promptSound));
        Assert.False(promptSprite.enabled);
        Assert.Same(pad, promptSprite.sprite);
        // The sound is stopped by hand and 40 frames pass, so any sound after the E press would be
        // a second trigger.
        promptSound.GetComponent<AudioSource>().Stop();
        Host.Step(Scenes.Frame, 40);
        Kit.Press(KeyCode.E);
        Assert.False(promptSprite.enabled || Playing(promptSound)); // only once

        // The first hit turns the switch on, plays onSound and, because colliderOnlyActiveWhileUp
        // is set, disables its collider; the second hit reverses each of these.
        hit.DealDamage(1, Object.FindObjectOfType<Player>());
        Assert.True(Playing(hitSound) && hit.GetActive() && hit.GetComponent<Animator>().GetBool("Down"));
        Assert.Same(on, hit.GetComponent<AudioSource>().LastOneShot);
        Assert.False(hit.GetComponent<Collider>().enabled);
        hit.DealDamage(1, Object.FindObjectOfType<Player>());
        Assert.False(Playing(hitSound) || hit.GetActive());
        Assert.Same(off, hit.GetComponent<AudioSource>().LastOneShot);
        Assert.True(hit.GetComponent<Collider>().enabled);

        // Standing inside the stay switch, stopping its sound by hand and stepping one frame must
        // start the sound again.
        Walk(new Vector3(-5, 0, -5));
        staySound.GetComponent<AudioSource>().Stop();
        Host.Step(Scenes.Frame);
        Assert.True(Playing(staySound));
    }

    // a persisted switch restores its triggers on re-entry; a RemoteTrigger drives a RemoteSwitch in another room.
    [Fact]
    public void SwitchStateOutlivesTheRoom()
    {
        SoundEffectTrigger here = null, there = null;
        // The first callback builds a persisting enter switch that drives its sound and a
        // RemoteTrigger with id "lever"; the second builds a RemoteSwitch with the same id in the
        // second room.
        Scenes.Boot(() =>
        {
            var remote = Scenes.Obj("Remote").AddComponent<RemoteTrigger>();
            Host.SetField(remote, "id", "lever");
            Host.SetField(Switch<CollisionEnterSwitch>(new Vector3(5, 0, 0), here = Sound(), remote), "persistState", true);
        }, () => Host.SetField(Switch<RemoteSwitch>(new Vector3(5, 0, 0), there = Sound()), "id", "lever"));

        Walk(new Vector3(5, 0, 0));
        Assert.True(Playing(here));
        Walk(new Vector3(0, 0, 10));
        // there is still null until the second room is built, so the condition checks it before
        // reading its source.
        Assert.True(Scenes.StepUntil(() => there != null && Playing(there)));
        Walk(new Vector3(0, 0, -10));
        // After returning, here must be non-null and playing again, showing the persisted state
        // fired its trigger on re-entry.
        Assert.True(Scenes.StepUntil(() => SceneManager.GetActiveScene().name == Scenes.FirstRoom && here != null && Playing(here)));
    }

    // a hit switch opens and closes a gate; the gate remembers being open when the room is entered again.
    [Fact]
    public void GatesOpenCloseAndRemember()
    {
        Gate gate = null; HitSwitch hit = null;
        Scenes.Boot(() => hit = Switch<HitSwitch>(new Vector3(5, 0, 0), Opener(gate = AddGate(new Vector3(8, 0, 0)))));
        hit.ableToTurnInactive = true;
        var player = Object.FindObjectOfType<Player>();
        // opening is the AnimationState of the child's clip; speed 1 plays it forward and -1
        // backward.
        var opening = gate.GetComponentInChildren<Animation>()["Opening"];
        var collider = gate.GetComponent<Collider>();
        var audio = gate.GetComponent<AudioSource>();

        hit.DealDamage(1, player);
        // Opening plays the clip forward, starts the open sound and disables the navmesh obstacle,
        // but the collider stays solid until late in the animation.
        Assert.True(gate.IsOpen && opening.speed == 1 && collider.enabled && audio.isPlaying);
        Assert.False(gate.GetComponent<NavMeshObstacle>().enabled);
        Assert.Same(gate.gateOpenSound, audio.clip);
        Host.Step(Scenes.Frame, 16); // 0.56 of the 1 s animation
        Assert.True(collider.enabled);
        // Two more frames, 18 in all, pass the point where the gate drops its collider.
        Host.Step(Scenes.Frame, 2);
        Assert.False(collider.enabled);

        hit.DealDamage(1, player);
        Assert.False(gate.IsOpen);
        // Closing plays the same clip backward from its end, re-enables the obstacle, and must
        // make the gate solid again within 15 steps.
        Assert.True(opening.speed == -1 && opening.time == 1 && gate.GetComponent<NavMeshObstacle>().enabled);
        Assert.Same(gate.gateCloseSound, audio.clip);
        Assert.True(Scenes.StepUntil(() => collider.enabled, 15));

        // A third hit leaves the gate open before leaving; on return it must come back open with
        // the clip at its end and no collider.
        hit.DealDamage(1, player);
        Walk(new Vector3(0, 0, 10));
        Assert.True(Scenes.StepUntil(() => SceneManager.GetActiveScene().name == Scenes.SecondRoom));
        Walk(new Vector3(0, 0, -10));
        Assert.True(Scenes.StepUntil(() => SceneManager.GetActiveScene().name == Scenes.FirstRoom && gate != null && !gate.GetComponent<Collider>().enabled));
        Assert.True(gate.IsOpen);
        Assert.Equal(1, gate.GetComponentInChildren<Animation>()["Opening"].time);
    }

    // hitting the (toggling) switches in the right order fires the finish trigger; a wrong order resets them
    // after the delay and fires the failure trigger.
    [Fact]
    public void HitSwitchPuzzleChecksTheOrder()
    {
        var hits = new HitSwitch[3];
        SoundEffectTrigger finish = null, failure = null;
        Scenes.Boot(() =>
        {
            var puzzle = Scenes.Obj("Puzzle").AddComponent<HitSwitchPuzzle>();
            for (int i = 0; i < 3; i++)
            {
                // The puzzle is each switch's only trigger, so it receives every hit.
                hits[i] = Switch<HitSwitch>(new Vector3(3 * i, 0, 5), puzzle);
                hits[i].ableToTurnInactive = true;
            }
            Host.SetField(puzzle, "switches", hits);
            Host.SetField(puzzle, "triggerOnFinish", finish = Sound("Finish"));
            Host.SetField(puzzle, "triggerOnFailure", failure = Sound("Failure"));
            Host.SetField(puzzle, "resetDelay", 1f);
        });
        var player = Object.FindObjectOfType<Player>();

        // The order 1, 0, 2 is wrong. After 25 frames switch 0 is still on and failure silent, and
        // after 10 more failure has fired and every switch is off.
        foreach (int i in new[] { 1, 0, 2 })
        {
            hits[i].DealDamage(1, player);
        }
        Host.Step(Scenes.Frame, 25);
        Assert.True(hits[0].GetActive() && !Playing(failure));
        Host.Step(Scenes.Frame, 10);
        Assert.True(Playing(failure));
        Assert.DoesNotContain(hits, h => h.GetActive());

        // Hit in index order 0, 1, 2, finish must stay silent until the last hit.
        foreach (var hit in hits)
        {
            Assert.False(Playing(finish));
            hit.DealDamage(1, player);
        }
        Assert.True(Playing(finish));
    }

    // ---- helpers for the switch and trigger tests ----
    /// <summary>A gate (solid box, navmesh obstacle, 1 s "Opening" animation on a child, sounds) that persists its state.</summary>
    public static Gate AddGate(Vector3 position)
    {
        var go = Scenes.Obj("Gate", position);
        go.AddComponent<BoxCollider>().size = new Vector3(4, 4, 1);
        go.AddComponent<NavMeshObstacle>();
        go.AddComponent<AudioSource>();
        // The clip is 1 s long and named "Opening", the name the gate tests read its state by.
        Scenes.Child(go, "Bars").AddComponent<Animation>().AddClip(new AnimationClip("Opening", 1), "Opening");
        var gate = go.AddComponent<Gate>();
        gate.gateOpenSound = new AudioClip("gate open");
        gate.gateCloseSound = new AudioClip("gate close");
        return gate;
    }

    public static OpenGateTrigger Opener(Gate gate)
    {
        // Binds the trigger to gate by setting its gate field.
        var opener = Scenes.Obj("Open Gate").AddComponent<OpenGateTrigger>();
        Host.SetField(opener, "gate", gate);
        return opener;
    }


    /// <summary>A switch of type T in a 2 m trigger box, with an AudioSource and an Animator (bool "Down"), driving the triggers.</summary>
    public static T Switch<T>(Vector3 position, params Trigger[] triggers) where T : AbstractSwitch
    {
        var go = Scenes.Obj(typeof(T).Name, position);
        var box = go.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(2, 2, 2);
        go.AddComponent<AudioSource>();
        go.AddComponent<Animator>();
        var sw = go.AddComponent<T>();
        Host.SetField(sw, "triggers", triggers);
        // Only a RenderableSwitch gets goingDownAnim "Down", the Animator bool the tests read.
        if (sw is RenderableSwitch)
        {
            Host.SetField(sw, "goingDownAnim", "Down");
        }
        return sw;
    }

    /// <summary>A SoundEffectTrigger: its source plays while the trigger is active.</summary>
    public static SoundEffectTrigger Sound(string name = "Sound")
    {
        var go = Scenes.Obj(name);
        go.AddComponent<AudioSource>();
        var sound = go.AddComponent<SoundEffectTrigger>();
        Host.SetField(sound, "audioClipToPlay", new AudioClip(name));
        return sound;
    }

    public static bool Playing(Trigger trigger)
    {
        // Expects the trigger's object to carry an AudioSource, as Sound adds.
        return trigger.GetComponent<AudioSource>().isPlaying;
    }

    public static void Walk(Vector3 position)
    {
        Object.FindObjectOfType<Player>().transform.position = position;
        // The checks after each Walk expect the enter or exit to have taken effect within these
        // two frames.
        Host.Step(Scenes.Frame, 2);
    }
}
