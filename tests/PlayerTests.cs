using System.Linq;
using UnityEngine;
using Xunit;

public class PlayerTests
{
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
        Host.Step(Scenes.Frame, Mathf.RoundToInt(seconds / Scenes.Frame));
    }

    // J8: the movement input moves the player; the camera follows at its offset.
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
        Assert.Equal(p + CameraController.Instance.FollowOffset, cam.transform.position, new V(0.1f));
    }

    // J9: a dodge thrusts the player forward for a moment; with a broken leg it is a longer, shorter knock-down.
    [Fact]
    public void DodgesAndWithABrokenLegIsKnockedDown()
    {
        Boot();
        var (forward, sideways) = Dodge();
        Assert.InRange(forward, 1.8f, 4f);
        Assert.True(sideways > 1);

        Hits(3, 10);
        Steps(8);
        (forward, sideways) = Dodge();
        Assert.InRange(forward, 0.6f, 1.5f);
        Assert.Equal(0, sideways, 2);
    }

    // Dodges (movement input given 0.5 s on): how far forward and how far to the right the player went.
    static (float, float) Dodge()
    {
        var start = player.transform.position;
        var forward = player.transform.forward;
        var right = player.transform.right;
        Press(KeyCode.Space);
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
            player.TakeHit(Scenes.Obj("Attacker", player.transform.position + Vector3.right), damage);
            Steps(0.6f);
        }
    }

    static void Press(KeyCode key)
    {
        Host.SetKey(key, true);
        Host.Step(Scenes.Frame);
        Host.SetKey(key, false);
    }
}

class V : System.Collections.Generic.IEqualityComparer<Vector3>
{
    readonly float tolerance;
    public V(float tolerance) { this.tolerance = tolerance; }
    public bool Equals(Vector3 a, Vector3 b) { return (a - b).magnitude <= tolerance; }
    public int GetHashCode(Vector3 v) { return 0; }
}
