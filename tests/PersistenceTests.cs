/*
 * Tests that a room keeps what was done in it across leaving and coming back. The setup records
 * every object it makes in a dictionary keyed by name, because the asserts need to find them again
 * after the room has been reloaded. The test walks onto both switches, goes to the second room,
 * fires a remote trigger there, returns and steps on the once-only switch again. It then checks
 * the gate, the destroyed objects, the encounter markers and the set of visited rooms, and finally
 * shows that reloading Shared keeps those visited rooms.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class PersistenceTests
{
    // what was done in a room stays done after leaving it and coming back.
    [Fact]
    public void RoomRemembersWhatWasDone()
    {
        var room = new Dictionary<string, GameObject>();
        RemoteTrigger remote = null;
        Scenes.Boot(() =>
        {
            var gate = SwitchTests.AddGate(new Vector3(8, 0, 0));
            room["Gate"] = gate.gameObject;
            Host.SetField(Add("Gate Trigger", default, room).AddComponent<OpenGateTrigger>(), "gate", gate);
            // This switch fires once: it destroys the crate, with persistence, and opens the gate.
            var once = Switch<CollisionEnterSwitch>("Gate Switch", new Vector3(-8, 0, 0), room, Destroys("Crate", true, room), room["Gate Trigger"].GetComponent<Trigger>());
            Host.SetField(once, "canOnlyTriggerOnce", true);
            once.ableToTurnInactive = true;
            // The lamp's trigger does not persist, so the lamp's state has to come from the
            // switch's own persistState.
            var lampSwitch = Switch<CollisionEnterSwitch>("Lamp Switch", new Vector3(-8, 0, -8), room, Destroys("Lamp", false, room));
            Host.SetField(lampSwitch, "persistState", true);
            Host.SetField(lampSwitch, "canOnlyTriggerOnce", true);
            Host.SetField(Switch<RemoteSwitch>("Remote Switch", new Vector3(-15, 0, 15), room, Destroys("Wall", false, room)), "id", "wall");
            Destroys("Wave Marker", false, room);
            Destroys("End Marker", false, room);
            // The encounter type is looked up by name in the Player assembly and added by
            // reflection.
            var encounter = Add("Encounter", default, room).AddComponent(typeof(Player).Assembly.GetType("EncounterController"));
            // One wave that starts at once and activates Wave Marker; defeating all enemies
            // activates End Marker.
            var config = new TextAsset("{'Waves':[{'Triggers':[{'Type':'StartImmediately'}],'ObjectsToActivate':['Wave Marker']}],'TriggersOnAllEnemiesDefeated':['End Marker']}");
            config.name = "Ambush";
            Host.SetField(encounter, "encounterConfigs", new[] { config });
        }, () => Host.SetField(remote = Scenes.Obj("Remote").AddComponent<RemoteTrigger>(), "id", "wall"));
        Host.SetField(EnemyFreezeController.Instance, "instance", null);
        var player = Object.FindObjectOfType<Player>().transform;
        // Order matters: the gate switch, then the lamp switch, then the exit north into the
        // second room.
        var visit = new[] { new Vector3(-8, 0, 0), new Vector3(-8, 0, -8), new Vector3(0, 0, 10) };
        foreach (var place in visit)
        {
            player.position = place;
            Host.Step(Scenes.Frame, 2);
        }
        Assert.False(room["Wave Marker"].activeSelf || room["End Marker"].activeSelf || room["Lamp"].activeSelf);
        Assert.True(Scenes.StepUntil(() => SceneManager.GetActiveScene().name == Scenes.SecondRoom));
        // Fired from the second room, this should still destroy the first room's wall.
        remote.Activate(null);
        Host.Step(Scenes.Frame, 60);
        player.position = new Vector3(0, 0, -10);
        Assert.True(Scenes.StepUntil(() => SceneManager.GetActiveScene().name == Scenes.FirstRoom));
        Host.Step(Scenes.Frame, 60);
        // Stepping on the once-only gate switch again after returning must not undo the crate or
        // the gate.
        player.position = visit[0];
        Host.Step(Scenes.Frame, 2);
        player.position = Vector3.zero;
        Host.Step(Scenes.Frame, 30);

        Assert.True(room["Gate"].GetComponent<Gate>().IsOpen);
        Assert.False(room["Gate"].GetComponent<Collider>().enabled);
        foreach (var name in new[] { "Crate", "Lamp", "Wall" })
        {
            Assert.False(room[name].activeSelf, name);
        }
        Assert.True(room["Wave Marker"].activeSelf && room["End Marker"].activeSelf);
        Assert.Equal(new HashSet<string> { Scenes.FirstRoom, Scenes.SecondRoom }, Object.FindObjectOfType<MapController>().VisitedRooms);

        // A new game in the same session (Shared loaded again) keeps the rooms visited.
        SceneManager.LoadScene("Shared");
        Assert.True(Scenes.StepUntil(() => SceneManager.GetActiveScene().name == Scenes.FirstRoom));
        Host.Step(Scenes.Frame);
        Assert.Contains(Scenes.SecondRoom, Object.FindObjectOfType<MapController>().VisitedRooms);
    }

    /// <summary>
    /// Creates the object and records it under its name, replacing any earlier entry with that
    /// name.
    /// </summary>
    static GameObject Add(string name, Vector3 position, Dictionary<string, GameObject> room)
    {
        return room[name] = Scenes.Obj(name, position);
    }

    static Trigger Destroys(string name, bool persistState, Dictionary<string, GameObject> room)
    {
        var trigger = Add(name, default, room).AddComponent<DestroySelfTrigger>();
        Host.SetField(trigger, "persistState", persistState);
        return trigger;
    }

    /// <summary>
    /// Generic switch builder for any AbstractSwitch subtype: a 2 by 2 by 2 trigger box, with the
    /// triggers set through its "triggers" field.
    /// </summary>
    static T Switch<T>(string name, Vector3 position, Dictionary<string, GameObject> room, params Trigger[] triggers) where T : AbstractSwitch
    {
        var go = Add(name, position, room);
        var box = go.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(2, 2, 2);
        var sw = go.AddComponent<T>();
        Host.SetField(sw, "triggers", triggers);
        return sw;
    }
}
