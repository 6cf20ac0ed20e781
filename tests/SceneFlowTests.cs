/*
 * Drives whole scenes frame by frame through the test host and checks what the player would see
 * and hear. Each test starts with Host.Reset or Scenes.Boot, loads or boots a scene, and steps
 * frames. It then polls conditions with Scenes.StepUntil while feeding axis, button and key input
 * through Host and Kit. The tests cover the opening question, the main menu, room switching with
 * its camera fade and spawn points, and the closing credits. They also cover the two triggers that
 * replace every loaded scene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class SceneFlowTests
{
    // logos fade in and out, the question and buttons fade in, input picks and clicks a button,
    // the reply shows, everything fades out with the music, then Shared (and the first room) loads.
    [Fact]
    public void OpeningAsksThenLoadsTheGame()
    {
        Host.Reset();
        Scenes.RegisterAll();
        SceneManager.LoadScene("Opening");
        // One stepped frame lets the loaded scene's objects start before they are looked up.
        Host.Step(Scenes.Frame);
        var opening = UnityEngine.Object.FindObjectOfType<OpeningController>();
        // Looks the graphic up by name on every call, so each poll reads its current colour;
        // Single throws if a name is missing or repeated.
        Func<string, Graphic> ui = name => opening.GetComponentsInChildren<Graphic>().Single(g => g.name == name);
        var buttons = opening.GetComponentsInChildren<Button>();
        var music = UnityEngine.Object.FindObjectOfType<SceneAudioController>().MusicAudioSource;
        Assert.Equal("Opening Theme", music.clip.name);
        // The first logo passing half opacity shows its fade-in has begun, and only then is the
        // music expected to be audible.
        Assert.True(Scenes.StepUntil(() => ui("Renveto Logo").color.a > 0.5f));
        Assert.True(music.volume > 0);
        // Each logo must reach full opacity and then vanish completely before the next is checked,
        // so the array order is the on-screen order.
        foreach (var logo in new[] { "Renveto Logo", "Game Logo" })
        {
            Assert.True(Scenes.StepUntil(() => ui(logo).color.a == 1));
            Assert.True(Scenes.StepUntil(() => ui(logo).color.a == 0));
        }
        // Buttons becoming interactable marks the end of the intro; at that point the music is
        // expected at exactly half volume and the question fully visible.
        Assert.True(Scenes.StepUntil(() => buttons.All(b => b.interactable)));
        Assert.Equal(0.5f, music.volume);
        Assert.Equal(1, ui("Text").color.a);
        Assert.Equal(1, opening.GetComponentInChildren<CanvasGroup>().alpha);

        // Right moves selection from the default to "No Button" and left moves it back; the axis
        // is zeroed before Submit so the clicking frame cannot move selection again.
        Host.SetAxis("Horizontal", 1);
        Host.Step(Scenes.Frame);
        Assert.Equal("No Button", EventSystem.current.currentSelectedGameObject.name);
        Host.SetAxis("Horizontal", -1);
        Host.Step(Scenes.Frame);
        Host.SetAxis("Horizontal", 0);
        Host.SetButton("Submit", true);
        Host.Step(Scenes.Frame);
        Host.SetButton("Submit", false);
        // After the single click, no button is left interactable.
        Assert.DoesNotContain(buttons, b => b.interactable);

        // The reply text is the cue for the outro; the test then waits for the first room to
        // become active and expects the music at 0.
        Assert.True(Scenes.StepUntil(() => ((Text)ui("Text")).text == "Good. Dreams are simpler, anyways."));
        Assert.True(Scenes.StepUntil(() => SceneManager.GetActiveScene().name == Scenes.FirstRoom));
        Assert.Equal(0, music.volume);
    }

    // the menu opens on Play; an axis press chooses Exit, whose Submit quits; back on Play, Submit disables it
    // and loads Shared (which boots the first room).
    [Fact]
    public void MainMenuPlaysAndExits()
    {
        Host.Reset();
        Scenes.RegisterAll();
        SceneManager.LoadScene("MainMenu");
        Host.Step(Scenes.Frame);
        var play = GameObject.Find("Play button");
        // Play must be selected on load, so a vertical press of -1 lands on Exit.
        Assert.Same(play, EventSystem.current.currentSelectedGameObject);
        Kit.Press("Vertical", -1);
        // Submitting Exit only sets QuitRequested here, so the test can go back up to Play.
        Kit.Press("Submit");
        Assert.True(Host.QuitRequested);
        Kit.Press("Vertical", 1);
        Kit.Press("Submit");
        // Submitting Play disables it before the room has finished loading.
        Assert.False(play.GetComponent<Button>().interactable);
        Assert.True(Scenes.StepUntil(() => SceneManager.GetActiveScene().name == Scenes.FirstRoom));
    }

    // a doorway, a SwitchSceneTrigger and the console's LoadScene switch rooms behind a camera fade;
    // an unknown spawn point logs an error and keeps the player where he was.
    [Fact]
    public void RoomSwitchFadesAndWarps()
    {
        SwitchSceneTrigger back = null;
        // Boot's second callback populates the second room: a Back trigger aimed at the first room
        // with a spawn name that no spawn point carries.
        Scenes.Boot(null, () =>
        {
            back = Scenes.Obj("Back").AddComponent<SwitchSceneTrigger>();
            Host.SetField(back, "sceneName", Scenes.FirstRoom);
            Host.SetField(back, "spawnPointName", "Nowhere");
        });
        Host.Step(Scenes.Frame);
        var player = UnityEngine.Object.FindObjectOfType<Player>().transform;
        var fade = UnityEngine.Object.FindObjectOfType<CameraFade>();
        SceneChangedEventArgs changed = null;
        // Keeps the last SceneChanged arguments so the old and new room names can be compared
        // after the switch.
        UnityEngine.Object.FindObjectOfType<SwitchSceneOnCollision>().SplitSceneManager.SceneChanged += (s, e) => changed = (SceneChangedEventArgs)e;

        // Moving the player to z 10 enters the doorway; three frames later the fade is running but
        // the first room is still active, so the load waits on the fade.
        player.position = new Vector3(0, 0, 10);
        Host.Step(Scenes.Frame, 3);
        Assert.True(fade.enabled && fade.fadeAmount > 0);
        Assert.Equal(Scenes.FirstRoom, SceneManager.GetActiveScene().name);
        Assert.True(Scenes.StepUntil(() => SceneManager.GetActiveScene().name == Scenes.SecondRoom));
        // When the second room becomes active the screen is fully faded; the fade then runs back
        // and disables itself.
        Assert.Equal(1, fade.fadeAmount);
        Assert.True(Scenes.StepUntil(() => !fade.enabled));
        // The first room is unloaded, not kept alongside, and the player ends at (0, 0, -6).
        Assert.False(SceneManager.GetSceneByName(Scenes.FirstRoom).IsValid());
        Assert.Equal(new Vector3(0, 0, -6), player.position);
        Assert.Equal((Scenes.FirstRoom, Scenes.SecondRoom), (changed.OldSceneName, changed.NewSceneName));

        // Activate is called directly; with "Nowhere" the room still changes, an error is logged,
        // and the position set just before is kept.
        player.position = new Vector3(3, 0, 0);
        back.Activate(null);
        Assert.True(Scenes.StepUntil(() => SceneManager.GetActiveScene().name == Scenes.FirstRoom && !fade.enabled));
        Assert.Contains(Host.Log, l => l.Contains("No player spawn point configured with name \"Nowhere\""));
        Assert.Equal(new Vector3(3, 0, 0), player.position);

        // Backquote opens the console, and the typed text gets a frame before Return runs it.
        // Escape then closes the console, and with no spawn name given the player ends at the
        // origin.
        Kit.Press(KeyCode.BackQuote);
        Host.TypeText("LoadScene " + Scenes.SecondRoom);
        Host.Step(Scenes.Frame);
        Kit.Press(KeyCode.Return);
        Kit.Press(KeyCode.Escape);
        Assert.True(Scenes.StepUntil(() => SceneManager.GetActiveScene().name == Scenes.SecondRoom && !fade.enabled));
        Assert.Equal(Vector3.zero, player.position);
    }

    // the game logo, each credit in turn with the open-source notice second, the music fades, then quit.
    [Fact]
    public void ClosingShowsCreditsThenQuits()
    {
        Host.Reset();
        Scenes.RegisterAll();
        SceneManager.LoadScene("PrototypeEndScene");
        Host.Step(Scenes.Frame);
        var closing = UnityEngine.Object.FindObjectOfType<ClosingController>();
        Func<string, Graphic> ui = name => closing.GetComponentsInChildren<Graphic>().Single(g => g.name == name);
        var music = UnityEngine.Object.FindObjectOfType<SceneAudioController>().MusicAudioSource;
        Assert.Equal("Closing Theme", music.clip.name);
        var shown = new List<string>();
        float loudest = 0;
        // Runs on every polled step. It tracks the peak music volume and records whichever element
        // is fully opaque, adding it only when it differs from the last entry, so an element held
        // across frames is recorded once.
        Action see = () =>
        {
            loudest = Math.Max(loudest, music.volume);
            // Precedence is logo, then notice, then member name; a frame where none is fully
            // opaque records nothing.
            var now = ui("Game Logo").color.a == 1 ? "logo" : ui("Notice").color.a == 1 ? "notice"
                : ui("Member Name").color.a == 1 ? ((Text)ui("Member Name")).text : null;
            if (now != null && now != shown.LastOrDefault()) shown.Add(now);
        };
        // The step limit is raised to 1000 because every credit has to pass before the quit
        // request.
        Assert.True(Scenes.StepUntil(() => { see(); return Host.QuitRequested; }, 1000));
        Assert.Equal(new[] { "logo", "Ann", "notice", "Bob", "Cy" }, shown);
        // The music must peak at 0.5 and end at 0 by the time quit is requested.
        Assert.Equal((0.5f, 0f), (loudest, music.volume));
    }

    // LoadSceneTrigger loads its scene, EndGameTrigger the end scene, each in place of every scene.
    [Fact]
    public void LoadSceneAndEndGameTriggersLoadTheirScene()
    {
        // Each pair gives a trigger type and the scene it must leave active; only LoadSceneTrigger
        // needs its target field set.
        foreach (var (type, scene) in new[] { (typeof(LoadSceneTrigger), "MainMenu"), (typeof(EndGameTrigger), "PrototypeEndScene") })
        {
            Trigger trigger = null;
            Scenes.Boot(() =>
            {
                trigger = (Trigger)Scenes.Obj("Exit").AddComponent(type);
                if (trigger is LoadSceneTrigger) Host.SetField(trigger, "sceneToLoad", "MainMenu");
            });
            // Activate is called directly; one frame later the target must be the only loaded
            // scene, which shows it replaced Shared and the room.
            trigger.Activate(null);
            Host.Step(Scenes.Frame);
            Assert.Equal(scene, SceneManager.GetActiveScene().name);
            Assert.Equal(1, SceneManager.sceneCount);
        }
    }
}
