using System;
using System.Linq;
using UnityEngine;
using Assets.Code.Triggers;
using Xunit;
using Object = UnityEngine.Object;

public class EnvironmentTests
{
    static void DropsOrbs(GameObject go, GameObject orb)
    {
        var dropper = go.GetComponent<HealthOrbDropper>() ?? go.AddComponent<HealthOrbDropper>();
        Host.SetField(dropper, "healthOrbPrefab", orb);
        Host.SetField(dropper, "chanceToSpawn", 1f);
    }

    // J16: one strong attack cuts a flower and kills a swarmer; each drops an orb; picking them up heals.
    [Fact]
    public void KilledEnemiesAndCutFlowersDropHealingOrbs()
    {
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
            DropsOrbs(swarmer.gameObject, orb);
        });
        var player = Object.FindObjectOfType<Player>();
        player.TakeHit(Scenes.Obj("Stinger", new Vector3(0, 0, -1)), 30);
        Kit.Move(player, Vector3.zero);
        Host.Step(Scenes.Frame, 15);
        Host.MousePosition = Camera.main.WorldToScreenPoint(new Vector3(0, 0, 2));
        Host.SetMouseButton(1, true);
        Host.Step(Scenes.Frame);
        Host.SetMouseButton(1, false);
        Assert.True(Scenes.StepUntil(() => flower == null && swarmer.IsDead()));
        Host.Step(Scenes.Frame);
        foreach (var orb in Object.FindObjectsOfType<HealthOrb>())
        {
            Kit.Move(player, orb.transform.position);
        }
        Assert.Empty(Object.FindObjectsOfType<HealthOrb>());
        Assert.Equal(80, player.HitPoints);
    }
}

/// <summary>Test helpers: a walk-in switch, a swarmer as a room holds it, moving the player, a key press.</summary>
public static class Kit
{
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
        var go = Scenes.Obj("Swarmer", at);
        go.AddComponent<Rigidbody>().isKinematic = true;
        go.AddComponent<Animator>();
        go.AddComponent<NavMeshAgent>();
        go.AddComponent<AudioSource>();
        go.AddComponent<AudioSource>();
        go.AddComponent<SphereCollider>().center = Vector3.up;
        var swarmer = go.AddComponent<Swarmer>();
        Host.SetField(swarmer, "hpOrbDropper", go.AddComponent<HealthOrbDropper>());
        Host.SetField(swarmer, "hitSparksEmitter", go.AddComponent<ParticleSystem>());
        Host.SetField(swarmer, "deathSmokeEmitter", go.AddComponent<ParticleSystem>());
        swarmer.deathSounds = swarmer.hitImpactSounds = new[] { new AudioClip("buzz") };
        return swarmer;
    }

    /// <summary>Puts the player there and steps a frame (or until the condition holds).</summary>
    public static void Move(Player player, Vector3 to, Func<bool> until = null)
    {
        player.transform.position = to;
        Host.Step(Scenes.Frame, 2);
        if (until != null)
        {
            Assert.True(Scenes.StepUntil(until));
        }
    }

    public static void Press(KeyCode key)
    {
        Host.SetKey(key, true);
        Host.Step(Scenes.Frame);
        Host.SetKey(key, false);
        Host.Step(Scenes.Frame);
    }
}
