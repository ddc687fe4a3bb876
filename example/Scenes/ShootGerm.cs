// The host's part: the `ShootGerm` scene: monster waves from the spawn table, the player's spray on
// the right hand, the boss that jumps between waypoints and fires its gesture ball, and the rig.
using System.Linq;
using System.Reflection;
using HVRCORE;
using ShootGerm;
using UnityEngine;

/// <summary>
/// Builds the ShootGerm scene: the rig and player, the spray, the monster and boss prefabs, the
/// spawner and boss with their points, and the key. It also writes a status line from their private
/// fields and holds the script that plays the level.
/// </summary>
public class ShootGermScene : SceneDef
{
    /// <summary>
    /// UnlockLevel writes to this PlayerPrefs key, and Status reads it back.
    /// </summary>
    public const string UnlockKey = "ShootGermUnlock";
    public Rig rig;
    public PlayerProperty player;
    public MonsterSpawner spawner;
    public BossController boss;
    /// <summary>
    /// These objects are kept so that Status can report whether they are active.
    /// </summary>
    public GameObject lose, key, spray, sprayCursor;

    public override void Build(string name)
    {
        // Seeded, so that a script plays the same way each run.
        Random.InitState(6);
        rig = Rig.Build(Vector3.zero);
        // The VR kit's render rig on the head: its left eye is the player, with the collider that
        // the monsters' bullets hit.
        var hvr = Scenes.Make("HVR", rig.head.transform, Vector3.zero, typeof(HVRRenderMgrCore));
        var center = Scenes.Make("Camera Center", hvr.transform);
        // The head carries the player's Camera, PlayerProperty and PlayerController, and the boss
        // aims at its transform.
        var head = Scenes.Make("Player", center.transform, Vector3.zero, typeof(Camera), typeof(PlayerProperty), typeof(PlayerController));
        head.AddComponent<BoxCollider>().size = Vector3.one * 0.3f;
        Scenes.Make("RightEye", center.transform, Vector3.zero, typeof(Camera));
        player = head.GetComponent<PlayerProperty>();

        // The spray hangs under the right hand, so the script's "aim RightHand ..." lines point it
        // at a target.
        spray = Scenes.Make("playerBullet", rig.rightHand.transform);
        var area = spray.AddComponent<PlayerBulletArea>();
        area.controller = head.GetComponent<PlayerController>();
        var box = spray.AddComponent<BoxCollider>();
        box.isTrigger = true;
        // Center z 4.1 with depth 8 makes the trigger run from 0.1 to 8.1 along the hand's
        // forward, 0.6 wide. The spawn points at z 5 and 6 fall inside it.
        box.center = new Vector3(0, 0, 4.1f);
        box.size = new Vector3(0.6f, 0.6f, 8);
        area.cursor = sprayCursor = Scenes.Make("SprayCursor");

        lose = Scenes.Make("LoseScreen");
        Scenes.Make("GameManager").AddComponent<GameManager>().LoseGameObject = lose;
        Scenes.Make("UnlockLevel").AddComponent<UnlockLevel>().key = UnlockKey;

        // The bullet prefab must exist before the Monster calls below, because each monster's
        // controller takes it as bulletPrefab.
        var bullet = Scenes.Make("Bullet");
        var bulletBox = bullet.AddComponent<BoxCollider>();
        bulletBox.isTrigger = true;
        bulletBox.size = Vector3.one * 0.2f;
        bullet.AddComponent<Bullet>();
        Engine.Prefab(bullet);
        spawner = Scenes.Make("MonsterSpawner").AddComponent<MonsterSpawner>();
        // The ids "1" and "2" are what MonsterSpawner.GetPrefab matches against the table's
        // monsterID.
        spawner.monsterPrefabs = new[] { Monster("monster1", "1", bullet), Monster("monster2", "2", bullet) };
        // The spawn table's positionID indexes this array, so SpawnPoint0, SpawnPoint1 and
        // SpawnPoint2 are positions 0 to 2.
        spawner.spawnPoints = Points("SpawnPoint", new Vector3(-2, 1.5f, 5), new Vector3(0, 2.5f, 6), new Vector3(2, 1.5f, 5));

        // The key starts hidden and goes to the boss as keyPreb; Status reports whether it has
        // become active.
        key = Scenes.Make("Key", null, new Vector3(0, 1, 2));
        key.SetActive(false);
        // The boss has three layered animators: the root jumps and dies, the model attacks and
        // flinches, and the Emo child plays its faces.
        var bossGo = Scenes.Make("Boss", null, Vector3.zero, typeof(AudioSource));
        bossGo.AddComponent<Animator>().runtimeAnimatorController = Controller("idle", "tp", "dead");
        var model = Scenes.Make("Guaiwu_Boss", bossGo.transform);
        model.AddComponent<Animator>().runtimeAnimatorController = Controller("idle", "attack", "attacked");
        Scenes.Make("Emo", model.transform).AddComponent<Animator>().runtimeAnimatorController = Controller("idle", "tauntEmo", "angryEmo", "hittedEmo");
        boss = bossGo.AddComponent<BossController>();
        boss.player = head.transform;
        boss.bulletPrefab = Ball();
        boss.bulletShootPos = Scenes.Make("BossShootPos", bossGo.transform, new Vector3(0, 0.5f, 1)).transform;
        // With two kills needed per ball and 2 hp, the script's two linked balls kill the boss.
        boss.maxHp = 2;
        boss.ShotNeedkill = 2;
        boss.tpDeltaTime = 4;
        boss.bossWaypoint = Points("BossWaypoint", new Vector3(-3, 2, 9), new Vector3(0, 2, 10), new Vector3(3, 2, 9));
        boss.monsterSpawnpoint = Points("BossSpawnPoint", new Vector3(-1.5f, 1.2f, 4), new Vector3(1.5f, 1.2f, 4));
        boss.keyPreb = key;
        boss.isLastGame = true;
        // The clips sit in non-public fields, so reflection sets them, e.g. "boss shootClip" into
        // shootClip.
        foreach (var clip in new[] { "shootClip", "deadClip", "spawnClip", "EscapeClip" }) Set(boss, clip, Scenes.Clip("boss " + clip));
    }

    /// <summary>
    /// Builds one monster prefab with its shoot point 0.7 ahead, bubble, mesh, clips and animators.
    /// The attack state calls ShootEvent at 0.5, and the DeadFx child's animator goes to
    /// MonsterAnimator.
    /// </summary>
    static GameObject Monster(string name, string id, GameObject bullet)
    {
        var m = Scenes.Make(name, null, Vector3.zero, typeof(AudioSource), typeof(BoxCollider));
        m.AddComponent<MonsterProperty>().id = id;
        var c = m.AddComponent<MonsterController>();
        c.bulletPrefab = bullet;
        c.bulletShootPos = Scenes.Make("ShootPos", m.transform, new Vector3(0, 0, 0.7f)).transform;
        c.bubble = Scenes.Make("Bubble", m.transform);
        c.monsterMesh = Scenes.Make("Mesh", m.transform);
        Set(c, "shootClip", Scenes.Clip(name + " shoot"));
        Set(c, "deadClip", Scenes.Clip(name + " dead"));
        var ctrl = Controller("idle", "hitted", "attack", "dead").Event("attack", 0.5f, "ShootEvent");
        m.AddComponent<Animator>().runtimeAnimatorController = ctrl;
        var dead = Scenes.Make("DeadFx", m.transform).AddComponent<Animator>();
        dead.runtimeAnimatorController = Controller("idle", "dead");
        m.AddComponent<MonsterAnimator>().deadAnimator = dead;
        return Engine.Prefab(m);
    }

    /// <summary>The boss ball: three gesture buttons (one left, the middle, one right) under its
    /// GestureManager, with the fly ball and explosion prefabs.</summary>
    static GameObject Ball()
    {
        var ball = Scenes.Make("BossBall");
        // Each ball carries 20 damage in m_damage.
        ball.AddComponent<BossBullet>().m_damage = 20;
        var gm = Scenes.Make("GestureManager", ball.transform, Vector3.zero, typeof(LineRenderer));
        var g = gm.AddComponent<GestureManager>();
        // MaxIndex 3 matches the three buttons, indexed 1 to 3, below. Status shows progress as
        // currentIndex/MaxIndex.
        g.MaxIndex = 3;
        g.line = gm.GetComponent<LineRenderer>();
        g.leftBtns = new[] { GestureButton("BallLeft", gm, new Vector3(-0.6f, 0, 0), 1) };
        g.middleBtn = GestureButton("BallMiddle", gm, new Vector3(0, 0.4f, 0), 2);
        g.rightBtns = new[] { GestureButton("BallRight", gm, new Vector3(0.6f, 0, 0), 3) };
        g.flyBall = Engine.Prefab(Scenes.Make("FlyBall", null, Vector3.zero, typeof(FlyBall)));
        g.explodeFx = Engine.Prefab(Scenes.Make("ExplodeFx"));
        return Engine.Prefab(ball);
    }

    /// <summary>
    /// Makes one button under the GestureManager at an offset, with a 0.3 collider. The script aims
    /// at the buttons in index order 1, 2, 3.
    /// </summary>
    static GameObject GestureButton(string name, GameObject parent, Vector3 position, int index)
    {
        var b = Scenes.Make(name, parent.transform, position);
        b.AddComponent<BoxCollider>().size = Vector3.one * 0.3f;
        b.AddComponent<BossBulletGestureButton>().index = index;
        return b;
    }

    static Transform[] Points(string name, params Vector3[] positions)
    {
        // Each position becomes an object named with its index; for example Points("SpawnPoint",
        // a, b, c) gives SpawnPoint0, SpawnPoint1 and SpawnPoint2, and the array order follows.
        return positions.Select((p, i) => Scenes.Make(name + i, null, p).transform).ToArray();
    }

    /// <summary>The first state loops; each other state plays once on the trigger of its name and
    /// goes back to the first, but "dead" stays.</summary>
    static RuntimeAnimatorController Controller(params string[] states)
    {
        // Needs at least one state; states[0] also gets a trigger of its own name. For ("idle",
        // "tp", "dead"): idle loops, the tp trigger plays tp once and returns to idle, and the
        // dead trigger plays dead and stays.
        var c = new RuntimeAnimatorController().State(states[0], 1, true).OnTrigger(states[0], states[0]);
        foreach (var s in states.Skip(1)) c.State(s, 1, false, s == "dead" ? null : states[0]).OnTrigger(s, s);
        return c;
    }

    /// <summary>A private field: the [SerializeField] ones the scene file sets, and the figures the
    /// status line shows.</summary>
    public static T Get<T>(object o, string field)
    {
        // Looks up only non-public instance fields on o's runtime type; private fields of a base
        // class are not found, and then GetValue is called on a null FieldInfo.
        return (T)o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
    }

    /// <summary>
    /// Uses the same lookup as Get, but writes the value.
    /// </summary>
    static void Set(object o, string field, object value)
    {
        o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(o, value);
    }

    public override string Status()
    {
        // Unity's bool test treats a destroyed ball as absent, so ball becomes null once the boss
        // bullet is gone.
        var ball = BulletManager.BossBullet ? BulletManager.BossBullet.GetComponentInChildren<GestureManager>() : null;
        // The suffix is " (gone)" once the boss is destroyed, " (dead)" while its root animator is
        // in the dead state, and empty otherwise.
        var bossState = !boss ? " (gone)" : boss.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("dead") ? " (dead)" : "";
        // Counts every living MonsterProperty, the boss's spawns included, and lists their hp,
        // e.g. "2 [3 5 bubble]".
        var monsters = Object.FindObjectsOfType<MonsterProperty>().Where(m => !m.IsDead).ToArray();
        return string.Format("scene ShootGerm | player hp {0} | monsters {1} | stage {2} | boss hp {3}{4} | kills {5}/{6} | ball {7} | fly ball {8} | anim speed {9} | cursor {10} | lose {11} | key {12} | unlocked {13}",
            player.CurrentHp, monsters.Length + " [" + string.Join(" ", monsters.Select(m => Get<int>(m, "m_currentHp") + (m.isInBubble ? " bubble" : ""))) + "]", spawner.Stage,
            Get<int>(boss, "m_currentHp"), bossState, Get<int>(boss, "currentKill"), boss.ShotNeedkill,
            ball ? Get<int>(ball, "currentIndex") + "/" + ball.MaxIndex + " at " + Get<float>(ball, "timer").ToString("0.0") + "s" : "none",
            Object.FindObjectsOfType<FlyBall>().Length, TimeManager.timeScale, sprayCursor.activeSelf, lose.activeSelf, key.activeSelf,
            PlayerPrefs.GetInt(UnlockKey));
    }

    /// <summary>
    /// The aim targets are names that Points and GestureButton make, so renaming those objects
    /// breaks the script.
    /// </summary>
    public override string Script
    {
        get
        {
            return @"# stage 1: spray the two monsters; two kills make the boss fire its ball
aim RightHand SpawnPoint0
wait 3
aim RightHand SpawnPoint1
wait 3
# link the ball's buttons in order with the spray's line: the boss loses one hp
aim RightHand BallLeft
wait 0.3
aim RightHand BallMiddle
wait 0.3
aim RightHand BallRight
wait 1.5
# stage 2: two more kills, a second ball, linked: the boss dies, the key shows, the level unlocks
aim RightHand SpawnPoint0
wait 3
aim RightHand BallLeft
wait 0.3
aim RightHand BallMiddle
wait 0.3
aim RightHand BallRight
wait 2.5";
        }
    }
}
