/*
 * Checks start-up. Loading Shared alone must show the loading screen and bring in the first room.
 * The debug console must echo, reject and recall commands while holding back gameplay input.
 * Results are read from the host's GUI labels and log.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class StartTests
{
    // the Shared scene loaded alone loads the first room, showing the loading screen.
    [Fact]
    public void SharedAloneBootsIntoTheFirstRoom()
    {
        Host.Reset();
        Scenes.RegisterAll();
        SceneManager.LoadScene("Shared");
        Host.Step(Scenes.Frame);
        var loading = Object.FindObjectOfType<LoadingScreen>();
        var bar = loading.GetComponentInChildren<Slider>();
        // The loading screen is active on the first frame and must hide itself once the room is
        // in, by which time the bar reads at least 0.9.
        Assert.True(loading.gameObject.activeSelf);

        Assert.True(Scenes.StepUntil(() => !loading.gameObject.activeSelf));
        Assert.True(bar.value >= 0.9f);
        Assert.Equal(Scenes.FirstRoom, SceneManager.GetActiveScene().name);
        // Two scenes stay loaded, Shared and the room, and the player stands on the spawn point
        // named with the default name.
        Assert.Equal(2, SceneManager.sceneCount);
        var spawn = Object.FindObjectsOfType<PlayerSpawnPoint>().Single(s => s.Name == PlayerSpawnPoint.defaultName);
        Assert.Equal(spawn.transform.position, Object.FindObjectOfType<Player>().transform.position);
    }

    // the debug console shows, runs commands, recalls history and hides.
    [Fact]
    public void DebugConsoleRunsTypedCommands()
    {
        Scenes.Boot();
        Kit.Press(KeyCode.BackQuote);
        Assert.Contains("Type help for info on usage.", Host.GuiLabels);

        Host.TypeText("WhereAmI");
        Host.Step(Scenes.Frame);
        Kit.Press(KeyCode.Return);
        Assert.Contains("Currently active scene: A2R1", Host.GuiLabels);

        Host.TypeText("Fly");
        Host.Step(Scenes.Frame);
        Kit.Press(KeyCode.Return);
        // UpArrow recalls the previous command, so Return runs "Fly" a second time and the error
        // label appears twice.
        Kit.Press(KeyCode.UpArrow);
        Kit.Press(KeyCode.Return);
        Assert.Equal(2, Host.GuiLabels.Count(l => l == "Error: no command found matching name 'Fly'"));

        // Gameplay input is off while the console is open; a room that doesn't exist is an error, not a switch.
        Host.SetAxis("Horizontal", 1);
        // The right axis stays held through the failed load; a player still at the origin
        // afterwards shows the input moved nothing.
        Host.TypeText("LoadScene Nowhere");
        Host.Step(Scenes.Frame);
        Kit.Press(KeyCode.Return);
        Assert.Contains("Switching to scene 'Nowhere'.", Host.GuiLabels);
        // The console reports the switch before the load fails, so the error is awaited in the log
        // rather than the labels.
        Assert.True(Scenes.StepUntil(() => Host.Log.Any(l => l.StartsWith("[Error]") && l.Contains("Nowhere"))));
        Host.SetAxis("Horizontal", 0);
        Assert.Equal(Vector3.zero, Object.FindObjectOfType<Player>().transform.position);
        Assert.Equal(Scenes.FirstRoom, SceneManager.GetActiveScene().name);

        // Escape clears every GUI label and releases the modal flag that gates gameplay input.
        Kit.Press(KeyCode.Escape);
        Assert.Empty(Host.GuiLabels);
        Assert.False(InputManager.Instance.ModalUIOpen);
    }
}
