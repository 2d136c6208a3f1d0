// Stand-in for Unity 4's scene objects (UnityEngine.Object, Component, Behaviour, MonoBehaviour,
// GameObject, Transform, Coroutine, WaitForSeconds): named objects that a destroyed state makes
// compare equal to null, GameObjects holding components in a Transform hierarchy (world position from
// the parents' position, rotation and scale), component look-ups that accept interfaces, Find by name,
// path or tag, SendMessage and coroutines. The life cycle and the frame loop live in EngineHost.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        private static int _nextId;
        [NonSerialized] internal readonly int _id = ++_nextId;
        [NonSerialized] internal bool _destroyed;
        [NonSerialized] private string _name = string.Empty;

        public virtual string name
        {
            get { return _name; }
            set { _name = value; }
        }

        private static bool IsNull(Object o) { return ReferenceEquals(o, null) || o._destroyed; }

        /// <summary>As in Unity, a destroyed object equals null.</summary>
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }
        public override int GetHashCode() { return _id; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        /// <summary>Destroys a GameObject (with its children) or a component at the end of the frame.</summary>
        public static void Destroy(Object obj) { EngineHost.QueueDestroy(obj); }

        /// <summary>Clones a GameObject tree (or the tree of a component, returning the clone's component).</summary>
        public static Object Instantiate(Object original) { return EngineHost.Instantiate(original, null, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return EngineHost.Instantiate(original, position, rotation);
        }

        /// <summary>Keeps the object's root alive through Application.LoadLevel.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject._dontDestroy = true;
        }

        /// <summary>Active scene GameObjects, or the components of that type on active scene objects.</summary>
        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (var go in EngineHost.LiveObjects)
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (var c in go._components)
                    if (type.IsInstanceOfType(c)) found.Add(c);
            }
            return found.ToArray();
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject _go;

        public GameObject gameObject { get { return _go; } }
        public Transform transform { get { return _go._transform; } }
        public Rigidbody rigidbody { get { return _go.rigidbody; } }
        public Collider collider { get { return _go.collider; } }

        public override string name
        {
            get { return _go.name; }
            set { _go.name = value; }
        }

        public string tag
        {
            get { return _go.tag; }
            set { _go.tag = value; }
        }

        public T GetComponent<T>() { return _go.GetComponent<T>(); }
        public T[] GetComponents<T>() { return _go.GetComponents<T>(); }
        public T[] GetComponentsInChildren<T>() { return _go.GetComponentsInChildren<T>(false); }
        public void SendMessage(string methodName, object value) { _go.SendMessage(methodName, value); }
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;

        /// <summary>A disabled behaviour gets no Update, FixedUpdate, LateUpdate or OnGUI; a script gets OnEnable/OnDisable.</summary>
        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (this is MonoBehaviour mb) EngineHost.Sync(mb);
            }
        }

        public bool isActiveAndEnabled { get { return _enabled && gameObject.activeInHierarchy; } }
    }

    /// <summary>Base of every script. Its life-cycle methods are found by name, whatever their visibility.</summary>
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool _awoken, _onEnabled, _started;

        /// <summary>Runs the routine up to its first yield now, then after Update each frame it waits for.</summary>
        public Coroutine StartCoroutine(IEnumerator routine) { return EngineHost.StartCoroutine(this, routine); }
    }

    public class YieldInstruction { }

    /// <summary>Waits the given seconds of scaled time (Time.time).</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;
        public WaitForSeconds(float seconds) { _seconds = seconds; }
    }

    /// <summary>A running coroutine; yielding it waits until it ends.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour _owner;
        internal IEnumerator _routine;
        internal bool _done;
        internal double _resumeAt;
        internal Coroutine _waitFor;
        internal int _lastFrame;
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal readonly Transform _transform;
        internal bool _activeSelf = true, _dontDestroy, _prefabRoot;
        private string _tag = "Untagged";

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool register)
        {
            this.name = name;
            _transform = new Transform { _go = this };
            _components.Add(_transform);
            if (register) EngineHost.Register(this);
        }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return _transform; } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        /// <summary>
        /// Any int is stored here; Unity accepts only layers 0 to 31 and reports an error
        /// otherwise.
        /// </summary>
        public int layer { get; set; }

        public string tag
        {
            get { return _tag; }
            // Any tag string is kept here, and null becomes "Untagged"; Unity throws when the tag
            // is not defined in the tag manager.
            set { _tag = value ?? "Untagged"; }
        }

        public bool activeSelf { get { return _activeSelf; } }

        /// <summary>Active itself and under active parents, in the scene (prefabs and destroyed objects are not).</summary>
        public bool activeInHierarchy
        {
            get
            {
                for (var t = _transform; t != null; t = t._parent)
                {
                    var go = t._go;
                    if (!go._activeSelf || go._prefabRoot || go._destroyed) return false;
                }
                return true;
            }
        }

        internal bool InPrefab
        {
            get
            {
                for (var t = _transform; t != null; t = t._parent)
                    if (t._go._prefabRoot) return true;
                return false;
            }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            _activeSelf = value;
            EngineHost.SyncTree(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type componentType)
        {
            var c = (Component)Activator.CreateInstance(componentType, true);
            EngineHost.Attach(this, c);
            if (c is MonoBehaviour mb) EngineHost.Sync(mb);
            return c;
        }

        /// <summary>
        /// T has no constraint here, so interfaces match; Unity 4 requires T to be a Component and
        /// cannot look up components by interface.
        /// </summary>
        public T GetComponent<T>()
        {
            foreach (var c in _components)
                if (c is T t) return t;
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in _components)
                if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponents<T>() { return _components.OfType<T>().ToArray(); }
        public Component[] GetComponents(Type type) { return _components.Where(type.IsInstanceOfType).ToArray(); }

        /// <summary>This object's and its descendants' components, depth first; inactive objects only when asked.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(_transform, includeInactive, found);
            return found.ToArray();
        }

        private static void Collect<T>(Transform t, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !t._go.activeInHierarchy) return;
            foreach (var c in t._go._components)
                if (c is T x) found.Add(x);
            foreach (var child in t._children) Collect(child, includeInactive, found);
        }

        /// <summary>Calls the named method (any visibility, with the value or without arguments) on every script here.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            if (!activeInHierarchy) return;
            var received = false;
            foreach (var c in _components.ToArray())
                if (c is MonoBehaviour mb) received |= EngineHost.Invoke(mb, methodName, value);
            if (!received)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        /// <summary>The first active object of that name; "A/B" is a path down from an object A ("/A/B": A is a root).</summary>
        public static GameObject Find(string name)
        {
            if (name.Contains('/'))
            {
                var fromRoot = name.StartsWith("/");
                var parts = name.TrimStart('/').Split('/', 2);
                foreach (var go in EngineHost.LiveObjects)
                {
                    if ((fromRoot && go._transform._parent != null) || go.name != parts[0]) continue;
                    var t = parts.Length > 1 ? go._transform.Find(parts[1]) : go._transform;
                    if (t != null && t._go.activeInHierarchy) return t._go;
                }
                return null;
            }
            foreach (var go in EngineHost.LiveObjects)
                if (go.name == name && go.activeInHierarchy) return go;
            return null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // A tag that no object carries gives an empty array here even when the tag is not
            // defined; Unity throws for an undefined tag.
            return EngineHost.LiveObjects.Where(go => go._tag == tag && go.activeInHierarchy).ToArray();
        }
    }

    /// <summary>
    /// Position, rotation (Euler degrees, Unity's z-x-y order) and scale relative to the parent. World
    /// values are composed through the parents; a rotation about z alone keeps its exact angle.
    /// </summary>
    public sealed class Transform : Component, IEnumerable
    {
        internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();
        private Vector3 _localPosition;
        private Vector3 _localEuler;
        private Vector3 _localScale = Vector3.one;

        internal Transform() { }

        public Vector3 localPosition
        {
            get { return _localPosition; }
            set { _localPosition = value; }
        }

        public Vector3 localEulerAngles
        {
            get { return _localEuler; }
            set { _localEuler = new Vector3(Mathf.NormalizeAngle(value.x), Mathf.NormalizeAngle(value.y), Mathf.NormalizeAngle(value.z)); }
        }

        public Quaternion localRotation
        {
            get { return Quaternion.Euler(_localEuler); }
            set { _localEuler = value.eulerAngles; }
        }

        public Vector3 localScale
        {
            get { return _localScale; }
            set { _localScale = value; }
        }

        public Vector3 position
        {
            get { return _parent == null ? _localPosition : _parent.TransformPoint(_localPosition); }
            set { _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
            set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get
            {
                if (!ChainZOnly) return rotation.eulerAngles;
                var z = 0f;
                for (var t = this; t != null; t = t._parent) z += t._localEuler.z;
                return new Vector3(0f, 0f, Mathf.NormalizeAngle(z));
            }
            set
            {
                if (_parent == null)
                    localEulerAngles = value;
                else if (value.x == 0f && value.y == 0f && _parent.ChainZOnly)
                    localEulerAngles = new Vector3(0f, 0f, value.z - _parent.eulerAngles.z);
                else
                    rotation = Quaternion.Euler(value);
            }
        }

        /// <summary>The product of the scales from here up (Unity's approximation too).</summary>
        public Vector3 lossyScale
        {
            get
            {
                var s = _localScale;
                for (var t = _parent; t != null; t = t._parent) s = Vector3.Scale(s, t._localScale);
                return s;
            }
        }

        private bool ZOnly { get { return _localEuler.x == 0f && _localEuler.y == 0f; } }

        private bool ChainZOnly
        {
            get
            {
                for (var t = this; t != null; t = t._parent)
                    if (!t.ZOnly) return false;
                return true;
            }
        }

        private Vector3 Rotate(Vector3 v, bool inverse)
        {
            if (!ZOnly) return (inverse ? Quaternion.Inverse(localRotation) : localRotation) * v;
            if (_localEuler.z == 0f) return v;
            var a = _localEuler.z * Mathf.Deg2Rad * (inverse ? -1.0 : 1.0);
            float c = (float)Math.Cos(a), s = (float)Math.Sin(a);
            return new Vector3(v.x * c - v.y * s, v.x * s + v.y * c, v.z);
        }

        private static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

        public Vector3 TransformPoint(Vector3 p)
        {
            for (var t = this; t != null; t = t._parent)
                p = t._localPosition + t.Rotate(Vector3.Scale(t._localScale, p), false);
            return p;
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (_parent != null) p = _parent.InverseTransformPoint(p);
            var v = Rotate(p - _localPosition, true);
            return new Vector3(Div(v.x, _localScale.x), Div(v.y, _localScale.y), Div(v.z, _localScale.z));
        }

        public Transform parent
        {
            get { return _parent; }
            set { SetParent(value, true); }
        }

        /// <summary>Moves under a new parent; by default the world position, rotation and scale stay.</summary>
        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            if (ReferenceEquals(newParent, _parent)) return;
            for (var t = newParent; t != null; t = t._parent)
                if (ReferenceEquals(t, this)) throw new InvalidOperationException("A transform cannot be its own ancestor.");
            var wasPrefab = _go.InPrefab;
            Vector3 p = position, e = eulerAngles, s = lossyScale;
            _parent?._children.Remove(this);
            _parent = newParent;
            newParent?._children.Add(this);
            if (worldPositionStays)
            {
                position = p;
                eulerAngles = e;
                var ps = newParent == null ? Vector3.one : newParent.lossyScale;
                _localScale = new Vector3(ps.x == 0f ? s.x : s.x / ps.x, ps.y == 0f ? s.y : s.y / ps.y, ps.z == 0f ? s.z : s.z / ps.z);
            }
            EngineHost.Reparented(_go, wasPrefab);
        }

        public Transform root
        {
            get
            {
                var t = this;
                while (t._parent != null) t = t._parent;
                return t;
            }
        }

        public int childCount { get { return _children.Count; } }
        public Transform GetChild(int index) { return _children[index]; }

        /// <summary>A direct child of that name (inactive ones too); "A/B" walks down a path.</summary>
        public Transform Find(string name)
        {
            var t = this;
            foreach (var part in name.Split('/'))
            {
                t = t._children.FirstOrDefault(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public Transform FindChild(string name) { return Find(name); }

        public void Rotate(Vector3 eulerAngles)
        {
            if (ZOnly && eulerAngles.x == 0f && eulerAngles.y == 0f)
                localEulerAngles = new Vector3(0f, 0f, _localEuler.z + eulerAngles.z);
            else
                localRotation = localRotation * Quaternion.Euler(eulerAngles);
        }

        public IEnumerator GetEnumerator() { return _children.ToList().GetEnumerator(); }
    }
}
