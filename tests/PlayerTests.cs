using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Xunit;

public class PlayerTests
{
    /// <summary>
    /// These are static and shared between tests; Boot sets them again each time.
    /// </summary>
    static Player player;
    static Camera cam;

    static void Boot(System.Action extras = null)
    {
        Scenes.Boot(extras);
        player = Object.FindObjectOfType<Player>();
        cam = Camera.main;
        Host.Step(Scenes.Frame, 10);
    }

    static void Steps(float seconds)
    {
        // Seconds are rounded to a whole number of frames, so each wait is only exact to one
        // frame.
        Host.Step(Scenes.Frame, Mathf.RoundToInt(seconds / Scenes.Frame));
    }

    // the movement input moves the player; the camera follows at its offset.
    [Fact]
    public void MovesAndTheCameraFollows()
    {
        Boot();
        Host.SetAxis("Horizontal", 1);
        Steps(1);
        Host.SetAxis("Horizontal", 0);
        Steps(2);
        var p = player.transform.position;
        Assert.InRange(p.x, 6f, 9f);
        // Near compares within 0.1, because the follow is not expected to be exact.
        Assert.Equal(p + CameraController.Instance.FollowOffset, cam.transform.position, new Near(0.1f));
    }

    // a dodge thrusts the player forward for a moment; with a broken leg it is a longer, shorter knock-down.
    [Fact]
    public void DodgesAndWithABrokenLegIsKnockedDown()
    {
        Boot();
        var (forward, sideways) = Dodge();
        Assert.InRange(forward, 1.8f, 4f);
        Assert.True(sideways > 1);

        // The third hit gives the broken leg; the eight seconds let the damaged cinematic end.
        Hits(3, 10);
        Steps(8);
        (forward, sideways) = Dodge();
        Assert.InRange(forward, 0.6f, 1.5f);
        // No sideways movement: the knocked-down dodge ignores steering.
        Assert.Equal(0, sideways, 2);
    }

    // windup, aim assist to the target nearest the aim, a hit; a chained dash skips the windup and its kill
    // counts in the combo; a dash that hits nothing stuns.
    [Fact]
    public void DashAttacksHitTheBestTargetOrStun()
    {
        Swarmer swarmer = null;
        HitSwitch decoy = null;
        Boot(() =>
        {
            swarmer = AddSwarmer(new Vector3(5, 0, 0));
            decoy = AddHitSwitch(new Vector3(2.5f, 0, 1.5f));
        });
        // The combo is kept in a single shared instance, so it is cleared before counting.
        ComboController.Instance.Reset();

        // The swarmer is 2.2 from the aim and the decoy is √(2.5² + 0.7²) ≈ 2.6, so the swarmer is
        // the nearer target.
        Click(0, new Vector3(5, 0, 2.2f));
        // The click starts the windup, not the dash.
        Assert.False(player.Dashing);
        Assert.True(Scenes.StepUntil(() => player.Dashing, 10));
        Assert.Same(swarmer.gameObject, player.DashTargetObject);
        // Below its starting 50 means the dash has hit.
        Assert.True(Scenes.StepUntil(() => swarmer.Health < 50, 15));
        Assert.False(decoy.GetActive());
        Steps(0.1f);

        // A click chained after the hit dashes on the very next frame, with no windup.
        Click(0, swarmer.transform.position);
        Host.Step(Scenes.Frame);
        Assert.True(player.Dashing);
        Assert.True(Scenes.StepUntil(() => swarmer.IsDead(), 15));
        Steps(0.2f);
        Assert.Equal(1, ComboController.Instance.EnemiesKilled);
        Assert.False(player.PlayerStunned);

        Steps(1);
        // A second without a kill resets the combo.
        Assert.Equal(0, ComboController.Instance.EnemiesKilled);
        // Aims at empty floor behind, so the dash hits nothing.
        Click(0, player.transform.position + Vector3.back * 5);
        Assert.True(Scenes.StepUntil(() => player.PlayerStunned, 30));
        Steps(0.6f);
        Assert.False(player.PlayerStunned);

        // A target outside the aim-assist angle is passed over, however near the aim.
        var at = player.transform.position;
        // The aimed switch is 4 from the aim, straight ahead. The other is 3.5 from the aim but
        // about 49° off the line to the aim, so it must be passed over.
        var aimed = AddHitSwitch(at + new Vector3(0, 0, 7));
        AddHitSwitch(at + new Vector3(3.5f, 0, 3));
        Click(0, at + new Vector3(0, 0, 3));
        Assert.True(Scenes.StepUntil(() => player.Dashing, 10));
        Assert.Same(aimed.gameObject, player.DashTargetObject);
    }

    // the swing hits each hittable in its cone once (a second hit would switch a HitSwitch back off);
    // a swing that hits nothing ends in a microstun.
    [Fact]
    public void StrongAttackHitsTheConeOnceOrMicrostuns()
    {
        HitSwitch[] switches = null;
        // Two switches in front, at z = ±1, and one behind, outside the cone.
        Boot(() => switches = new[] { new Vector3(2, 0, 1), new Vector3(2, 0, -1), new Vector3(-2, 0, 0) }.Select(AddHitSwitch).ToArray());

        Click(1, new Vector3(3, 0, 0));
        Assert.True(player.StrongAttacking);
        Steps(0.3f);
        // 0.3 s in, the swing has not landed yet.
        Assert.False(switches[0].GetActive());
        Steps(0.5f);
        // The two switches in front are each toggled once, and the one behind is left alone.
        Assert.Equal(new[] { true, true, false }, switches.Select(s => s.GetActive()));
        Assert.False(player.StrongAttacking || player.PlayerStunned);

        // Moves away from every switch, so the next swing hits nothing.
        player.transform.position = new Vector3(0, 0, -8);
        Click(1, new Vector3(0, 0, -12));
        Assert.True(Scenes.StepUntil(() => player.PlayerStunned, 30));
        Steps(0.7f);
        Assert.False(player.PlayerStunned);
    }

    // hits knock back (harder with the attacker's force), lower the spotlight, and every third gives a negative
    // condition (damaged cinematic: zoom, frozen enemies, no harm) shown in the UI; conditions and lost hit points
    // drive the camera's condition effects. No third condition while both slots are full.
    [Fact]
    public void HitsGiveConditionsAndTheDamagedCinematic()
    {
        Swarmer swarmer = null;
        Boot(() => swarmer = AddSwarmer(new Vector3(2, 0, 0)));
        var spotlight = GameObject.Find("Spotlight").transform;
        var ui = Object.FindObjectOfType<NegativeConditionsUIController>();
        var slots = new[] { "First", "Second" }.Select(n => GameObject.Find(n + " Negative Condition").GetComponent<Image>()).ToArray();
        var vignette = cam.GetComponent<VignetteAndChromaticAberration>();

        // Both hits land in the same frame and count once: 100 - 10 = 90. The first one carries
        // the large force, and pushed measures its knockback.
        player.TakeHit(swarmer.gameObject, 10, 5000);
        player.TakeHit(swarmer.gameObject, 10);
        Steps(0.6f);
        Assert.Equal(90, player.HitPoints);
        float pushed = -player.transform.position.x;
        // The spotlight drops 10/3 for each hit toward a condition: 10, then 20/3, then 10/3, and
        // back to 10 when the condition comes.
        Assert.Equal(20 / 3f, spotlight.position.y, 2);
        player.TakeHit(swarmer.gameObject, 10);
        Steps(0.6f);
        // The push without the large force must be shorter than 0.7 of the forceful one.
        Assert.InRange(-player.transform.position.x - pushed, 0.1f, pushed * 0.7f);
        Assert.Equal(10 / 3f, spotlight.position.y, 2);
        Assert.Equal(ui.defaultSprite, slots[0].sprite);

        // The third counted hit: 80 - 10 = 70 and a broken leg.
        player.TakeHit(swarmer.gameObject, 10);
        Steps(3);
        Assert.Equal(ui.brokenLegSprite, slots[0].sprite);
        Assert.True(swarmer.Frozen);
        Assert.InRange(cam.fieldOfView, 15, 20);
        Assert.Equal(10, spotlight.position.y, 2);
        player.TakeHit(swarmer.gameObject, 10);
        Steps(5);
        // Still 70, because the hit during the damaged cinematic does no harm.
        Assert.Equal(70, player.HitPoints);
        Assert.False(swarmer.Frozen);
        Assert.Equal(30, cam.fieldOfView);
        // 0.4 with one condition and 30 hit points lost.
        Assert.Equal(0.4f, player.GetCreepinessValue(), 3);
        Assert.InRange(vignette.intensity, 0.15f, 0.2f);

        Hits(3, 10);
        Steps(8);
        // 70 - 30 = 40 gave exhaustion. These three hits take 40 down to 10, and the third of them
        // finds both slots full, so no condition is added.
        Hits(3, 10);
        Assert.Equal(ui.exhaustionSprite, slots[1].sprite);
        Assert.Equal(ui.brokenLegSprite, slots[0].sprite);
        Assert.Equal(10, player.HitPoints);
        Assert.Equal(0.95f, player.GetCreepinessValue(), 3);
    }

    // the heal button (only with a condition) pauses the game with the conditions' buttons to choose from,
    // the first selected; an axis press chooses the second, submitting it removes its condition, plays the healing
    // sound and unpauses. The freed slot shows the next condition in turn (panic).
    [Fact]
    public void HealsAChosenConditionFromTheConditionsUI()
    {
        Boot(() => AddSwarmer(new Vector3(8, 0, 8)));
        var ui = Object.FindObjectOfType<NegativeConditionsUIController>();
        var first = GameObject.Find("First Negative Condition");
        var second = GameObject.Find("Second Negative Condition");
        Kit.Press(KeyCode.Q);
        Host.Step(Scenes.Frame);
        // Without a condition the heal button does not pause.
        Assert.Equal(1, Time.timeScale);

        // 5-damage hits, so two conditions cost only 30 hit points.
        Hits(3, 5);
        Steps(8);
        Hits(3, 5);
        Steps(8);
        // The condition buttons stay non-interactable until the heal menu opens.
        Assert.False(first.GetComponent<Button>().interactable);
        Kit.Press(KeyCode.Q);
        Host.Step(Scenes.Frame);
        Assert.Equal(0, Time.timeScale);
        Assert.True(InputManager.Instance.ModalUIOpen);
        Assert.Same(first, UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject);
        Assert.True(first.GetComponent<Button>().interactable);

        Kit.Press("Vertical", -1);
        Assert.Same(second, UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject);
        Kit.Press("Submit");
        // The second condition is healed, so its slot shows the default and the broken leg stays
        // first.
        Assert.Equal(new[] { ui.brokenLegSprite, ui.defaultSprite }, new[] { first, second }.Select(b => b.GetComponent<Image>().sprite));
        // The same 0.4 as one condition with 30 lost.
        Assert.Equal(0.4f, player.GetCreepinessValue(), 3);
        var audio = ui.GetComponent<AudioSource>();
        Assert.True(audio.isPlaying && audio.clip == ui.healingSound);
        Assert.Equal(1, Time.timeScale);
        Assert.False(InputManager.Instance.ModalUIOpen || second.GetComponent<Button>().interactable);

        Hits(3, 5);
        Assert.Equal(ui.panicSprite, second.GetComponent<Image>().sprite);
        // 70 - 15 = 55 with two conditions again.
        Assert.Equal(0.975f, player.GetCreepinessValue(), 3);
    }

    // a lethal hit starts the death cinematic (zoom, frozen enemies, no control); then the player respawns
    // whole at the last spawn point, fading in, with the enemies back where they started.
    [Fact]
    public void DiesAndRespawnsAtTheLastSpawnPoint()
    {
        // Clears the static respawn instance so no spawn point from an earlier test carries over.
        typeof(RespawnController).GetField("instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
        Swarmer swarmer = null;
        Boot(() => swarmer = AddSwarmer(new Vector3(3, 0, 0)));
        var fade = cam.GetComponent<CameraFade>();
        player.transform.position = new Vector3(-5, 0, 5);
        swarmer.transform.position = new Vector3(8, 0, 8);

        // 150 is more than 100; hit points stop at 0.
        player.TakeHit(swarmer.gameObject, 150);
        Assert.Equal(0, player.HitPoints);
        Host.SetAxis("Horizontal", 1);
        Steps(5);
        Host.SetAxis("Horizontal", 0);
        // Held input does not move a dead player.
        Assert.InRange(player.transform.position.x, -6, -5);
        Assert.True(swarmer.Frozen);
        Assert.InRange(cam.fieldOfView, 15, 16);

        Assert.True(Scenes.StepUntil(() => player.HitPoints == 100, 40));
        Host.Step(Scenes.Frame);
        Assert.Equal(Vector3.zero, player.transform.position);
        // The swarmer was moved to (8, 0, 8), but it comes back to its starting point.
        Assert.Equal(new Vector3(3, 0, 0), swarmer.transform.position);
        Assert.False(swarmer.Frozen);
        Assert.True(fade.enabled && fade.fadeAmount > 0.9f);
        Steps(1.1f);
        Assert.False(fade.enabled);
        Assert.Equal(30, cam.fieldOfView);
    }

    // each of the eight royal jellies, reached, gives its buff, shows its message (one line per interact press),
    // chimes and removes itself when the text box closes; then the buffs' effects.
    [Fact]
    public void RoyalJelliesGiveTheirBuffs()
    {
        MapController.showUnvisitedRooms = false;
        var buffs = (RoyalJelly.RoyalJellyBuffs[])System.Enum.GetValues(typeof(RoyalJelly.RoyalJellyBuffs));
        Swarmer swarmer = null;
        Boot(() =>
        {
            swarmer = AddSwarmer(new Vector3(-10, 0, -5));
            foreach (var buff in buffs)
            {
                // The jellies are spaced 3 apart along x, in enum order.
                var go = Scenes.Obj("Royal Jelly " + buff, new Vector3(-10 + 3 * (int)buff, 0, -10));
                go.AddComponent<DestroySelfTrigger>();
                Host.SetField(go.AddComponent<RoyalJelly>(), "royalJellyBuff", buff);
            }
        });
        var audio = Object.FindObjectOfType<SceneAudioController>();
        var text = Object.FindObjectOfType<TextBox>();
        // The walking distance before any buff, for comparison.
        float walked = Walk();

        foreach (var buff in buffs)
        {
            var jelly = GameObject.Find("Royal Jelly " + buff);
            player.transform.position = jelly.transform.position;
            Host.Step(Scenes.Frame, 2);
            Assert.Equal("chime", audio.GetComponent<AudioSource>().LastOneShot.name);
            Assert.True(player.CinematicActive);
            Kit.Press(KeyCode.E);
            // BeeSense's message begins "Hive Mind!"; every other begins with the buff's name.
            Assert.StartsWith(buff == RoyalJelly.RoyalJellyBuffs.BeeSense ? "Hive Mind!" : buff + "!", text.dialogue.text);
            // Up to six interact presses, one per line, until the jelly has gone.
            Scenes.StepUntil(() => { Kit.Press(KeyCode.E); return !jelly.activeSelf; }, 6);
            Assert.False(jelly.activeSelf || player.CinematicActive);
            Assert.Equal(1, Time.timeScale);
        }

        // The buffs make walking 1.3 times as fast.
        Assert.Equal(1.3f, Walk() / walked, 2);
        Assert.Equal(145, player.HitPoints);
        Assert.Equal(145, player.MaxHitPoints);
        // 145 / 100: the HP slider widens with the maximum.
        Assert.Equal(1.45f, GameObject.Find("HP Slider").transform.localScale.x, 3);
        Assert.True(MapController.showUnvisitedRooms && player.IsMetamorphomancyApplied());
        var slot = GameObject.Find("First Negative Condition").GetComponent<Image>();
        var ui = Object.FindObjectOfType<NegativeConditionsUIController>();
        // With the buffs, five hits give no condition and the sixth does.
        Hits(5, 1);
        Assert.Equal(ui.defaultSprite, slot.sprite);
        Hits(1, 1);
        Assert.Equal(ui.brokenLegSprite, slot.sprite);
        Steps(8);

        player.transform.position = swarmer.transform.position + Vector3.back * 2;
        Click(1, swarmer.transform.position);
        Assert.True(Scenes.StepUntil(() => swarmer.IsDead(), 30));
        // 145 - 6 = 139 before the swing. The rise to 144 comes from the swing and the kill.
        Assert.Equal(144, player.HitPoints);
    }

    // walking onto a switch starts a camera pan: while it lasts the player is locked (no movement, no attacks)
    // and enemies are frozen; afterwards the held input moves the player again.
    [Fact]
    public void ACameraPanLocksThePlayer()
    {
        Swarmer swarmer = null;
        var target = Vector3.zero;
        Boot(() =>
        {
            swarmer = AddSwarmer(new Vector3(6, 0, -6));
            var pan = Scenes.Obj("Pan").AddComponent<CameraPanTrigger>();
            Host.SetField(pan, "objectToPanTo", Scenes.Obj("Pan Target", target = new Vector3(-8, 0, -8)));
            // One second to pan in plus one on the target. A 1.2 s wait falls while the camera is
            // on the target.
            Host.SetField(pan, "panInDuration", 1f);
            Host.SetField(pan, "waitOnTargetDuration", 1f);
            var button = Scenes.Obj("Switch", new Vector3(4, 0, 0));
            button.AddComponent<BoxCollider>().isTrigger = true;
            Host.SetField(button.AddComponent<CollisionEnterSwitch>(), "triggers", new Trigger[] { pan });
        });

        Host.SetAxis("Horizontal", 1);
        Assert.True(Scenes.StepUntil(() => player.CinematicActive, 30));
        Host.Step(Scenes.Frame);
        float x = player.transform.position.x;
        Assert.InRange(x, 3, 4);
        // Both attacks and the dodge are given during the pan, and all must be ignored.
        Click(0, new Vector3(10, 0, 0));
        Click(1, new Vector3(10, 0, 0));
        Kit.Press(KeyCode.Space);
        Steps(1.2f);
        Assert.Equal(x, player.transform.position.x);
        Assert.False(player.Dashing || player.StrongAttacking);
        Assert.True(swarmer.Frozen);
        Assert.Equal(target + CameraController.Instance.FollowOffset, cam.transform.position, new Near(0.01f));

        Assert.True(Scenes.StepUntil(() => !player.CinematicActive, 30));
        Steps(0.5f);
        Host.SetAxis("Horizontal", 0);
        // The input held through the pan moves the player once it ends.
        Assert.True(player.transform.position.x > x + 2);
        Assert.False(swarmer.Frozen);
    }

    // How far the player walks in a second.
    static float Walk()
    {
        var start = player.transform.position;
        Host.SetAxis("Vertical", 1);
        Steps(1);
        Host.SetAxis("Vertical", 0);
        Steps(1);
        return Vector3.Distance(start, player.transform.position);
    }

    // Dodges (movement input given 0.5 s on): how far forward and how far to the right the player went.
    static (float, float) Dodge()
    {
        var start = player.transform.position;
        var forward = player.transform.forward;
        var right = player.transform.right;
        Kit.Press(KeyCode.Space);
        // Steers toward the right during the dodge. The sideways result shows whether steering is
        // taken.
        Host.SetAxis("Horizontal", right.x);
        Host.SetAxis("Vertical", right.z);
        Steps(0.5f);
        Host.SetAxis("Horizontal", 0);
        Host.SetAxis("Vertical", 0);
        Steps(1);
        var moved = player.transform.position - start;
        return (Vector3.Dot(moved, forward), Vector3.Dot(moved, right));
    }

    static void Hits(int count, int damage)
    {
        for (int i = 0; i < count; i++)
        {
            // The attacker is placed one unit to the right, so knockback pushes toward -x.
            player.TakeHit(Scenes.Obj("Attacker", player.transform.position + Vector3.right), damage);
            Steps(0.6f);
        }
    }

    // Clicks the mouse button with the mouse over the point (on the floor).
    static void Click(int button, Vector3 point)
    {
        Host.MousePosition = cam.WorldToScreenPoint(point);
        Host.SetMouseButton(button, true);
        Host.Step(Scenes.Frame);
        Host.SetMouseButton(button, false);
    }

    // A swarmer as a room holds it, made to stay where it is (it pursues no one).
    static Swarmer AddSwarmer(Vector3 at)
    {
        var swarmer = EnemyTests.AddEnemy<Swarmer>(Scenes.Obj("Swarmer", at), 0f);
        // The extra mass and zero pursue distance keep the swarmer near where it is put.
        swarmer.GetComponent<Rigidbody>().mass = 10;
        Host.SetField(swarmer, "maxDistPursue", 0f);
        return swarmer;
    }

    static HitSwitch AddHitSwitch(Vector3 at)
    {
        var go = Scenes.Obj("Hit Switch", at);
        go.AddComponent<SphereCollider>();
        go.AddComponent<Animator>();
        go.AddComponent<AudioSource>();
        var hitSwitch = go.AddComponent<HitSwitch>();
        Host.SetField(hitSwitch, "triggers", new Trigger[0]);
        return hitSwitch;
    }


    // Vectors equal within the tolerance.
    class Near : System.Collections.Generic.IEqualityComparer<Vector3>
    {
        readonly float tolerance;
        public Near(float tolerance) { this.tolerance = tolerance; }
        public bool Equals(Vector3 a, Vector3 b) { return (a - b).magnitude <= tolerance; }
        /// <summary>
        /// Vectors within tolerance can differ in every component, so the hash must be the same for
        /// all of them.
        /// </summary>
        public int GetHashCode(Vector3 v) { return 0; }
    }
}
