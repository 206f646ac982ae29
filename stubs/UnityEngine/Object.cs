// Plain stand-in of the Unity engine's scene objects (Object, GameObject, Component, Transform) and its
// frame loop, for running the game's scripts without Unity. Nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        public virtual string name { get; set; }

        static bool IsNull(Object o) => (object)o == null || o.destroyed;
        public static bool operator ==(Object a, Object b) =>
            (object)a == null || (object)b == null ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();
        internal Object Copy() => (Object)MemberwiseClone();

        public static GameObject Instantiate(GameObject original, Transform parent) =>
            (GameObject)Engine.Clone(original, parent, null, null)[original];

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent) =>
            (GameObject)Engine.Clone(original, parent, position, rotation)[original];

        public static void Destroy(Object obj)
        {
            if ((object)obj != null) Engine.pending.Add(obj);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (var g in Engine.All())
                if (g.activeInHierarchy)
                    foreach (var c in g.components)
                        if (c is T t) return t;
            return null;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool root)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            if (root) Engine.roots.Add(this);
        }

        public Transform transform { get; }
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parentT == null || transform.parentT.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            if (activeInHierarchy) Engine.Awake(this);
        }

        public T GetComponent<T>()
        {
            foreach (var c in components)
                if (c is T t) return t;
            return default;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            if (activeInHierarchy) Engine.Awake(this);
            return c;
        }

        public static GameObject Find(string name)
        {
            foreach (var g in Engine.All())
                if (g.activeInHierarchy && g.name == name) return g;
            return null;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Engine.Step((this, routine));
            return new Coroutine();
        }
    }

    public class Coroutine { }
    public class WaitForEndOfFrame { }

    public class Transform : Component
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;
        public Transform parent => parentT;
        public int childCount => children.Count;
        public Transform GetChild(int i) => children[i];

        public Vector3 lossyScale => parentT == null ? localScale : Vector3.Scale(parentT.lossyScale, localScale);

        public Vector3 position
        {
            // Parent rotation is ignored, so a child's position is only scaled and moved, where
            // Unity also turns it by the parent's rotation; a parent at (1,0,0) with scale 2 and a
            // child at local (1,0,0) give (3,0,0).
            get => parentT == null ? localPosition : parentT.position + Vector3.Scale(parentT.lossyScale, localPosition);
            set
            {
                if (parentT == null) { localPosition = value; return; }
                Vector3 s = parentT.lossyScale, d = value - parentT.position, l = localPosition;
                // a zero parent scale leaves that axis as it is
                localPosition = new Vector3(s.x != 0 ? d.x / s.x : l.x, s.y != 0 ? d.y / s.y : l.y, s.z != 0 ? d.z / s.z : l.z);
            }
        }

        public Quaternion rotation
        {
            // Euler angles are simply added, which matches Unity only for turns about one axis;
            // Unity composes the rotations.
            get => parentT == null ? localRotation : Quaternion.Euler(parentT.rotation.eulerAngles + localRotation.eulerAngles);
            set => localRotation = parentT == null ? value : Quaternion.Euler(value.eulerAngles - parentT.rotation.eulerAngles);
        }

        public void SetParent(Transform parent)
        {
            Unlink();
            Link(parent);
            if (gameObject.activeInHierarchy) Engine.Awake(gameObject);
        }

        /// <summary>
        /// Only direct children are searched, by exact name; Unity's Transform.Find also follows
        /// paths such as "a/b".
        /// </summary>
        public Transform Find(string name)
        {
            foreach (var t in children)
                if (t.name == name) return t;
            return null;
        }

        internal void Unlink()
        {
            if (parentT != null) parentT.children.Remove(this);
            else Engine.roots.Remove(gameObject);
            parentT = null;
        }

        internal void Link(Transform parent)
        {
            parentT = parent;
            if (parent != null) parent.children.Add(this);
            else Engine.roots.Add(gameObject);
        }
    }

    // The frame loop, driven by the host (stubs/Player): Update(), the tweens, LateUpdate().
    public static class Engine
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static List<Object> pending = new List<Object>();
        static List<(MonoBehaviour owner, IEnumerator it)> nextFrame = new List<(MonoBehaviour, IEnumerator)>();
        static List<(MonoBehaviour owner, IEnumerator it)> endOfFrame = new List<(MonoBehaviour, IEnumerator)>();
        /// <summary>
        /// Only these four messages are sent, so OnEnable, OnDisable, OnDestroy and FixedUpdate are
        /// never called, unlike in Unity.
        /// </summary>
        static readonly string[] messages = { "Awake", "Start", "Update", "LateUpdate" };
        static readonly Dictionary<Type, MethodInfo[]> methods = new Dictionary<Type, MethodInfo[]>();

        public static void Update()
        {
            var resume = nextFrame;
            nextFrame = new List<(MonoBehaviour, IEnumerator)>();
            var all = Behaviours();
            foreach (var b in all) Start(b);
            foreach (var b in all)
                if (Live(b)) { Start(b); Call(b, 2); }
            Resume(resume);
        }

        public static void LateUpdate()
        {
            foreach (var b in Behaviours())
                if (Live(b) && b.started) Call(b, 3);
            var resume = endOfFrame;
            endOfFrame = new List<(MonoBehaviour, IEnumerator)>();
            Resume(resume);
            var kill = pending;
            pending = new List<Object>();
            foreach (var o in kill) Kill(o);
        }

        public static void Reset()
        {
            foreach (var g in roots) Mark(g);
            roots.Clear();
            pending.Clear();
            nextFrame.Clear();
            endOfFrame.Clear();
            Input.Clear();
            Application.isQuitting = false;
            RenderTexture.active = null;
        }

        // Awake for every behaviour not yet awoken, depth-first, parent's components before the children's.
        internal static void Awake(GameObject go)
        {
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour b && !b.awoken && go.activeInHierarchy) { b.awoken = true; Call(b, 0); }
            foreach (var t in go.transform.children.ToArray())
                if (t.gameObject.activeInHierarchy) Awake(t.gameObject);
        }

        internal static void Step((MonoBehaviour owner, IEnumerator it) r)
        {
            // Any yielded value other than WaitForEndOfFrame, including a wait object or a nested
            // coroutine, resumes the routine on the next frame, whereas Unity waits for the time
            // to pass or for the nested routine to end.
            if (r.it.MoveNext()) (r.it.Current is WaitForEndOfFrame ? endOfFrame : nextFrame).Add(r);
        }

        internal static List<GameObject> All()
        {
            var list = new List<GameObject>();
            foreach (var g in roots) Collect(g, list);
            return list;
        }

        static void Collect(GameObject g, List<GameObject> list)
        {
            list.Add(g);
            foreach (var t in g.transform.children) Collect(t.gameObject, list);
        }

        static List<MonoBehaviour> Behaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (var g in All())
                foreach (var c in g.components)
                    if (c is MonoBehaviour b) list.Add(b);
            return list;
        }

        static bool Live(MonoBehaviour b) => !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;

        static void Start(MonoBehaviour b)
        {
            if (Live(b) && !b.started) { b.started = true; Call(b, 1); }
        }

        static void Resume(List<(MonoBehaviour owner, IEnumerator it)> list)
        {
            // A coroutine stops here only when its owner is destroyed; Unity also stops it when
            // the owner's GameObject is deactivated.
            foreach (var r in list)
                if (r.owner) Step(r); // a destroyed owner's coroutines stop
        }

        static void Call(MonoBehaviour b, int message)
        {
            var type = b.GetType();
            if (!methods.TryGetValue(type, out var found))
            {
                found = new MethodInfo[messages.Length];
                for (int i = 0; i < messages.Length; i++)
                    for (var t = type; found[i] == null && t != typeof(MonoBehaviour); t = t.BaseType)
                        found[i] = t.GetMethod(messages[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic
                            | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[type] = found;
            }
            // DoNotWrapExceptions lets an exception from a script leave the frame at once and skip
            // the remaining scripts, while Unity logs it and goes on with the others.
            found[message]?.Invoke(b, BindingFlags.DoNotWrapExceptions, null, null, null);
        }

        static void Kill(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject g) { g.transform.Unlink(); Mark(g); }
            else if (o is Component c) { c.destroyed = true; c.gameObject.components.Remove(c); }
            else o.destroyed = true;
        }

        static void Mark(GameObject g)
        {
            g.destroyed = true;
            foreach (var c in g.components) c.destroyed = true;
            foreach (var t in g.transform.children) Mark(t.gameObject);
        }

        // Clones a hierarchy; the map goes from each original object and component to its clone.
        internal static Dictionary<Object, Object> Clone(GameObject original, Transform parent, Vector3? position, Quaternion? rotation)
        {
            var map = new Dictionary<Object, Object>();
            var go = CloneTree(original, map);
            go.name = original.name + "(Clone)";
            go.transform.Link(parent);
            if (position.HasValue) go.transform.position = position.Value;
            if (rotation.HasValue) go.transform.rotation = rotation.Value;
            foreach (var clone in map.Values)
                if (clone is MonoBehaviour) Remap(clone, map);
            if (go.activeInHierarchy) Awake(go);
            return map;
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, false) { active = src.active };
            Transform s = src.transform, t = go.transform;
            t.localPosition = s.localPosition;
            t.localRotation = s.localRotation;
            t.localScale = s.localScale;
            map[src] = go;
            map[s] = t;
            foreach (var c in src.components)
            {
                if (c is Transform) continue;
                // MemberwiseClone copies every field, including non-serialized ones, and shares
                // lists and other reference objects with the original, where Unity's Instantiate
                // copies only serialized data.
                var k = (Component)c.Copy();
                k.gameObject = go;
                if (k is MonoBehaviour b) b.awoken = b.started = false;
                if (k is Renderer r) r.own = false;
                go.components.Add(k);
                map[c] = k;
            }
            foreach (var child in s.children)
                CloneTree(child.gameObject, map).transform.Link(t);
            return go;
        }

        // Fields that point inside the cloned hierarchy (also inside arrays) point at the clone's counterpart.
        static void Remap(Object clone, Dictionary<Object, Object> map)
        {
            // Only fields of MonoBehaviour clones, held directly or in arrays, are redirected;
            // references in lists or in other component types still point at the originals, unlike
            // in Unity.
            for (var t = clone.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var v = f.GetValue(clone);
                    if (v is Object o && map.TryGetValue(o, out var n)) f.SetValue(clone, n);
                    else if (v is Object[] arr)
                    {
                        var copy = (Object[])arr.Clone();
                        for (int i = 0; i < copy.Length; i++)
                            if ((object)copy[i] != null && map.TryGetValue(copy[i], out var m)) copy[i] = m;
                        f.SetValue(clone, copy);
                    }
                }
        }
    }
}
