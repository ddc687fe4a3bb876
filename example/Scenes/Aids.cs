// The host's part: the Aids runner levels `Aids` and `Aids2`, one builder. The rig runs along +z
// past three enemies to the end trigger; `Aids` goes on to `Aids2`, `Aids2` ends the run.
// Environment knobs, as an inspector would set them: AIDS_READY=0 builds the level not ready,
// AIDS_BUFF=1 turns the player's buff on.
using System;
using System.Linq;
using Aids;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One builder serves both levels: Names maps both keys of Scenes.All to this one instance, and
/// Build reads its name argument to pick the next level.
/// </summary>
public class AidsScene : SceneDef
{
    /// <summary>
    /// These fields hold the objects of the most recent Build, so Status reads the level built
    /// last.
    /// </summary>
    public Rig rig;
    public GameController controller;
    public Player player;
    public CameraController steering;
    public Text damageText, fpsText;

    /// <summary>
    /// Without this override the name would be "Aids" alone ("AidsScene" less "Scene").
    /// </summary>
    public override string[] Names { get { return new[] { "Aids", "Aids2" }; } }

    /// <summary>Prints each message of the game's bus, as its name in MsgLevel.</summary>
    static readonly GameEventHandler.OnMessage Print = (type, what, args) =>
    {
        // Finds the MsgLevel field whose value equals the message number; when none matches, the
        // number itself is printed.
        var name = typeof(MsgLevel).GetFields().FirstOrDefault(f => (int)f.GetValue(null) == what);
        Console.WriteLine("[" + type + "] " + (name != null ? name.Name : what.ToString()));
        return false;
    };

    public override void Build(string name)
    {
        // Removed before it is added, so building Aids2 after Aids leaves Print registered once
        // rather than once per build.
        GameEventHandler.UnregisterListner(Print, MessageType.All);
        GameEventHandler.RegisterListner(Print, MessageType.All);

        controller = Scenes.Make("GameController", null, Vector3.zero, typeof(AudioSource)).AddComponent<GameController>();
        controller.playSound = Scenes.Clip("play");
        controller.readySound = Scenes.Clip("ready");
        controller.successSound = Scenes.Clip("success");
        controller.failedSound = Scenes.Clip("failed");
        // Only the exact value "0" turns ready off; an unset variable or any other value leaves it
        // on.
        controller.ready = Environment.GetEnvironmentVariable("AIDS_READY") != "0";

        var ui = Scenes.Make("UI", null, Vector3.zero, typeof(UILoadScene));
        damageText = Scenes.Make("DamageText", ui.transform).AddComponent<Text>();
        // The Text is read back from the Fps object so that Status can print its text.
        fpsText = Scenes.Make("FpsText", ui.transform).AddComponent<Fps>().GetComponent<Text>();

        rig = Rig.Build(Vector3.zero);
        rig.cursor.AddComponent<CursorHider>();
        player = rig.root.AddComponent<Player>();
        // Three hit points; by the built-in script's comment, Enemy1 takes the player from 3 to 2.
        player.hp = 3;
        player.buff = Environment.GetEnvironmentVariable("AIDS_BUFF") == "1";
        // A 1 × 2 × 1 trigger centred 1 m up spans the rig from its feet to 2 m.
        var body = rig.root.AddComponent<BoxCollider>();
        body.isTrigger = true;
        body.center = new Vector3(0, 1, 0);
        body.size = new Vector3(1, 2, 1);
        steering = rig.root.AddComponent<CameraController>();
        steering.left = -3;
        steering.right = 3;
        steering.speed = 3;
        steering.g = 0.08f;
        steering.damageText = damageText;

        var follower = Scenes.Make("FollowCamera", null, new Vector3(0, 3, -5), typeof(Camera)).AddComponent<CameraFollower>();
        // The camera follows both the rig root's position and its rotation, and its offset equals
        // its starting position, so it starts in place.
        follower.target = follower.targetRootRotation = rig.root.transform;
        follower.offset = new Vector3(0, 3, -5);

        // Prefab templates for the enemies' death effects; all three enemies share both.
        var dead = Engine.Prefab(Scenes.Make("DeadEffect", null, Vector3.zero, typeof(ParticleSystem)));
        var fly = Engine.Prefab(Scenes.Make("FlyEffect", null, Vector3.zero, typeof(ParticleSystem)));
        // A single controller is shared by all enemies: a looping Idle state, and Dead when the
        // "Dead" trigger fires.
        var animator = new RuntimeAnimatorController().State("Idle", 1, true).State("Dead", 1).OnTrigger("Dead", "Dead");
        Enemy("Enemy1", new Vector3(0, 0, 8), 1, null, dead, fly, animator);
        // Only Enemy2 gets a curve, rising from 0 at time 0 to 3 at time 2, so it is the only
        // enemy that moves.
        Enemy("Enemy2", new Vector3(-2, 0, 16), 1, new AnimationCurve(new Keyframe(0, 0), new Keyframe(2, 3)), dead, fly, animator);
        // Enemy3 deals 2 damage, twice as much as the other two.
        Enemy("Enemy3", new Vector3(0, 0, 24), 2, null, dead, fly, animator);

        var end = Scenes.Make("End", null, new Vector3(0, 0, 30), typeof(BoxCollider));
        end.GetComponent<BoxCollider>().isTrigger = true;
        end.GetComponent<BoxCollider>().size = new Vector3(10, 4, 1);
        // The end trigger is 10 m wide at z = 30; from Aids it leads to Aids2, while Aids2 gets no
        // next level.
        end.AddComponent<EndPosition>().nextLevel = name == "Aids" ? "Aids2" : "";
    }

    /// <summary>An enemy that moves by the curve when one is given, with its hit trigger as a child.</summary>
    static void Enemy(string name, Vector3 position, int damage, AnimationCurve curve, GameObject dead, GameObject fly, RuntimeAnimatorController animator)
    {
        // The Animator is added with the object so that its controller can be assigned at once.
        var go = Scenes.Make(name, null, position, typeof(Animator));
        go.GetComponent<Animator>().runtimeAnimatorController = animator;
        var enemy = go.AddComponent<Anemy>();
        enemy.damage = damage;
        // The move flag follows whether a curve was given; an empty curve is passed otherwise, so
        // moveCurve is never null.
        enemy.move = curve != null;
        enemy.moveCurve = curve ?? new AnimationCurve();
        enemy.deadEffectPrefab = dead;
        enemy.deadFlyEffectPrefab = fly;
        enemy.hitSound = Scenes.Clip("hit");
        enemy.hitFlySound = Scenes.Clip("hitFly");
        // The hit trigger is a child 1 m up, so it sits at the rig body's height.
        var hit = Scenes.Make("Hit", go.transform, new Vector3(0, 1, 0), typeof(BoxCollider));
        hit.GetComponent<BoxCollider>().isTrigger = true;
        hit.AddComponent<HitController>();
    }

    public override string Status()
    {
        // Enemies and effects are counted over live objects, so a destroyed enemy or a spent
        // effect no longer counts.
        return string.Format("scene {0} | state {1} | time {2:F2} | hp {3} | {4} | enemies {5} | effects {6} | rig {7} | cursor alpha {8} | {9}",
            UnityEngine.SceneManagement.SceneManager.GetActiveScene().name, GameController.state, GameController.time,
            player.hp, damageText.text, UnityEngine.Object.FindObjectsOfType<Anemy>().Length,
            UnityEngine.Object.FindObjectsOfType<ParticleSystem>().Length, rig.root.transform.position,
            rig.cursor.GetComponent<CanvasGroup>().alpha, fpsText.text);
    }

    public override string Script
    {
        get
        {
            // The first level takes 3 + 3 + 4.5 = 10.5 s before Aids2 loads; the head's -30° roll
            // is on the z axis.
            return @"# Aids: through Enemy1 (hp 3 -> 2), the head rolled right past Enemy3, to the end: Aids2 loads
wait 3
turn Head 0 0 -30
wait 3
turn Head 0 0 0
wait 4.5
# Aids2: the same dodge, to the end: the level passes
wait 5.5
turn Head 0 0 -30
wait 3
turn Head 0 0 0
wait 3";
        }
    }
}
