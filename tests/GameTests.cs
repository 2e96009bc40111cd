using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests {
    /// Boots the game and types the lines, as a player at the host would.
    private static string Play(params string[] lines) {
        Program.Boot();
        return Type(lines);
    }

    private static string Type(params string[] lines) {
        string output = null;
        foreach (var line in lines) {
            output = Program.Run(line) ?? output;
        }
        return output;
    }

    private static T Find<T>(string name) where T : Component {
        return Engine.All<T>().FirstOrDefault(c => c.name == name);
    }

    [Fact]
    public void LaserDamagesTheTurretItPointsAt() {
        Play("press XB_A_BTN", "wait 100", "move 1 0", "wait 150", "move 0 0", "look 1 0", "wait 30");
        Assert.True(Find<Health>("Turret").CurHealth < 30);
    }
}
