/*
 * Builds encounter scenes from JSON wave configs and checks that waves start on their triggers,
 * spawn swarmers at named spawn points and switch gate bars on. Each boot lambda creates the
 * swarmer prefab first, then spawn points, gates and one EncounterController per config. The test
 * then steps frames, walks the player with axis input and kills swarmers directly with DealDamage.
 * SwarmerPrefab is shared with the boss tests and resets the enemy freeze by nulling
 * EnemyFreezeController's static instance field.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class CombatTests
{
    // waves start on each of the five triggers, spawn at spawn points and activate objects; the timer
    // waits while enemies are frozen; the end trigger fires once every wave is defeated.
    [Fact]
    public void EncounterFromJsonRunsItsWaves()
    {
        // These hold the bars objects that Gate returns, not the triggers, so the assertions can
        // read activeSelf once the scene has booted.
        GameObject closed = null, opened = null;
        Scenes.Boot(() =>
        {
            SwarmerPrefab();
            SpawnPoint("Spawn A", new Vector3(15, 0, 15));
            SpawnPoint("Spawn B", new Vector3(-15, 0, 15));
            // The box at z -4 is reached by walking with Vertical at -1 below; touching it is what
            // starts the second wave.
            var entry = Scenes.Obj("Arena Entry", new Vector3(0, 0, -4));
            entry.AddComponent<BoxCollider>().size = new Vector3(4, 4, 1);
            entry.AddComponent<PlayerCollisionTrigger>();
            closed = Gate("Close Gate");
            opened = Gate("Open Gate");
            // Six waves: the first spawns at Spawn A at once; the second, on touching Arena Entry,
            // spawns at Spawn B and activates Close Gate; the third waits for one defeat in the
            // wave before it; the fourth fires at one enemy remaining and spawns nothing; the
            // fifth spawns at Spawn B after a 1-second timer; the sixth is empty. Open Gate fires
            // only when all are defeated.
            Encounter("{Waves:[{Triggers:[{Type:'StartImmediately'}],EnemySpawnEvents:[{EnemyType:'swarmer',SpawnPoint:'Spawn A'}]},"
                + "{Triggers:[{Type:'CollisionEnter',Collider:'Arena Entry'}],EnemySpawnEvents:[{EnemyType:'swarmer',SpawnPoint:'Spawn B'}],ObjectsToActivate:['Close Gate']},"
                + "{Triggers:[{Type:'PreviousWaveComplete',MinimumEnemiesDefeated:1}],EnemySpawnEvents:[{EnemyType:'swarmer',SpawnPoint:'Spawn A'}]},"
                + "{Triggers:[{Type:'EnemiesRemaining',EnemiesRemainingToTriggerAt:1}]},"
                + "{Triggers:[{Type:'Timer',Time:1}],EnemySpawnEvents:[{EnemyType:'swarmer',SpawnPoint:'Spawn B'}]},{}],"
                + "TriggersOnAllEnemiesDefeated:['Open Gate']}");
        });
        var player = Object.FindObjectOfType<Player>();
        Host.Step(Scenes.Frame, 2);
        Assert.Equal(new Vector3(15, 0, 15), Object.FindObjectOfType<Swarmer>().transform.position);

        Host.SetAxis("Vertical", -1);
        // Close Gate's bars turning on shows that the collision wave ran its ObjectsToActivate.
        Assert.True(Scenes.StepUntil(() => closed.activeSelf, 30));
        Host.SetAxis("Vertical", 0);
        Host.Step(Scenes.Frame);
        // Killing the Spawn B swarmer meets the third wave's MinimumEnemiesDefeated of 1, so a new
        // swarmer appears at Spawn A. That leaves two alive: the first wave's and the third's.
        Object.FindObjectsOfType<Swarmer>().Single(s => s.transform.position == new Vector3(-15, 0, 15)).DealDamage(100, player);
        Assert.True(Scenes.StepUntil(() => Object.FindObjectsOfType<Swarmer>().Count(s => !s.IsDead()) == 2, 30));
        foreach (var swarmer in Object.FindObjectsOfType<Swarmer>()) swarmer.DealDamage(100, player);
        Assert.True(Scenes.StepUntil(() => Object.FindObjectsOfType<Enemy>().Length == 0, 60));

        // While enemies are frozen for 60 frames, the fifth wave's 1-second timer must not spawn
        // anything; the swarmer appears only after Unfreeze.
        EnemyFreezeController.Instance.Freeze();
        Host.Step(Scenes.Frame, 60);
        Assert.Empty(Object.FindObjectsOfType<Swarmer>());
        EnemyFreezeController.Instance.Unfreeze();
        Assert.True(Scenes.StepUntil(() => Object.FindObjectsOfType<Swarmer>().Length == 1, 40));
        // The gate stays shut while the timer wave's swarmer lives; its death completes every
        // wave.
        Assert.False(opened.activeSelf);
        Object.FindObjectOfType<Swarmer>().DealDamage(100, player);
        Assert.True(Scenes.StepUntil(() => opened.activeSelf, 10));
    }

    // an unknown enemy type or spawn point is an error that names it; nothing spawns.
    [Fact]
    public void BadEnemyTypeOrSpawnPointIsAClearError()
    {
        Scenes.Boot(() =>
        {
            SwarmerPrefab();
            SpawnPoint("Spawn A", Vector3.zero);
            // Each encounter has exactly one bad name: no prefab is registered as "hornet", and no
            // spawn point is called "Nowhere".
            Encounter("{Waves:[{Triggers:[{Type:'StartImmediately'}],EnemySpawnEvents:[{EnemyType:'hornet',SpawnPoint:'Spawn A'}]}]}");
            Encounter("{Waves:[{Triggers:[{Type:'StartImmediately'}],EnemySpawnEvents:[{EnemyType:'swarmer',SpawnPoint:'Nowhere'}]}]}");
        });
        Host.Step(Scenes.Frame, 2);
        Assert.Contains(Host.Log, l => l.Contains("Could not find enemy type \"hornet\""));
        Assert.Contains(Host.Log, l => l.Contains("Could not find spawn point \"Nowhere\""));
        Assert.Empty(Object.FindObjectsOfType<Swarmer>());
    }

    /// <summary>The "swarmer" prefab the game loads by name (a real Swarmer); resets the enemy freeze.</summary>
    public static GameObject SwarmerPrefab()
    {
        // BindingFlags.NonPublic | Static reaches the private static field, which is set to null.
        typeof(EnemyFreezeController).GetField("instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
        var prefab = Host.CreatePrefab("swarmer", "Swarmer");
        // Passing 0 as the orb chance keeps health orbs out of encounter scenes, and the
        // 0.2-second durationToDestruction lets dead swarmers disappear within a few frames.
        Host.SetField(EnemyTests.AddEnemy<Swarmer>(prefab, 0f), "durationToDestruction", 0.2f);
        return prefab;
    }

    static void SpawnPoint(string name, Vector3 position)
    {
        // The SpawnPoint type is looked up by name in the assembly that holds Player.
        Scenes.Obj(name, position).AddComponent(typeof(Player).Assembly.GetType("SpawnPoint"));
    }

    static void Encounter(string json)
    {
        var controller = Scenes.Obj("Encounter").AddComponent(typeof(Player).Assembly.GetType("EncounterController"));
        // The asset name is "Arena " plus the JSON length; for example, a 40-character config is
        // named "Arena 40".
        Host.SetField(controller, "encounterConfigs", new[] { new TextAsset(json) { name = "Arena " + json.Length } });
    }

    // A SetActiveTrigger that shows the gate's bars.
    static GameObject Gate(string name)
    {
        // The bars start inactive, and the trigger is set to activate them; the bars are returned,
        // so callers watch them rather than the trigger.
        var bars = Scenes.Obj(name + " Bars");
        bars.SetActive(false);
        var trigger = Scenes.Obj(name).AddComponent<Assets.Code.Triggers.SetActiveTrigger>();
        Host.SetField(trigger, "active", true);
        Host.SetField(trigger, "objectToActivate", bars);
        return bars;
    }
}
