// Stand-in for the Unity engine: GameObject and Component (active flags, components, Find).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal List<Component> comps = new List<Component>();
        internal bool self = true, prefab;
        internal int depth;
        public GameObject(string name = "New Game Object", params Type[] components)
        {
            this.name = name;
            // Every object's transform here is a RectTransform, held as comps[0]. In Unity, only
            // UI objects get a RectTransform and others get a plain Transform.
            comps.Add(new RectTransform { go = this });
            Engine.all.Add(this);
            foreach (var t in components) AddComponent(t);
        }
        public GameObject gameObject => this;
        public Transform transform => (Transform)comps[0];
        public bool activeSelf => self;
        public bool activeInHierarchy => self && (transform.p == null || transform.p.go.activeInHierarchy);
        public void SetActive(bool value) { if (value != self) Engine.Change(this, () => self = value); }
        public T GetComponent<T>() => comps.OfType<T>().FirstOrDefault();
        public Component GetComponent(Type t) => comps.FirstOrDefault(t.IsInstanceOfType);
        public T[] GetComponents<T>() => comps.OfType<T>().ToArray();
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type t) { var c = Add(t); Engine.Added(c); return c; }
        internal Component Add(Type t)
        {
            var c = (Component)Activator.CreateInstance(t, true);
            c.go = this;
            comps.Add(c);
            return c;
        }
        // Active objects only, by name or "a/b/c" path (a leading '/' means a root object), as Unity.
        public static GameObject Find(string name)
        {
            var parts = name.Trim('/').Split('/');
            return Engine.SceneObjects.FirstOrDefault(g => g.activeInHierarchy && Match(g.transform, parts, parts.Length - 1, name.StartsWith("/")));
        }
        static bool Match(Transform t, string[] parts, int i, bool root) =>
            t != null && t.name == parts[i] && (i == 0 ? !root || t.p == null : Match(t.p, parts, i - 1, root));
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public override string name { get => go.name; set => go.name = value; }
        public T GetComponent<T>() => go.GetComponent<T>();
    }
}
