using System.Linq;
using UnityEngine;
using Xunit;

public class BossTests
{
    // each blow raises guilt and shows the decals whose threshold it reached; below half health the
    // low-health phase; at no health the queen falls and dies a second later.
    [Fact]
    public void QueenBeeTakesBlowsWithGuilt()
    {
        QueenBee queen = null;
        Renderer lowDecal = null, highDecal = null;
        Scenes.Boot(() =>
        {
            queen = Boss<QueenBee>("Queen Bee", new Vector3(0, 0, 2));
            // 100 so that each of the two strong blows takes half: 100 → 50 → 0.
            Host.SetField(queen, "startingHealth", 100f);
            // Thresholds 10 and 20 sit either side of the guilt one blow gives: after the first
            // blow only the low decal shows, after the second both do.
            lowDecal = Decal(10);
            highDecal = Decal(20);
        });
        var animator = queen.GetComponent<Animator>();

        Attack(1, queen.transform.position);
        Assert.Equal(50, queen.Health);
        Assert.True(animator.GetBool("Hit"));
        Assert.True(lowDecal.enabled);
        Assert.False(highDecal.enabled);
        Assert.False(animator.GetBool("Low Health"));

        Attack(1, queen.transform.position);
        // The second blow both drops her below half and kills her, so Low Health and Dead are set
        // in the same blow.
        Assert.True(animator.GetBool("Low Health"));
        Assert.True(animator.GetBool("Dead"));
        Assert.True(highDecal.enabled);
        // Twenty frames after the fall she is not yet tagged Dead; the tag comes within the next
        // twenty.
        Host.Step(Scenes.Frame, 20);
        Assert.NotEqual("Dead", queen.tag);
        Assert.True(Scenes.StepUntil(() => queen.CompareTag("Dead"), 20));
    }

    // the new queen shows her HP bar, dodges a strong attack, dash attacks, strong attacks, fires her ray
    // of static; hit, she fades away summoning swarmers and drops back once they are dead; then she dies.
    [Fact]
    public void NewQueenFightsThroughHerPhases()
    {
        NewQueen queen = null;
        Scenes.Boot(() => queen = NewQueen(new Vector3(0, 0, 2.9f)));
        var ray = queen.GetComponentInChildren<RayOfStatic>();
        var safe = new Vector3(0, 5, 30);
        var back = new Vector3(0, 0, 8);
        var player = Object.FindObjectOfType<Player>();
        // Raised to 99 so the player's hits in this long fight never use it up.
        Host.SetField(player, "hitsLeftBeforeNegativeCondition", 99);
        var animator = queen.GetComponent<Animator>();
        var fill = BossBarFill();
        var bar = fill.GetComponentInParent<UnityEngine.UI.Slider>();

        // The strong attack is dodged: health stays at the full 50 that the bar's maximum shows,
        // and she has moved back beyond z 4.
        Attack(1, queen.transform.position);
        Assert.True(fill.enabled);
        Assert.Equal(50, bar.maxValue);
        Assert.True(animator.WasTriggered("Dodge"));
        Assert.Equal(50, queen.Health);
        Assert.True(queen.transform.position.z > 4);

        // Her dash hits for 20 (100 → 80); the ray of static later takes another 20 (80 → 60).
        Assert.True(Scenes.StepUntil(() => player.HitPoints == 80, 60));
        Assert.True(animator.WasTriggered("StartDash"));
        Assert.True(Scenes.StepUntil(() => animator.WasTriggered("StrongAttack"), 30));
        Assert.True(Scenes.StepUntil(() => ray.Visible, 60));
        Assert.True(Scenes.StepUntil(() => player.HitPoints == 60, 5));

        // 10 damage: 50 → 40, which the bar shows by the time she stands on the safe platform.
        queen.DealDamage(10, player);
        // Exact equality: she must stand exactly on the platform's position, so NewQueen places it
        // at the same point as safe.
        Assert.True(Scenes.StepUntil(() => queen.transform.position == safe, 120));
        Assert.Equal(40, bar.value);
        var swarmers = Object.FindObjectsOfType<Swarmer>();
        Assert.Equal(4, swarmers.Length);
        // Thirty frames with the swarmers alive: she must not drop back while any of them lives.
        Host.Step(Scenes.Frame, 30);
        Assert.NotEqual(back, queen.transform.position);
        Kill<Swarmer>(player);
        Assert.True(Scenes.StepUntil(() => queen.transform.position == back, 30));

        // 100 is more than her remaining 40, so this one call kills her.
        queen.DealDamage(100, player);
        Host.Step(Scenes.Frame);
        Assert.True(animator.WasTriggered("Dead"));
        Assert.True(queen.CompareTag("Dead"));
        Assert.False(fill.enabled);
    }

    // the new queen sees each move through: she dodges a dash sideways; she dashes at a player who had walked
    // into her before, rather than slashing at once; after her second ray of static she is stunned before the next.
    [Fact]
    public void NewQueenSeesEachMoveThrough()
    {
        NewQueen queen = null;
        Scenes.Boot(() => queen = NewQueen(new Vector3(0, 0, 6)));
        var player = Object.FindObjectOfType<Player>();
        // Button 0 is the dash; she sidesteps it to x < -1 rather than taking the hit.
        Attack(0, queen.transform.position);
        Assert.True(queen.transform.position.x < -1);

        Scenes.Boot(() => queen = NewQueen(new Vector3(0, 0, 6)));
        player = Object.FindObjectOfType<Player>();
        // The player is moved onto her and back to the origin while enemies are frozen, so she
        // only reacts after Unfreeze and must still come and hit for 20 (100 → 80) within 45
        // frames.
        EnemyFreezeController.Instance.Freeze();
        Kit.Move(player, queen.transform.position);
        Kit.Move(player, Vector3.zero);
        EnemyFreezeController.Instance.Unfreeze();
        Assert.True(Scenes.StepUntil(() => player.HitPoints == 80, 45));

        Scenes.Boot(() => queen = NewQueen(new Vector3(0, 0, 20)));
        var ray = queen.GetComponentInChildren<RayOfStatic>();
        // Two full shots, each shown within 60 frames and gone within 30; then no third shot for
        // 60 frames.
        for (int shot = 0; shot < 2; shot++)
        {
            Assert.True(Scenes.StepUntil(() => ray.Visible, 60));
            Assert.True(Scenes.StepUntil(() => !ray.Visible, 30));
        }
        Assert.False(Scenes.StepUntil(() => ray.Visible, 60));
    }

    // the effigy shows its HP bar, summons swarmers and jump-slams the player; a slam that misses
    // stuns it; hurt down to low health it summons more swarmers; then it dies.
    [Fact]
    public void EffigyOfSinFightsThroughItsPhases()
    {
        EffigyOfSin effigy = null;
        Scenes.Boot(() => effigy = Effigy());
        var player = Object.FindObjectOfType<Player>();
        var animator = effigy.GetComponent<Animator>();
        var fill = BossBarFill();
        // Counts only living swarmers: dead ones can still be found until they are destroyed.
        System.Func<int> swarmers = () => Object.FindObjectsOfType<Swarmer>().Count(s => !s.IsDead());
        Host.Step(Scenes.Frame);
        Assert.True(fill.enabled);

        // Leaps at the player (and summons swarmers before or after); the player runs from the landing spot.
        Assert.True(Scenes.StepUntil(() => animator.WasTriggered("Leap"), 60));
        // With the swarmers dead only the slam could hurt the player, whose hit points must still
        // be 100 afterwards.
        Kill<Swarmer>(player);
        // Holding right takes the player off the landing spot, so the slam misses.
        Host.SetAxis("Horizontal", 1);
        Assert.True(Scenes.StepUntil(() => animator.WasTriggered("Slam"), 60));
        float slamTime = Time.time;
        Assert.True(Vector3.Distance(new Vector3(0, 1, 0), effigy.transform.position) < 0.5f);
        // The slam misses: stunned for two seconds before it summons.
        Assert.True(Scenes.StepUntil(() => swarmers() == 4, 150));
        Assert.True(Time.time - slamTime > 3);
        Host.SetAxis("Horizontal", 0);
        Assert.Equal(100, player.HitPoints);

        // 45 is enough for low health but not for death; the later 10 is enough for death.
        effigy.DealDamage(45, player);
        Assert.True(animator.WasTriggered("Hurt"));
        Kill<Swarmer>(player);
        // Eight living after all were killed: twice the four of the first summon.
        Assert.True(Scenes.StepUntil(() => swarmers() == 8, 120));

        effigy.DealDamage(10, player);
        Host.Step(Scenes.Frame);
        Assert.True(animator.WasTriggered("Dead"));
        Assert.True(effigy.CompareTag("Dead"));
        Assert.False(fill.enabled);
        Assert.Equal("death", effigy.GetComponent<AudioSource>().clip.name);
    }

    // each of the effigy's attacks hurts what it touches once: the leap lands on the player, then the slam
    // drives through the player and through a swarmer too heavy to be knocked out of its way.
    [Fact]
    public void EffigyHitsEachTargetOnceAnAttack()
    {
        Swarmer swarmer = null;
        Scenes.Boot(() =>
        {
            Effigy();
            // Placed to stand in the slam's path; its collider is raised like the bosses'.
            swarmer = EnemyTests.AddEnemy<Swarmer>(Scenes.Obj("Swarmer", new Vector3(0.5f, 0, -4.5f)), 0f);
            swarmer.GetComponent<SphereCollider>().center = Vector3.up;
            // Too heavy for the slam to knock it aside, so the slam must pass through it.
            swarmer.GetComponent<Rigidbody>().mass = 1000;
            // 0 keeps it from pursuing, so it stays in the slam's path.
            Host.SetField(swarmer, "maxDistPursue", 0f);
        });
        Host.Step(Scenes.Frame, 90);
        // Exact values: an attack that hit the player or the swarmer twice would leave less than
        // 70 or 35.
        Assert.Equal(70, Object.FindObjectOfType<Player>().HitPoints);
        Assert.Equal(35, swarmer.Health);
    }

    static void Kill<T>(Player player) where T : Enemy
    {
        // 100 damage to every one found, dead or alive; enough to kill every enemy the tests kill
        // this way.
        foreach (var enemy in Object.FindObjectsOfType<T>()) enemy.DealDamage(100, player);
    }

    static UnityEngine.UI.Image BossBarFill()
    {
        // Single throws unless exactly one Image under the bar is named Fill.
        return Object.FindObjectOfType<BossHitPointsUI>().GetComponentsInChildren<UnityEngine.UI.Image>().Single(i => i.name == "Fill");
    }

    /// <summary>A boss in the room facing the player, with the parts every enemy has.</summary>
    static T Boss<T>(string name, Vector3 position, float mass = 1000, float drag = 0) where T : Enemy
    {
        var boss = Scenes.Obj(name, position);
        // Looks along -z; the bosses are placed at positive z.
        boss.transform.rotation = Quaternion.LookRotation(Vector3.back);
        // Heavy and undamped by default; NewQueen passes 12 and 3, Effigy 1000 and 5.
        var body = boss.AddComponent<Rigidbody>();
        body.mass = mass;
        body.drag = drag;
        boss.AddComponent<Animator>();
        boss.AddComponent<CapsuleCollider>().center = Vector3.up;
        boss.AddComponent<HealthOrbDropper>();
        var enemy = boss.AddComponent<T>();
        EnemyTests.Emitters(enemy);
        return enemy;
    }

    /// <summary>The new queen with her ray of static, teleport particles and platforms.</summary>
    static NewQueen NewQueen(Vector3 position)
    {
        // First, because the queen summons swarmers and it also clears the freeze controller left
        // by an earlier boot.
        CombatTests.SwarmerPrefab();
        var queen = Boss<NewQueen>("New Queen", position, 12, 3);
        queen.gameObject.AddComponent<NavMeshAgent>().speed = 40;
        queen.gameObject.AddComponent<AudioSource>();
        var ray = Scenes.Child(queen.gameObject, "Ray Of Static", Vector3.up).AddComponent<RayOfStatic>();
        Scenes.Child(ray.gameObject, "Beam").AddComponent<MeshRenderer>();
        Scenes.Child(queen.gameObject, "Teleport In").AddComponent<ParticleSystem>();
        Scenes.Child(queen.gameObject, "Teleport Out").AddComponent<ParticleSystem>();
        queen.hurtSounds = new[] { new AudioClip("hurt") };
        // These two points must match safe and back in the tests, which compare positions exactly.
        Host.SetField(queen, "safePlatform", Scenes.Obj("Safe Platform", new Vector3(0, 5, 30)));
        Host.SetField(queen, "returnPlatform", Scenes.Obj("Return Platform", new Vector3(0, 0, 8)));
        return queen;
    }

    /// <summary>The effigy ten ahead of the player, with its jump curves and jump target.</summary>
    static EffigyOfSin Effigy()
    {
        CombatTests.SwarmerPrefab();
        var effigy = Boss<EffigyOfSin>("Effigy of Sin", new Vector3(0, 0, 10), 1000, 5);
        effigy.gameObject.AddComponent<NavMeshObstacle>();
        for (int i = 0; i < 3; i++) effigy.gameObject.AddComponent<AudioSource>();
        effigy.hurtSounds = new[] { new AudioClip("hurt") };
        effigy.deathSound = new AudioClip("death");
        // The height rises from 0 to 1 at mid-jump and back to 0; the movement is linear over the
        // jump.
        Host.SetField(effigy, "jumpElevationCurve", new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0)));
        Host.SetField(effigy, "jumpMovementCurve", AnimationCurve.Linear(0, 0, 1, 1));
        Scenes.Obj("Effigy Jump Target", new Vector3(0, 0, 20));
        return effigy;
    }

    static Renderer Decal(float threshold)
    {
        // The threshold in the name keeps each decal's name distinct.
        var decal = Scenes.Obj("Guilt Decal " + threshold);
        var renderer = decal.AddComponent<MeshRenderer>();
        Host.SetField(decal.AddComponent<GuiltDecal>(), "guiltThreshold", threshold);
        return renderer;
    }

    /// <summary>The player's dash (mouse 0) or strong (mouse 1) attack aimed with the mouse at a point, through its windup and swing.</summary>
    static void Attack(int button, Vector3 target)
    {
        // Aims through Camera.main, so call this only after Scenes.Boot.
        Host.MousePosition = Camera.main.WorldToScreenPoint(target);
        // Held for one frame only, so GetMouseButtonDown is true exactly once, then released for
        // the 20 frames of windup and swing.
        Host.SetMouseButton(button, true);
        Host.Step(Scenes.Frame);
        Host.SetMouseButton(button, false);
        Host.Step(Scenes.Frame, 20);
    }
}
