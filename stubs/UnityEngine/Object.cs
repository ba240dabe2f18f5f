// Stand-in for the Unity engine: the object model (Object, GameObject, Component, Behaviour,
// MonoBehaviour, ScriptableObject, Transform) with Unity's null semantics and lifecycle calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        private string objectName = "";

        public virtual string name { get => objectName; set => objectName = value; }

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static implicit operator bool(Object o) => !IsNull(o);
        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name;

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null, false, default, Quaternion.identity);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false, default, Quaternion.identity);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Instantiate(original, null, true, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => Instantiate(original, parent, true, position, rotation);

        static T Instantiate<T>(T original, Transform parent, bool place, Vector3 position, Quaternion rotation) where T : Object
        {
            if (original is ScriptableObject so)
                return (T)(Object)Serializer.CloneAsset(so);
            GameObject source = original is Component c ? c.gameObject : (GameObject)(Object)original;
            var map = new Dictionary<object, object>();
            GameObject clone = Serializer.CloneHierarchy(source, map);
            clone.name = source.name + "(Clone)";
            clone.transform.SetParent(parent, false);
            if (place)
            {
                clone.transform.position = position;
                clone.transform.rotation = rotation;
            }
            clone.Enter();
            return original is Component ? (T)map[original] : (T)(Object)clone;
        }

        public static void Destroy(Object obj)
        {
            if (obj) Engine.destroyQueue.Add(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject go) go.Kill();
            else if (obj is Component c) c.Kill();
            else obj.destroyed = true;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target is Component c ? c.gameObject : (GameObject)target;
            // The root of any object is kept, so passing a child keeps its whole tree. Unity
            // honours only root GameObjects or components on them, and ignores any other object
            // with a warning.
            go.transform.root.gameObject.keep = true;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)Serializer.Create(typeof(T));
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool activeSelf_ = true, inScene, keep;

        public GameObject(string name) : this(name, true) { }
        internal GameObject(string name, bool scene, bool rect = false)
        {
            this.name = name;
            Attach(rect ? new RectTransform() : new Transform());
            if (scene)
            {
                inScene = true;
                Engine.roots.Add(this);
            }
        }

        public Transform transform => (Transform)components[0];
        public bool activeSelf => activeSelf_;
        public bool activeInHierarchy => activeSelf_ && (transform.parent == null ? inScene : transform.parent.gameObject.activeInHierarchy);

        internal void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            var c = (Component)Serializer.Create(type);
            Attach(c);
            if (activeInHierarchy) c.Wake();
            return c;
        }

        public T GetComponent<T>() => (T)(object)components.FirstOrDefault(c => c is T && c);
        public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && c);
        public T[] GetComponents<T>() => components.Where(c => c is T && c).Cast<T>().ToArray();
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
        /// <summary>
        /// Walks every object under this one, whether it is active or not. Unity's
        /// GetComponentsInChildren and GetComponentInChildren skip components on inactive
        /// GameObjects unless includeInactive is passed.
        /// </summary>
        public T[] GetComponentsInChildren<T>() => Tree().SelectMany(g => g.GetComponents<T>()).ToArray();

        internal IEnumerable<GameObject> Tree()
        {
            yield return this;
            foreach (var child in transform.children.ToList())
                foreach (var g in child.gameObject.Tree())
                    yield return g;
        }

        public void SetActive(bool value)
        {
            if (activeSelf_ == value) return;
            if (!value) Switch(false);
            activeSelf_ = value;
            if (value) Switch(true);
        }

        /// <summary>Calls Awake/OnEnable or OnDisable on the part of the tree that turns on or off.</summary>
        internal void Switch(bool on)
        {
            if (!activeInHierarchy) return;
            foreach (var g in Tree().Where(g => g.activeInHierarchy).ToList())
                foreach (var c in g.components.ToList())
                    if (on) c.Wake(); else c.Sleep();
        }

        internal void Enter()
        {
            inScene = true;
            foreach (var g in Tree()) g.inScene = true;
            if (transform.parent == null) Engine.roots.Add(this);
            Switch(true);
        }

        internal void Kill()
        {
            if (destroyed) return;
            var tree = Tree().ToList();
            foreach (var g in tree)
                foreach (var c in g.components.ToList())
                    c.Sleep();
            foreach (var g in tree)
                foreach (var c in g.components.ToList())
                    if (c is MonoBehaviour mb && mb.awoken) Engine.Send(mb, "OnDestroy");
            transform.SetParent(null, false);
            Engine.roots.Remove(this);
            foreach (var g in tree)
            {
                g.destroyed = true;
                foreach (var c in g.components) c.destroyed = true;
            }
        }

        public static GameObject Find(string name)
        {
            var parts = name.Split('/');
            // A name without '/' is matched only against active root objects. Unity's
            // GameObject.Find matches an active object of that name at any depth.
            var root = Engine.roots.FirstOrDefault(r => r.name == parts[0] && r.activeInHierarchy);
            if (root == null || parts.Length == 1) return root;
            var t = root.transform.Find(string.Join("/", parts.Skip(1)));
            return t != null && t.gameObject.activeInHierarchy ? t.gameObject : null;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();

        internal virtual void Wake() { }
        internal virtual void Sleep() { }

        internal void Kill()
        {
            Sleep();
            if (this is MonoBehaviour mb && mb.awoken) Engine.Send(mb, "OnDestroy");
            gameObject.components.Remove(this);
            destroyed = true;
        }
    }

    public class Behaviour : Component
    {
        internal bool enabledSelf = true;
        internal bool awoken, live;

        public bool enabled
        {
            get => enabledSelf;
            set
            {
                if (enabledSelf == value) return;
                enabledSelf = value;
                if (awoken && gameObject.activeInHierarchy)
                {
                    if (value) Wake(); else Sleep();
                }
            }
        }

        public bool isActiveAndEnabled => enabledSelf && gameObject.activeInHierarchy;

        internal override void Wake()
        {
            if (!awoken)
            {
                awoken = true;
                OnAwake();
            }
            if (enabledSelf && !live && !destroyed && gameObject.activeInHierarchy)
            {
                live = true;
                OnLive(true);
            }
        }

        internal override void Sleep()
        {
            if (!live) return;
            live = false;
            OnLive(false);
        }

        internal virtual void OnAwake() => Engine.behaviours.Add(this);
        internal virtual void OnLive(bool on) { }
        internal virtual void Tick(float deltaTime) { }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        internal override void OnAwake()
        {
            base.OnAwake();
            Engine.Send(this, "Awake");
        }

        internal override void OnLive(bool on) => Engine.Send(this, on ? "OnEnable" : "OnDisable");
    }

    public class Transform : Component
    {
        internal List<Transform> children = new List<Transform>();
        private Transform parent_;
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get => parent_; set => SetParent(value, true); }
        public Transform root => parent_ == null ? this : parent_.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform value, bool worldPositionStays)
        {
            Vector3 pos = position;
            Quaternion rot = rotation;
            bool wasActive = gameObject.activeInHierarchy;
            if (wasActive && value != null && !value.gameObject.activeInHierarchy) gameObject.Switch(false);
            if (parent_ != null) parent_.children.Remove(this);
            else Engine.roots.Remove(gameObject);
            parent_ = value;
            if (value != null) value.children.Add(this);
            else if (gameObject.inScene && !gameObject.destroyed) Engine.roots.Add(gameObject);
            // Only the world position and rotation are restored. Unity also adjusts localScale so
            // that the world scale stays the same.
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
            }
            if (!wasActive && gameObject.inScene) gameObject.Switch(true);
        }

        /// <summary>
        /// World scale here is the componentwise product of the local scales up the chain, with
        /// rotation ignored, while Unity composes full matrices. For example, a point at local (1,
        /// 0, 0) under a child turned 90° about z, whose parent has scale (2, 1, 1), lands 2 along
        /// y from the child here and 1 in Unity.
        /// </summary>
        Vector3 Scale => parent_ == null ? localScale : Vector3.Scale(parent_.Scale, localScale);

        public Vector3 position
        {
            get => parent_ == null ? localPosition : parent_.position + parent_.rotation * Vector3.Scale(parent_.Scale, localPosition);
            set => localPosition = parent_ == null ? value : Vector3.Unscale(Quaternion.Inverse(parent_.rotation) * (value - parent_.position), parent_.Scale);
        }

        public Quaternion rotation
        {
            get => parent_ == null ? localRotation : parent_.rotation * localRotation;
            set => localRotation = parent_ == null ? value : Quaternion.Inverse(parent_.rotation) * value;
        }

        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (var part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
    }
}
