// Stands in for the Unity engine: the host-only members (not Unity's), together in one file.
// The host runs frames, resets the engine, makes prefabs, registers scene builders, plays input
// and builds animator controllers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static partial class Engine
    {
        /// <summary>What the engine plays: sounds and scene loads, one line each.</summary>
        public static event Action<string> Reported;

        /// <summary>Raised by Reset, so that other stand-ins clear their own state too.</summary>
        public static event Action Resetting;

        /// <summary>One frame of dt seconds (unscaled).</summary>
        public static void Tick(float dt)
        {
            inFrame = true;
            try
            {
                Frame(dt);
            }
            finally
            {
                inFrame = false;
            }
            if (pendingScene != null)
            {
                var name = pendingScene;
                pendingScene = null;
                LoadScene(name);
            }
        }

        /// <summary>Runs frames of dt until the given seconds of unscaled time have passed.</summary>
        public static void Run(float seconds, float dt = 1f / 60f)
        {
            for (int i = Mathf.RoundToInt(seconds / dt); i > 0; i--) Tick(dt);
        }

        /// <summary>Ends every object and clears the stand-in's own state.</summary>
        public static void Reset()
        {
            foreach (var go in live.Where(g => g.transform.parent == null).ToArray()) DestroyNow(go);
            live.Clear();
            destroyQueue.Clear();
            invokes.Clear();
            coroutines.Clear();
            scenes.Clear();
            pendingScene = null;
            building = 0;
            fixedClock = 0;
            Reported = null;
            Time.time = Time.deltaTime = Time.unscaledDeltaTime = Time.unscaledTime = 0;
            Time.frameCount = 0;
            Time.timeScale = 1;
            Input.Clear();
            Physics.Clear();
            PlayerPrefs.DeleteAll();
            SceneManagement.SceneManager.activeScene = "";
            Resetting?.Invoke();
        }

        /// <summary>Makes a built object, with its children, a template: its scripts never run and no
        /// Find sees it; Instantiate makes live copies. Call it once its hierarchy is complete.</summary>
        public static GameObject Prefab(GameObject root)
        {
            foreach (var go in Hierarchy(root).ToArray())
            {
                go.prefab = true;
                live.Remove(go);
            }
            return root;
        }

        /// <summary>A named layer of the project's settings (the next free user layer for a new name).</summary>
        public static int Layer(string name)
        {
            if (!LayerMask.layers.TryGetValue(name, out var layer))
                LayerMask.layers[name] = layer = Math.Max(8, LayerMask.layers.Values.Max() + 1);
            return layer;
        }

        /// <summary>The builder that SceneManager.LoadScene(name) runs.</summary>
        public static void RegisterScene(string name, Action build)
        {
            scenes[name] = build;
        }
    }

    public static partial class Input
    {
        /// <summary>The key goes down on the next frame and stays held until released.</summary>
        public static void Press(KeyCode key) { Press(key.ToString()); }
        public static void Release(KeyCode key) { Release(key.ToString()); }
        public static void SetButton(string name, bool down)
        {
            if (down) Press("button:" + name);
            else Release("button:" + name);
        }
        public static void SetAxis(string name, float value) { axes[name] = value; }

        static void Press(string key)
        {
            if (!held.Contains(key)) downFrame[key] = Time.frameCount + 1;
            held.Add(key);
        }
        static void Release(string key)
        {
            if (held.Remove(key)) upFrame[key] = Time.frameCount + 1;
        }
        internal static void Clear()
        {
            held.Clear();
            downFrame.Clear();
            upFrame.Clear();
            axes.Clear();
        }
    }

    public partial class RuntimeAnimatorController
    {
        /// <summary>Adds a state (the first one added is the default): its length in seconds, whether
        /// it loops, and the state it goes to when done.</summary>
        public RuntimeAnimatorController State(string name, float length = 1f, bool loop = false, string next = null)
        {
            states.Add(new AnimState { name = name, length = length, loop = loop, next = next });
            return this;
        }
        /// <summary>From any state, the trigger moves to the state.</summary>
        public RuntimeAnimatorController OnTrigger(string trigger, string state)
        {
            triggers[trigger] = state;
            return this;
        }
        /// <summary>From any state, the int parameter taking the value moves to the state.</summary>
        public RuntimeAnimatorController OnInt(string parameter, int value, string state)
        {
            ints[(parameter, value)] = state;
            return this;
        }
        /// <summary>A clip event: at the normalised time of the state, calls the method on the scripts.</summary>
        public RuntimeAnimatorController Event(string state, float normalizedTime, string method)
        {
            states.First(s => s.name == state).events.Add((normalizedTime, method));
            return this;
        }
    }
}
