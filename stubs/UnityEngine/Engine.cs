// Stand-in for the Unity engine: the frame loop (lifecycle, scene wiring, coroutines, Invoke, Destroy, prefabs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public static class Engine
    {
        internal class Inv { public MonoBehaviour owner; public string method; public float due, rate; }
        internal static List<GameObject> all = new List<GameObject>();
        internal static List<Coroutine> cos = new List<Coroutine>();
        internal static List<Inv> invokes = new List<Inv>();
        static List<(Object o, float due)> destroys = new List<(Object, float)>();
        static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static int frame;
        const float Eps = 1e-4f;

        public static string ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
        public static bool QuitRequested;
        public static IEnumerable<GameObject> SceneObjects => all.Where(InScene).ToList();

        public static GameObject Prefab(string name) => new GameObject(name) { prefab = true };

        public static void Frame(float deltaTime)
        {
            frame++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            if (frame == 1) foreach (var g in SceneObjects) if (g.transform.p == null) Ready(g);
            var list = SceneObjects.SelectMany(g => g.comps).OfType<MonoBehaviour>().Where(b => b.state == 2).ToList();
            foreach (var b in list) if (!b.started && !b.dead && b.isActiveAndEnabled) { b.started = true; if (Call(b, "Start") is IEnumerator e) StartCo(b, e, null); }
            foreach (var b in list) if (b.started && !b.dead && b.isActiveAndEnabled) Call(b, "Update");
            foreach (var c in cos.ToList())
                if (c.owner.dead || !c.owner.go.activeInHierarchy) c.done = true;
                else if (!c.done && c.frame != frame) Step(c);
            cos.RemoveAll(c => c.done);
            foreach (var i in invokes.ToList())
            {
                if (i.owner.dead) { invokes.Remove(i); continue; }
                if (Time.time < i.due - Eps || !invokes.Contains(i)) continue;
                if (i.rate > 0) i.due += i.rate; else invokes.Remove(i);
                Call(i.owner, i.method);
            }
            foreach (var d in destroys.ToList()) if (Time.time >= d.due - Eps) { destroys.Remove(d); DestroyNow(d.o); }
        }

        public static void Reset()
        {
            foreach (var g in all.ToList()) if (g.transform.p == null) DestroyNow(g);
            all.Clear(); cos.Clear(); invokes.Clear(); destroys.Clear();
            Time.time = Time.deltaTime = 0;
            frame = 0;
            QuitRequested = false;
        }

        internal static bool InScene(GameObject g)
        {
            while (g.transform.p != null) g = g.transform.p.go;
            return !g.dead && !g.prefab;
        }
        internal static List<GameObject> Tree(GameObject g, List<GameObject> l = null)
        {
            (l ??= new List<GameObject>()).Add(g);
            foreach (var k in g.transform.kids) Tree(k.go, l);
            return l;
        }
        static IEnumerable<MonoBehaviour> Behaviours(GameObject g) => g.comps.OfType<MonoBehaviour>().ToList();

        // Lifecycle methods and Invoke targets by name, private ones and those of base classes too.
        internal static object Call(MonoBehaviour b, string name)
        {
            var key = (b.GetType(), name);
            if (!methods.TryGetValue(key, out var m))
            {
                for (var t = b.GetType(); m == null && t != null; t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == 0);
                methods[key] = m;
            }
            try { return m?.Invoke(b, null); }
            catch (Exception e) { Report(e is TargetInvocationException t ? t.InnerException : e); return null; }
        }
        internal static void Report(Exception e) =>
            Console.WriteLine($"[exception] {e.GetType().Name}: {e.Message}\n{string.Join("\n", (e.StackTrace ?? "").Split('\n').Where(l => !l.Contains("System.Reflection") && !l.Contains("InvokeStub_")).Take(3))}");

        // Scene wiring: null public/[SerializeField] fields of a GameObject or Component type get a child named after the field.
        static void Wire(MonoBehaviour b)
        {
            b.state = 1;
            // As Unity's serializer: a serialized string is never null, nor a [Serializable] class or a List.
            for (var t = b.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (Serialized(f) && !f.IsInitOnly && f.GetValue(b) == null)
                        if (f.FieldType == typeof(string)) f.SetValue(b, "");
                        else if (f.FieldType.IsClass && !typeof(Object).IsAssignableFrom(f.FieldType) && (f.FieldType.IsSerializable || f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)) && f.FieldType.GetConstructor(Type.EmptyTypes) != null)
                            f.SetValue(b, Activator.CreateInstance(f.FieldType));
            // Unity leaves an unassigned GameObject or Component field null, but this stub fills
            // it with a new child object named after the field. Wiring stops on objects at depth 3
            // or more, so their reference fields stay null here too.
            if (b.go.depth >= 3) return;
            for (var t = b.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var ft = f.FieldType;
                    if (!Serialized(f) || f.IsInitOnly || ft == b.GetType() || ft.IsAbstract
                        || !(ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft)) || f.GetValue(b) is not null) continue;
                    var g = new GameObject(f.Name) { depth = b.go.depth + 1 };
                    g.transform.Link(b.transform);
                    object v = ft == typeof(GameObject) ? g : ft.IsInstanceOfType(g.transform) ? g.transform : g.Add(ft);
                    if (v is UI.Button) g.Add(typeof(UI.Image)); // a UI Button comes with its Image, as in Unity
                    f.SetValue(b, v);
                    foreach (var c in Behaviours(g)) Wire(c);
                }
        }
        static void Awake(MonoBehaviour b)
        {
            b.state = 2;
            Call(b, "Awake");
            if (b.enabled && !b.dead && b.go.activeInHierarchy) Call(b, "OnEnable");
        }
        // Wires every new component of a scene tree, then awakes those on active objects.
        static void Ready(GameObject root)
        {
            if (!InScene(root)) return;
            foreach (var g in Tree(root)) foreach (var b in Behaviours(g)) if (b.state == 0) Wire(b);
            foreach (var g in Tree(root)) foreach (var b in Behaviours(g)) if (b.state == 1 && !b.dead && g.activeInHierarchy) Awake(b);
        }
        // Before the first frame the start builds the scene: wiring and Awake wait for the first Frame. Afterwards as Unity: at once.
        internal static void Added(Component c) { if (frame > 0 && c is MonoBehaviour) Ready(c.go); }
        internal static void Change(GameObject g, Action act)
        {
            bool Live(GameObject x) => x.activeInHierarchy && InScene(x);
            var before = Tree(g).Where(Live).ToHashSet();
            act();
            foreach (var x in Tree(g))
            {
                bool was = before.Contains(x), now = Live(x);
                if (was == now) continue;
                foreach (var b in Behaviours(x).Where(b => b.state == 2 && b.enabled)) Call(b, now ? "OnEnable" : "OnDisable");
                if (!now) cos.ForEach(c => c.done |= c.owner.go == x);
            }
            if (frame > 0) Ready(g);
        }

        internal static Coroutine StartCo(MonoBehaviour b, IEnumerator e, string method)
        {
            if (!b.go.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{b.name}' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = b, method = method };
            c.stack.Push(e);
            cos.Add(c);
            Step(c);
            return c;
        }
        // Runs a coroutine until it waits: null (a frame), WaitForSeconds, another Coroutine, or a nested IEnumerator driven by MoveNext.
        static void Step(Coroutine c)
        {
            c.frame = frame;
            try
            {
                while (!c.done)
                {
                    if (c.wait != null && !c.wait.done || Time.time < c.until - Eps) return;
                    c.wait = null;
                    var e = c.stack.Peek();
                    if (!e.MoveNext())
                    {
                        c.stack.Pop();
                        c.done = c.stack.Count == 0;
                        continue;
                    }
                    switch (e.Current)
                    {
                        case WaitForSeconds w: c.until = Time.time + w.seconds; return;
                        case Coroutine k: c.wait = k; break;
                        case IEnumerator n: c.stack.Push(n); break;
                        // Any other yielded value, whatever its type, resumes on the next frame.
                        // In Unity, some yield instructions, such as WaitForEndOfFrame or an
                        // AsyncOperation, wait differently.
                        default: return;
                    }
                }
            }
            catch (Exception x) { Report(x); c.done = true; }
        }

        internal static void Destroy(Object o, float t) { if (o) destroys.Add((o, Time.time + t)); }
        static void DestroyNow(Object o)
        {
            if (!o) return;
            if (o is GameObject g)
            {
                var tree = Tree(g);
                bool scene = InScene(g);
                foreach (var x in tree)
                    foreach (var b in Behaviours(x).Where(b => b.state == 2 && scene))
                    {
                        if (b.enabled && x.activeInHierarchy) Call(b, "OnDisable");
                        Call(b, "OnDestroy");
                    }
                g.transform.Link(null);
                foreach (var x in tree) { x.dead = true; x.comps.ForEach(c => c.dead = true); all.Remove(x); }
            }
            else if (o is Component c && !(o is Transform))
            {
                if (c is MonoBehaviour b && b.state == 2 && InScene(b.go))
                {
                    if (b.isActiveAndEnabled) Call(b, "OnDisable");
                    Call(b, "OnDestroy");
                }
                c.dead = true;
                c.go.comps.Remove(c);
            }
            else o.dead = true;
        }

        // Instantiate: clones the tree, points references inside it at the clone's objects, copies UnityEvent listener lists.
        internal static T Clone<T>(T o, Transform parent, Vector3? pos, Quaternion? rot) where T : Object
        {
            var src = o as GameObject ?? (o as Component)?.go;
            if (src == null) return (T)o.Copy();
            var map = new Dictionary<object, object>();
            var root = CloneTree(src, map);
            root.name = src.name + "(Clone)";
            foreach (var c in map.Values.OfType<Component>().Where(c => !(c is Transform)).ToList())
                for (var t = c.GetType(); t != typeof(Component); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        var v = f.GetValue(c);
                        if (v is UnityEventBase ev) f.SetValue(c, ev.Copy());
                        else if (v is Object || v is IList || Serialized(f)) f.SetValue(c, Copy(v, map));
                    }
            root.transform.Link(parent);
            if (pos != null) root.transform.position = pos.Value;
            if (rot != null) root.transform.rotation = rot.Value;
            Ready(root);
            return (T)map[o];
        }
        static bool Serialized(FieldInfo f) => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized;
        // As Unity's serializer: each clone gets its own copy of a list, an array or a [Serializable] class; Objects in it point at the clone's.
        static object Copy(object v, Dictionary<object, object> map)
        {
            if (v is Object r) return map.TryGetValue(r, out var n) ? n : r;
            if (v is IList l)
            {
                var nl = v is Array a ? (IList)a.Clone() : (IList)Activator.CreateInstance(v.GetType());
                for (int i = 0; i < l.Count; i++)
                    if (nl is Array) nl[i] = Copy(l[i], map); else nl.Add(Copy(l[i], map));
                return nl;
            }
            if (v == null || v is string || v.GetType().IsValueType || !v.GetType().IsSerializable) return v;
            var k = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(v, null);
            foreach (var f in v.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Where(Serialized))
                f.SetValue(k, Copy(f.GetValue(k), map));
            return k;
        }
        static GameObject CloneTree(GameObject s, Dictionary<object, object> map)
        {
            var g = new GameObject(s.name) { self = s.self, depth = s.depth };
            map[s] = g;
            map[s.transform] = g.transform;
            g.transform.CopyFrom(s.transform);
            foreach (var c in s.comps.Skip(1))
            {
                var k = (Component)c.Copy();
                k.go = g;
                if (k is MonoBehaviour b) { b.state = 0; b.started = false; }
                g.comps.Add(k);
                map[c] = k;
            }
            foreach (var t in s.transform.kids) CloneTree(t.go, map).transform.Link(g.transform);
            return g;
        }
    }
}
