/*
 * Drives the whole game the way a player would. Each test boots it through Program.Boot and feeds
 * it text command lines, one at a time, to Program.Run. It then reads state back through Engine
 * queries, Singleton<T>.Active, Program.Status and captured console output. The helpers turn a
 * goal into command lines: Walk works out a stick direction and a frame count from where the
 * player stands now, and WaitWhile polls a condition one frame at a time. Captured swaps
 * Console.Out around a batch of lines. Every test begins by booting, so none depends on what an
 * earlier test left behind.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine stand-in is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// Each test boots the host and plays it with typed lines, as a player would.
public class GameTests {
    /// <summary>
    /// Looked up again on each access, so after a scene change it reads whatever
    /// Singleton&lt;PlayerController&gt;.Active gives at that moment.
    /// </summary>
    private static PlayerController Player { get { return Singleton<PlayerController>.Active; } }
    private static PlayerHealth Health { get { return Player.GetComponent<PlayerHealth>(); } }

    /// <summary>
    /// Lines run in the given order, one Program.Run call each, so waits and presses interleave
    /// exactly as written.
    /// </summary>
    private static void Type(params string[] lines) {
        foreach (var line in lines) {
            Program.Run(line);
        }
    }

    /// Boots, then presses A on the title and waits out the fades.
    private static void StartLevel() {
        Program.Boot();
        // 120 frames is more than the 80 after which the title test already finds all four family
        // members placed.
        Type("press XB_A_BTN", "wait 120");
    }

    /// Holds the left stick toward a point for as long as the walk takes, then lets go.
    private static void Walk(float x, float y) {
        // Example: from (0, 0) to (0, 3) the way has magnitude 3, so the stick is held at (0, 1)
        // for (int)(3 * 15) = 45 frames. The cast truncates, so a walk can stop a little short.
        // Walking to the current spot gives "move 0 0" and "wait 0".
        var way = new Vector3(x, y) - Player.transform.position;
        var dir = way.normalized;
        // Invariant formatting writes the floats with a dot as decimal separator, whatever the
        // current culture.
        Type(FormattableString.Invariant($"move {dir.x} {dir.y}"), "wait " + (int)(way.magnitude * 15), "move 0 0", "wait 1");
    }

    /// Ten presses of the debug key that deals 10 damage.
    private static void LoseAllHealth() {
        for (var i = 0; i < 10; i++) {
            Type("press l", "wait 1");
        }
    }

    /// Steps one frame at a time while the condition holds, for at most the given frames.
    private static void WaitWhile(Func<bool> holds, int frames) {
        // The frame limit is checked first, so at most that many frames pass; if the condition is
        // already false, none pass.
        for (var i = 0; i < frames && holds(); i++) {
            Type("wait 1");
        }
    }

    private static void Look(Vector3 direction) {
        Type(FormattableString.Invariant($"look {direction.x} {direction.y}"));
    }

    private static string Captured(params string[] lines) {
        var output = new StringWriter();
        var console = Console.Out;
        Console.SetOut(output);
        try {
            Type(lines);
        } finally {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    private static T Find<T>(string name) where T : Component {
        // Gives null when no object has that name; with several, the first one Engine.All yields
        // wins.
        return Engine.All<T>().FirstOrDefault(c => c.name == name);
    }

    private static FamilyController Member(FamilyMember member) {
        // Single throws if no controller or more than one controller plays that member.
        return Engine.All<FamilyController>().Single(f => f.Member == member);
    }

    private static GameObject Part(Component owner, string name) {
        // Only direct children of the owner match. The true flag is what lets the Beam checks
        // below find a child whose activeSelf is false.
        return Engine.All<Transform>(true).First(t => t.parent == owner.transform && t.name == name).gameObject;
    }

    [Fact]
    public void TitleStartsTheLevelBehindTheFadeThenPlacesTheFamily() {
        Program.Boot();
        Type("press XB_A_BTN", "wait 40");
        // After 40 frames the scene is already Level_1 but the fade is still running and no family
        // exists yet; 40 more frames place all four.
        Assert.Equal("Level_1", Engine.Scene);
        Assert.True(AppManager.IsTransitioning);
        Assert.Empty(Engine.All<FamilyController>());
        Type("wait 40");
        var spawns = Singleton<GameManager>.Active.spawnPoints;
        Assert.Equal(4, Engine.All<FamilyController>().Count());
        foreach (var member in Engine.All<FamilyController>()) {
            Assert.Equal(FamilyController.State.Lost, member.ActiveState);
            Assert.Equal(spawns.Single(s => s.defaultMember == member.Member).transform.position, member.transform.position);
        }
    }

    [Fact]
    public void EscapeQuits() {
        Program.Boot();
        Type("press escape", "wait 1");
        Assert.True(Engine.HasQuit);
    }

    [Fact]
    public void SticksMoveAndTurnThePlayerAndTheCameraFollows() {
        StartLevel();
        Type("move 1 0", "wait 30", "move 0 0", "look 0 -1", "wait 2");
        // Precision 1 means about 2 units after 30 frames of full stick, the same 15 frames per
        // unit that Walk assumes.
        Assert.Equal(2, Player.transform.position.x, 1);
        Assert.Equal(new Vector3(0, -1), Player.TargetDirection);
        Assert.Equal(1, Player.Animator.GetInteger("Direction"));
        var camera = Singleton<PlayerCamera>.Active.transform.position;
        // The camera is expected to sit at the player's position pushed 10 back along z, within
        // 0.01.
        Assert.True(Vector3.Distance(camera, Player.transform.position + new Vector3(0, 0, -10)) < 0.01f);
    }

    [Fact]
    public void LaserHitsAtItsFireRateAndKillsAtZero() {
        StartLevel();
        var turret = Find<Health>("Turret");
        Type("look 1 0", "wait 1");
        Assert.Equal(27, turret.CurHealth);
        Type("wait 10");
        // Unchanged after 11 frames and down by 3 after 21, so each hit takes 3 and hits come more
        // than 10 frames apart.
        Assert.Equal(27, turret.CurHealth);
        Type("wait 10");
        Assert.Equal(24, turret.CurHealth);
        Type("wait 150");
        // The reference is still held; this relies on Object's == treating a destroyed object as
        // null.
        Assert.True(turret == null);
    }

    [Fact]
    public void FoundMemberFollowsGivesAShieldAndFiresWithThePlayer() {
        StartLevel();
        var father = Member(FamilyMember.Father);
        // 45 frames of upward stick is the same 3 units that Walk(0, 3) covers, where Father
        // stands in the other tests.
        var log = Captured("move 0 1", "wait 45", "move 0 0", "wait 30");
        Assert.Equal(FamilyController.State.Found, father.ActiveState);
        Assert.Equal(new[] { father }, Player.activeFamily);
        Assert.Equal(20, Health.shields.Single().Cur);
        Assert.Contains("snapshot family 1", log);
        // A found member is expected to hold one unit above the player, within 0.1.
        Assert.True(Vector3.Distance(father.transform.position, Player.transform.position + Vector3.up) < 0.1f);
        Type("look 1 0", "wait 2");
        Assert.True(father.IsShooting);
        Assert.True(Part(father, "Beam").activeSelf);
    }

    [Fact]
    public void EmptiedShieldLosesAMemberWhoIsRespawnedLost() {
        StartLevel();
        var father = Member(FamilyMember.Father);
        Walk(0, 3);
        Type("press l", "wait 1", "press l", "wait 1");
        // Two presses of 10 take the 20-point shield Father gave to 0, so health stays at 100 and
        // the emptied shield is removed.
        Assert.Equal(100, Health.CurHealth);
        Assert.Empty(Health.shields);
        Assert.Equal(FamilyController.State.Taken, father.ActiveState);
        Assert.Empty(Player.activeFamily);
        Walk(0, 0);
        Type("wait 60");
        Assert.True(father.transform.position.y > 10);
        // By 60 frames the taken member is above y 10 and shrunk; by 460 frames he is back, Lost,
        // at full scale.
        Assert.True(father.transform.localScale.x < 1);
        Type("wait 400");
        Assert.Equal(FamilyController.State.Lost, father.ActiveState);
        Assert.Equal(Vector3.one, father.transform.localScale);
        var spawn = Singleton<GameManager>.Active.spawnPoints.Single(s => s.assignedTo == father);
        Assert.Equal(spawn.transform.position, father.transform.position);
        // The respawn point is not one reserved for another member.
        Assert.DoesNotContain(spawn.defaultMember, new[] { FamilyMember.Mother, FamilyMember.Sibling1, FamilyMember.Sibling2 });
    }

    [Fact]
    public void NoHealthShowsGameOverThenCredits() {
        StartLevel();
        LoseAllHealth();
        // Ten presses of 10 take the 100 health to 0.
        Assert.Equal(0, Health.CurHealth);
        Assert.Contains("GAME OVER", Program.Status());
        // Credits come after more than 290 frames and by 310.
        Type("wait 290");
        Assert.Equal("Level_1", Engine.Scene);
        Type("wait 20");
        Assert.Equal("Credits", Engine.Scene);
    }

    [Fact]
    public void WholeFamilyShowsVictoryThenCreditsThenTitle() {
        StartLevel();
        Walk(0, 3);
        Walk(0, -3);
        Walk(3, 0);
        Assert.DoesNotContain("VICTORY", Program.Status());
        // After Walk(3, 0), 90 frames of left stick is 90 / 15 = 6 units, ending near (-3, 0),
        // where the fourth member waits in the regen test.
        var log = Captured("move -1 0", "wait 90");
        Assert.Equal(4, Player.activeFamily.Count);
        Assert.Contains("plays victory", log);
        Assert.Contains("VICTORY", Program.Status());
        Type("wait 300");
        Assert.Equal("Credits", Engine.Scene);
        // Victory holds for 300 frames before the credits, which in turn last at least 300 frames
        // before going back to the title.
        Type("wait 330");
        Assert.Equal("Title Screen", Engine.Scene);
    }

    [Fact]
    public void NoStickInputGoesBackToTheTitle() {
        StartLevel();
        // StartLevel gives no stick input either, so the level stays up for 1700 frames and has
        // gone back to the title by 1840.
        Type("wait 1700");
        Assert.Equal("Level_1", Engine.Scene);
        Type("wait 140");
        Assert.Equal("Title Screen", Engine.Scene);
    }

    [Fact]
    public void CreditsGoBackToTheTitleOnA() {
        StartLevel();
        LoseAllHealth();
        // 310 frames matches the game-over test, where the credits have appeared by then.
        Type("wait 310");
        Assert.Equal("Credits", Engine.Scene);
        Type("wait 2", "press XB_A_BTN", "wait 40");
        Assert.Equal("Title Screen", Engine.Scene);
    }

    [Fact]
    public void DashNeedsFatherKnocksAlongTheMoveAndCoolsDown() {
        StartLevel();
        // Before Father is found, A does not dash.
        Type("move 1 0", "wait 5", "press XB_A_BTN", "wait 1");
        Assert.False(Player.InKnockBack);
        Walk(0, 3);
        Type("move 1 0", "wait 5", "move 0 0");
        var start = Player.transform.position;
        Type("press XB_A_BTN", "wait 1");
        Assert.True(Player.InKnockBack);
        Type("wait 25");
        Assert.False(Player.InKnockBack);
        // The dash ends within 26 frames and carries the player more than 3 units along the held x
        // direction.
        Assert.True(Player.transform.position.x - start.x > 3);
        Type("press XB_A_BTN", "wait 1");
        // A second press straight away is refused, but one 41 frames later dashes again.
        Assert.False(Player.InKnockBack);
        Type("wait 40", "press XB_A_BTN", "wait 1");
        Assert.True(Player.InKnockBack);
    }

    [Fact]
    public void MegaShootFiresFromPlayerAndFamilyWithTheLaserOff() {
        StartLevel();
        // Collects a member, so the volley below is the player's shot plus that member's, 2
        // projectiles.
        Walk(0, -3);
        var floater = Player.ProjFloater.GetComponent<SpriteRenderer>();
        var normal = floater.sprite;
        Look(Vector3.right);
        Type("press XB_B_BTN", "wait 2");
        Assert.Equal(2, Engine.All<Projectile>().Count());
        Assert.NotEqual(normal, floater.sprite);
        Assert.False(Part(Player, "Beam").activeSelf);
        // The stick pushed again on the frame the burst runs out fires nothing more.
        var mega = Player.GetComponent<MegaShootAbility>();
        Look(Vector3.zero);
        // 2 + 178 frames puts the next stick push about 180 frames after the press.
        Type("wait 178");
        Assert.True(mega.IsActive);
        Look(Vector3.right);
        Type("wait 1");
        Assert.False(mega.IsActive);
        Assert.Equal(normal, floater.sprite);
        Type("wait 1");
        Assert.True(Part(Player, "Beam").activeSelf);
        // A player without a floater still fires the whole volley.
        Program.Set(Player, "_projFloater", (RandomFloater)null);
        Type("wait 180");
        // Counted after the long wait, so the +2 below counts only the new volley.
        var shots = Engine.All<Projectile>().Count();
        Type("press XB_B_BTN", "wait 1");
        Assert.Equal(shots + 2, Engine.All<Projectile>().Count());
    }

    [Fact]
    public void BubbleShieldGrowsAtThePlayerTakesHitsAndShrinksAway() {
        StartLevel();
        Walk(10, 0);
        Type("press XB_X_BTN", "wait 1");
        var shield = Engine.All<BubbleShield>().Single();
        // The shield appears at the player's position on the frame of the press.
        Assert.Equal(Player.transform.position, shield.transform.position);
        Type("wait 30");
        Assert.Equal(BubbleShield.State.Grow, shield.ActiveState);
        Type("wait 60");
        // Still growing at 31 frames; by 91 frames it has taken hits below its 40 health; by 391
        // it is inactive.
        Assert.True(shield.GetComponent<Health>().CurHealth < 40);
        Type("wait 300");
        Assert.False(shield.gameObject.activeSelf);
    }

    [Fact]
    public void ShieldRegenFillsADamagedShield() {
        StartLevel();
        Walk(-3, 0);
        Type("press l", "wait 60");
        // One press of 10 leaves 10 of 20; precision 1 expects about 12 after 60 frames, then full
        // 20 after 300 more with no overshoot.
        Assert.Equal(12, Health.shields.Single().Cur, 1);
        Type("wait 300");
        Assert.Equal(20, Health.shields.Single().Cur);
    }

    [Fact]
    public void SlotShowsLockedUntilTheMemberAndTheCooldownColour() {
        StartLevel();
        var slot = Engine.All<UIAbilitySlot>().Single(s => s.ability is DashAbility);
        // The field name unavaliable is used as it stands; its object shows the slot locked until
        // Father joins.
        Assert.True(slot.unavaliable.activeSelf);
        Walk(0, 3);
        Assert.False(slot.unavaliable.activeSelf);
        Assert.Equal(slot.activeColor, slot.cooldownImage.color);
        Type("press XB_A_BTN", "wait 1");
        Assert.Equal(slot.cooldownColor, slot.cooldownImage.color);
        Type("wait 65");
        // The cooldown colour lasts from the dash press and has turned back by 66 frames.
        Assert.Equal(slot.activeColor, slot.cooldownImage.color);
    }

    [Fact]
    public void AgentWandersLocksOnShootsAndDies() {
        StartLevel();
        var agent = Find<AgentController>("Agent");
        Type("wait 60");
        Assert.NotEqual(new Vector3(0, 14), agent.transform.position);
        // Around Father, who would follow above the player and take the agent's shots.
        Walk(-3, 2);
        Walk(-3, 6);
        // At most 12 one-unit steps toward the agent, stopping once it is within 5 units.
        for (var i = 0; i < 12 && Vector3.Distance(agent.transform.position, Player.transform.position) > 5; i++) {
            var way = (agent.transform.position - Player.transform.position).normalized;
            Walk(Player.transform.position.x + way.x, Player.transform.position.y + way.y);
        }
        // Waits up to 480 frames for the agent's first hit on the player.
        for (var i = 0; i < 8 && Health.CurHealth == 100; i++) {
            Type("wait 60");
        }
        Assert.True(Health.CurHealth < 100);
        Assert.True(Vector3.Distance(agent.transform.position, Player.transform.position) < 3.5f);
        // agent != null uses Object's overloaded ==, so the loop stops once the agent is
        // destroyed; the health read below still goes through the held reference.
        for (var i = 0; i < 20 && agent != null; i++) {
            // Aims from ProjSpawnPosition rather than the player's centre, since shots start
            // there.
            Look(agent.transform.position - Player.ProjSpawnPosition);
            Type("wait 15");
        }
        Assert.Equal(0, agent.GetComponent<Health>().CurHealth);
        Assert.True(agent == null);
    }

    [Fact]
    public void AgentWalksToAFarWanderPointWithoutPausing() {
        StartLevel();
        // The field name wonderRange is used as it stands; Program.Set returns the component it
        // changed.
        var agent = Program.Set(Find<AgentController>("Agent"), "wonderRange", 400f);
        // The next pause picks the far point.
        WaitWhile(() => agent.IsWaiting, 120);
        WaitWhile(() => !agent.IsWaiting, 300);
        WaitWhile(() => agent.IsWaiting, 120);
        // With a 400 range, any pause in these 90 frames means the agent stopped short of the far
        // point.
        for (var i = 0; i < 90; i++) {
            Type("wait 1");
            Assert.False(agent.IsWaiting);
        }
    }

    [Fact]
    public void TurretFiresOnlyAtAPlayerInRange() {
        StartLevel();
        // 120 frames of idling at the start, out of range, produce no projectile.
        Type("wait 120");
        Assert.Empty(Engine.All<Projectile>());
        Walk(3, 3);
        Walk(11, 2);
        Type("wait 60");
        Assert.NotEmpty(Engine.All<Projectile>());
        Walk(3, 3);
        Type("wait 200");
        // After walking back out of range, 200 frames leave no projectile in flight.
        Assert.Empty(Engine.All<Projectile>());
    }

    [Fact]
    public void AmbusherChargesHurtsKnocksBackAndHides() {
        StartLevel();
        var ambusher = Find<PopupController>("Ambusher");
        Assert.True(Part(ambusher, "Hidden").activeSelf);
        Walk(-4, 2.5f);
        // Goes round by (-4, 2.5) to (-9, 1), then one more unit left (15 frames) wakes the
        // ambusher.
        Walk(-9, 1);
        Type("move -1 0", "wait 15", "move 0 0");
        Assert.True(Part(ambusher, "Active").activeSelf);
        Assert.True(ambusher.IsRunning);
        var start = Player.transform.position;
        Type("wait 60");
        // One charge takes health from 100 to 60 and knocks the player more than 2 units toward
        // +x.
        Assert.Equal(60, Health.CurHealth);
        Assert.True(Player.transform.position.x - start.x > 2);
        Assert.True(Part(ambusher, "Hidden").activeSelf);
        Assert.False(ambusher.IsRunning);
    }

    [Fact]
    public void FlashlightLightsAHiddenObject() {
        StartLevel();
        var crate = Find<SpriteRenderer>("Hidden Crate");
        Assert.False(crate.enabled);
        Walk(0, -7);
        // The crate's renderer turns on once the player stands at (0, -7).
        Assert.True(crate.enabled);
    }

    [Fact]
    public void DebugKeysAddAndRemoveShieldsAndDamage() {
        StartLevel();
        // p adds a shield and o removes one; l then deals 10, taking 100 to 90.
        Type("press p", "wait 1");
        Assert.Single(Health.shields);
        Type("press o", "wait 1", "press l", "wait 1");
        Assert.Empty(Health.shields);
        Assert.Equal(90, Health.CurHealth);
    }

    [Fact]
    public void FillBarSizesAndColoursTheBar() {
        Program.Boot();
        var bar = new GameObject("Bar");
        // Built inactive and switched on only after content, fill and layout are all assigned.
        bar.SetActive(false);
        var fill = bar.AddComponent<UIFillBar>();
        fill.content = bar.AddComponent<RectTransform>();
        fill.content.sizeDelta = new Vector2(200, 20);
        fill.fill = new GameObject("Fill").AddComponent<RectTransform>();
        var image = fill.fill.gameObject.AddComponent<Image>();
        fill.layout = bar.AddComponent<LayoutElement>();
        fill.layout.preferredWidth = 200;
        bar.SetActive(true);
        fill.SetFill(0.5f);
        // Half of the 200 by 20 content gives a 100 by 20 fill.
        Assert.Equal(new Vector2(100, 20), fill.fill.sizeDelta);
        fill.SetWidth(100, 0);
        Assert.Equal(100, fill.layout.preferredWidth);
        fill.SetWidth(200, 1);
        Type("wait 30");
        // With a duration of 1, 30 frames sit halfway from 100 to 200, at 150; 61 frames reach 200
        // and stop there.
        Assert.Equal(150, fill.layout.preferredWidth, 0);
        Type("wait 31");
        Assert.Equal(200, fill.layout.preferredWidth);
        // Widening the layout does not resize the fill, which stays at its last SetFill size.
        Assert.Equal(new Vector2(100, 20), fill.fill.sizeDelta);
        fill.SetFillColor(Color.red);
        Assert.Equal(Color.red, image.color);
    }

    [Fact]
    public void DamageFlowsThroughShieldsInOrderThenHealth() {
        StartLevel();
        Type("press p", "wait 1", "press p", "wait 1", "press p", "wait 1");
        Health.Damage(30);
        // 30 damage empties the first 20-point shield and takes 10 from the second; the third is
        // untouched.
        Assert.Equal(new[] { 0f, 10, 20 }, Health.shields.Select(s => s.Cur));
        Health.RegenShields(5);
        // The emptied first shield stays at 0 while the partly filled one gets all 5.
        Assert.Equal(new[] { 0f, 15, 20 }, Health.shields.Select(s => s.Cur));
        Type("press o", "wait 1");
        // Removing a shield drops the emptied first one, leaving 15 and 20.
        Assert.Equal(new[] { 15f, 20 }, Health.shields.Select(s => s.Cur));
        Health.Damage(40);
        // 40 damage: the shields absorb 15 + 20 = 35, and the last 5 takes health from 100 to 95.
        Assert.Equal(95, Health.CurHealth);
    }
}
