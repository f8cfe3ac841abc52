// Stand-in for the Unity engine's runtime (UnityEngine): scenes, the frame loop, Invoke, coroutines,
// Destroy, Instantiate and the blank-scene rules of shared/STANDIN.md. The player (stubs/Player)
// drives it; scripts never call Host directly.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Player")]

namespace UnityEngine
{
    public sealed class Scene
    {
        public string name;
        public readonly List<GameObject> objects = new List<GameObject>();
        internal readonly List<MonoBehaviour> scripts = new List<MonoBehaviour>();
    }

    public static class Host
    {
        public const int BlankCount = 32;
        public const float FrameTime = 1f / 60f;

        public static Scene scene = new Scene { name = "" };
        // every scene's controller types (the player's scene table): rule 1 leaves those of other scenes null
        public static HashSet<Type> controllerTypes = new HashSet<Type>();
        public static Action tweens;            // LeanTween's frame step
        public static Action<string> sceneLoader; // the player's scene table
        public static bool quitRequested;

        static string pendingScene;
        static bool loading;
        static readonly List<MonoBehaviour> toAwake = new List<MonoBehaviour>();
        static readonly List<(Object obj, float at)> toDestroy = new List<(Object, float)>();

        sealed class Invocation { public MonoBehaviour target; public string method; public float at, rate; }
        static readonly List<Invocation> invocations = new List<Invocation>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        // ---- scripts' callbacks: an exception is logged, as Unity does, and the frame goes on
        public static void guard(Action a)
        {
            try { a(); }
            catch (Exception e) { report(e); }
        }

        public static void report(Exception e)
        {
            // Only the exception type, the message and the first stack-trace line are printed,
            // where Unity logs the whole trace.
            if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            Console.WriteLine("Exception: " + e.GetType().Name + ": " + e.Message + " " + (e.StackTrace ?? "").Split('\n').FirstOrDefault()?.Trim());
        }

        public static MethodInfo method(Type t, string name)
        {
            if (methods.TryGetValue((t, name), out var m)) return m;
            for (var k = t; k != null && m == null; k = k.BaseType)
                m = k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == 0);
            return methods[(t, name)] = m;
        }

        public static void call(MonoBehaviour m, string name)
        {
            var mi = method(m.GetType(), name);
            if (mi == null) return;
            guard(() =>
            {
                var r = mi.Invoke(m, null);
                // Any method called this way that returns an IEnumerator becomes a coroutine,
                // Awake included, which Unity does not run as a coroutine.
                if (r is IEnumerator e) m.StartCoroutine(e);
            });
        }

        // ---- scenes
        public static void LoadScene(string name) => pendingScene = name;

        /// <summary>Replaces the scene now: the player's scene table creates the controllers in make.</summary>
        public static void openScene(string name, Action make)
        {
            foreach (var go in scene.objects.ToList()) kill(go);
            invocations.Clear(); coroutines.Clear(); toDestroy.Clear(); toAwake.Clear();
            scene = new Scene { name = name };
            loading = true;
            make();
            loading = false;
            var awake = toAwake.ToList();
            toAwake.Clear();
            foreach (var m in awake) wake(m);
        }

        public static void register(GameObject go)
        {
            go.scene = scene;
            scene.objects.Add(go);
        }

        public static GameObject find(string name) =>
            scene.objects.FirstOrDefault(g => !g.destroyed && g.name == name && g.activeInHierarchy);

        public static IEnumerable<T> live<T>() where T : Component =>
            scene.objects.Where(g => !g.destroyed).SelectMany(g => g.components).Where(c => !c.destroyed).OfType<T>();

        public static IEnumerable<Component> live(Type t) =>
            scene.objects.Where(g => !g.destroyed).SelectMany(g => g.components).Where(c => !c.destroyed && t.IsInstanceOfType(c));

        public static string path(Transform t) => t.parentT == null ? t.gameObject.name : path(t.parentT) + "/" + t.gameObject.name;

        // ---- components and the blank-scene rules
        public static Component addComponent(GameObject go, Type t, Action<Component> inspector = null)
        {
            var c = (Component)Activator.CreateInstance(t);
            go.addComponentRaw(c);
            inspector?.Invoke(c);
            if (c is MonoBehaviour m)
            {
                if (!go.prefab) go.scene.scripts.Add(m);
                fill(m);
                if (loading) toAwake.Add(m); else wake(m);
            }
            return c;
        }

        static void wake(MonoBehaviour m)
        {
            if (m.awoken || m.destroyed || !m.gameObject.activeInHierarchy) return;
            m.awoken = true;
            call(m, "Awake");
            if (m.enabled) call(m, "OnEnable");
        }

        internal static void activated(GameObject go)
        {
            foreach (var m in scriptsUnder(go))
                if (!m.awoken) wake(m);
                else if (m.enabled) call(m, "OnEnable");
        }

        internal static void deactivated(GameObject go)
        {
            foreach (var m in scriptsUnder(go)) if (m.awoken && m.enabled) call(m, "OnDisable");
            coroutines.RemoveAll(c => !c.owner.gameObject.activeInHierarchy);
        }

        static List<MonoBehaviour> scriptsUnder(GameObject go)
        {
            var all = new List<MonoBehaviour>();
            void walk(Transform t)
            {
                all.AddRange(t.gameObject.components.OfType<MonoBehaviour>());
                foreach (var c in t.children.ToList()) walk(c);
            }
            walk(go.transform);
            return all;
        }

        public static GameObject blankObject(string name) => new GameObject(name, true);

        internal static void blankChild(Transform parent, int i)
        {
            var go = new GameObject(i.ToString(), true, parent.gameObject.prefab);
            go.transform.parentT = parent;
            parent.children.Add(go.transform);
        }

        /// <summary>
        /// Only public fields count, so a private field marked SerializeField is never filled,
        /// although Unity serializes it.
        /// </summary>
        static bool serialized(FieldInfo f) => f.IsPublic && !f.IsStatic && !f.IsInitOnly && !f.IsNotSerialized;

        /// <summary>Rule 1: serialized fields of engine-object types left null are filled.</summary>
        public static void fill(MonoBehaviour m)
        {
            for (var k = m.GetType(); k != null && k != typeof(MonoBehaviour); k = k.BaseType)
                foreach (var f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!serialized(f)) continue;
                    var ft = f.FieldType;
                    if (typeof(Object).IsAssignableFrom(ft))
                    {
                        if ((Object)f.GetValue(m) == null) f.SetValue(m, blankFor(ft, f.Name, m.gameObject.prefab, true));
                    }
                    else if (ft.IsArray && typeof(Object).IsAssignableFrom(ft.GetElementType()))
                    {
                        var et = ft.GetElementType();
                        var arr = (Array)f.GetValue(m);
                        // A null or empty array of engine objects becomes BlankCount (32) blanks;
                        // Unity leaves an unassigned array empty.
                        if (arr == null || arr.Length == 0) { arr = Array.CreateInstance(et, BlankCount); f.SetValue(m, arr); }
                        for (int i = 0; i < arr.Length; i++)
                            if ((Object)arr.GetValue(i) == null) arr.SetValue(blankFor(et, f.Name + i, m.gameObject.prefab, false), i);
                    }
                }
        }

        static Object blankFor(Type t, string name, bool prefab, bool shared)
        {
            if (t == typeof(GameObject)) return new GameObject(name, true, prefab);
            if (typeof(Transform).IsAssignableFrom(t)) return new GameObject(name, true, prefab).transform;
            if (typeof(Component).IsAssignableFrom(t))
            {
                if (t.IsAbstract) return null;
                if (typeof(MonoBehaviour).IsAssignableFrom(t) && shared)
                {
                    var existing = live(t).FirstOrDefault();
                    if (existing != null) return existing;
                    if (controllerTypes.Contains(t)) return null;
                }
                return new GameObject(name, true, prefab).AddComponent(t);
            }
            if (t.IsAbstract) return null;
            var asset = (Object)Activator.CreateInstance(t);
            asset.name = name;
            return asset;
        }

        // ---- Instantiate: the object with its children and components; references inside it are remapped
        internal static Object instantiate(Object original, Transform parent, bool worldStays, (Vector3 p, Quaternion r)? at)
        {
            if (original is GameObject || original is Component)
            {
                var srcGo = original is GameObject g ? g : ((Component)original).gameObject;
                var map = new Dictionary<object, object>();
                var clone = cloneTree(srcGo, map);
                clone.name = srcGo.name + "(Clone)";
                // The clone is always parented with its local values kept: worldStays is ignored,
                // so Instantiate(original, parent, true) does not keep the original's world
                // position as Unity does.
                if (parent != null) clone.transform.SetParent(parent, false);
                if (at.HasValue) { clone.transform.position = at.Value.p; clone.transform.rotation = at.Value.r; }
                var scripts = new List<MonoBehaviour>();
                foreach (var c in map.Values.OfType<MonoBehaviour>())
                {
                    remap(c, map);
                    scene.scripts.Add(c);
                    scripts.Add(c);
                }
                foreach (var c in scripts) fill(c);
                foreach (var c in scripts) if (loading) toAwake.Add(c); else wake(c);
                return original is GameObject ? clone : (Object)map[original];
            }
            return original.cloneAsset();
        }

        static GameObject cloneTree(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name, src.blank);
            map[src] = go;
            var t = go.transform; var st = src.transform;
            map[st] = t;
            t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
            if (st is RectTransform sr) ((RectTransform)t).sizeDelta = sr.sizeDelta;
            go.childrenMade = src.childrenMade;
            foreach (var c in src.components.Skip(1).Where(c => !c.destroyed))
            {
                // MemberwiseClone copies every field, private and non-serialized ones too, and
                // shares lists and other references apart from the engine objects and arrays that
                // remap replaces; Unity's Instantiate copies serialized data only.
                var copy = c.cloneComponent();
                if (copy is MonoBehaviour m) { m.awoken = false; m.started = false; }
                go.addComponentRaw(copy);
                map[c] = copy;
            }
            foreach (var child in st.children)
            {
                var cc = cloneTree(child.gameObject, map);
                cc.transform.parentT = t;
                t.children.Add(cc.transform);
            }
            if (!src.activeSelf) go.SetActive(false);
            return go;
        }

        static void remap(MonoBehaviour m, Dictionary<object, object> map)
        {
            for (var k = m.GetType(); k != null && k != typeof(MonoBehaviour); k = k.BaseType)
                foreach (var f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var v = f.GetValue(m);
                    if (v is Object o && map.TryGetValue(o, out var n)) f.SetValue(m, n);
                    else if (v is Array a && typeof(Object).IsAssignableFrom(f.FieldType.GetElementType()))
                    {
                        var copy = (Array)a.Clone();
                        for (int i = 0; i < copy.Length; i++)
                            if (copy.GetValue(i) is Object e && map.TryGetValue(e, out var ne)) copy.SetValue(ne, i);
                        f.SetValue(m, copy);
                    }
                }
        }

        // ---- Destroy
        internal static void destroyLater(Object o, float t)
        {
            if (!ReferenceEquals(o, null)) toDestroy.Add((o, Time.time + t));
        }

        /// <summary>
        /// Nothing here calls OnDisable or OnDestroy, which Unity sends to the scripts of a
        /// destroyed object.
        /// </summary>
        static void kill(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject go)
            {
                foreach (var c in go.transform.children.ToList()) kill(c.gameObject);
                foreach (var c in go.components) c.destroyed = true;
                go.destroyed = true;
                go.transform.parentT?.children.Remove(go.transform);
                go.scene?.objects.Remove(go);
                go.scene?.scripts.RemoveAll(m => m.gameObject == go);
            }
            else if (o is Component c)
            {
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                if (c is MonoBehaviour m) c.gameObject.scene?.scripts.Remove(m);
            }
            else o.destroyed = true;
        }

        // ---- Invoke / InvokeRepeating (by method name, private ones too)
        internal static void invoke(MonoBehaviour m, string name, float time, float rate) =>
            invocations.Add(new Invocation { target = m, method = name, at = Time.time + time, rate = rate });
        internal static void cancelInvoke(MonoBehaviour m, string name) =>
            invocations.RemoveAll(i => i.target == (object)m && (name == null || i.method == name));

        // ---- coroutines
        internal static Coroutine startCoroutine(MonoBehaviour m, IEnumerator e)
        {
            var c = new Coroutine { owner = m };
            c.stack.Push(e);
            step(c);
            if (!c.done) coroutines.Add(c);
            return c;
        }

        static void step(Coroutine c)
        {
            guard(() =>
            {
                while (c.stack.Count > 0)
                {
                    var e = c.stack.Peek();
                    if (!e.MoveNext()) { c.stack.Pop(); continue; }
                    var y = e.Current;
                    // Only WaitForSeconds and nested IEnumerators are understood; any other yield,
                    // a Coroutine included, resumes next frame, whereas Unity waits for a yielded
                    // Coroutine to finish.
                    if (y is WaitForSeconds w) c.waitUntil = Time.time + w.seconds;
                    else if (y is IEnumerator inner) { c.stack.Push(inner); continue; }
                    return;
                }
                c.done = true;
            });
            if (c.stack.Count == 0) c.done = true;
        }

        // ---- the frame: Start, Update, coroutines, Invoke, LeanTween, then Destroy and a pending LoadScene
        public static void frame()
        {
            var scripts = scene.scripts.ToList();
            foreach (var m in scripts)
                if (!m.started && !m.destroyed && m.enabled && m.gameObject.activeInHierarchy)
                {
                    m.started = true;
                    call(m, "Start");
                }
            // Only Update is sent each frame; Unity also sends FixedUpdate and LateUpdate, which
            // never run here.
            foreach (var m in scripts)
                if (m.started && !m.destroyed && m.enabled && m.gameObject.activeInHierarchy) callUpdate(m);

            foreach (var c in coroutines.ToList())
            {
                if (c.done || c.owner.destroyed) { coroutines.Remove(c); continue; }
                if (Time.time + FrameTime * 0.5f < c.waitUntil) continue;
                step(c);
                if (c.done) coroutines.Remove(c);
            }

            foreach (var i in invocations.ToList())
            {
                if (!invocations.Contains(i)) continue;
                if (i.target.destroyed) { invocations.Remove(i); continue; }
                if (Time.time + FrameTime * 0.5f < i.at) continue;
                if (i.rate > 0) i.at += i.rate; else invocations.Remove(i);
                var mi = method(i.target.GetType(), i.method);
                if (mi == null) Debug.LogError("Trying to Invoke method: " + i.target.GetType().Name + "." + i.method + " couldn't be called.");
                else guard(() => mi.Invoke(i.target, null));
            }

            if (tweens != null) guard(tweens);

            foreach (var d in toDestroy.ToList())
                if (Time.time + FrameTime * 0.5f >= d.at) { toDestroy.Remove(d); kill(d.obj); }

            Time.advance();
            AudioSource.advance();
            Input.endFrame();

            if (pendingScene != null)
            {
                var s = pendingScene;
                pendingScene = null;
                sceneLoader(s);
            }
        }

        static readonly Dictionary<Type, MethodInfo> updates = new Dictionary<Type, MethodInfo>();
        static void callUpdate(MonoBehaviour m)
        {
            var t = m.GetType();
            if (!updates.TryGetValue(t, out var mi)) updates[t] = mi = method(t, "Update");
            if (mi != null) guard(() => mi.Invoke(m, null));
        }
    }
}
