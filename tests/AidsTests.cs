/*
 * Tests a level game on the stub engine. Level loads a scene, sets its controller's ready flag,
 * and registers a Level-message listener that records each message id in messages, while the
 * constructor routes engine reports into reports. Tests then advance frames or seconds with Frames
 * and Engine.Run, and check GameController state, music, the rig's position, player health, texts
 * and cursor alpha. Listeners go through the static GameEventHandler, so the constructor first
 * clears any left from earlier tests.
 */
using System.Collections.Generic;
using System.Globalization;
using Aids;
using UnityEngine;
using Xunit;

public class AidsTests : GameTest
{
    /// <summary>
    /// Holds the `what` id of each Level message heard once Level has registered its listener, in
    /// the order sent.
    /// </summary>
    readonly List<int> messages = new List<int>();
    readonly List<string> reports = new List<string>();

    public AidsTests()
    {
        // Without this, listeners registered by an earlier test instance would still hear messages
        // and add to that test's lists.
        GameEventHandler.ClearAllListner();
        // Collects engine report lines such as "play hit at ..." and "load scene Aids2", which the
        // tests match exactly.
        Engine.Reported += reports.Add;
    }

    AidsScene Level(string name, bool ready = true)
    {
        var scene = Load<AidsScene>(name);
        // The flag is set before any frame runs, so the level's first frame sees it.
        scene.controller.ready = ready;
        // Registered after the load, so any message sent while loading is not recorded; returning
        // false lets later listeners on the Level list still run.
        GameEventHandler.RegisterListner((type, what, args) => { messages.Add(what); return false; }, MessageType.Level);
        return scene;
    }

    static AudioSource Music(AidsScene scene)
    {
        return scene.controller.GetComponent<AudioSource>();
    }

    [Fact]
    public void ReadyLevelStartsOnTheNextFrameCountsTimeAndHidesTheCursor()
    {
        var scene = Level("Aids");
        var cursor = scene.rig.cursor.GetComponent<CanvasGroup>();
        Assert.Equal(GameState.Stoped, GameController.state);
        // A ready level moves from Stoped to Started on its first frame, not during the load.
        Frames();
        Assert.Equal(GameState.Started, GameController.state);
        Assert.Equal(new[] { MsgLevel.Game_Started }, messages);
        Assert.True(Music(scene).clip.name == "play" && Music(scene).loop && Music(scene).isPlaying);
        Frames(60);
        // Sixty default frames make one second of counted game time, so the time reads 1 to two
        // decimals.
        Assert.Equal(1f, GameController.time, 2);
        Assert.Equal(0f, cursor.alpha);
    }

    [Fact]
    public void NotReadyLevelPlaysTheReadySoundAndNeitherFailsNorPasses()
    {
        // Straight on through all three enemies (4 damage of 3 hp) to the end of the last level.
        var scene = Level("Aids2", ready: false);
        Engine.Run(11);
        Assert.Equal(new[] { MsgLevel.Game_Ready }, messages);
        Assert.True(Music(scene).clip.name == "ready" && !Music(scene).loop);
        Assert.Equal(-1, scene.player.hp);
        // A level that is not ready never starts, so the state stays Stoped even though health has
        // fallen to -1.
        Assert.Equal(GameState.Stoped, GameController.state);
        Assert.Equal(1f, scene.rig.cursor.GetComponent<CanvasGroup>().alpha);
    }

    [Fact]
    public void RigRunsForwardSteersByHeadRollClampedAndCountsTriggers()
    {
        var scene = Level("Aids");
        var rig = scene.rig.root.transform;
        var head = scene.rig.head.transform;
        Engine.Run(3);
        // The rig moves 3 units a second, so z is 9 after 3 s and 12 after 4 s.
        Assert.Equal(9f, rig.position.z, 3);
        Assert.Equal("伤害:1", scene.damageText.text);

        // 30 degrees at g 0.08 steers 2.4 per second, at 30 frames a second as at 60.
        head.localEulerAngles = new Vector3(0, 0, -30);
        // At 2.4 per second, each half-second steers 1.2, whether it runs at 30 or 60 frames a
        // second, so together they make about 2.4.
        Engine.Run(0.5f, 1f / 30f);
        Engine.Run(0.5f);
        Assert.InRange(rig.position.x, 2.35f, 2.45f);
        Assert.Equal(12f, rig.position.z, 3);
        Engine.Run(1);
        // One more second would bring x to 4.8, but the steering is clamped at 3.
        Assert.Equal(3f, rig.position.x);

        head.localEulerAngles = new Vector3(0, 0, 30);
        Engine.Run(4);
        // Rolling the other way for 4 s would steer 9.6 from x 3 to -6.6, and the clamp stops it
        // at -3.
        Assert.Equal(-3f, rig.position.x);
        Assert.Equal("伤害:2", scene.damageText.text);
    }

    [Fact]
    public void EnemySwingsHitCostsHealthThenDiesAndZeroHealthFailsOnce()
    {
        var scene = Level("Aids");
        var swinging = GameObject.Find("Enemy2").transform;
        var enemy = GameObject.Find("Enemy1");
        Engine.Run(2);
        Assert.Equal(1f, swinging.position.x, 2);
        Engine.Run(1);
        Assert.Equal(-0.5f, swinging.position.x, 2);

        // The hit lands at z 8, which the rig reaches at about 2.7 s, so by 3 s one hit has cost 1
        // of the 3 hp.
        Assert.Equal(2, scene.player.hp);
        Assert.True(enemy.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Dead"));
        Assert.Equal(new Vector3(0, 0, 8), GameObject.Find("DeadEffect(Clone)").transform.position);
        Assert.Contains("play hit at (0.00, 0.00, 8.00)", reports);
        Engine.Run(2);
        // A Unity object converts to false once destroyed, so the dead enemy is still present at 5
        // s and gone by 6 s.
        Assert.True(enemy);
        Engine.Run(1);
        Assert.False(enemy);

        // Enemy2 (1) and Enemy3 (2) take the rest; the hit after the failure fails nothing more.
        Engine.Run(3);
        Assert.Equal(-1, scene.player.hp);
        // Failing sends Game_Stopped and then Game_Failed exactly once, even though hp goes on to
        // -1.
        Assert.Equal(new[] { MsgLevel.Game_Started, MsgLevel.Game_Stopped, MsgLevel.Game_Failed }, messages);
        Assert.True(Music(scene).clip.name == "failed" && !Music(scene).loop);
        Assert.Equal(1f, scene.rig.cursor.GetComponent<CanvasGroup>().alpha);
    }

    [Fact]
    public void BuffedPlayerKeepsHealthAndTheEnemyFliesOffAtOnce()
    {
        var scene = Level("Aids");
        scene.player.buff = true;
        var enemy = GameObject.Find("Enemy1");
        // With the buff, the enemy is gone by 2.5 s, while in the unbuffed test it still stands at
        // 5 s.
        Engine.Run(2.5f);
        Assert.False(enemy);
        Assert.Equal(3, scene.player.hp);
        Assert.NotNull(GameObject.Find("FlyEffect(Clone)"));
        Assert.Null(GameObject.Find("DeadEffect(Clone)"));
        Assert.Contains("play hitFly at (0.00, 0.00, 8.00)", reports);
    }

    [Fact]
    public void EndLoadsTheNextLevelOnceAndPassesTheLastOne()
    {
        var scene = Level("Aids");
        Frames();
        scene.rig.root.transform.position = new Vector3(0, 0, 29);
        // Two frames are enough for the end trigger to fire and the next scene to load.
        Frames(2);
        Assert.Equal("Aids2", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Single(reports, "load scene Aids2");
        // The second Game_Started comes from the newly loaded level.
        Assert.Equal(new[] { MsgLevel.Game_Started, MsgLevel.Game_Started }, messages);
        scene.rig.root.transform.position = new Vector3(0, 0, 29);
        Frames(2);
        Assert.Equal(new[] { MsgLevel.Game_Started, MsgLevel.Game_Started, MsgLevel.Game_Stopped, MsgLevel.Game_Passed }, messages);
        Assert.True(Music(scene).clip.name == "success" && Music(scene).loop);
        Assert.Equal(GameState.Stoped, GameController.state);
        // Passing the last level loads nothing, so there is still only one load report.
        Assert.Single(reports, "load scene Aids2");
    }

    [Fact]
    public void FpsShowsTheFramesOverEachUnscaledSecond()
    {
        var scene = Level("Aids");
        // Game time runs at half speed, but the count still reads 60, so frames are counted per
        // unscaled second.
        Time.timeScale = 0.5f;
        Engine.Run(3.5f);
        // Substring(5) skips the text's five-character prefix, and the invariant culture reads the
        // decimal point the same on any host.
        Assert.Equal(60f, float.Parse(scene.fpsText.text.Substring(5), CultureInfo.InvariantCulture), 2);
        Engine.Run(2.5f, 1f / 30f);
        Assert.Equal(30f, float.Parse(scene.fpsText.text.Substring(5), CultureInfo.InvariantCulture), 2);
    }

    [Fact]
    public void ListenerReturningTrueStopsOnlyItsOwnList()
    {
        var heard = new List<string>();
        GameEventHandler.OnMessage first = (t, w, a) => { heard.Add("first"); return true; };
        GameEventHandler.RegisterListner(first, MessageType.Level);
        GameEventHandler.RegisterListner((t, w, a) => { heard.Add("second"); return false; }, MessageType.Level);
        GameEventHandler.RegisterListner((t, w, a) => { heard.Add("all " + w); return false; }, MessageType.All);
        GameEventHandler.SendMessage(MessageType.Level, MsgLevel.Game_Ready);
        // The first listener returns true, so the second on the Level list is skipped while the
        // All list still runs; the asserts show Game_Ready sent as 5.
        Assert.Equal(new[] { "first", "all 5" }, heard);
        Assert.True(GameEventHandler.UnregisterListner(first, MessageType.Level));
        // Unregistering returns true only while the listener is present.
        Assert.False(GameEventHandler.UnregisterListner(first, MessageType.Level));
        GameEventHandler.SendMessage(MessageType.Level, MsgLevel.Game_Passed);
        // With the first listener gone, the second now runs, and Game_Passed arrives as 3.
        Assert.Equal(new[] { "first", "all 5", "second", "all 3" }, heard);
    }
}
