using System.Linq;
using UnityEngine;
using Xunit;

public class BossTests
{
    // J24: each blow raises guilt and shows the decals whose threshold it reached; below half health the
    // low-health phase; at no health the queen falls and dies a second later.
    [Fact]
    public void QueenBeeTakesBlowsWithGuilt()
    {
        QueenBee queen = null;
        Renderer lowDecal = null, highDecal = null;
        Scenes.Boot(() =>
        {
            queen = Boss<QueenBee>("Queen Bee", new Vector3(0, 0, 2));
            Host.SetField(queen, "startingHealth", 100f);
            lowDecal = Decal(10);
            highDecal = Decal(20);
        });
        var animator = queen.GetComponent<Animator>();

        StrongAttack(queen.transform.position);
        Assert.Equal(50, queen.Health);
        Assert.True(animator.GetBool("Hit"));
        Assert.True(lowDecal.enabled);
        Assert.False(highDecal.enabled);
        Assert.False(animator.GetBool("Low Health"));

        StrongAttack(queen.transform.position);
        Assert.True(animator.GetBool("Low Health"));
        Assert.True(animator.GetBool("Dead"));
        Assert.True(highDecal.enabled);
        Host.Step(Scenes.Frame, 20);
        Assert.NotEqual("Dead", queen.tag);
        Assert.True(Scenes.StepUntil(() => queen.CompareTag("Dead"), 20));
    }

    /// <summary>A boss in the room, with the parts every enemy has.</summary>
    static T Boss<T>(string name, Vector3 position) where T : Enemy
    {
        var boss = Scenes.Obj(name, position);
        var body = boss.AddComponent<Rigidbody>();
        body.mass = 1000;
        boss.AddComponent<Animator>();
        boss.AddComponent<CapsuleCollider>().center = Vector3.up;
        boss.AddComponent<HealthOrbDropper>();
        var enemy = boss.AddComponent<T>();
        CombatTests.Emitters(enemy);
        return enemy;
    }

    static Renderer Decal(float threshold)
    {
        var decal = Scenes.Obj("Guilt Decal " + threshold);
        var renderer = decal.AddComponent<MeshRenderer>();
        Host.SetField(decal.AddComponent<GuiltDecal>(), "guiltThreshold", threshold);
        return renderer;
    }

    /// <summary>The player's strong attack aimed with the mouse at a point, through its windup and swing.</summary>
    static void StrongAttack(Vector3 target)
    {
        Host.MousePosition = Camera.main.WorldToScreenPoint(target);
        Host.SetMouseButton(1, true);
        Host.Step(Scenes.Frame);
        Host.SetMouseButton(1, false);
        Host.Step(Scenes.Frame, 20);
    }
}
