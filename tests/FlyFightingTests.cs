/*
 * Drives the fly-swatting game through whole scenes, one frame at a time, and checks its menus,
 * round clock, spawner, flies, guns, camera and frame counter. Each test loads the scene through
 * the engine, moves the right hand with LookAt and presses keys, then reads results from public
 * members, private fields via reflection, and the sound messages gathered in a shared list. The
 * constructor must run before any load, because it clears the static round state and seeds the
 * random generator.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using FlyFighting;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class FlyFightingTests : GameTest
{
    /// <summary>
    /// Each string the engine reports, such as which music or sound starts, is added here so tests
    /// can check what played.
    /// </summary>
    readonly List<string> played = new List<string>();
    FlyFightingScene scene;

    /// <summary>
    /// Resets the statics before every test so a test passes or fails the same way in any order.
    /// The fixed seed makes the spawner's random draws repeatable.
    /// </summary>
    public FlyFightingTests()
    {
        // The game keeps its round state, score and first-show flag in statics across scene loads.
        typeof(UIMain).GetField("firstShow", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
        // Starts every test in the stopped state, so the first Start click begins a fresh round.
        typeof(GameController).GetField("_gameState", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, GameController.GameState.Stoped);
        typeof(GameController).GetProperty("score").SetValue(null, 0);
        Engine.Reported += played.Add;
        Random.InitState(5);
    }

    void Load()
    {
        // Keeps the scene definition so tests can reach its rig, UI objects and prefabs.
        scene = Load<FlyFightingScene>("FlyFighting");
        Frames();
    }

    static void Key(KeyCode key)
    {
        // One frame with the key down and one after release, so the game sees both the down edge
        // and the up edge.
        Input.Press(key);
        Frames();
        Input.Release(key);
        Frames();
    }

    void Click(string button)
    {
        // The right-hand ray hits the named UI object, and E then acts as the action button on it.
        scene.rig.rightHand.transform.LookAt(GameObject.Find(button).transform);
        Key(KeyCode.E);
    }

    /// <summary>Frames with the right hand kept on the target.</summary>
    void Track(GameObject target, int frames)
    {
        for (int i = 0; i < frames; i++)
        {
            // A destroyed target tests false as a Unity object, so frames keep running without
            // re-aiming once it dies.
            if (target) scene.rig.rightHand.transform.LookAt(target.transform);
            Frames();
        }
    }

    GameObject Spawn(int kind, Vector3 at)
    {
        // The kind is an index into the scene's prefab array, not the fly's table id: index 1 has
        // id 2.
        return Object.Instantiate(scene.flies[kind], at, Quaternion.identity);
    }

    static FlyController[] Flies()
    {
        return Object.FindObjectsOfType<FlyController>();
    }

    static FlyPosition Position(string name)
    {
        return GameObject.Find(name).GetComponent<FlyPosition>();
    }

    static T Get<T>(object o, string field)
    {
        // Reads a non-public instance field; GetField returns null when the name is wrong, and
        // GetValue then throws.
        return (T)o.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
    }

    void StartRound()
    {
        GameController.StartGame();
        // Stops the spawner at once, so the only flies present are the ones the test spawns.
        ObjectSpawn.StopSpwan();
        Frames();
    }

    [Fact]
    public void RoundRunsFromHowToPlayThroughPauseToGameOver()
    {
        Load();
        var ui = scene.ui;
        // The low-pass filter muffles the audio while paused; the test checks it turns on and off
        // with the pause.
        var filter = GameObject.Find("GameController").GetComponent<AudioLowPassFilter>();
        Assert.True(ui.uiHowToPlay.activeSelf && !ui.uiMenu.activeSelf);
        Click("OK");
        Assert.True(ui.uiMenu.activeSelf && !ui.uiHowToPlay.activeSelf);
        // The menu key does nothing while stopped on the menu.
        Key(KeyCode.Q);
        Assert.Equal(GameController.GameState.Stoped, GameController.gameState);

        Click("Start");
        Assert.Equal(GameController.GameState.Started, GameController.gameState);
        Assert.Equal(0, GameController.score);
        Assert.Contains("play level music on GameController", played);
        // The pointer rays are off during play and come back on when paused.
        Assert.DoesNotContain(VRInputModule.rays, r => r.enabled);
        Assert.False(ui.uiMenu.activeSelf);
        Frames(60);
        // Sixty frames of 1/60 s take about one second off the clock, so it reads just under 29.
        Assert.InRange(GameController.currentTime, 28.9f, 29f);
        Assert.Equal("时间 00:28", scene.screen.timeText.text);
        Assert.Equal("分数：0", scene.screen.scoreText.text);

        Key(KeyCode.Q);
        Assert.Equal(GameController.GameState.Paused, GameController.gameState);
        Assert.True(Time.timeScale == 0 && filter.enabled && ui.uiGamePaused.activeSelf);
        Assert.All(VRInputModule.rays, r => Assert.True(r.enabled));
        float left = GameController.currentTime;
        Frames(30);
        // With timeScale 0, thirty paused frames leave the clock unchanged.
        Assert.Equal(left, GameController.currentTime);
        Key(KeyCode.Q);
        Assert.Equal(GameController.GameState.Started, GameController.gameState);
        Assert.False(Time.timeScale == 0 || filter.enabled || ui.uiGamePaused.activeSelf);

        // Pauses first, because the Stop button is on the pause menu.
        Key(KeyCode.Q);
        Click("Stop");
        Assert.Equal(GameController.GameState.Stoped, GameController.gameState);
        Assert.True(ui.uiMenu.activeSelf && !ui.uiGamePaused.activeSelf);
        Assert.Contains(played, s => s.StartsWith("play menu music"));
        // Stopping from the menu must not bring up the game-over panel, even seventy frames later.
        Frames(70);
        Assert.False(ui.uiGameOver.activeSelf);

        Click("Start");
        // Leaves about two seconds, which the 125 frames (about 2.08 s) run out; the clock then
        // holds at 0.
        GameController.AddTime(-28);
        Frames(125);
        Assert.Equal(GameController.GameState.Stoped, GameController.gameState);
        Assert.Equal(0, GameController.currentTime);
        Assert.Contains(played, s => s.StartsWith("play level complete"));
        Assert.Equal(1, PlayerPrefs.GetInt("FlyFighting.unlocked"));
        Assert.False(ui.uiGameOver.activeSelf);
        // The game-over panel appears only after a further second.
        Frames(60);
        Assert.True(ui.uiGameOver.activeSelf && !ui.uiMenu.activeSelf);
        Assert.Equal("Score: 0", ui.scoreText.text);
        Click("Return");
        Assert.True(ui.uiMenu.activeSelf && !ui.uiGameOver.activeSelf);

        // A reload goes straight to the menu, because the first-show flag is now cleared.
        SceneManager.LoadScene("FlyFighting");
        Frames();
        Assert.True(scene.ui.uiMenu.activeSelf && !scene.ui.uiHowToPlay.activeSelf);
        Click("Quit");
        Assert.Equal("GameCenter", SceneManager.GetActiveScene().name);
        Assert.Null(Object.FindObjectOfType<GameController>());
    }

    [Fact]
    public void SpawnerWalksTheTableHoldsWavesAndClearsOnStop()
    {
        Load();
        // Table id 3 is worth 50 points.
        Assert.Equal(50, ObjectManager.GetScore(3));
        Assert.Same(scene.flies[1].GetComponent<IdentifiedObject>(), ObjectManager.GetObject(2));
        // 400 weighted draws for group 2 should give id 1 about 300 times; the range allows for
        // chance.
        int first = Enumerable.Range(0, 400).Count(i => ObjectManager.GetRandomObject(2).id == 1);
        Assert.InRange(first, 260, 340);

        GameController.StartGame();
        // No wave by frame 55; three flies by frame 65, all of the first prefab with seed 5.
        Frames(55);
        Assert.Empty(Flies());
        Frames(10);
        var flies = Flies();
        Assert.Equal(3, flies.Length);
        Assert.All(flies, f => Assert.Equal("Fly1(Clone)", f.name));
        var safe = FlyPosition.positions.Where(p => p.type != FlyPosition.PositionType.Danger).ToArray();
        // Every spawned fly starts within 1.9 units of a position that is not of the Danger type.
        Assert.All(flies, f => Assert.Contains(safe, p => (f.transform.position - p.transform.position).magnitude < 1.9f));

        // More than three spawns alive hold the next row.
        var spawns = GameObject.Find("Spawns").transform;
        for (int i = 0; i < 3; i++) new GameObject("Blocker").transform.SetParent(spawns);
        // Eight seconds with three blockers in Spawns add no flies.
        Engine.Run(8);
        Assert.Equal(3, Flies().Length);
        foreach (Transform t in spawns) Object.Destroy(t.gameObject);
        Frames(3);
        // Once the blockers are gone the next row comes in within three frames, so two or three
        // flies are found.
        Assert.InRange(Flies().Length, 2, 3);

        // Stopping the round removes every fly.
        GameController.StopGame();
        Frames();
        Assert.Empty(Flies());

        // Ids listed without weights weigh 1 each.
        Object.Destroy(Object.FindObjectOfType<ObjectManager>());
        var table = new GameObject("Table");
        // An inactive object does not run Awake on added components, so the prefabs and the XML
        // are in place before the manager first reads them.
        table.SetActive(false);
        var manager = table.AddComponent<ObjectManager>();
        manager.objects = scene.flies.Select(f => f.GetComponent<IdentifiedObject>()).ToArray();
        manager.te = new TextAsset(System.Text.Encoding.UTF8.GetBytes("<Objects><Object id=\"1\"/><Object id=\"2\"/><RObject rid=\"1\" objects=\"1 2\"/></Objects>"));
        Frames();
        table.SetActive(true);
        // With equal weights each of the two ids should come up about 200 times in 400 draws.
        Assert.InRange(Enumerable.Range(0, 400).Count(i => ObjectManager.GetRandomObject(1).id == 1), 160, 240);
    }

    [Fact]
    public void FlyLandsFleesFromHitsAndDiesForItsScore()
    {
        Load();
        Assert.Contains(Position("Land1"), Position("Air1")._connections);
        var fly = Spawn(1, new Vector3(1.4f, 1.2f, 5));
        var fc = fly.GetComponent<FlyController>();
        // One second is enough for a fly spawned near Air1 to land on Land1.
        Engine.Run(1);
        Assert.True((fly.transform.position - Position("Land1").transform.position).magnitude < 0.01f);
        Assert.InRange(Get<float>(fc, "mIdleTime"), 1, 5);

        var hitter = new GameObject("Hitter");
        hitter.transform.position = fly.transform.position + Vector3.left;
        // A 6-point hit leaves 6 health, so this fly started with 12; it also raises the danger to
        // 0.1 and sends the fly to Air2.
        fc.OnHit(hitter, 6);
        Assert.Equal(6, Get<int>(fc, "_health"));
        Assert.Equal(0.1f, fc.mDanger, 3);
        Assert.Same(Position("Air2"), Get<FlyPosition>(fc, "mCurrentPosition"));
        // An Escape hit only scares the fly: health stays at 6 and the escape sound plays.
        fc.OnHit(hitter, 6, DamageType.Escape);
        Assert.Equal(6, Get<int>(fc, "_health"));
        Assert.Contains(played, s => s.StartsWith("play fly escape"));

        int score = GameController.score;
        // An electric shock kills the fly, adds its 20 points and leaves a shock effect.
        fc.OnHit(hitter, 6, DamageType.ElectricShock);
        Frames();
        Assert.False(fly);
        Assert.Equal(score + 20, GameController.score);
        Assert.NotNull(GameObject.Find("ShockEfx(Clone)"));
        Assert.Contains(played, s => s.StartsWith("play fly dead"));

        // A fly spawned by the lamp shows its fright effect, shakes the lamp and moves to a
        // position linked to Land2.
        var scared = Spawn(0, new Vector3(-1.5f, 1, 5)).GetComponent<FlyController>();
        Frames(2);
        Assert.True(scared.frightenEfx.isPlaying);
        Assert.True(scene.lamp.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Shake"));
        Assert.Contains(Get<FlyPosition>(scared, "mCurrentPosition"), Position("Land2")._connections);
    }

    [Fact]
    public void ElectricGunHitsUpToMaxHitCountAndAfreshAfterLeaving()
    {
        Load();
        StartRound();
        Assert.True(scene.eleGun.activeSelf && !scene.bubbleGun.activeSelf);
        var fly = Spawn(2, new Vector3(0.2f, 1.5f, 4));
        var fc = fly.GetComponent<FlyController>();
        // The beam collider is on only while E is held; effects[0] is the spark that plays with
        // it.
        var beam = scene.eleGun.GetComponentInChildren<BoxCollider>();
        var spark = scene.eleGun.GetComponent<EleGunController>().effects[0];
        Frames();
        Assert.False(beam.enabled);

        Input.Press(KeyCode.E);
        Track(fly, 120);
        Assert.True(beam.enabled && spark.isPlaying);
        // Over two seconds of holding, only three hits of 6 land on the 24-health fly, leaving 6.
        Assert.Equal(24 - 3 * 6, Get<int>(fc, "_health"));
        Input.Release(KeyCode.E);
        Track(fly, 2);
        // Two frames after release both the beam and the spark are off.
        Assert.False(beam.enabled || spark.isPlaying);
        Input.Press(KeyCode.E);
        // Pressing again allows a new hit, which takes the last 6 health within three frames.
        Track(fly, 3);
        Assert.False(fly);
        Assert.NotNull(GameObject.Find("ShockEfx(Clone)"));
    }

    [Fact]
    public void ScoreUnlocksTheBubbleGunAndSpendsTimeGainsOnceInOrder()
    {
        Load();
        StartRound();
        float left = GameController.currentTime;
        // 24 damage is the whole health of this kind, so it dies at once.
        Spawn(2, new Vector3(2.5f, 2.5f, 6)).GetComponent<FlyController>().OnHit(scene.rig.rightHand, 24);
        Frames(3);
        // The 50-point kill also adds ten seconds, shows the toast, and swaps the electric gun for
        // the bubble gun.
        Assert.Equal(50, GameController.score);
        Assert.InRange(GameController.currentTime, left + 9.9f, left + 10);
        Assert.Equal("Time +10s", GameObject.Find("TimeUpToast(Clone)").GetComponentInChildren<Text>().text);
        Assert.Contains("play time up on WeaponManager", played);
        Assert.Contains("play upgrade on WeaponManager", played);
        Assert.True(scene.bubbleGun.activeSelf && !scene.eleGun.activeSelf);
        Assert.Null(GameObject.Find("Bomb(Clone)"));

        var target = Spawn(0, new Vector3(0.2f, 1.3f, 4.7f));
        Input.Press(KeyCode.E);
        // The bubble gun kills the 10-point fly without a shock effect and leaves a bomb and four
        // trigger senders.
        Track(target, 60);
        Assert.False(target);
        Assert.Null(GameObject.Find("ShockEfx(Clone)"));
        Assert.Equal(60, GameController.score);
        Assert.Equal(4, Object.FindObjectsOfType<TriggerSender>().Length);
        Assert.NotNull(GameObject.Find("Bomb(Clone)"));
        // The time gain was used once, so none remains queued.
        Assert.Empty(scene.weapons.timeGains);
        Input.Release(KeyCode.E);
        // All trigger senders are gone 3.2 seconds later.
        Engine.Run(3.2f);
        Assert.Empty(Object.FindObjectsOfType<TriggerSender>());

        GameController.StopGame();
        Frames();
        // Stopping the round hides both guns.
        Assert.False(scene.bubbleGun.activeSelf || scene.eleGun.activeSelf);
    }

    [Fact]
    public void MouseTurnsTheVRCameraAndEscapeOrMenuLeaves()
    {
        var head = Load<VRScene>("VR").rig.head.transform;
        Frames();
        // Mouse Y of 2 tilts the head up; Mouse X of 3 turns it 3 degrees in one frame.
        Input.SetAxis("Mouse Y", 2);
        Input.SetAxis("Mouse X", 3);
        Frames();
        Assert.True(head.forward.y > 0);
        Assert.Equal(3, head.localEulerAngles.y, 3);
        // Escape leaves the VR scene for GameCenter, and so does the menu key after a reload.
        Key(KeyCode.Escape);
        Assert.Equal("GameCenter", SceneManager.GetActiveScene().name);
        Load<VRScene>("VR");
        Frames();
        Key(KeyCode.Q);
        Assert.Equal("GameCenter", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void FpsCountsFramesOverEachUnscaledSecond()
    {
        Load();
        Time.timeScale = 0;
        // At timeScale 0 scaled time stops, yet sixty ticks of 1/30 s make two unscaled seconds,
        // at 30 frames each.
        for (int i = 0; i < 60; i++) Engine.Tick(1f / 30f);
        Assert.StartsWith("Fps: ", scene.fps.text);
        // Substring(5) skips the five-character prefix "Fps: ".
        Assert.Equal(30f, float.Parse(scene.fps.text.Substring(5)), 2);
    }
}
