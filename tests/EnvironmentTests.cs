using System;
using UnityEngine;
using Xunit;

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
