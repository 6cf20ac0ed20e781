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

    // J25: the new queen shows her HP bar, dodges a strong attack, dash attacks, strong attacks, fires her ray
    // of static; hit, she fades away summoning swarmers and drops back once they are dead; then she dies.
    [Fact]
    public void NewQueenFightsThroughHerPhases()
    {
        NewQueen queen = null;
        RayOfStatic ray = null;
        GameObject safe = null, back = null;
        Scenes.Boot(() =>
        {
            CombatTests.SwarmerPrefab();
            queen = Boss<NewQueen>("New Queen", new Vector3(0, 0, 2.9f), 12, 3);
            queen.transform.rotation = Quaternion.LookRotation(Vector3.back);
            queen.gameObject.AddComponent<NavMeshAgent>().speed = 40;
            queen.gameObject.AddComponent<AudioSource>();
            ray = Scenes.Child(queen.gameObject, "Ray Of Static", Vector3.up).AddComponent<RayOfStatic>();
            Scenes.Child(ray.gameObject, "Beam").AddComponent<MeshRenderer>();
            Scenes.Child(queen.gameObject, "Teleport In").AddComponent<ParticleSystem>();
            Scenes.Child(queen.gameObject, "Teleport Out").AddComponent<ParticleSystem>();
            queen.hurtSounds = new[] { new AudioClip("hurt") };
            Host.SetField(queen, "safePlatform", safe = Scenes.Obj("Safe Platform", new Vector3(0, 5, 30)));
            Host.SetField(queen, "returnPlatform", back = Scenes.Obj("Return Platform", new Vector3(0, 0, 8)));
        });
        var player = Object.FindObjectOfType<Player>();
        Host.SetField(player, "hitsLeftBeforeNegativeCondition", 99);
        var animator = queen.GetComponent<Animator>();
        var bar = Object.FindObjectOfType<BossHitPointsUI>().GetComponentInChildren<UnityEngine.UI.Slider>();
        var fill = bar.GetComponentsInChildren<UnityEngine.UI.Image>().Single(i => i.name == "Fill");

        StrongAttack(queen.transform.position);
        Assert.True(fill.enabled);
        Assert.Equal(50, bar.maxValue);
        Assert.True(animator.WasTriggered("Dodge"));
        Assert.Equal(50, queen.Health);
        Assert.True(queen.transform.position.z > 4);

        Assert.True(Scenes.StepUntil(() => player.HitPoints == 80, 60));
        Assert.True(animator.WasTriggered("StartDash"));
        Assert.True(Scenes.StepUntil(() => animator.WasTriggered("StrongAttack"), 30));
        Assert.True(Scenes.StepUntil(() => ray.Visible, 60));
        Assert.True(Scenes.StepUntil(() => player.HitPoints == 60, 5));

        queen.DealDamage(10, player);
        Assert.True(Scenes.StepUntil(() => queen.transform.position == safe.transform.position, 120));
        Assert.Equal(40, bar.value);
        var swarmers = Object.FindObjectsOfType<Swarmer>();
        Assert.Equal(4, swarmers.Length);
        Host.Step(Scenes.Frame, 30);
        Assert.NotEqual(back.transform.position, queen.transform.position);
        foreach (var swarmer in swarmers) swarmer.DealDamage(100, player);
        Assert.True(Scenes.StepUntil(() => queen.transform.position == back.transform.position, 30));

        queen.DealDamage(100, player);
        Host.Step(Scenes.Frame);
        Assert.True(animator.WasTriggered("Dead"));
        Assert.True(queen.CompareTag("Dead"));
        Assert.False(fill.enabled);
    }

    /// <summary>A boss in the room, with the parts every enemy has.</summary>
    static T Boss<T>(string name, Vector3 position, float mass = 1000, float drag = 0) where T : Enemy
    {
        var boss = Scenes.Obj(name, position);
        var body = boss.AddComponent<Rigidbody>();
        body.mass = mass;
        body.drag = drag;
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
