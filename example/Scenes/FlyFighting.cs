// The host's part: the `FlyFighting` scene, a timed round of fly hunting with the rig's guns.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using FlyFighting;
using HVRCORE;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Builds a timed fly-hunting round: prefab flies spawned from data files, landing spots linked
/// into a graph, two guns on the right hand, score-based rewards and ray-driven panels.
/// </summary>
public class FlyFightingScene : SceneDef
{
    public Rig rig;
    public UIMain ui;
    public UILevelScreenLayer screen;
    public WeaponManager weapons;
    public GameObject[] flies;
    public GameObject eleGun, bubbleGun, lamp;
    public Text fps;
    /// <summary>
    /// Static, so PrintLevel is registered once per process no matter how often the scene is
    /// rebuilt.
    /// </summary>
    static bool listening;

    public override void Build(string name)
    {
        // A fixed seed, so that a run prints the same each time.
        Random.InitState(1);
        if (!listening)
        {
            listening = true;
            GameEventHandler.RegisterListner(PrintLevel, MessageType.Level);
        }
        rig = Rig.Build(Vector3.zero);

        var gc = Scenes.Make("GameController", null, Vector3.zero, typeof(AudioSource), typeof(AudioLowPassFilter));
        var controller = gc.AddComponent<GameController>();
        // The round lasts 30 s, before any time gains.
        controller.levelTime = 30;
        controller.menu = Scenes.Clip("menu music");
        controller.level = Scenes.Clip("level music");
        controller.levelComplete = Scenes.Clip("level complete");
        // Status reads this key from PlayerPrefs.
        Scenes.Make("UnlockLevel").AddComponent<UnlockLevel>().key = "FlyFighting.unlocked";

        var shock = Engine.Prefab(Scenes.Make("ShockEfx", null, Vector3.zero, typeof(ParticleSystem)));
        // Three fly prefabs, with ids 1 to 3, health 6, 12 and 24, and calm speeds 1, 2 and 0.6.
        flies = new[] { Fly(1, 6, 1f, shock), Fly(2, 12, 2f, shock), Fly(3, 24, 0.6f, shock) };
        var objects = Scenes.Make("ObjectManager").AddComponent<ObjectManager>();
        // The manager gets the flies in id order; which ones spawn and when comes from the two
        // text assets.
        objects.objects = flies.Select(f => f.GetComponent<IdentifiedObject>()).ToArray();
        objects.te = Resources.Load<TextAsset>("Data/Objects");
        Scenes.Make("ObjectSpawn").AddComponent<ObjectSpawn>().te = Resources.Load<TextAsset>("Data/Spawn");

        // Air1 is the hub; each later spot lists only its own connections: Air2 and Air3 to Air1,
        // Land1 to Air1 and Air2, Land2 to Air1 and Air3, Danger to Air2.
        var air1 = Position("Air1", new Vector3(0, 2, 5), FlyPosition.PositionType.Air, 0.5f);
        var air2 = Position("Air2", new Vector3(2.5f, 2.5f, 6), FlyPosition.PositionType.Air, 0.5f, air1);
        var air3 = Position("Air3", new Vector3(-2.5f, 2.5f, 6), FlyPosition.PositionType.Air, 0.5f, air1);
        Position("Land1", new Vector3(1.5f, 1, 5), FlyPosition.PositionType.Land, 0, air1, air2);
        Position("Land2", new Vector3(-1.5f, 1, 5), FlyPosition.PositionType.Land, 0, air1, air3);
        Position("Danger", new Vector3(3.5f, 1, 5.5f), FlyPosition.PositionType.Danger, 0, air2);

        // The lamp on Land2: a fly that lands in it is frightened off.
        lamp = Scenes.Make("Lamp", null, new Vector3(-1.5f, 1, 5), typeof(TriggerObject));
        // The lamp's 0.6 m trigger sits exactly at Land2's position.
        Trigger(lamp.AddComponent<BoxCollider>()).size = Vector3.one * 0.6f;
        // The "Trigger" trigger plays Shake for 0.5 s, then the controller returns to Idle.
        lamp.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController()
            .State("Idle", 1, true).State("Shake", 0.5f, false, "Idle").OnTrigger("Trigger", "Shake");
        Scenes.Make("Glow", lamp.transform, Vector3.zero, typeof(ParticleSystem));

        // The electric gun's beam reaches 8 m ahead of the right hand; the bubble gun blows its
        // bubbles 4.5 m ahead.
        eleGun = Scenes.Make("EleGun", rig.rightHand.transform);
        eleGun.AddComponent<EleGunController>().effects = new[] { Particle("Spark", eleGun) };
        // A 2 × 2 × 8 box centred 4 m ahead covers from the hand to 8 m out; it starts disabled
        // and holds at most 3 hits at a time.
        var beam = Scenes.Make("Beam", eleGun.transform, Vector3.zero, typeof(HitTrigger));
        var box = Trigger(beam.AddComponent<BoxCollider>());
        box.size = new Vector3(2, 2, 8);
        box.center = new Vector3(0, 0, 4);
        box.enabled = false;
        beam.GetComponent<HitTrigger>().maxHitCount = 3;
        bubbleGun = Scenes.Make("BubbleGun", rig.rightHand.transform);
        bubbleGun.AddComponent<BubbleGunController>().effects = new[] { Particle("Foam", bubbleGun) };
        // The spawner starts disabled; it places bubbles 4.5 m ahead from the Bubble prefab.
        var spawn = Scenes.Make("Muzzle", bubbleGun.transform, new Vector3(0, 0, 4.5f)).AddComponent<BubbleSpawn>();
        spawn.enabled = false;
        var bubble = Scenes.Make("Bubble");
        bubble.AddComponent<HitObject>().damageType = DamageType.Normal;
        Trigger(Scenes.Make("Ball", bubble.transform, Vector3.zero, typeof(TriggerSender)).AddComponent<SphereCollider>());
        spawn.bubble = Engine.Prefab(bubble);

        var bomb = Scenes.Make("Bomb", null, new Vector3(0, 2, 5));
        // The bomb is a 1.5 m trigger at Air1's position dealing 100 damage, more than any fly's
        // health of 24; it stays inactive until WeaponManager uses it.
        Trigger(bomb.AddComponent<SphereCollider>()).radius = 1.5f;
        var blast = bomb.AddComponent<HitObject>();
        blast.damage = 100;
        blast.damageType = DamageType.Normal;
        bomb.SetActive(false);
        var toast = Scenes.Make("TimeUpToast", null, new Vector3(0, 2, 3));
        Scenes.Make("Text", toast.transform, Vector3.zero, typeof(Text));
        toast.SetActive(false);
        weapons = Scenes.Make("WeaponManager", null, Vector3.zero, typeof(AudioSource)).AddComponent<WeaponManager>();
        // The electric gun unlocks at a score of 30, the bubble gun at 1000.
        weapons.weapons = new List<WeaponManager.Weapon>
        {
            new WeaponManager.Weapon { weapon = eleGun, unlockScore = 30 },
            new WeaponManager.Weapon { weapon = bubbleGun, unlockScore = 1000 },
        };
        // A score of 20 adds 10 s; a score of 60 sets off the bomb.
        weapons.timeGains = new List<WeaponManager.TimeGain>
        {
            new WeaponManager.TimeGain { score = 20, time = 10 },
            new WeaponManager.TimeGain { score = 60, bomb = true },
        };
        weapons.upgrade = Scenes.Clip("upgrade");
        weapons.timeUp = Scenes.Clip("time up");
        weapons.bomb = bomb;
        weapons.timeUpToast = toast;
        // With the 10 s gain the toast reads "Time +10s".
        weapons.timeUpTextFormat = "Time +{0}s";

        // The panels' buttons stand 3 m ahead, the first of each where the right hand points.
        ui = Scenes.Make("UI").AddComponent<UIMain>();
        ui.scoreTextFormat = "Score: {0}";
        // Each tuple pairs a button's name with its click handler, in stacking order.
        ui.uiHowToPlay = Panel("HowToPlay", ("OK", ui.BtnHowToPlayOk));
        ui.uiMenu = Panel("Menu", ("Start", ui.StartGame), ("Quit", ui.QuitGame));
        ui.uiGamePaused = Panel("Paused", ("Continue", ui.ContinueGame), ("Stop", ui.StopGame));
        ui.uiGameOver = Panel("GameOver", ("Return", ui.BtnReturnToMenu));
        // The score text lives under the GameOver panel, so it shows only with that panel.
        ui.scoreText = Scenes.Make("Score", ui.uiGameOver.transform, new Vector3(0, 2, 3), typeof(Text)).GetComponent<Text>();
        screen = Scenes.Make("Screen").AddComponent<UILevelScreenLayer>();
        screen.timeText = Scenes.Make("Time", screen.transform, Vector3.zero, typeof(Text)).GetComponent<Text>();
        screen.scoreText = Scenes.Make("Score", screen.transform, Vector3.zero, typeof(Text)).GetComponent<Text>();
        Scenes.Make("RayHider", null, Vector3.zero, typeof(VRRayHider));
        fps = Scenes.Make("Fps", null, Vector3.zero, typeof(Fps)).GetComponent<Text>();

        var hvr = Scenes.Make("HVRManager").AddComponent<HVRManager>();
        var core = Scenes.Make("HVR", hvr.transform);
        var center = Scenes.Make("Camera Center", core.transform, new Vector3(0, 1.6f, 0));
        Scenes.Make("LeftEye", center.transform, new Vector3(-0.03f, 0, 0), typeof(Camera));
        Scenes.Make("RightEye", center.transform, new Vector3(0.03f, 0, 0), typeof(Camera));
        core.AddComponent<HVRRenderMgrCore>();
        hvr.editorCamera = rig.head;
    }

    /// <summary>
    /// Logs the MsgLevel field name for the message number, or the number itself, followed by the
    /// first argument if any.
    /// </summary>
    static bool PrintLevel(MessageType type, int what, params object[] args)
    {
        var msg = typeof(MsgLevel).GetFields().FirstOrDefault(f => (int)f.GetValue(null) == what);
        Debug.Log("[level] " + (msg != null ? msg.Name : what.ToString()) + (args.Length > 0 ? " " + args[0] : ""));
        return false;
    }

    /// <summary>
    /// Returns the same collider so that its size or radius can be set in the same statement.
    /// </summary>
    static T Trigger<T>(T c) where T : Collider
    {
        c.isTrigger = true;
        return c;
    }

    static ParticleSystem Particle(string name, GameObject parent)
    {
        return Scenes.Make(name, parent.transform, Vector3.zero, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
    }

    /// <summary>
    /// Keyframes at 0 and 1; for example, Curve(2, 6) gives 2 at 0, 6 at 1 and 4 halfway.
    /// </summary>
    static AnimationCurve Curve(float at0, float at1)
    {
        return new AnimationCurve(new Keyframe(0, at0), new Keyframe(1, at1));
    }

    static void Set(object o, string field, object value)
    {
        // Looks up a non-public instance field declared on the runtime type; a wrong name leaves
        // GetField returning null, and the SetValue call then throws.
        o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(o, value);
    }

    /// <summary>A fly prefab: its health, its speed when calm (three times that in full danger).</summary>
    static GameObject Fly(int id, int health, float speed, GameObject shock)
    {
        var fly = Scenes.Make("Fly" + id, null, Vector3.zero, typeof(IdentifiedObject), typeof(FlyController));
        fly.AddComponent<SphereCollider>().radius = 0.15f;
        fly.GetComponent<IdentifiedObject>().id = id;
        var fc = fly.GetComponent<FlyController>();
        fc.frightenEfx = Particle("Frighten", fly);
        fc.sweatEfx = Particle("Sweat", fly);
        fc.ElectricShockDeathEfx = shock;
        fc.dead = Scenes.Clip("fly dead");
        fc.escape = Scenes.Clip("fly escape");
        Set(fc, "_maxHealth", health);
        Set(fc, "_minDanger", Curve(0, 0.5f));
        Set(fc, "_dangerRecover", Curve(0.05f, 0.2f));
        // Top speed rises from the calm speed at 0 to three times it at 1: for Fly2, from 2 to 6.
        Set(fc, "_maxSpeed", Curve(speed, speed * 3));
        Set(fc, "_maxFlyIdleTime", Curve(3, 0.5f));
        Set(fc, "_minHideTime", Curve(2, 1));
        Set(fc, "_maxHideTime", Curve(5, 2));
        // The fly is returned as a prefab template, ready for ObjectManager to spawn.
        return Engine.Prefab(fly);
    }

    static FlyPosition Position(string name, Vector3 at, FlyPosition.PositionType type, float radius, params FlyPosition[] connections)
    {
        var p = Scenes.Make(name, null, at).AddComponent<FlyPosition>();
        p.type = type;
        p._radius = radius;
        p._connections.AddRange(connections);
        return p;
    }

    static GameObject Panel(string name, params (string name, UnityAction click)[] buttons)
    {
        var panel = Scenes.Make(name);
        for (int i = 0; i < buttons.Length; i++)
        {
            // Buttons stack 0.5 m apart from 1.3 m high at x = 0.2; the right hand is at (0.2,
            // 1.3, 0.2), so the first button lies straight ahead of it.
            var b = Scenes.Make(buttons[i].name, panel.transform, new Vector3(0.2f, 1.3f - 0.5f * i, 3));
            b.AddComponent<BoxCollider>().size = new Vector3(0.6f, 0.3f, 0.05f);
            b.AddComponent<Button>().onClick.AddListener(buttons[i].click);
        }
        return panel;
    }

    public override string Status()
    {
        // The first active weapon in list order, or "none".
        var weapon = weapons.weapons.Where(w => w.weapon.activeSelf).Select(w => w.weapon.name).FirstOrDefault();
        // All active panels are joined with "+"; when none is active, "none" is shown.
        var panels = new[] { ui.uiHowToPlay, ui.uiMenu, ui.uiGamePaused, ui.uiGameOver }.Where(p => p.activeSelf).Select(p => p.name);
        return string.Format("scene {0} | {1} | time {2:0.0} | score {3} | flies {4} | weapon {5} | panel {6} | screen [{7}] [{8}] | rays {9} | unlocked {10} | {11}",
            SceneManager.GetActiveScene().name, GameController.gameState, GameController.currentTime, GameController.score,
            Object.FindObjectsOfType<FlyController>().Length, weapon ?? "none", string.Join("+", panels.DefaultIfEmpty("none")),
            screen.timeText.text, screen.scoreText.text, VRInputModule.rays.Any(r => r.enabled) ? "on" : "off", PlayerPrefs.GetInt("FlyFighting.unlocked"), fps.text);
    }

    public override string Script
    {
        get
        {
            // The 33 s wait covers the 30 s round plus the 10 s gain, counted from Start, so the
            // round has timed out before Return is aimed at.
            return @"# how-to-play; OK (the ray points at it) shows the menu; Start begins the round
wait 0.5
press E
wait 0.1
release E
wait 0.2
press E
wait 0.1
release E
wait 4
# the electric gun zaps what is in its beam
aim RightHand Air1
press E
wait 4
release E
# Menu pauses and resumes
press Q
wait 0.1
release Q
wait 2
press Q
wait 0.1
release Q
wait 33
# time-out (the round's 30 s, and 10 s more once the score reaches 20): game over with the score;
# Return goes to the menu; Quit leaves
aim RightHand Return
press E
wait 0.1
release E
wait 0.5
aim RightHand Quit
press E
wait 0.1";
        }
    }
}
