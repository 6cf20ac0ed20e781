/*
 * Tests the HUD and the map screen against the booted scenes, reading their UI components straight
 * out of the hierarchy. The HUD test follows the HP slider and fill colour through two hits, the
 * boss bar while it is shown and hidden, and the key counter after a switch. The map test resets
 * the static MapController flags, proves the map key does nothing until the map is unlocked,
 * visits the second room so that it counts as visited, and then checks the colours, the opacities,
 * the marker and the key icons while the paused map is open.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class HudMapTests
{
    // the HP bar follows hit points through its colours; the boss bar; the key counter.
    [Fact]
    public void HudShowsHitPointsBossHealthAndKeys()
    {
        Scenes.Boot(() => Kit.Switch(new Vector3(6, 0, 0), Scenes.Obj("Key").AddComponent<IncrementKeyCounterTrigger>()));
        var player = Object.FindObjectOfType<Player>();
        var bar = Object.FindObjectOfType<PlayerHitPointsUI>().GetComponentInChildren<Slider>();
        var fill = bar.GetComponentInChildren<Image>();
        Assert.Equal(100, bar.value);
        // Full health shows green; 55 damage leaves 45 and turns it yellow, and 25 more leaves 20
        // and turns it red.
        Assert.Equal(Color.green, fill.color);
        player.TakeHit(Scenes.Obj("Stinger"), 55);
        // Twenty frames let the bar catch up; the 0.5 tolerance allows for a value that is still
        // moving.
        Host.Step(Scenes.Frame, 20);
        Assert.Equal(45, bar.value, 0.5);
        Assert.Equal(Color.yellow, fill.color);
        player.TakeHit(Scenes.Obj("Stinger"), 25);
        Host.Step(Scenes.Frame, 20);
        Assert.Equal(Color.red, fill.color);

        var boss = Kit.Swarmer(new Vector3(0, 0, -15));
        var bossUI = Object.FindObjectOfType<BossHitPointsUI>();
        var bossImages = bossUI.GetComponentsInChildren<Image>();
        bossUI.ShowBossHealth(boss);
        boss.DealDamage(30, player);
        Host.Step(Scenes.Frame);
        // The swarmer has 50 hit points, so 30 damage leaves 20 on the boss slider.
        Assert.Equal(20, bossUI.GetComponentInChildren<Slider>().value);
        Assert.Equal(Color.yellow, bossImages[1].color);
        Assert.All(bossImages, i => Assert.True(i.enabled));
        bossUI.HideBossHealth();
        Assert.All(bossImages, i => Assert.False(i.enabled));

        var keys = Object.FindObjectOfType<KeyUIController>();
        // The key icon stays hidden until the first key is counted, then shows "1/5".
        Assert.False(keys.GetComponent<Image>().enabled);
        Kit.Move(player, new Vector3(6, 0, 0));
        Assert.True(keys.GetComponent<Image>().enabled);
        Assert.Equal("1/5", keys.GetComponentInChildren<Text>().text);
    }

    // the map is made available (trigger, console), toggles with the map key pausing the game,
    // and shows the current, visited and unvisited rooms, the marker and the retrieved keys.
    [Fact]
    public void MapShowsRoomsMarkerAndKeys()
    {
        // These flags are static, so they survive earlier tests and must be reset before Boot.
        MapController.mapAvailable = MapController.showUnvisitedRooms = false;
        Scenes.Boot(() => Kit.Switch(new Vector3(6, 0, 0), Scenes.Obj("Key").AddComponent<DestroySelfTrigger>(),
            Scenes.Obj("Map").AddComponent<ActivateMapTrigger>()));
        var player = Object.FindObjectOfType<Player>();
        var map = Object.FindObjectOfType<MapController>();
        var panel = map.transform.GetChild(0).gameObject;
        // Points the hub key flag at the persistence name that destroying the "Key" object in the
        // first room uses.
        Host.SetField(map, "A2HubKeyFlagName", "A2R1/Key/Destroyed");
        // Finds a room image by name, inactive ones included, because the map panel starts
        // inactive.
        Image Room(string name) => map.GetComponentsInChildren<Image>(true).Single(i => i.name == name);
        Room("A2R1").rectTransform.position = new Vector3(300, 200, 0);
        // The map is not available yet, so pressing M must leave the panel closed.
        Kit.Press(KeyCode.M);
        Assert.False(panel.activeSelf);

        // A round trip to the second room and back marks it as visited.
        Kit.Move(player, new Vector3(0, 0, 10), () => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == Scenes.SecondRoom);
        Kit.Move(player, new Vector3(0, 0, -10), () => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == Scenes.FirstRoom);
        Kit.Move(player, new Vector3(6, 0, 0));
        Assert.True(MapController.mapAvailable);
        Kit.Press(KeyCode.M);
        Assert.True(panel.activeSelf);
        // An open map pauses the game by setting timeScale to 0, and closing it restores 1.
        Assert.Equal(0, Time.timeScale);
        // The current room, the visited room and the unvisited hub each have their own expected
        // colour; the hub also drops to 0.1 opacity.
        Assert.Equal(new Color(0, 143 / 255f, 10 / 255f), Room("A2R1").color);
        Assert.Equal(new Color(0, 14 / 255f, 191 / 255f), Room("A2R2").color);
        Assert.Equal(1, Room("A2R2").GetComponent<CanvasGroup>().alpha);
        Assert.Equal(new Color(119 / 255f, 136 / 255f, 153 / 255f), Room("A2 Hub").color);
        Assert.Equal(0.1f, Room("A2 Hub").GetComponent<CanvasGroup>().alpha);
        Assert.Equal(new Vector3(300, 200, 0), map.GetComponentInChildren<RawImage>(true).rectTransform.position);
        Assert.Equal(0, Room("A2HubKey").GetComponent<CanvasGroup>().alpha);
        Assert.Equal(1, Room("A2R7Key").GetComponent<CanvasGroup>().alpha);
        Kit.Press(KeyCode.M);
        Assert.False(panel.activeSelf);
        Assert.Equal(1, Time.timeScale);
        Assert.False(InputManager.Instance.ModalUIOpen);

        MapController.mapAvailable = false;
        // BackQuote opens the console, and the typed "activatemap" command with Return must unlock
        // the map again.
        Kit.Press(KeyCode.BackQuote);
        Host.TypeText("activatemap");
        Host.Step(Scenes.Frame);
        Kit.Press(KeyCode.Return);
        Assert.True(MapController.mapAvailable);
    }
}
