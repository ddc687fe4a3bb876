/*
 * Polls GameController's score every frame to hand out rewards and weapon upgrades. Score
 * milestones in timeGains are consumed front to back, one per frame. Each either clones the bomb
 * template, or plays a sound, shows a toast and adds time. While the state is Started, the weapon
 * ladder advances and the current weapon is shown; otherwise it resets to the first weapon with
 * all of them hidden.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace FlyFighting
{
    public class WeaponManager : MonoBehaviour
    {
        [Serializable]
        public struct Weapon
        {
            public GameObject weapon;
            public int unlockScore;
        }
        [Serializable]
        public struct TimeGain
        {
            public int score;
            public int time;
            public bool bomb;
        }
        public List<Weapon> weapons;
        public List<TimeGain> timeGains;

        public AudioClip upgrade;
        public AudioClip timeUp;

        public GameObject bomb;

        public GameObject timeUpToast;
        public string timeUpTextFormat="时间 +{0}s";

        int currentWeapon;
        AudioSource mSource;
        void Awake()
        {
            for (int i = 0; i < weapons.Count; i++)
            {
                weapons[i].weapon.gameObject.SetActive(false);
            }
            mSource = GetComponent<AudioSource>();
        }

        private void Update()
        {
            // Only the first entry is checked, in any game state, so timeGains must be ordered by
            // ascending score; removed entries are not restored when a game restarts.
            if (timeGains.Count > 0 && timeGains[0].score <= GameController.score)
            {
                if (timeGains[0].bomb)
                {
                    if (bomb != null)
                    {
                        // The clone is placed under the template's parent with its pose and then
                        // activated, so the template itself can stay inactive.
                        GameObject go = Instantiate(bomb, bomb.transform.parent);
                        go.SetActive(true);
                        go.transform.position = bomb.transform.position;
                        go.transform.rotation = bomb.transform.rotation;
                    }
                }
                else
                {
                    if (timeUp != null && mSource != null)
                    {
                        mSource.clip = timeUp;
                        mSource.Play();
                    }
                    if(timeUpToast!=null)
                    {
                        GameObject go = Instantiate(timeUpToast);
                        go.SetActive(true);
                        go.transform.position = timeUpToast.transform.position;
                        go.transform.rotation = timeUpToast.transform.rotation;
                        // With time 10, the default format reads "时间 +10s".
                        go.GetComponentInChildren<Text>().text=string.Format(timeUpTextFormat,timeGains[0].time);
                    }
                    GameController.AddTime(timeGains[0].time);
                }
                timeGains.RemoveAt(0);
            }

            if (GameController.gameState == GameController.GameState.Started)
            {
                // The score stored on the current weapon is the threshold for moving to the next
                // one: with thresholds 50 and 150, score 60 equips the second weapon and 160 the
                // third. At most one step is taken per frame, and the last weapon stays.
                if (weapons[currentWeapon].unlockScore <= GameController.score)
                {
                    if (currentWeapon < weapons.Count - 1)
                    {
                        weapons[currentWeapon].weapon.SetActive(false);
                        currentWeapon++;
                        if (upgrade != null && mSource != null)
                        {
                            mSource.clip = upgrade;
                            mSource.Play();
                        }
                    }
                }
                weapons[currentWeapon].weapon.SetActive(true);
            }
            else
            {
                currentWeapon = 0;
                for (int i = 0; i < weapons.Count; i++)
                {
                    weapons[i].weapon.gameObject.SetActive(false);
                }
            }
        }

    }
}
