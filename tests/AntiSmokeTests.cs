/*
 * Tests a shooter scene and a gaze-button scene on the stub engine. Start loads the AntiSmoke
 * scene and runs one frame; Record gathers engine reports from then on; Aim holds the right hand
 * on a possibly moving target for 18 frames; Spawn instantiates a monster prefab by index; Until
 * steps frames until a condition holds or a frame cap is hit. Tests drive the game through
 * keyboard Input and an HvrApi pad, and check the GameManager's round flow, player shield and
 * health, each monster's cycle, bullets, menus, the VR rig setup and the dentist gaze button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AntiSmoke;
using HVRCORE;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class AntiSmokeTests : GameTest
{
    /// <summary>
    /// Each call subscribes a fresh list, so it holds only reports raised after the call; the load
    /// inside Start comes before it.
    /// </summary>
    static List<string> Record()
    {
        var played = new List<string>();
        Engine.Reported += played.Add;
        return played;
    }

    static int Bullets() { return Object.FindObjectsOfType<BulletBase>().Length; }

    static void Until(Func<bool> done)
    {
        // Stops after 1200 frames even if the condition never holds, so a test fails on its next
        // assert instead of hanging.
        for (int f = 0; f < 1200 && !done(); f++) Frames();
    }

    static AntiSmokeScene Start()
    {
        var s = Load<AntiSmokeScene>("AntiSmoke");
        // One frame runs so the scene has had its first frame before the test reads it.
        Frames();
        return s;
    }

    /// <summary>Holds the right hand on the target for one shotDelta of frames.</summary>
    static void Aim(AntiSmokeScene s, Func<Vector3> target)
    {
        for (int i = 0; i < 18; i++)
        {
            // Re-aimed on each frame because the monster or bullet can move during the 18 frames.
            s.rig.rightHand.transform.LookAt(target());
            Frames();
        }
    }

    static T Spawn<T>(AntiSmokeScene s, int index) where T : AIBase
    {
        // Prefab indices as the tests use them: 0 is Monster2, 1 Monster4, 2 Monster5 and 3
        // Monster6.
        var m = Object.Instantiate(s.gm.monsterPref[index]).GetComponent<T>();
        Frames();
        return m;
    }

    [Fact]
    public void RoundBringsEachMonsterInTurnToTheWinAndDeathEndsIt()
    {
        var s = Start();
        var played = Record();
        Assert.True(s.gm.startUI.activeSelf && s.gm.UIBG.activeSelf && !s.gm.endUI.activeSelf);
        Assert.True(s.gm.BGM.isPlaying);
        // F starts the round and hides the start screen and background on the next frame.
        Input.Press(KeyCode.F);
        Frames();
        Assert.False(s.gm.startUI.activeSelf || s.gm.UIBG.activeSelf);
        var kinds = new[] { "SmokeMonster2", "SmokeMonster4", "SmokeMonster5", "SmokeMonster6" };
        for (int i = 0; i < 4; i++)
        {
            // currentMonster is the instantiated prefab, so its name carries the "(Clone)" suffix.
            Assert.Equal(kinds[i] + "(Clone)", s.gm.currentMonster.name);
            // Only the fourth monster switches the music to the boss clip.
            Assert.Equal(i == 3 ? "boss" : "bgm", s.gm.BGM.clip.name);
            Frames();
            var m = s.gm.currentMonster.GetComponent<AIBase>();
            m.OnHit(m.MaxHp);
            // A kill clears currentMonster at once, before the next one arrives.
            Assert.Null(s.gm.currentMonster);
            if (i == 3) break;
            Engine.Run(3.9f);
            Assert.Null(s.gm.currentMonster);
            // The next monster arrives between 3.9 and 4.1 s after a kill.
            Engine.Run(0.2f);
        }
        Assert.Contains("play boss (loop) on BGM", played);
        // The last clear-or-boss play is the clear clip, so beating the boss replaces the boss
        // music.
        Assert.Equal("play clear (loop) on BGM", played.Last(p => p.StartsWith("play clear") || p.StartsWith("play boss")));
        Assert.True(s.gm.endUI.activeSelf && s.gm.UIBG.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("AntiSmokeCleared"));

        s = Start();
        s.gm.Play();
        s.player.OnHit(s.player.MaxHp);
        // A fresh load started with Play ends on the player's death with the end screen shown and
        // the start screen hidden.
        Assert.True(s.gm.endUI.activeSelf && !s.gm.startUI.activeSelf);
    }

    [Fact]
    public void HoldingFire1ThroughAKillBringsTheNextMonsterOnce()
    {
        var s = Start();
        var played = Record();
        s.gm.Play();
        Frames();
        var m = s.gm.currentMonster.GetComponent<AIBase>();
        // Leaves the monster one player shot from death, so the first held Aim kills it.
        m.OnHit(m.MaxHp - s.player.damage);
        Input.SetButton("Fire1", true);
        Aim(s, () => m.transform.position + Vector3.up);
        Assert.Null(s.gm.currentMonster);
        // The dying monster keeps its collider: three more shots land on it.
        for (int shot = 0; shot < 3; shot++) Aim(s, () => m.transform.position + Vector3.up);
        Input.SetButton("Fire1", false);
        // Three more shots land, yet hp stays at 0 rather than going below it.
        Assert.Equal(0, m.m_CurrentHp);
        // The death sound plays only once despite the extra hits.
        Assert.Single(played, "play one shot dead on BGM");
        Engine.Run(4f);
        Assert.Equal("SmokeMonster4(Clone)", s.gm.currentMonster.name);
        // After 4 s exactly one new monster exists; Monster4's minions are left out of the count.
        Assert.Single(Object.FindObjectsOfType<AIBase>(), x => !(x is SmokeMonster3AI));
    }

    [Fact]
    public void PlayerShootsWithGripOrFire1ShieldsAndDies()
    {
        // The pad is connected before the scene loads.
        var pad = HvrApi.Connect(1);
        var s = Start();
        var played = Record();
        var p = s.player;

        // A opens the 6 s shield, which blocks damage; OnShield starts it afresh.
        Input.Press(KeyCode.A);
        Frames();
        Input.Release(KeyCode.A);
        p.OnHit(50);
        Assert.True(p.shield.activeSelf);
        // While the shield is up, a 50-point hit leaves the bar full.
        Assert.Equal(1f, p.HPBar.fillAmount);
        Engine.Run(4f);
        p.OnShield();
        Engine.Run(5f);
        Assert.True(p.shield.activeSelf);
        Engine.Run(1.1f);
        // OnShield at 4 s restarts the 6 s, so the shield is still up 5 s later (9 s after A) and
        // gone by 6.1 s after the restart.
        Assert.False(p.shield.activeSelf);
        p.OnHit(30);
        // 30 taken off a bar of 100 leaves 0.7.
        Assert.Equal(0.7f, p.HPBar.fillAmount, 3);

        // The controller's trigger clicks Play through the right hand's ray.
        pad.Press(ButtonType.TouchTriggerDown);
        Frames(2);
        var m = s.gm.currentMonster.GetComponent<AIBase>();
        pad.Press(ButtonType.Grip);
        Aim(s, () => m.transform.position + Vector3.up);
        pad.Release(ButtonType.Grip);
        // One Aim period with the grip held fires exactly one shot.
        Assert.Equal(m.MaxHp - p.damage, m.m_CurrentHp);
        Assert.True(p.Gun.isPlaying);
        Assert.NotNull(GameObject.Find("HitParticle(Clone)"));
        Assert.Contains("play one shot hit on BGM", played);
        Input.SetButton("Fire1", true);
        Aim(s, () => m.transform.position + Vector3.up);
        // Fire1 fires just as the grip does, taking off a second shot's damage.
        Assert.Equal(m.MaxHp - 2 * p.damage, m.m_CurrentHp);

        // A bullet in the mask is shot down as well.
        var bullet = Object.Instantiate(m.GetComponent<SmokeMonster2AI>().BulletPref, new Vector3(0.2f, 1.3f, 3), Quaternion.identity);
        Aim(s, () => bullet.transform.position);
        Input.SetButton("Fire1", false);
        Frames();
        Assert.True(!bullet);
        // The shot took the bullet down and left the monster's hp unchanged.
        Assert.Equal(m.MaxHp - 2 * p.damage, m.m_CurrentHp);

        p.OnHit(p.MaxHp);
        Assert.Equal(0f, p.HPBar.fillAmount);
        Assert.False(p.IsAlive);
        Assert.True(s.gm.endUI.activeSelf);
    }

    [Fact]
    public void EachMonsterPlaysItsCycleLosesHpAndDies()
    {
        var s = Start();
        var played = Record();
        s.gm.Play();
        // States expected for each monster in round order: Monster2, Monster4, Monster5, Monster6.
        var cycles = new[] { new[] { "Roll", "Reload" }, new[] { "Idle", "Shot" }, new[] { "Idle", "Shot" }, new[] { "Shot", "Reload" } };
        for (int i = 0; i < 4; i++)
        {
            Frames();
            var m = s.gm.currentMonster.GetComponent<AIBase>();
            var anim = m.GetComponentInChildren<Animator>();
            var seen = new HashSet<string>();
            // Shot sounds counted before this monster's 600 frames, so the assert below needs at
            // least one new one.
            int shots = played.Count(x => x == "play one shot shot on BGM");
            for (int f = 0; f < 600; f++)
            {
                Frames();
                seen.UnionWith(cycles[i].Where(anim.GetCurrentAnimatorStateInfo(0).IsName));
            }
            // Both states of the cycle were seen, in the listed order.
            Assert.Equal(cycles[i], seen.OrderBy(c => Array.IndexOf(cycles[i], c)));
            Assert.True(played.Count(x => x == "play one shot shot on BGM") > shots, m.name);

            m.OnHit(m.MaxHp / 2);
            // Losing half its hp halves the monster's own bar.
            Assert.Equal(0.5f, m.GetComponentInChildren<HPBar>().bar.fillAmount);
            m.OnHit(m.MaxHp);
            Frames();
            Assert.True(anim.GetCurrentAnimatorStateInfo(0).IsName("Dead"));
            // A child particle system whose name starts with "D" is playing once the monster dies.
            Assert.Contains(m.GetComponentsInChildren<ParticleSystem>(), x => x.name.StartsWith("D") && x.isPlaying);
            Assert.Equal("play one shot dead on BGM", played.Last(x => x.Contains("dead")));
            Assert.Null(s.gm.currentMonster);
            Engine.Run(1.6f);
            // The dead monster is destroyed within 1.6 s.
            Assert.True(!m);
            // 1.6 and 2.5 s make 4.1 s after the kill, past the 4 s the next monster needs.
            Engine.Run(2.5f);
        }
    }

    [Fact]
    public void Monster4KeepsTwoMinionsShieldsThePlayerWhenBothDieAndTakesThemAlong()
    {
        var s = Start();
        var m4 = Spawn<SmokeMonster4AI>(s, 1);
        Frames();
        var minions = Object.FindObjectsOfType<SmokeMonster3AI>();
        // Monster4 spawns its two minions within a frame of arriving.
        Assert.Equal(2, minions.Length);
        minions[0].OnHit(100);
        Assert.False(s.player.shield.activeSelf);
        minions[1].OnHit(100);
        // The player's shield opens only once both minions are dead.
        Assert.True(s.player.shield.activeSelf);

        // Its own hit lands at the end of its Shot, 8 s in, after the shield is gone.
        Engine.Run(9.8f);
        // The bar stands at 0.75, so Monster4's hit took a quarter of it.
        Assert.Equal(0.75f, s.player.HPBar.fillAmount, 3);
        Assert.Empty(Object.FindObjectsOfType<SmokeMonster3AI>());
        Engine.Run(0.3f);
        // The minions are absent at 9.8 s and two are back by 10.1 s.
        Assert.Equal(2, Object.FindObjectsOfType<SmokeMonster3AI>().Length);
        m4.OnHit(m4.MaxHp);
        Frames();
        // Killing Monster4 removes its minions on the next frame.
        Assert.Empty(Object.FindObjectsOfType<SmokeMonster3AI>());
    }

    [Fact]
    public void Monster5BurstsFourAndIsHiddenAndUntouchableWhileTeleporting()
    {
        var s = Start();
        var m5 = Spawn<SmokeMonster5AI>(s, 2);
        var capsule = m5.GetComponent<CapsuleCollider>();
        Until(() => Bullets() > 0);
        // The first burst spawns all four bullets in the same frame.
        Assert.Equal(4, Bullets());
        Until(() => !capsule.enabled);
        var at = m5.transform.position;
        Assert.False(m5.RendererObjects[0].activeSelf);
        var hand = s.rig.rightHand.transform.position;
        // While teleporting, the body is hidden and its capsule is off, so a ray from the hand on
        // the monster layer misses.
        Assert.False(Physics.Raycast(hand, at + Vector3.up - hand, out _, 100, s.player.monsterLayerMask));
        Engine.Run(0.35f);
        Assert.True(capsule.enabled && m5.RendererObjects[0].activeSelf);
        Assert.NotEqual(at, m5.transform.position);
        // 0.35 s later it is visible and hittable again, at a new position.
        Assert.True(Physics.Raycast(hand, m5.transform.position + Vector3.up - hand, out _, 100, s.player.monsterLayerMask));
    }

    [Fact]
    public void Monster6FiresFourVolleysFromAlternateMuzzlesThenReloads()
    {
        var s = Start();
        var m6 = Spawn<SmokeMonster6AI>(s, 3);
        var anim = m6.GetComponentInChildren<Animator>();
        var muzzles = new List<Transform>();
        var known = new HashSet<BulletBase>();
        // Runs until the Reload state begins, or 600 frames at most.
        for (int f = 0; f < 600 && !anim.GetCurrentAnimatorStateInfo(0).IsName("Reload"); f++)
        {
            Frames();
            // HashSet.Add returns true only for bullets not seen before, so fresh holds just this
            // frame's new ones.
            var fresh = Object.FindObjectsOfType<BulletBase>().Where(known.Add).ToArray();
            if (fresh.Length == 0) continue;
            Assert.Equal(2, fresh.Length);
            // The muzzle of each volley is found from the first bullet's position, which has to
            // match one of the two shot points exactly.
            muzzles.Add(new[] { m6.ShotPos1, m6.ShotPos2 }.First(t => t.position == fresh[0].transform.position));
            var toPlayer = s.player.transform.position - fresh[0].transform.position;
            // Each volley is aimed within 4.3 degrees of the player.
            Assert.True(Vector3.Angle(toPlayer, fresh[0].transform.forward) < 4.3f);
        }
        Assert.Equal(new[] { m6.ShotPos1, m6.ShotPos2, m6.ShotPos1, m6.ShotPos2 }, muzzles);
        Engine.Run(1.1f);
        // 1.1 s after Reload begins, the monster is back in Shot.
        Assert.True(anim.GetCurrentAnimatorStateInfo(0).IsName("Shot"));
    }

    [Fact]
    public void BulletFliesForwardHurtsThePlayerAndDiesWhenShotAway()
    {
        var s = Start();
        var pref = s.gm.monsterPref[0].GetComponent<SmokeMonster2AI>().BulletPref;
        // Placed 3 units in front, facing back toward the player.
        var b = Object.Instantiate(pref, new Vector3(0, 1, 3), Quaternion.LookRotation(Vector3.back)).GetComponent<BulletBase>();
        Frames(30);
        // Thirty frames fly the bullet speed × 0.5 toward the player.
        Assert.Equal(3 - b.speed * 0.5f, b.transform.position.z, 3);
        Frames(15);
        Assert.True(!b);
        // By 45 frames it has hit the player and been destroyed, taking damage / 100 off the bar.
        Assert.Equal(1 - pref.GetComponent<BulletBase>().damage / 100f, s.player.HPBar.fillAmount, 3);

        b = Object.Instantiate(pref, new Vector3(0, 1, 20), Quaternion.identity).GetComponent<BulletBase>();
        b.OnHit(b.hp - 1);
        Frames();
        // A bullet hit for one less than its hp survives; the last point destroys it on the
        // following frame.
        Assert.True(b);
        b.OnHit(1);
        Frames();
        Assert.True(!b);
    }

    [Fact]
    public void MenuButtonsCameraBackgroundAndHVRManager()
    {
        var s = Start();
        var center = GameObject.Find("Camera Center");
        Assert.Equal(center.transform, s.rig.head.transform.parent);
        Assert.Equal(Vector3.zero, s.rig.head.transform.localPosition);
        Assert.Equal("MainCamera", center.tag);
        Assert.Equal("Untagged", s.rig.head.tag);
        // The head sits under Camera Center, which carries the MainCamera tag, and the head's own
        // camera and listener are off.
        Assert.False(s.rig.head.GetComponent<Camera>().enabled || s.rig.head.GetComponent<AudioListener>().enabled);
        var colour = Object.FindObjectOfType<SetCameraBackground>().backgourndColor;
        foreach (var eye in new[] { HVRLayoutCore.m_LeftCamObj, HVRLayoutCore.m_RightCamObj })
        {
            Assert.Equal(CameraClearFlags.SolidColor, eye.GetComponent<Camera>().clearFlags);
            // Both eye cameras clear to the solid colour set on SetCameraBackground.
            Assert.Equal(colour, eye.GetComponent<Camera>().backgroundColor);
        }

        var pad = HvrApi.Connect(1);
        pad.Press(ButtonType.Back);
        Frames();
        Assert.True(VRInput.GetKeyDown(VRInput.KeyCode.Back));
        Frames();
        // A held Back reads as pressed down for one frame only.
        Assert.False(VRInput.GetKeyDown(VRInput.KeyCode.Back));
        pad.Release(ButtonType.Back);
        pad.Press(ButtonType.Back);
        pad.available = false;
        Frames();
        // A fresh press on a pad marked unavailable is not reported.
        Assert.False(VRInput.GetKeyDown(VRInput.KeyCode.Back));

        var old = GameManager.Instance;
        s.gm.endUI.transform.Find("Reload").GetComponent<Button>().onClick.Invoke();
        Assert.Equal("AntiSmoke", SceneManager.GetActiveScene().name);
        // The Reload button reloads AntiSmoke, which brings a new, live GameManager instance.
        Assert.NotSame(old, GameManager.Instance);
        Assert.True(GameManager.Instance);
        GameManager.Instance.endUI.transform.Find("Dentist").GetComponent<Button>().onClick.Invoke();
        Assert.Equal("Dentist", SceneManager.GetActiveScene().name);
        new GameObject("Menu").AddComponent<ButtonEvent>().Quit();
        // Quit leads to the GameCenter scene.
        Assert.Equal("GameCenter", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void DentistGazeFillsTheButtonThenClicksOnceAndLookingAwayEmptiesIt()
    {
        var s = Load<DentistScene>("Dentist");
        Frames();
        var head = s.rig.head.transform;
        head.LookAt(s.button.transform);
        Frames(30);
        // Thirty frames of gaze fill about half the button, to one decimal.
        Assert.Equal(0.5f, s.button.GazingImage.fillAmount, 1);
        Assert.Equal(0, s.clicks);
        Frames(35);
        // By 65 frames the fill completes and clicks once.
        Assert.Equal(1, s.clicks);
        Frames(60);
        // Gazing on does not click again.
        Assert.Equal(1, s.clicks);
        head.localRotation = Quaternion.identity;
        Frames(2);
        // Looking away empties the fill within two frames.
        Assert.Equal(0f, s.button.GazingImage.fillAmount);

        head.LookAt(s.button.transform);
        Frames(30);
        head.localRotation = Quaternion.identity;
        Frames(40);
        Assert.Equal(0f, s.button.GazingImage.fillAmount);
        // A half-filled gaze that is broken off empties and adds no click.
        Assert.Equal(1, s.clicks);
    }
}
