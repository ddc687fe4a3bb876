// Stands in for the Unity engine's Animator: a controller of named states with a length, looping or
// not, an optional state to go to when done; moves to a state on a trigger or when an int parameter
// takes a value; clip events call a method by name at a normalised time.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public partial class RuntimeAnimatorController : Object
    {
        internal class AnimState
        {
            public string name, next;
            public float length;
            public bool loop;
            public List<(float time, string method)> events = new List<(float, string)>();
        }
        internal List<AnimState> states = new List<AnimState>();
        internal Dictionary<string, string> triggers = new Dictionary<string, string>();
        internal Dictionary<(string, int), string> ints = new Dictionary<(string, int), string>();
    }

    public struct AnimatorStateInfo
    {
        internal string name;
        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
        public bool IsName(string n) { return name == n; }
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        public float speed = 1f;
        [System.NonSerialized] RuntimeAnimatorController.AnimState state;
        [System.NonSerialized] float time;
        [System.NonSerialized] HashSet<string> triggers = new HashSet<string>();
        [System.NonSerialized] Dictionary<string, int> ints = new Dictionary<string, int>();
        [System.NonSerialized] List<string> changedInts = new List<string>();

        RuntimeAnimatorController.AnimState Find(string name)
        {
            return runtimeAnimatorController?.states.FirstOrDefault(s => s.name == name);
        }
        RuntimeAnimatorController.AnimState Current
        {
            get { return state ?? (state = runtimeAnimatorController?.states.FirstOrDefault()); }
        }

        /// <summary>
        /// The layer argument is ignored in this stub, which keeps a single layer; Unity plays the
        /// state on the given layer, and -1 there means the first layer holding a state of that
        /// name.
        /// </summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = 0f)
        {
            var s = Find(stateName);
            if (s == null) return;
            state = s;
            time = normalizedTime * s.length;
        }
        public void SetTrigger(string name) { triggers.Add(name); }
        public void SetInteger(string name, int value)
        {
            if (ints.TryGetValue(name, out var old) && old == value) return;
            ints[name] = value;
            changedInts.Add(name);
        }

        /// <summary>
        /// The layer argument is ignored here too, so every index reads the one state this stub
        /// keeps.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer)
        {
            var s = Current;
            return s == null ? default(AnimatorStateInfo)
                : new AnimatorStateInfo { name = s.name, length = s.length, normalizedTime = s.length > 0 ? time / s.length : 1f };
        }

        internal void Advance(float dt)
        {
            var c = runtimeAnimatorController;
            if (c == null || Current == null) return;
            foreach (var t in triggers.ToArray())
                if (c.triggers.TryGetValue(t, out var target))
                {
                    triggers.Remove(t);
                    Play(target);
                }
            foreach (var p in changedInts.ToArray())
                if (c.ints.TryGetValue((p, ints[p]), out var target)) Play(target);
            changedInts.Clear();

            var s = state;
            float before = s.length > 0 ? time / s.length : 1f;
            time += dt * speed;
            float after = s.length > 0 ? time / s.length : 1f;
            foreach (var e in s.events)
                for (float n = e.time; n <= after; n += 1f)
                {
                    if (n > before || before == 0 && n == 0) foreach (var mb in gameObject.components.OfType<MonoBehaviour>().ToArray()) Engine.Call(mb, e.method, null);
                    if (!s.loop) break;
                }
            if (!s.loop && after >= 1f && s.next != null && state == s) Play(s.next);
        }
    }
}
