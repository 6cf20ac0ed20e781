/*
 * Builds enemies the way their prefabs hold them and runs each type through its behaviour: the
 * swarmer's pursuit and charges, the sniper's range-keeping and ray, and the honey slime's hops.
 * It also covers the hit and death handling all enemies share, the spawners, and the kill-all
 * trigger. AddEnemy and Emitters are also used by the combat and boss tests, so the parts they
 * attach are what those tests build on. Each test boots a fresh scene, moves the player by setting
 * its transform, and steps frames until the expected animator bool, hit points or position
 * appears.
 */
using System.Linq;
using Assets.Code.Triggers;
using UnityEngine;
using Xunit;

public class EnemyTests
{
    /// <summary>An enemy as its prefab holds it: body, agent, animator, collider, two audio sources, a mesh,
    /// hit sparks and death smoke, a health orb dropper with its orb prefab, sounds and the death material.</summary>
    public static T AddEnemy<T>(GameObject go, float orbChance = 1f) where T : Enemy
    {
        // The body is kinematic with drag 5; the boss test swaps in a mass of 1000 for a swarmer
        // that must not be knocked aside.
        var body = go.AddComponent<Rigidbody>();
        body.isKinematic = true;
        body.drag = 5;
        go.AddComponent<NavMeshAgent>();
        go.AddComponent<Animator>();
        go.AddComponent<SphereCollider>();
        // Two audio sources are added, matching the prefab described in the summary.
        go.AddComponent<AudioSource>();
        go.AddComponent<AudioSource>();
        Scenes.Child(go, "Mesh").AddComponent<MeshRenderer>();
        var dropper = go.AddComponent<HealthOrbDropper>();
        // A "Health Orb" prefab with a HealthOrb component is created only when loading that name
        // returns null.
        var orb = Resources.Load("Health Orb") as GameObject;
        if (orb == null)
        {
            orb = Host.CreatePrefab("Health Orb", "Health Orb");
            orb.AddComponent<HealthOrb>();
        }
        Host.SetField(dropper, "healthOrbPrefab", orb);
        // The default chance of 1 gives EnemyTakesHitsAndDies its single orb; SwarmerPrefab and
        // the effigy's swarmer pass 0.
        Host.SetField(dropper, "chanceToSpawn", orbChance);
        var enemy = go.AddComponent<T>();
        Host.SetField(enemy, "hpOrbDropper", dropper);
        Emitters(enemy);
        var clips = new[] { new AudioClip(go.name + " sound") };
        // Type.GetField(string) finds only public fields, so the sound arrays are set just for the
        // names that T exposes. For example, an object named "Swarmer" gets one clip called
        // "Swarmer sound".
        foreach (var field in new[] { "attackSounds", "deathSounds", "hitImpactSounds" }.Where(f => typeof(T).GetField(f) != null))
        {
            Host.SetField(enemy, field, clips);
        }
        // EnemyTakesHitsAndDies later checks that this exact material ends up on the mesh.
        enemy.enemyDeathMat = new Material(new Shader("Enemy Death"));
        return enemy;
    }

    /// <summary>The hit sparks and death smoke every enemy plays.</summary>
    public static void Emitters(Enemy enemy)
    {
        // The children are named "Hit Sparks" and "Death Smoke"; EnemyTakesHitsAndDies finds them
        // by these names.
        Host.SetField(enemy, "hitSparksEmitter", Scenes.Child(enemy.gameObject, "Hit Sparks").AddComponent<ParticleSystem>());
        Host.SetField(enemy, "deathSmokeEmitter", Scenes.Child(enemy.gameObject, "Death Smoke").AddComponent<ParticleSystem>());
    }

    /// <summary>
    /// The player is looked up on every access instead of being cached, so it always refers to the
    /// current booted scene.
    /// </summary>
    static Player Player => Object.FindObjectOfType<Player>();

    // the swarmer idles, pursues in range, winds up, charges into the player again and again (the player
    // backing off a step after each hit, one of which gains a condition and freezes enemies), freezes, dies.
    [Fact]
    public void SwarmerPursuesChargesAndDies()
    {
        Swarmer swarmer = null;
        Scenes.Boot(() => swarmer = AddEnemy<Swarmer>(Scenes.Obj("Swarmer", new Vector3(0, 1, 9))));
        var animator = swarmer.GetComponent<Animator>();
        // With the player out of range, the swarmer stays exactly at its start for 13 frames.
        Host.Step(Scenes.Frame, 13);
        Assert.Equal(new Vector3(0, 1, 9), swarmer.transform.position);

        // Moving the player to z 3 puts it 6 units from the swarmer, which brings it into pursuit
        // range.
        Player.transform.position = new Vector3(0, 0, 3);
        Assert.True(Scenes.StepUntil(() => animator.GetBool("Hover"), 5));
        Assert.True(Scenes.StepUntil(() => animator.GetBool("Attack"), 60));
        // The wind-up must start 2.5 to 3.6 units from the player.
        Assert.InRange(Vector3.Distance(swarmer.transform.position, Player.transform.position), 2.5f, 3.6f);
        for (int hit = 1; hit <= 4; hit++)
        {
            // Each charge costs 10 hit points, so after hit 3 the player has MaxHitPoints - 30.
            // The player then backs off 0.7 along x and -0.7 along z so the next charge has room.
            Assert.True(Scenes.StepUntil(() => Player.HitPoints == Player.MaxHitPoints - 10 * hit, 300));
            Assert.True(Scenes.StepUntil(() => !animator.GetBool("Attack"), 30));
            Player.transform.position += new Vector3(0.7f, 0, -0.7f);
        }

        // The cinematic flag freezes enemies; the swarmer must then hold its position for 30
        // frames.
        Player.SetCinematicFlag(true);
        Assert.True(Scenes.StepUntil(() => swarmer.Frozen, 30));
        var frozenAt = swarmer.transform.position;
        Host.Step(Scenes.Frame, 30);
        Assert.Equal(frozenAt, swarmer.transform.position);
        Player.SetCinematicFlag(false);

        // A swarmer starts with 50 health, since 20 damage leaves 30 in EnemyTakesHitsAndDies, so
        // 50 kills it outright.
        swarmer.DealDamage(50, Player);
        Assert.True(Scenes.StepUntil(() => animator.GetBool("Dead"), 5));
        // The collider is off as soon as the enemy dies, and the object is destroyed within 120
        // frames.
        Assert.False(swarmer.GetComponent<Collider>().enabled);
        Assert.True(Scenes.StepUntil(() => swarmer == null, 120));
    }

    // the sniper approaches into range, winds up (lens flare, light), its ray hits once a shot, follows up,
    // flees when the player comes close, freezes, dies.
    [Fact]
    public void SniperKeepsItsRangeAndShoots()
    {
        Sniper sniper = null;
        Scenes.Boot(() =>
        {
            sniper = AddEnemy<Sniper>(Scenes.Obj("Sniper", new Vector3(20, 0, 0)));
            // The ray child sits 1 unit up, with a "Ray" mesh; the flare and light children are
            // found by name and by type below.
            var ray = Scenes.Child(sniper.gameObject, "Ray of Static", new Vector3(0, 1, 0)).AddComponent<RayOfStatic>();
            Scenes.Child(ray.gameObject, "Ray").AddComponent<MeshRenderer>();
            Scenes.Child(sniper.gameObject, "SniperLensFlare").AddComponent<ParticleSystem>();
            Scenes.Child(sniper.gameObject, "Lens Flare Light").AddComponent<Light>();
        });
        var ray = sniper.GetComponentInChildren<RayOfStatic>();
        var flare = sniper.transform.Find("SniperLensFlare").GetComponent<ParticleSystem>();
        var light = sniper.GetComponentInChildren<Light>();
        var animator = sniper.GetComponent<Animator>();
        float Distance() => Vector3.Distance(sniper.transform.position, Player.transform.position);

        Assert.True(Scenes.StepUntil(() => animator.GetBool("Charge"), 60));
        // The sniper stops closing in once it is 17 to 17.5 units from the player.
        Assert.InRange(Distance(), 17f, 17.5f);
        // The player at x 2 is 18 units from the sniper, so the shot comes from just outside its
        // preferred distance.
        Player.transform.position = new Vector3(2, 0, 0);
        Assert.True(Scenes.StepUntil(() => flare.isPlaying, 90));
        Assert.True(Scenes.StepUntil(() => ray.Visible, 5));
        // While the ray is visible the light is at 0.45 to 0.5. Thirteen frames later one shot has
        // taken 20 hit points and the light is back at 0.
        Assert.InRange(light.intensity, 0.45f, 0.5f);
        Host.Step(Scenes.Frame, 13);
        Assert.Equal(Player.MaxHitPoints - 20, Player.HitPoints);
        Assert.False(ray.Visible);
        Assert.Equal(0, light.intensity);
        // The follow-up shot comes within 45 frames and takes another 20 hit points.
        Assert.True(Scenes.StepUntil(() => ray.Visible, 45));
        Host.Step(Scenes.Frame, 13);
        Assert.Equal(Player.MaxHitPoints - 40, Player.HitPoints);

        Player.SetCinematicFlag(true);
        Assert.True(Scenes.StepUntil(() => sniper.Frozen, 30));
        // While the sniper is frozen, the player is placed 8 units away; once unfrozen, the sniper
        // must back off to at least 12.
        Player.transform.position = sniper.transform.position - new Vector3(8, 0, 0);
        var frozenAt = sniper.transform.position;
        Host.Step(Scenes.Frame, 30);
        Assert.Equal(frozenAt, sniper.transform.position);
        Player.SetCinematicFlag(false);
        Assert.True(Scenes.StepUntil(() => Distance() >= 12, 60));

        sniper.DealDamage(50, Player);
        Assert.True(Scenes.StepUntil(() => animator.GetBool("Dead"), 5));
        Assert.True(Scenes.StepUntil(() => sniper == null, 100));
    }

    // the honey slime waits out of range, hops toward the player in range, hits on contact, dies and despawns.
    [Fact]
    public void HoneySlimeHopsHitsAndDespawns()
    {
        HoneySlime slime = null;
        Scenes.Boot(() =>
        {
            slime = AddEnemy<HoneySlime>(Scenes.Obj("Honey Slime", new Vector3(14, 0, 0)));
            Host.SetField(slime, "hopAnimationCurve", AnimationCurve.Linear(0, 0, 1, 1));
        });
        var animator = slime.GetComponent<Animator>();
        // At 14 units from the player, the slime holds still for 10 frames.
        Host.Step(Scenes.Frame, 10);
        Assert.Equal(new Vector3(14, 0, 0), slime.transform.position);

        // With the player 9 units away, one hop on the linear curve carries the slime about one
        // unit, from x 14 to near x 13.
        Player.transform.position = new Vector3(5, 0, 0);
        Assert.True(Scenes.StepUntil(() => animator.GetBool("Bouncing"), 5));
        Assert.True(Scenes.StepUntil(() => !animator.GetBool("Bouncing"), 15));
        Assert.InRange(slime.transform.position.x, 12.9f, 13.1f);
        Assert.True(Scenes.StepUntil(() => Player.HitPoints < Player.MaxHitPoints, 120));
        // The first contact costs exactly 10 hit points, and the slime is within a unit of the
        // player when it lands.
        Assert.Equal(Player.MaxHitPoints - 10, Player.HitPoints);
        Assert.InRange(Vector3.Distance(slime.transform.position, Player.transform.position), 0f, 1f);

        slime.DealDamage(50, Player);
        Assert.True(Scenes.StepUntil(() => animator.GetBool("Dead"), 5));
        Assert.False(slime.GetComponent<Collider>().enabled);
        // The slime is still present 60 frames after its death but gone within 60 more, so it
        // despawns between frames 60 and 120.
        Host.Step(Scenes.Frame, 60);
        Assert.NotNull(slime);
        Assert.True(Scenes.StepUntil(() => slime == null, 60));
    }

    // a hit damages, knocks back and sparks; the death tells the wave, freezes the screen briefly, tags the
    // enemy "Dead", fires its death trigger, drops a health orb, turns it to the death material, adds guilt.
    [Fact]
    public void EnemyTakesHitsAndDies()
    {
        Swarmer enemy = null;
        GameObject reward = null;
        Scenes.Boot(() =>
        {
            // The swarmer starts at x 12, and its private onDeathTrigger is set to turn the Reward
            // object on.
            enemy = AddEnemy<Swarmer>(Scenes.Obj("Swarmer", new Vector3(12, 1, 0)));
            reward = Scenes.Obj("Reward");
            reward.SetActive(false);
            var trigger = Scenes.Obj("Reward Trigger").AddComponent<SetActiveTrigger>();
            Host.SetField(trigger, "active", true);
            Host.SetField(trigger, "objectToActivate", reward);
            Host.SetField(enemy, "onDeathTrigger", trigger);
        });
        // A wave with empty data is attached only so that the death can be counted in
        // EnemiesDefeated.
        var wave = new CombatWave(new CombatWaveData(), null);
        enemy.SetCombatWave(wave);

        enemy.DealDamage(20, Player);
        Host.Step(Scenes.Frame, 5);
        Assert.Equal(30, enemy.Health);
        Assert.True(enemy.transform.Find("Hit Sparks").GetComponent<ParticleSystem>().isPlaying);
        // The 20-point hit leaves 30 health, and the knockback pushes the swarmer more than a unit
        // beyond its start at x 12.
        Assert.True(enemy.transform.position.x > 13);

        enemy.DealDamage(30, Player);
        Host.Step(Scenes.Frame);
        // The remaining 30 damage kills it. A time scale of 0 is the brief screen freeze, which
        // lifts to 1 within two frames.
        Assert.Equal(0, Time.timeScale);
        Assert.Equal(1, wave.EnemiesDefeated);
        Assert.Equal("Dead", enemy.tag);
        Assert.True(enemy.transform.Find("Death Smoke").GetComponent<ParticleSystem>().isPlaying);
        Assert.True(reward.activeSelf);
        Assert.Single(Object.FindObjectsOfType<HealthOrb>());
        Assert.Same(enemy.enemyDeathMat, enemy.GetComponentInChildren<MeshRenderer>().material);
        // Each kill adds 1 to the guilt held by the enemy's GuiltController.
        Assert.Equal(1, enemy.GuiltController.Guilt);
        Host.Step(Scenes.Frame, 2);
        Assert.Equal(1, Time.timeScale);
    }

    // SpawnRandomly spawns its enemy no sooner than its interval; the dynamic spawner follows the player.
    [Fact]
    public void SpawnersSpawnAndFollow()
    {
        Scenes.Boot(() =>
        {
            var spawner = Scenes.Obj("Spawner", new Vector3(-15, 1, 0)).AddComponent<SpawnRandomly>();
            spawner.enemyToSpawn = AddEnemy<Swarmer>(Host.CreatePrefab("swarmer", "Swarmer")).gameObject;
            // The spawner sits at (-15, 1, 0), and its private interval is set to 2 seconds.
            Host.SetField(spawner, "spawnInterval", 2f);
        });
        // Seeding Random fixes the random sequence, so the spawn timing repeats from run to run.
        Random.InitState(7);
        int Count() => Object.FindObjectsOfType<Swarmer>().Length;
        Assert.True(Scenes.StepUntil(() => Count() == 1, 600));
        Assert.Equal(new Vector3(-15, 1, 0), Object.FindObjectOfType<Swarmer>().transform.position);
        // Fifty-five frames after the first spawn there is still only one swarmer, which checks
        // that spawns come no sooner than the interval.
        Host.Step(Scenes.Frame, 55);
        Assert.Equal(1, Count());
        Assert.True(Scenes.StepUntil(() => Count() == 2, 600));

        var follower = Object.FindObjectOfType<DynamicSpawnerController>().transform;
        Player.transform.position = new Vector3(6, 0, 0);
        Host.Step(Scenes.Frame, 30);
        // Thirty frames after the player moves to x 6, the follower is between 3 and 4, about
        // halfway; it then reaches the player's position.
        Assert.InRange(follower.position.x, 3, 4);
        Assert.True(Scenes.StepUntil(() => follower.position == Player.transform.position, 40));
        // With a downward velocity, the player's jump to z -6 is not followed; the follower stays
        // at (6, 0, 0).
        Player.GetComponent<Rigidbody>().velocity = new Vector3(0, -5, 0);
        Player.transform.position = new Vector3(0, 0, -6);
        Host.Step(Scenes.Frame);
        Assert.Equal(new Vector3(6, 0, 0), follower.position);
    }

    // the player steps on a switch whose KillAllEnemiesTrigger kills every enemy in the room.
    [Fact]
    public void KillAllEnemiesTriggerKillsEveryEnemy()
    {
        Scenes.Boot(() =>
        {
            AddEnemy<Swarmer>(Scenes.Obj("Swarmer", new Vector3(12, 1, 5)));
            AddEnemy<Swarmer>(Scenes.Obj("Swarmer", new Vector3(-12, 1, 5)));
            var slime = AddEnemy<HoneySlime>(Scenes.Obj("Honey Slime", new Vector3(0, 0, -16)));
            Host.SetField(slime, "hopAnimationCurve", AnimationCurve.Linear(0, 0, 1, 1));
            // The plate's trigger box at z -4 is away from all three enemies, so only the player
            // reaches it.
            var plate = Scenes.Obj("Kill Plate", new Vector3(0, 0, -4));
            plate.AddComponent<BoxCollider>().isTrigger = true;
            Host.SetField(plate.AddComponent<CollisionEnterSwitch>(), "triggers", new Trigger[] { plate.AddComponent<KillAllEnemiesTrigger>() });
        });
        var enemies = Object.FindObjectsOfType<Enemy>();
        Assert.Equal(3, enemies.Length);
        Host.Step(Scenes.Frame, 10);
        // After 10 frames no enemy has died, so the deaths below come from the plate.
        Assert.DoesNotContain(enemies, e => e.IsDead());

        // Placing the player on the plate tags all three enemies "Dead" within 3 frames, and all
        // of them are removed within 120.
        Player.transform.position = new Vector3(0, 0, -4);
        Host.Step(Scenes.Frame, 3);
        Assert.All(enemies, e => Assert.Equal("Dead", e.tag));
        Assert.True(Scenes.StepUntil(() => Object.FindObjectsOfType<Enemy>().Length == 0, 120));
    }
}
