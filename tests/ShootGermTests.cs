/*
 * Plays the germ-shooting scene, in which a spray on the right hand damages monsters and bullets,
 * stages of monsters come from spawn points, and a boss jumps between waypoints and fires a
 * linkable ball. Tests start through Start, which seeds the random generator and aims the spray at
 * the floor so nothing is hit until a test aims. They advance frames with Frames or Until, kill
 * monsters through TakeDamage, and read private fields via ShootGermScene.Get. The config tables
 * are read from resources and checked down to their ToString text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HVRCORE;
using ShootGerm;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class ShootGermTests : GameTest
{
    ShootGermScene scene;

    ShootGermScene Start(Action<ShootGermScene> setup = null)
    {
        scene = Load<ShootGermScene>("ShootGerm");
        // The seed is set after loading, so stage draws and attack chances repeat from run to run.
        Random.InitState(3);
        // Setup runs before the first frame, so changed fields such as the boss's jump interval
        // apply from the start.
        setup?.Invoke(scene);
        // The spray points at the floor until a test aims it.
        scene.rig.rightHand.transform.localEulerAngles = new Vector3(90, 0, 0);
        Frames();
        return scene;
    }

    void Aim(Component target) { scene.rig.rightHand.transform.LookAt(target.transform); }

    static bool Until(Func<bool> done, int frames = 1200)
    {
        // Stops as soon as done is true; the final check reports whether it became true within the
        // frame limit.
        for (int i = 0; i < frames && !done(); i++) Frames();
        return done();
    }

    static MonsterProperty[] Monsters() { return Object.FindObjectsOfType<MonsterProperty>(); }

    /// <summary>
    /// Matches on exact position, since monsters are placed right on their spawn points.
    /// </summary>
    static MonsterProperty MonsterAt(Transform point) { return Monsters().First(m => m.transform.position == point.position); }

    static int Hp(Object o) { return ShootGermScene.Get<int>(o, "m_currentHp"); }

    /// <summary>Kills the monsters at once and runs until they are gone.</summary>
    static void Kill(params MonsterProperty[] monsters)
    {
        foreach (var m in monsters) m.TakeDamage(1000);
        // Waits up to two seconds for the death handling to destroy each monster.
        Assert.True(Until(() => monsters.All(m => !m), 120));
    }

    [Fact]
    public void TablesLoadFromResourcesAndListTheirRows()
    {
        var germ = MonsterPropertyConfig.GetDetail("1");
        Assert.Equal(("germ", 30, 10, 20, 2f, 0.5f, 1f, 2f), (germ.name, germ.Hp, germ.power, germ.bulletHp, germ.attackFrequence, germ.attackChance, germ.bubbleTime, germ.bulletSpeed));
        // An unknown id gives an empty detail: a blank name and 0 Hp.
        Assert.Equal("", MonsterPropertyConfig.GetDetail("x").name);
        Assert.Equal(0, MonsterPropertyConfig.GetDetail("x").Hp);
        Assert.Equal((100, 10, 0.5f), (PlayerPropertyConfig.GetDetail("1").Hp, PlayerPropertyConfig.GetDetail("1").power, PlayerPropertyConfig.GetDetail("1").attackFrequence));
        // A missing player row is the struct's default value.
        Assert.Equal(default(PlayerPropertyData.PlayerPropertyDetail), PlayerPropertyConfig.GetDetail("2"));
        Assert.Equal(3, MonsterSpawnConfig.GetStages());
        Assert.Equal("PositionID:[2]|MonsterID:[1]", MonsterSpawnConfig.GetDetail("2")[2].ToString());
        // Stage 4 does not exist, so null comes back.
        Assert.Null(MonsterSpawnConfig.GetDetail("4"));

        string Table(string path, Type type) { return SaveHelper.ReadData(Resources.Load<TextAsset>(path).text, type, false).ToString(); }
        // Each row begins with a newline; the expected text pins the exact ToString format.
        Assert.Equal("\nId:[1]|Name:[germ]|Type:[normal]|Hp:[30]|Power:[10]|BulletHp:[20]|AttackFrequence:[2]|AttackChance:[0.5]|BubbleTime:[1]|BulletSpeed:2]"
            + "\nId:[2]|Name:[virus]|Type:[strong]|Hp:[50]|Power:[15]|BulletHp:[30]|AttackFrequence:[3]|AttackChance:[0.7]|BubbleTime:[1.5]|BulletSpeed:1.5]",
            Table("MonsterPropertyConfig/monsterproperty", typeof(MonsterPropertyData)));
        Assert.Equal("\nId:[1]|Name:[player]|Hp:[100]|Power:[10]|AttackFrequence:[0.5]BulletSpeed:5]", Table("PlayerPropertyConfig/playerproperty", typeof(PlayerPropertyData)));
        Assert.Equal("\nKey:[1]|Number:[2]\nKey:[2]|Number:[3]\nKey:[3]|Number:[2]", Table("MonsterSpawnConfig/monsterspawn", typeof(MonsterSpawnData)));
        var words = new LTLocalizationData { LanguageType = "en", LanguageData = new Dictionary<string, string> { { "a", "A" }, { "b", "B" } } };
        Assert.Equal("LanguageType:en\nKey:[a]|Value:[A]\nKey:[b]|Value:[B]", words.ToString());
    }

    [Fact]
    public void SpawnerBringsTheStagesInTurnUntilTheyRunOutOrStop()
    {
        var s = Start();
        // A monster the boss spawned is no part of a stage.
        s.spawner.Spawn(s.boss.bossWaypoint[2], s.boss.monsterSpawnpoint[0].position);
        Frames();
        Kill(s.boss.bossWaypoint[2].GetComponentInChildren<MonsterProperty>());
        // Each tuple lists the monster id at each spawn point, with "-" for an empty one, for
        // stages 1 to 3.
        foreach (var (stage, ids) in new[] { (1, "1 1 -"), (2, "2 1 1"), (3, "- 2 2") })
        {
            Assert.Equal(stage, s.spawner.Stage);
            var monsters = s.spawner.spawnPoints.Select(p => Monsters().FirstOrDefault(m => m.transform.position == p.position)).ToArray();
            Assert.Equal(ids, string.Join(" ", monsters.Select(m => m ? m.id : "-")));
            Kill(monsters.Where(m => m).ToArray());
            Frames();
        }
        // Clearing the last stage leaves the stage at 3.
        Assert.Equal(3, s.spawner.Stage);
        // Every monster left belongs under a parent.
        Assert.DoesNotContain(Monsters(), m => !m.transform.parent);

        s = Start();
        // Once stopped, the spawner ignores the boss's request and the stage stays at 1.
        s.spawner.StopSpawn();
        Kill(Monsters());
        s.spawner.Spawn(s.boss.bossWaypoint[2], Vector3.zero);
        Frames();
        Assert.Equal(1, s.spawner.Stage);
        Assert.Empty(Monsters());
    }

    [Fact]
    public void MonsterFiresItsBulletFromTheAttackClipAtThePlayersHead()
    {
        var s = Start();
        Assert.True(Until(() => Object.FindObjectOfType<Bullet>()));
        var bullet = Object.FindObjectOfType<Bullet>();
        var shooter = Monsters().OrderBy(m => (m.transform.position - bullet.transform.position).sqrMagnitude).First();
        Assert.True(shooter.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("attack"));
        // The bullet takes the germ's table values: power 10, speed 2, bullet Hp 20.
        Assert.Equal((10, 2f, 20), (bullet.m_damage, bullet.m_speed, bullet.m_maxHp));
        Assert.True(Vector3.Angle(bullet.transform.forward, HVRLayoutCore.m_LeftCamObj.position - bullet.transform.position) < 0.1f);
        Assert.True(Until(() => !bullet, 300));
        // The bullet hits the player: 100 - 10 = 90.
        Assert.Equal(90, s.player.CurrentHp);
        Assert.True(shooter.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("idle"));

        // Disabled and enabled again, it goes on shooting.
        shooter.gameObject.SetActive(false);
        Frames();
        shooter.gameObject.SetActive(true);
        Assert.True(Until(() => shooter.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("attack")));
    }

    [Fact]
    public void SprayedMonsterBubblesLosesHpOncePerIntervalThenDiesAndTellsSpawnerAndBoss()
    {
        var s = Start();
        var m = MonsterAt(s.spawner.spawnPoints[1]);
        var reported = new List<string>();
        Engine.Reported += reported.Add;
        Aim(m);
        // The first spray hit takes the germ from 30 to 20 and bubbles it.
        Frames(3);
        Assert.Equal(20, Hp(m));
        Assert.True(m.isInBubble && m.GetComponent<MonsterController>().bubble.activeSelf);
        Assert.True(m.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("hitted"));
        Assert.True(s.sprayCursor.activeSelf);
        // The player's interval is 0.5 s, or 30 frames, so the second hit comes between frame 28
        // and frame 38.
        Frames(25);
        Assert.Equal(20, Hp(m));
        Frames(10);
        Assert.Equal(10, Hp(m));
        Assert.True(Until(() => m.IsDead, 40));
        Frames();
        Assert.False(m.GetComponent<MonsterController>().monsterMesh.activeSelf);
        Assert.Contains("play one shot monster1 dead on monster1(Clone)", reported);
        // The dead monster stays for about 90 frames before it is destroyed, and the boss counts
        // the kill.
        Frames(85);
        Assert.True(m);
        Frames(5);
        Assert.False(m);
        Assert.Equal(1, ShootGermScene.Get<int>(s.boss, "currentKill"));
        // Out of the spray the bubble ends bubbleTime after the last hit.
        var other = MonsterAt(s.spawner.spawnPoints[0]);
        // Five damage bubbles the monster for its one-second bubble time, so the bubble holds at
        // 55 frames and is gone by 65.
        other.TakeDamage(5);
        Frames(55);
        Assert.True(other.isInBubble);
        Frames(10);
        Assert.False(other.isInBubble);
        Assert.False(s.sprayCursor.activeSelf);
    }

    [Fact]
    public void SprayShootsDownABulletOneHitPerInterval()
    {
        var s = Start();
        var bullet = Object.Instantiate(s.spawner.monsterPrefabs[0].GetComponent<MonsterController>().bulletPrefab, new Vector3(0, 1, 3), Quaternion.identity).GetComponent<Bullet>();
        // With 20 Hp it takes two spray hits of 10, 30 frames apart.
        bullet.m_maxHp = 20;
        Aim(bullet);
        Frames(3);
        Assert.Equal(10, ShootGermScene.Get<int>(bullet, "m_currentHp"));
        Frames(25);
        Assert.True(bullet);
        Frames(10);
        Assert.False(bullet);
    }

    [Fact]
    public void PlayerAtZeroHpLosesOnceAndEverythingGoes()
    {
        var s = Start();
        // 85 damage leaves 15; the monsters' bullets must bring it to 0.
        s.player.TakeDamage(85);
        Assert.False(s.lose.activeSelf);
        Assert.True(Until(() => s.player.CurrentHp <= 0));
        Frames();
        Assert.True(s.lose.activeSelf);
        Assert.Empty(Monsters());
        Assert.Null(Object.FindObjectOfType<Bullet>());
        s.lose.SetActive(false);
        // A later hit must not show the lose panel again.
        s.player.TakeDamage(10);
        Assert.False(s.lose.activeSelf);
        // The boss still jumps, but the stopped spawner makes it no monsters.
        Frames(60 * 9);
        Assert.Empty(Monsters());
    }

    [Fact]
    public void BossJumpsToFreeWaypointsFacingThePlayerAndTheOneItLeavesHoldsTwoMonsters()
    {
        // A one-second jump interval makes each 90-frame step cover one jump.
        var s = Start(x => x.boss.tpDeltaTime = 1);
        var w = s.boss.bossWaypoint;
        Assert.Equal(w[0].position, s.boss.transform.position);
        var positions = new List<Vector3> { s.boss.transform.position };
        for (int jump = 0; jump < 3; jump++)
        {
            Frames(90);
            positions.Add(s.boss.transform.position);
        }
        // The first three positions differ; the last one repeats, because no waypoint is free.
        Assert.Equal(3, positions.Take(3).Distinct().Count());
        // Every waypoint is held or taken: the third jump finds none free.
        Assert.Equal(positions[2], positions[3]);
        foreach (var held in w.Where(p => p.position != positions[2]))
            Assert.Equal(s.boss.monsterSpawnpoint.Select(p => p.position).OrderBy(p => p.x), held.GetComponentsInChildren<MonsterProperty>().Select(m => m.transform.position).OrderBy(p => p.x));
        var toPlayer = s.player.transform.position - s.boss.transform.position;
        toPlayer.y = 0;
        // Only the horizontal direction to the player counts.
        Assert.True(Vector3.Angle(s.boss.transform.forward, toPlayer) < 0.1f);
    }

    static GestureManager FireBall(ShootGermScene s)
    {
        // Stage 1 has monsters only at spawn points 0 and 1, so these two kills reach the count
        // that fires the ball.
        Kill(MonsterAt(s.spawner.spawnPoints[0]), MonsterAt(s.spawner.spawnPoints[1]));
        Frames();
        Assert.NotNull(BulletManager.BossBullet);
        return BulletManager.BossBullet.GetComponentInChildren<GestureManager>();
    }

    [Fact]
    public void EveryShotNeedkillKillsFireTheBallWhichSlowsTheMonstersAndKillsMeanwhileDoNotCount()
    {
        var s = Start();
        Kill(MonsterAt(s.spawner.spawnPoints[0]));
        Assert.Equal(1, ShootGermScene.Get<int>(s.boss, "currentKill"));
        Assert.Null(BulletManager.BossBullet);
        Kill(MonsterAt(s.spawner.spawnPoints[1]));
        Frames(2);
        Assert.NotNull(BulletManager.BossBullet);
        // While the ball is out, time and monster animation run at half speed.
        Assert.Equal(0.5f, TimeManager.timeScale);
        Assert.All(Monsters(), m => Assert.Equal(0.5f, m.GetComponent<Animator>().speed));
        Kill(Monsters()[0]);
        // A kill while the ball is out leaves the kill count at 0.
        Assert.Equal(0, ShootGermScene.Get<int>(s.boss, "currentKill"));
    }

    [Fact]
    public void LinkingTheButtonsInOrderCostsTheBossOneHpAndExplodesTheBall()
    {
        var s = Start();
        var g = FireBall(s);
        var buttons = g.GetComponentsInChildren<BossBulletGestureButton>().OrderBy(b => b.index).ToArray();
        Aim(buttons[1]);
        // Aiming at the second button first does not advance the index.
        Frames(5);
        Assert.Equal(0, ShootGermScene.Get<int>(g, "currentIndex"));
        Assert.True(s.sprayCursor.activeSelf);
        foreach (var b in buttons)
        {
            Aim(b);
            Frames(5);
        }
        Assert.Equal(buttons.Select(b => b.transform.localPosition), g.line.points);
        // A monster bullet made now should be cleared by the explosion.
        var bullet = Object.Instantiate(s.spawner.monsterPrefabs[0].GetComponent<MonsterController>().bulletPrefab);
        Frames(50);
        // The boss drops from 2 Hp to 1 and normal time speed returns.
        Assert.Equal(1, Hp(s.boss));
        Assert.Equal(1f, TimeManager.timeScale);
        Assert.False(g);
        Assert.False(bullet);
        Assert.NotNull(GameObject.Find("ExplodeFx(Clone)"));
    }

    [Fact]
    public void AnUnlinkedBallHitsThePlayerAfterLinkTimeAndAFlyBallLeavesIt()
    {
        var s = Start();
        var g = FireBall(s);
        int hp = 0;
        // Records the player's Hp until the ball goes, so the loss can be measured.
        Assert.True(Until(() => { if (g) hp = s.player.CurrentHp; return !g; }, 320));
        Assert.Equal(hp - 20, s.player.CurrentHp);
        Assert.True(ShootGermScene.Get<float>(g, "timer") > g.LinkTime);
        Assert.Equal(1f, TimeManager.timeScale);
        var fly = Object.FindObjectOfType<FlyBall>();
        Assert.True(Vector3.Angle(fly.transform.forward, HVRLayoutCore.m_LeftCamObj.position - fly.transform.position) < 1f);
        // Missing the link leaves the boss at full Hp.
        Assert.Equal(2, Hp(s.boss));
    }

    [Fact]
    public void BossAtZeroHpClearsMonstersShowsTheKeyAndInTheLastGameUnlocksAndPlaysDead()
    {
        foreach (var last in new[] { true, false })
        {
            var s = Start();
            s.boss.isLastGame = last;
            // Two ball hits take the boss from 2 Hp to 0.
            s.boss.OnBulletDestroy();
            s.boss.OnBulletDestroy();
            Frames();
            Assert.True(s.key.activeSelf);
            Assert.Empty(Monsters());
            Assert.Equal(last ? 1 : 0, PlayerPrefs.GetInt(ShootGermScene.UnlockKey));
            // Only in the last game does the boss survive to play its dead animation; otherwise it
            // is gone at once.
            Assert.Equal(last, (bool)s.boss);
            if (last) Assert.True(s.boss.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("dead"));
            Frames(125);
            Assert.False(s.boss);
            Frames(60 * 5);
            Assert.Empty(Monsters());
            // The constructor resets the engine only once per test, so the loop resets it before
            // its second run.
            Engine.Reset();
            Scenes.RegisterAll();
        }
    }
}
