// Stands in for the Unity engine: the player loop that runs the scripts (lifecycle messages,
// Instantiate, Destroy, Invoke, coroutines, scene loads), headless.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static partial class Engine
    {
        internal static List<GameObject> live = new List<GameObject>();
        internal static List<(Object obj, float due)> destroyQueue = new List<(Object, float)>();
        internal static List<(MonoBehaviour owner, string method, float due, float repeat)> invokes = new List<(MonoBehaviour, string, float, float)>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static int building;
        internal static bool inFrame;
        internal static string pendingScene;
        static float fixedClock;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static void Report(string what)
        {
            Reported?.Invoke(what);
        }

        /// <summary>Calls the method of that name on the object, with the argument where it takes one.</summary>
        internal static object Call(object target, string name, object arg)
        {
            var type = target.GetType();
            if (!methods.TryGetValue((type, name), out var m))
            {
                for (var t = type; t != null && m == null; t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(x => x.Name == name && x.GetParameters().Length <= 1).OrderByDescending(x => x.GetParameters().Length).FirstOrDefault();
                methods[(type, name)] = m;
            }
            if (m == null) return null;
            try
            {
                return m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        static IEnumerable<MonoBehaviour> Scripts(GameObject go)
        {
            return go.components.OfType<MonoBehaviour>().Where(m => !m.destroyed);
        }

        static IEnumerable<GameObject> Hierarchy(GameObject go)
        {
            yield return go;
            foreach (var c in go.transform.children.ToArray())
                foreach (var g in Hierarchy(c.gameObject)) yield return g;
        }

        /// <summary>Brings a script's Awake, OnEnable and OnDisable up to date with its object's state.</summary>
        static void Refresh(MonoBehaviour mb)
        {
            var go = mb.gameObject;
            bool active = !mb.destroyed && go.isLive && go.activeInHierarchy;
            if (active && !mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake", null);
            }
            bool on = active && mb.enabled && go.activeInHierarchy;
            if (on && !mb.isOn)
            {
                mb.isOn = true;
                Call(mb, "OnEnable", null);
            }
            else if (!on && mb.isOn)
            {
                mb.isOn = false;
                Call(mb, "OnDisable", null);
            }
        }

        static void RefreshAll(IEnumerable<GameObject> gos)
        {
            foreach (var source in gos.SelectMany(g => g.components.OfType<AudioSource>()).ToArray()) source.Awake();
            foreach (var go in gos.ToArray())
                foreach (var mb in Scripts(go).ToArray()) Refresh(mb);
        }

        internal static void ComponentAdded(Component c)
        {
            if (c is MonoBehaviour mb && building == 0 && c.gameObject.isLive) Refresh(mb);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b is MonoBehaviour mb && building == 0 && b.gameObject.isLive) Refresh(mb);
        }

        internal static void ActiveChanged(GameObject go)
        {
            if (building > 0 || !go.isLive) return;
            var all = Hierarchy(go).ToArray();
            RefreshAll(all);
            if (!go.activeInHierarchy)
                foreach (var co in coroutines.Where(c => all.Contains(c.owner.gameObject))) co.done = true;
        }

        internal static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation, bool worldStays = false)
        {
            var src = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<object, object>();
            var root = CloneObject(src, map);
            root.name = src.name + "(Clone)";
            foreach (var pair in map.ToArray())
                if (pair.Key is Component from) CopyFields(from, (Component)pair.Value, map);
            var t = root.transform;
            if (parent != null) t.SetParent(parent, worldStays);
            if (position.HasValue) t.position = position.Value;
            if (rotation.HasValue) t.rotation = rotation.Value;
            var all = Hierarchy(root).ToArray();
            live.AddRange(all);
            if (building == 0) RefreshAll(all);
            return (Object)map[original];
        }

        static GameObject CloneObject(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name, src.activeSelf) { tag = src.tag, layer = src.layer };
            map[src] = go;
            foreach (var c in src.components.Where(c => !c.destroyed))
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                map[c] = copy;
            }
            foreach (var child in src.transform.children)
            {
                var cc = CloneObject(child.gameObject, map);
                cc.transform.mParent = go.transform;
                go.transform.children.Add(cc.transform);
            }
            return go;
        }

        static readonly Assembly engineAssembly = typeof(Engine).Assembly;

        /// <summary>Copies what Unity serializes: the engine's own component state, and the scripts'
        /// public and [SerializeField] fields; references into the copied hierarchy point at the copies.</summary>
        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (var t = from.GetType(); t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly) continue;
                    if (t.Assembly != engineAssembly && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    f.SetValue(to, MapValue(f.GetValue(from), map));
                }
            }
        }

        static object MapValue(object v, Dictionary<object, object> map)
        {
            // Delegates are shared with the original, whereas Unity, which does not serialize
            // them, leaves the clone's field as its own initializer set it.
            if (v == null || v is string || v.GetType().IsPrimitive || v is Delegate) return v;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            if (v is Array a)
            {
                var copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(MapValue(a.GetValue(i), map), i);
                return copy;
            }
            var type = v.GetType();
            if (v is IList list && type.IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (var e in list) copy.Add(MapValue(e, map));
                return copy;
            }
            if (type.IsClass && type.IsSerializable)
            {
                var copy = Activator.CreateInstance(type, true);
                CopyFields(v, copy, map);
                return copy;
            }
            return v;
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject go)
            {
                var all = Hierarchy(go).ToArray();
                foreach (var g in all)
                    foreach (var mb in Scripts(g).ToArray()) End(mb);
                foreach (var g in all)
                {
                    g.destroyed = true;
                    foreach (var c in g.components) c.destroyed = true;
                    live.Remove(g);
                }
                if (go.transform.mParent != null) go.transform.mParent.children.Remove(go.transform);
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb) End(mb);
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void End(MonoBehaviour mb)
        {
            if (mb.isOn)
            {
                mb.isOn = false;
                Call(mb, "OnDisable", null);
            }
            if (mb.awoken) Call(mb, "OnDestroy", null);
            mb.destroyed = true;
            invokes.RemoveAll(i => i.owner == mb);
            foreach (var co in coroutines.Where(c => c.owner == mb)) co.done = true;
        }

        /// <summary>Runs a coroutine to its next yield and notes what it waits for.</summary>
        internal static void Step(Coroutine co)
        {
            if (co.done) return;
            if (!co.owner)
            {
                co.done = true;
                return;
            }
            bool more;
            try
            {
                more = co.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (!more)
            {
                co.done = true;
                return;
            }
            int frame = Time.frameCount;
            var current = co.routine.Current;
            if (current is WaitForSeconds ws)
            {
                float at = Time.time + ws.seconds;
                co.waitFor = (Func<bool>)(() => Time.frameCount > frame && Time.time >= at);
            }
            else if (current is IEnumerator nested)
            {
                var inner = co.owner.StartCoroutine(nested);
                co.waitFor = (Func<bool>)(() => inner.done);
            }
            else if (current is Coroutine other)
                co.waitFor = (Func<bool>)(() => other.done);
            else
                co.waitFor = (Func<bool>)(() => Time.frameCount > frame);
        }

        static void EachScript(string method, bool startedOnly = true)
        {
            foreach (var go in live.ToArray())
            {
                if (!go.isLive || !go.activeInHierarchy) continue;
                foreach (var mb in Scripts(go).ToArray())
                    if (mb.isOn && (mb.started || !startedOnly) && !mb.destroyed) Call(mb, method, null);
            }
        }

        static void Frame(float dt)
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = dt;
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.unscaledTime += dt;

            foreach (var go in live.ToArray())
                foreach (var mb in Scripts(go).ToArray())
                    if (mb.isOn && !mb.started && !mb.destroyed)
                    {
                        mb.started = true;
                        Call(mb, "Start", null);
                    }

            fixedClock += Time.deltaTime;
            float frameDelta = Time.deltaTime;
            // A long frame runs every fixed step that fits, with no cap like Unity's maximum delta
            // time.
            while (Time.fixedDeltaTime > 0 && fixedClock >= Time.fixedDeltaTime - 1e-5f)
            {
                fixedClock -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                // Time.time keeps the frame's value during FixedUpdate, whereas Unity returns the
                // fixed time there.
                EachScript("FixedUpdate");
                Physics.Step();
            }
            Time.deltaTime = frameDelta;

            EachScript("Update");

            foreach (var inv in invokes.ToArray())
            {
                if (inv.due > Time.time || !invokes.Remove(inv)) continue;
                if (!inv.owner) continue;
                if (inv.repeat >= 0) invokes.Add((inv.owner, inv.method, inv.due + Math.Max(inv.repeat, 1e-4f), inv.repeat));
                Call(inv.owner, inv.method, null);
            }
            foreach (var co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (!co.owner || !co.owner.gameObject.activeInHierarchy) co.done = true;
                else if (((Func<bool>)co.waitFor)()) Step(co);
            }
            coroutines.RemoveAll(c => c.done);

            foreach (var go in live.ToArray())
                if (go.activeInHierarchy)
                    foreach (var anim in go.components.OfType<Animator>().ToArray())
                        if (anim.enabled && !anim.destroyed) anim.Advance(Time.deltaTime);

            EachScript("LateUpdate");

            foreach (var d in destroyQueue.ToArray())
            {
                if (d.due > Time.time) continue;
                destroyQueue.Remove(d);
                DestroyNow(d.obj);
            }
        }

        internal static void LoadScene(string name)
        {
            // Outside a frame the old scene is torn down and the new one built at once, whereas
            // Unity's LoadScene always finishes in the next frame.
            if (inFrame)
            {
                pendingScene = name;
                return;
            }
            foreach (var go in live.Where(g => g.transform.parent == null && !g.keep).ToArray()) DestroyNow(go);
            SceneManagement.SceneManager.activeScene = name;
            Report("load scene " + name);
            if (scenes.TryGetValue(name, out var build)) Build(build);
        }

        /// <summary>Runs a builder as a scene load does: every object it makes exists before any Awake.</summary>
        public static void Build(Action build)
        {
            building++;
            try
            {
                build();
            }
            finally
            {
                building--;
            }
            if (building == 0) RefreshAll(live);
        }
    }
}
