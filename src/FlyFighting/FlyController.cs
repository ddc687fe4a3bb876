/*
 * Moves one fly between FlyPosition nodes, tracks its health and a 0 to 1 danger level, and
 * handles hits and death. SetPosition picks a target and enters FlyMove, which FixedUpdate steps
 * until arrival. Idle then enters FlyIdle, which Update counts down before RandomPosition picks
 * the next node. Danger rises with hits, decays over time, and is fed into the inspector curves to
 * set speed and idle times. When health reaches 0, Update sends Fly_Dead and destroys the fly.
 */
using System.Collections.Generic;
using UnityEngine;

namespace FlyFighting
{
    public class FlyController : MonoBehaviour
    {
        enum State
        {
            FlyIdle,
            FlyMove,
        }

        public float speed = 1f;

        public ParticleSystem frightenEfx;

        public ParticleSystem sweatEfx;

        public GameObject ElectricShockDeathEfx;

        /// <summary>
        /// One-shot inspector switch: when set, the next Update clears it and plays the frighten
        /// effect.
        /// </summary>
        public bool test;

        private FlyPosition mCurrentPosition;
        private Vector3 mTargetPosition;
        private State mState;
        private float mIdleTime;
        private float mFlySpeed;

        [SerializeField]
        private int _maxHealth = 12;

        [SerializeField]
        private int _health = 6;

        public float mDanger = 0f;
        /// <summary>
        /// Added to mDanger on each damaging hit, with the result clamped to 1.
        /// </summary>
        public float mDangerDelta = 0.1f;

        /// <summary>
        /// _minDanger maps the fraction of health lost to a floor for mDanger. The other curves map
        /// mDanger to recovery rate, move speed, and idle or hide durations.
        /// </summary>
        [SerializeField]
        private AnimationCurve _minDanger;
        [SerializeField]
        private AnimationCurve _dangerRecover;
        [SerializeField]
        private AnimationCurve _maxSpeed;
        [SerializeField]
        private AnimationCurve _maxFlyIdleTime;
        [SerializeField]
        private AnimationCurve _minHideTime;
        [SerializeField]
        private AnimationCurve _maxHideTime;


        /// <summary>
        /// Type of the latest OnHit, read on death to decide whether the electric shock effect and
        /// sound play.
        /// </summary>
        private DamageType mLastDamageType;

        /// <summary>
        /// Every fly registers here in Awake and leaves in OnDestroy.
        /// </summary>
        static private List<FlyController> _flies = new List<FlyController>();

        public static List<FlyController> flies
        {
            get
            {
                if (_flies == null) _flies = new List<FlyController>();
                return _flies;
            }
        }

        void Awake()
        {
            _flies.Add(this);

            // Health always starts full here, replacing any serialized _health value.
            _health = _maxHealth;
            // Chooses the first target as soon as the fly exists.
            RandomPosition();
        }

        void OnDestroy()
        {
            _flies.Remove(this);
        }

        void Update()
        {
            if(test)
            {
                test = false;
                if (frightenEfx != null) frightenEfx.Play();
            }

            // The Fly_Dead message carries this object so listeners can score it before Destroy
            // removes it at the end of the frame.
            if (_health == 0)
            {
                GameEventHandler.SendMessage(MessageType.Level, MsgLevel.Fly_Dead, gameObject);

                if (mLastDamageType == DamageType.ElectricShock && ElectricShockDeathEfx != null)
                {
                    Instantiate(ElectricShockDeathEfx, transform.position, transform.rotation);

                    if(dead != null)
                    {
                        AudioSource.PlayClipAtPoint(dead, transform.position);
                    }
                }
                Destroy(gameObject);
                return;
            }

            // Danger decays at a rate read from the curve at its current value. It then cannot
            // fall below the floor set by lost health: with 6 of 12 health left, the floor is
            // _minDanger evaluated at 0.5.
            mDanger -= _dangerRecover.Evaluate(mDanger) * Time.deltaTime;
            mDanger = Mathf.Clamp(mDanger, _minDanger.Evaluate(1f - _health / (float)_maxHealth), 1f);


            if (sweatEfx != null)
            {
                if (mDanger >= .5f)
                {
                    if (!sweatEfx.isPlaying) sweatEfx.Play();
                }
                else
                {
                    if (sweatEfx.isPlaying) sweatEfx.Stop(true, ParticleSystemStopBehavior.StopEmitting);
                }
            }

            // Only idling runs per frame here; movement runs in FixedUpdate.
            switch (mState)
            {
                case State.FlyIdle:
                    FlyIdle();
                    break;
            }
        }

        void FixedUpdate()
        {
            if (_health == 0)
            {
                return;
            }

            switch (mState)
            {
                case State.FlyMove:
                    FlyMove();
                    break;
            }
        }

        void FlyIdle()
        {
            if ((mIdleTime -= Time.deltaTime) < 0)
            {
                RandomPosition();
            }
        }

        void Idle()
        {
            mState = State.FlyIdle;

            // A node with zero radius counts as a hiding spot and uses the hide time range. Other
            // nodes idle for anywhere from 0 to the max fly idle time.
            if (mCurrentPosition != null && mCurrentPosition._radius == 0)
            {
                mIdleTime = Random.Range(_minHideTime.Evaluate(mDanger), _maxHideTime.Evaluate(mDanger));
            }
            else
            {
                mIdleTime = UnityEngine.Random.Range(0, _maxFlyIdleTime.Evaluate(mDanger));
            }
        }

        void FlyMove()
        {
            var dir = mTargetPosition - transform.position;
            // Speed scales down inside 0.1 units of the target: at 0.05 units away breakRate is
            // 0.5, so the fly moves at half speed.
            float breakDistance = 0.1f;
            float breakRate = dir.magnitude / breakDistance;
            if (breakRate > 1) breakRate = 1;

            transform.position += (dir.normalized * (breakRate * mFlySpeed * Time.fixedDeltaTime));

            // Arrival is declared once the remaining distance is at most 0.00001 units (0.0001
            // times 0.1).
            if (breakRate <= 0.0001f)
            {
                Idle();
            }
        }

        void RandomPosition()
        {
            // With no current node, the fly starts at the nearest position not of Danger type,
            // compared by squared distance. Otherwise it moves to a random connection of the
            // current node.
            if (mCurrentPosition == null)
            {
                float nearest = float.MaxValue;
                int index = -1;
                for (int i = 0; i < FlyPosition.positions.Count; i++)
                {
                    if (FlyPosition.positions[i].type == FlyPosition.PositionType.Danger)
                        continue;

                    var delta = (transform.position - FlyPosition.positions[i].transform.position).sqrMagnitude;
                    
                    if (nearest > delta)
                    {
                        nearest = delta;
                        index = i;
                    }
                }

                SetPosition(FlyPosition.positions[index], false);
            }
            else
            {
                // The integer Random.Range excludes its upper bound, so any connection index can
                // be chosen.
                SetPosition(mCurrentPosition._connections[Random.Range(0, mCurrentPosition._connections.Count)], false);
            }
        }

        void SetPosition(FlyPosition pos, bool run = false)
        {
            if (pos == null)
                return;

            mCurrentPosition = pos;

            mTargetPosition = pos.transform.position;

            if (pos._radius != 0)
            {
                // Each axis gets an offset of up to plus or minus radius, so the target lies in a
                // cube around the node.
                mTargetPosition += pos._radius * new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f));
            }

            mState = State.FlyMove;

            // Fleeing after a hit multiplies the curve speed by 1.5.
            mFlySpeed = _maxSpeed.Evaluate(mDanger) * (run ? 1.5f : 1);
        }

        public void OnHit(GameObject b, int damage, DamageType type = DamageType.Normal)
        {
            if (_health <= 0)
                return;

            mLastDamageType = type;

            // Escape damage only plays the escape clip; health, danger and movement stay
            // unchanged.
            if (type == DamageType.Escape)
            {
                if (escape)
                {
                    AudioSource.PlayClipAtPoint(escape, transform.position);
                }
                return;
            }

            if (frightenEfx != null)
            {
                // Stop then Play restarts the effect even if it is still playing.
                frightenEfx.Stop();
                frightenEfx.Play();
            }

            mDanger = Mathf.Clamp(mDanger + mDangerDelta, 0, 1);
            _health = Mathf.Clamp(_health - damage, 0, _maxHealth);

            var dir = transform.position - b.transform.position;

            // The direction away from the hitter is flattened onto the plane facing the main
            // camera, so movement along the view axis is ignored.
            dir = Vector3.ProjectOnPlane(dir, GameObject.FindGameObjectWithTag("MainCamera").transform.forward);

            float maxDot = -1;
            FlyPosition ret = null;

            // Picks the connection whose direction from the fly best matches that flattened
            // direction. Because the test is >=, a later equal match wins.
            for (int i = 0; i < mCurrentPosition._connections.Count; i++)
            {
                float dot = Vector3.Dot((mCurrentPosition._connections[i].transform.position - transform.position).normalized, dir);
                if (dot >= maxDot)
                {
                    maxDot = dot;
                    ret = mCurrentPosition._connections[i];
                }
            }

            SetPosition(ret, true);
        }

        public void Frighten()
        {
            if (frightenEfx != null)
                frightenEfx.Play();

            // Frighten moves to a random connection without the 1.5 run speed boost.
            RandomPosition();
        }

        public AudioClip dead;
        public AudioClip escape;
    }
}
