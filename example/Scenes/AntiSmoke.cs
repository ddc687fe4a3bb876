// The host's part: the `AntiSmoke` scene, the player on the shared rig against the smoke monsters.
using System;
using System.Linq;
using AntiSmoke;
using HVRCORE;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Builds the rig, the player, four monster prefabs fed to GameManager, the menus and the HVR
/// camera rig; Status reads back their live state.
/// </summary>
public class AntiSmokeScene : SceneDef
{
    public Rig rig;
    public GameManager gm;
    public PlayerController player;

    public override void Build(string name)
    {
        // A fixed seed, so that a run prints the same each time.
        UnityEngine.Random.InitState(1);
        // Layer numbers are looked up by name, and each is used both as an object's layer and as a
        // bit in the player's mask.
        int monsterLayer = Engine.Layer("Monster"), bulletLayer = Engine.Layer("Bullet");
        rig = Rig.Build(Vector3.zero);
        // The game's own hand input takes the hands: keys F action, or the controller's trigger.
        foreach (var hand in new[] { rig.rightHand, rig.leftHand })
        {
            // DestroyImmediate, rather than Destroy, removes the rig's HVRHandInput at once, so
            // the game's own class of the same name is the only hand input from here on.
            Object.DestroyImmediate(hand.GetComponent<global::HVRHandInput>());
            hand.AddComponent<AntiSmoke.HVRHandInput>();
        }

        var p = rig.root;
        // The rig root takes "Player" as both its name and its tag.
        p.name = p.tag = "Player";
        var body = p.AddComponent<BoxCollider>();
        body.isTrigger = true;
        // A centre 0.5 m up with a height of 2.2 m spans from 0.6 m below the root to 1.6 m above
        // it, reaching the head's height.
        body.center = Vector3.up * 0.5f;
        body.size = new Vector3(1, 2.2f, 1);
        player = p.AddComponent<PlayerController>();
        player.MaxHp = 100;
        // Shift binds tighter than |, so this sets two bits; for example, layers 8 and 9 would
        // give 256 | 512 = 768.
        player.monsterLayerMask = 1 << monsterLayer | 1 << bulletLayer;
        player.Gun = Particle("Gun", rig.rightHand.transform);
        player.hitParticle = Engine.Prefab(Scenes.Make("HitParticle", null, Vector3.zero, typeof(ParticleSystem)));
        // The HP bar hangs 0.3 m below and 0.5 m ahead of the head; Status reads hp back as
        // fillAmount × MaxHp.
        player.HPBar = Scenes.Make("HP", rig.head.transform, new Vector3(0, -0.3f, 0.5f), typeof(Image)).GetComponent<Image>();
        player.shield = Scenes.Make("Shield", p.transform, Vector3.up);
        // The shield starts hidden; Status reports whether it is active.
        player.shield.SetActive(false);
        player.hitClip = Scenes.Clip("hit");
        player.shotPos = rig.rightHand.transform;

        var bgm = Scenes.Make("BGM", null, Vector3.zero, typeof(AudioSource)).GetComponent<AudioSource>();
        bgm.clip = Scenes.Clip("bgm");
        bgm.loop = true;
        gm = Scenes.Make("GameManager", null, Vector3.zero, typeof(GameManager)).GetComponent<GameManager>();
        gm.player = player;
        gm.bossBgm = Scenes.Clip("boss");
        gm.clearBgm = Scenes.Clip("clear");
        gm.UIBG = Scenes.Make("UIBG", null, new Vector3(0, 1.3f, 3.5f));
        gm.startUI = Scenes.Make("StartUI", null, new Vector3(0, 1.3f, 3));
        // Play sits in column 0 of the start panel, directly ahead of the panel's origin.
        UIButton(gm.startUI, "Play", 0).onClick.AddListener(gm.Play);
        gm.endUI = Scenes.Make("EndUI", null, new Vector3(0, 1.3f, 3));
        var reload = UIButton(gm.endUI, "Reload", 0);
        // Each ButtonEvent lives on its own button, and the listener is bound to that instance.
        reload.onClick.AddListener(reload.gameObject.AddComponent<ButtonEvent>().ReloadScene);
        var quit = UIButton(gm.endUI, "Quit", 1);
        quit.onClick.AddListener(quit.gameObject.AddComponent<ButtonEvent>().Quit);
        var dentist = UIButton(gm.endUI, "Dentist", 2).gameObject.AddComponent<ButtonEvent>();
        // The lambda captures the component, so the click loads the Dentist scene, which
        // DentistScene registers.
        dentist.GetComponent<Button>().onClick.AddListener(() => dentist.LoadScene("Dentist"));

        var ai = Scenes.Make("AIManager", null, Vector3.zero, typeof(AIManager)).GetComponent<AIManager>();
        ai.PlayerTransform = p.transform;
        // Four waypoints at x = 2i - 3, that is -3, -1, 1 and 3, all 8 m ahead and parented under
        // the AIManager.
        ai.m_MoveTransforms = Enumerable.Range(0, 4).Select(i => Scenes.Make("Waypoint" + i, ai.transform, new Vector3(2 * i - 3, 0, 8)).transform).ToArray();

        // A single bullet template, a 0.3 m trigger on the bullet layer, is shared as BulletPref
        // by m2, m3, m5 and m6.
        var bullet = Scenes.Make("Bullet", null, Vector3.zero, typeof(BoxCollider), typeof(BulletBase));
        bullet.layer = bulletLayer;
        bullet.GetComponent<BoxCollider>().isTrigger = true;
        bullet.GetComponent<BoxCollider>().size = Vector3.one * 0.3f;
        var b = bullet.GetComponent<BulletBase>();
        b.hp = 10;
        b.damage = 5;
        b.speed = 4;
        Engine.Prefab(bullet);
        AudioClip shot = Scenes.Clip("shot"), dead = Scenes.Clip("dead");

        // Each monster's arguments are its hp, the name of its shot state, and that state's length
        // in seconds.
        var m2 = Monster<SmokeMonster2AI>("SmokeMonster2", 30, "Roll", 2);
        m2.BulletPref = bullet;
        m2.ShotPos = Scenes.Make("ShotPos", m2.transform, new Vector3(0, 1, 0.7f)).transform;
        m2.ShotParticle = Particle("ShotParticle", m2.transform);
        m2.DeadParticle = Particle("DeadParticle", m2.transform);
        m2.shotClip = shot;
        m2.deadClip = dead;

        var m3 = Monster<SmokeMonster3AI>("SmokeMonster3", 20, "Shot", 1);
        m3.BulletPref = bullet;
        m3.ShotPos = Scenes.Make("ShotPos", m3.transform, new Vector3(0, 1, 0.7f)).transform;
        m3.ShotParticle = Particle("ShotParticle", m3.transform);
        m3.DeadParticle = Particle("DeadParticle", m3.transform);
        m3.shotClip = shot;
        m3.deadClip = dead;

        var m4 = Monster<SmokeMonster4AI>("SmokeMonster4", 40, "Shot", 1.5f);
        // Placed 10 m ahead and turned 180° about y, so it faces the rig at the origin.
        m4.transform.SetPositionAndRotation(new Vector3(0, 0, 10), Quaternion.Euler(0, 180, 0));
        m4.spwanPos1 = Scenes.Make("SpawnPos1", m4.transform, new Vector3(2.5f, 0, 1)).transform;
        m4.spwanPos2 = Scenes.Make("SpawnPos2", m4.transform, new Vector3(-2.5f, 0, 1)).transform;
        // m3 becomes m4's spawn template, placed at ±2.5 m; Status counts its copies as minions.
        m4.Monster3Pref = Engine.Prefab(m3.gameObject);
        m4.ShotParticle = Particle("ShotParticle", m4.transform);
        m4.DeadParticle = Particle("DeadParticle", m4.transform);
        m4.deadClip = dead;

        var m5 = Monster<SmokeMonster5AI>("SmokeMonster5", 30, "Shot", 1);
        m5.BulletPref = bullet;
        m5.ShotPos = Scenes.Make("ShotPos", m5.transform, new Vector3(0, 1, 0.7f)).transform;
        m5.ShotParticle = Particle("ShotParticle", m5.transform);
        m5.DeadParticle = Particle("DeadParticle", m5.transform);
        m5.TpParticle = Particle("TpParticle", m5.transform);
        // The MeshRenderer object is handed to m5 as its renderer list, together with the teleport
        // particle and clip.
        m5.RendererObjects = new[] { Scenes.Make("Body", m5.transform, Vector3.up, typeof(MeshRenderer)) };
        m5.shotClip = shot;
        m5.deadClip = dead;
        m5.tpClip = Scenes.Clip("tp");

        var m6 = Monster<SmokeMonster6AI>("SmokeMonster6", 60, "Shot", 2);
        m6.transform.SetPositionAndRotation(new Vector3(0, 0, 10), Quaternion.Euler(0, 180, 0));
        m6.BulletPref = bullet;
        // The two muzzles sit 0.8 m to each side, 1.5 m up, each with its own shot particle.
        m6.ShotPos1 = Scenes.Make("ShotPos1", m6.transform, new Vector3(0.8f, 1.5f, 0.7f)).transform;
        m6.ShotPos2 = Scenes.Make("ShotPos2", m6.transform, new Vector3(-0.8f, 1.5f, 0.7f)).transform;
        m6.ShotParticle1 = Particle("ShotParticle1", m6.transform);
        m6.ShotParticle2 = Particle("ShotParticle2", m6.transform);
        m6.ReloadParticle = Particle("ReloadParticle", m6.transform);
        m6.DieParticle = Particle("DieParticle", m6.transform);
        m6.shotClip = shot;
        m6.deadClip = dead;
        // The order m2, m4, m5, m6 is the order Status indexes and the script fights; the AIBase
        // cast gives the array one element type, and m3 is absent because it appears only through
        // m4.
        gm.monsterPref = new[] { m2, m4, (AIBase)m5, m6 }.Select(m => Engine.Prefab(m.gameObject)).ToArray();

        // Status reads this key's PlayerPrefs value as the unlocked figure.
        Scenes.Make("UnlockLevel", null, Vector3.zero, typeof(UnlockLevel)).GetComponent<UnlockLevel>().key = "AntiSmokeCleared";
        var hvr = Scenes.Make("HVRManager", null, Vector3.zero, typeof(HVRManager));
        hvr.GetComponent<HVRManager>().editorCamera = rig.head;
        var core = Scenes.Make("HVRRig", hvr.transform);
        var center = Scenes.Make("Camera Center", core.transform, new Vector3(0, 1.6f, 0));
        // The eyes sit 0.06 m apart, at ±0.03 m from the camera centre 1.6 m up.
        Scenes.Make("LeftEye", center.transform, new Vector3(-0.03f, 0, 0), typeof(Camera));
        Scenes.Make("RightEye", center.transform, new Vector3(0.03f, 0, 0), typeof(Camera));
        core.AddComponent<HVRRenderMgrCore>();
        Scenes.Make("CameraBackground", null, Vector3.zero, typeof(SetCameraBackground))
            .GetComponent<SetCameraBackground>().backgourndColor = new Color(0.2f, 0.25f, 0.3f);
    }

    static Button UIButton(GameObject ui, string name, int column)
    {
        // Buttons are spaced 0.8 m apart by column: column 2 (Dentist) stands at x = 1.6.
        var go = Scenes.Make(name, ui.transform, new Vector3(column * 0.8f, 0, 0), typeof(BoxCollider), typeof(Button));
        go.GetComponent<BoxCollider>().size = new Vector3(0.6f, 0.3f, 0.05f);
        return go.GetComponent<Button>();
    }

    static ParticleSystem Particle(string name, Transform parent)
    {
        // Each particle sits 1 m above its parent.
        return Scenes.Make(name, parent, Vector3.up, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
    }

    /// <summary>A monster: tagged Monster on the monster layer, its capsule, its animator below it
    /// (Idle, the shot state, Reload and Dead by the "State" int 0, 100, 101, 110) and its HPBar.</summary>
    static T Monster<T>(string name, int hp, string shotState, float shotLength) where T : AIBase
    {
        // Returns the AI component; the caller sets its prefab-specific fields.
        var go = Scenes.Make(name);
        go.tag = "Monster";
        go.layer = Engine.Layer("Monster");
        go.AddComponent<CapsuleCollider>().center = Vector3.up;
        var model = Scenes.Make("Model", go.transform, Vector3.zero, typeof(Animator));
        // The "State" int selects the state: 0 Idle, 100 the shot state, 101 Reload, 110 Dead.
        model.GetComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController()
            .State("Idle", 1, true).State(shotState, shotLength).State("Reload", 1).State("Dead", 1)
            .OnInt("State", 0, "Idle").OnInt("State", 100, shotState).OnInt("State", 101, "Reload").OnInt("State", 110, "Dead");
        var bar = Scenes.Make("HPBar", go.transform, new Vector3(0, 2.3f, 0), typeof(Image), typeof(HPBar));
        bar.GetComponent<HPBar>().bar = bar.GetComponent<Image>();
        // The AI component is added after the model and the bar exist, so they are in place when
        // Unity wakes the component on AddComponent.
        var ai = go.AddComponent<T>();
        ai.MaxHp = hp;
        return ai;
    }

    public override string Status()
    {
        // No current monster, or one without an AIBase, prints "none".
        var m = gm.currentMonster ? gm.currentMonster.GetComponent<AIBase>() : null;
        string monster = "none";
        if (m)
        {
            var info = m.GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(0);
            // The index matches a clone's name against each prefab name plus "(Clone)", giving -1
            // when nothing matches; the state is the first listed name the animator is in, or
            // empty if none.
            monster = string.Format("{0} {1} hp {2}/{3} bar {4:0.00} {5} at {6} collider {7}",
                Array.FindIndex(gm.monsterPref, x => x.name + "(Clone)" == m.name), m.name.Replace("(Clone)", ""), m.m_CurrentHp, m.MaxHp,
                m.GetComponentInChildren<HPBar>().bar.fillAmount, new[] { "Idle", "Roll", "Shot", "Reload", "Dead" }.FirstOrDefault(info.IsName),
                m.transform.position, m.GetComponent<CapsuleCollider>().enabled);
        }
        // If both panels are active, "start" is reported.
        string ui = gm.startUI.activeSelf ? "start" : gm.endUI.activeSelf ? "end" : "none";
        var eye = HVRLayoutCore.m_LeftCamObj.GetComponent<Camera>();
        return string.Format("scene {0} | hp {1:0}/{2} shield {3} | monster {4} | minions {5} | bullets {6} | ui {7} bg {8} | bgm {9} | unlocked {10} | back {11} | eye {12} {13} | main {14} head camera {15} listener {16}",
            SceneManager.GetActiveScene().name, player.HPBar.fillAmount * player.MaxHp, player.MaxHp, player.shield.activeSelf, monster,
            Object.FindObjectsOfType<SmokeMonster3AI>().Length, Object.FindObjectsOfType<BulletBase>().Length, ui, gm.UIBG.activeSelf,
            gm.BGM.clip.name, PlayerPrefs.GetInt("AntiSmokeCleared"), VRInput.GetKeyDown(VRInput.KeyCode.Back), eye.clearFlags, eye.backgroundColor,
            GameObject.FindGameObjectWithTag("MainCamera").name, rig.head.GetComponent<Camera>().enabled, rig.head.GetComponent<AudioListener>().enabled);
    }

    public override string Script
    {
        get
        {
            // Each monster's wait equals its hp at one shot per 0.3 s, ten hp a shot: 30 hp is 0.9
            // s (three waits), 40 is 1.2, 30 is 0.9, 60 is 1.8.
            return @"# Play with the ray (F), then shoot each monster: Fire1 held 0.3 s is one shot, and held 1 s
# more through its death, which takes no more hits; the next comes 4 s after the kill
wait 0.5
press F
wait 0.1
release F
button Fire1 down
aim RightHand SmokeMonster2(Clone)
wait 0.3
aim RightHand SmokeMonster2(Clone)
wait 0.3
aim RightHand SmokeMonster2(Clone)
wait 0.3
wait 1
button Fire1 up
wait 3.1
aim RightHand SmokeMonster4(Clone)
button Fire1 down
wait 1.2
wait 1
button Fire1 up
wait 3.1
aim RightHand SmokeMonster5(Clone)
button Fire1 down
wait 0.9
wait 1
button Fire1 up
wait 3.1
aim RightHand SmokeMonster6(Clone)
button Fire1 down
wait 1.8
wait 1
button Fire1 up
wait 1";
        }
    }
}
