/*
 * Tests the honey pool mechanics in one booted scene: a pool's damage and respawn when the player
 * lacks Metamorphomancy, the lowering switch, the platform that floats on the surface, the stair
 * gate and the cycling rising platforms. Pool builds each pool with its top layer and a collidable
 * bottom layer. The test runs in order: sinking first, then the buff, then the switch, because
 * each stage depends on the pools still being at rest.
 */
using UnityEngine;
using Xunit;

public class HoneyTests
{
    /// <summary>
    /// Builds a pool with top and bottom layer children; the bottom layer gets a 6 by 1 by 6
    /// collider and a speed of 3, and independent pools are expected to ignore the lowering switch.
    /// </summary>
    static HoneyPool Pool(Vector3 at, bool independent)
    {
        var pool = Scenes.Obj("Honey Pool", at);
        Scenes.Child(pool, "Top Layer");
        var bottom = Scenes.Child(pool, "Bottom Layer");
        bottom.AddComponent<BoxCollider>().size = new Vector3(6, 1, 6);
        Host.SetField(bottom.AddComponent<PoolBottomLayer>(), "movementSpeed", 3f);
        var honey = pool.AddComponent<HoneyPool>();
        Host.SetField(honey, "independent", independent);
        return honey;
    }

    // a pool sinks a player without Metamorphomancy back to the dynamic spawner; the switch lowers the
    // pools (not an independent one), the platform rides the surface, the stair gate opens; platforms cycle.
    [Fact]
    public void HoneyPoolsSinkLowerAndCarryPlatforms()
    {
        HoneyPool pool = null, independent = null;
        GameObject platform = null, rising = null;
        Gate gate = null;
        Scenes.Boot(() =>
        {
            pool = Pool(new Vector3(15, 0, 0), false);
            independent = Pool(new Vector3(-15, 0, -15), true);
            platform = Scenes.Obj("Raft", new Vector3(15, 0, 10));
            platform.AddComponent<FloatingPlatform>();
            var stairs = Scenes.Obj("Stairs", new Vector3(-10, 0, 10));
            Host.SetField(stairs.AddComponent<StairTrigger>(), "endOfStairs", Scenes.Obj("Stairs End", new Vector3(-10, 0, 18)));
            gate = SwitchTests.AddGate(new Vector3(-10, 0, 12));
            // persistState off keeps the gate from carrying an opened state into this test, so it
            // starts closed.
            Host.SetField(gate, "persistState", false);
            Host.SetField(Scenes.Child(stairs, "Gate Trigger").AddComponent<OpenGateTrigger>(), "gate", gate);
            Kit.Switch(new Vector3(-6, 0, 0), Scenes.Obj("Lower Honey").AddComponent<AlterHoneyPoolsTrigger>());
            rising = Scenes.Obj("Rising Platform", new Vector3(0, 0, -10));
            Host.SetField(rising.AddComponent<RisingPlatforms>(), "movementSpeed", 5f);
        });
        var player = Object.FindObjectOfType<Player>();
        var spawner = Object.FindObjectOfType<DynamicSpawnerController>().transform;
        var bottom = pool.GetComponentInChildren<PoolBottomLayer>().transform;

        Kit.Move(player, new Vector3(15, 0, 0));
        // Without the buff the pool costs 10 hit points, taking 100 to 90, and returns the player
        // to the spawner near the origin.
        Assert.True(Scenes.StepUntil(() => player.HitPoints < 100));
        Assert.Equal(90, player.HitPoints);
        Assert.True(player.transform.position.x < 1); // the spawner stays put while the player drowns
        Assert.True(Vector3.Distance(spawner.position, player.transform.position) < 0.5f);
        // The bottom layer must still be where the pool is, so sinking did not move it.
        Assert.Equal(pool.transform.position, bottom.position);
        // With Metamorphomancy the player can stand in the pool: the bottom layer stays put and
        // the gate stays shut.
        player.ApplyMetamorphomancyBuff();
        Kit.Move(player, new Vector3(15, 0, 0));
        Host.Step(Scenes.Frame, 30);
        Assert.Equal(pool.transform.position, bottom.position);
        Assert.False(gate.IsOpen);

        Kit.Move(player, new Vector3(-6, 0, 0));
        // The switch lowers the pool until it reaches y -3.
        Assert.True(Scenes.StepUntil(() => pool.transform.position.y == -3));
        Host.Step(Scenes.Frame);
        // The raft ends 0.25 above the lowered surface: -3 + 0.25 = -2.75.
        Assert.Equal(-2.75f, platform.transform.position.y);
        Assert.True(gate.IsOpen);
        // The independent pool ignores the switch and stays at y 0.
        Assert.Equal(0, independent.transform.position.y);

        // The rising platform goes down to about -5 and then back up to about 0, which shows the
        // cycle.
        Assert.True(Scenes.StepUntil(() => rising.transform.position.y <= -4.9f));
        Assert.True(Scenes.StepUntil(() => rising.transform.position.y >= -0.1f));
    }
}
