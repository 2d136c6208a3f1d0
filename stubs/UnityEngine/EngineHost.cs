// Stand-in for the Unity 4 player loop (what the engine does between the scripts), plus UnityEngine.Time.
// EngineHost keeps the scene's GameObjects, builds scenes with the builders the start program registers
// (Application.LoadLevel), runs the life cycle (Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate,
// OnGUI, OnDisable, OnDestroy, found by name through reflection whatever their visibility), coroutines,
// Destroy at the end of the frame and Instantiate (a deep clone of a GameObject tree). The start program
// and the tests drive it with Frame().
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        #region State

        private static readonly Dictionary<string, Action> _scenes = new Dictionary<string, Action>();
        private static readonly List<GameObject> _objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        private static readonly List<Object> _destroyQueue = new List<Object>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        internal static readonly List<Collider> Colliders = new List<Collider>();
        internal static readonly List<Rigidbody> Bodies = new List<Rigidbody>();
        private static bool _building;
        private static string _pendingLoad;
        internal static int FrameCount;

        /// <summary>Builder for scene names that were not registered; null makes such a load throw.</summary>
        public static Func<string, Action> SceneFallback;

        /// <summary>Unscaled seconds per Frame(): 50 frames a second by default.</summary>
        public static float FrameDelta = 0.02f;

        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>Live scene objects (roots and children) in creation order.</summary>
        public static IList<GameObject> Objects { get { return _objects.Where(go => !go._destroyed).ToList().AsReadOnly(); } }

        internal static List<GameObject> LiveObjects { get { return _objects; } }

        #endregion

        #region Control surface

        public static void RegisterScene(string name, Action build) { _scenes[name] = build; }

        /// <summary>Destroys every object and resets time, input, gravity, pending loads and the quit flag.</summary>
        public static void Reset()
        {
            foreach (var go in _objects.Where(o => o._transform._parent == null).ToList()) DestroyTree(go);
            Compact();
            _destroyQueue.Clear();
            _coroutines.Clear();
            _pendingLoad = null;
            _building = false;
            QuitRequested = false;
            FrameCount = 0;
            Time.Reset();
            Input.Reset();
            Physics.Reset();
            GUI.Reset();
            AudioSource.Reset();
            Random.Reset();
            Application.loadedLevelName = string.Empty;
        }

        /// <summary>What Application.LoadLevel does at the start of the next frame, done now.</summary>
        public static void LoadScene(string name)
        {
            Action build;
            if (!_scenes.TryGetValue(name, out build)) build = SceneFallback?.Invoke(name);
            if (build == null) throw new ArgumentException("Unknown scene: " + name);
            foreach (var go in _objects.Where(o => o._transform._parent == null && !o._dontDestroy).ToList()) DestroyTree(go);
            Compact();
            Application.loadedLevelName = name;
            _building = true;
            try
            {
                build();
            }
            finally
            {
                _building = false;
            }
            foreach (var go in _objects.ToList())
                foreach (var c in go._components.ToList())
                    if (c is MonoBehaviour mb) Sync(mb);
        }

        /// <summary>Takes the tree out of the scene: no life cycle, not found by Find. Instantiate makes live clones.</summary>
        public static GameObject MakePrefab(GameObject go)
        {
            var wasPrefab = go.InPrefab;
            if (go._transform._parent != null) go._transform.SetParent(null, true);
            go._prefabRoot = true;
            Reparented(go, wasPrefab);
            return go;
        }

        /// <summary>One frame of FrameDelta unscaled seconds.</summary>
        public static void Frame()
        {
            // A level asked for in the frame before loads now, once that frame has been shown.
            if (_pendingLoad != null)
            {
                var name = _pendingLoad;
                _pendingLoad = null;
                LoadScene(name);
            }
            FrameCount++;
            Time.BeginFrame(FrameDelta);
            AudioSource.AdvanceAll(FrameDelta);
            RunStarts();
            while (Time.BeginFixedStep())
            {
                Each(i => i.FixedUpdate);
                Physics.Step(Time.fixedDeltaTime);
            }
            Time.EndFixedSteps();
            Input.NextFrame();
            Each(i => i.Update);
            RunCoroutines();
            Each(i => i.LateUpdate);
            GUI.BeginOnGUI();
            Each(i => i.OnGUI);
            GUI.EndOnGUI();
            while (_destroyQueue.Count > 0)
            {
                var queue = _destroyQueue.ToArray();
                _destroyQueue.Clear();
                foreach (var o in queue) DestroyNow(o);
            }
            Compact();
        }

        #endregion

        #region Scripts: method look-up and calls

        internal sealed class Hook
        {
            public MethodInfo Method;
            public int Parameters;
        }

        internal sealed class ScriptInfo
        {
            public Hook Awake, OnEnable, OnDisable, Start, FixedUpdate, Update, LateUpdate, OnGUI, OnDestroy;
            public Hook OnCollisionEnter, OnCollisionExit, OnCollisionStay, OnTriggerEnter, OnTriggerExit, OnTriggerStay;
            public readonly Dictionary<string, MethodInfo[]> Named = new Dictionary<string, MethodInfo[]>();
        }

        private static readonly Dictionary<Type, ScriptInfo> _infos = new Dictionary<Type, ScriptInfo>();

        /// <summary>Methods of that name declared by the script's class or its bases below MonoBehaviour, nearest first.</summary>
        private static MethodInfo[] Methods(Type type, string name)
        {
            var found = new List<MethodInfo>();
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                found.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition));
            return found.ToArray();
        }

        private static Hook FindHook(Type type, string name)
        {
            var m = Methods(type, name).FirstOrDefault();
            return m == null ? null : new Hook { Method = m, Parameters = m.GetParameters().Length };
        }

        internal static ScriptInfo Info(Type type)
        {
            ScriptInfo info;
            if (_infos.TryGetValue(type, out info)) return info;
            info = new ScriptInfo
            {
                Awake = FindHook(type, "Awake"), OnEnable = FindHook(type, "OnEnable"), OnDisable = FindHook(type, "OnDisable"),
                Start = FindHook(type, "Start"), FixedUpdate = FindHook(type, "FixedUpdate"), Update = FindHook(type, "Update"),
                LateUpdate = FindHook(type, "LateUpdate"), OnGUI = FindHook(type, "OnGUI"), OnDestroy = FindHook(type, "OnDestroy"),
                OnCollisionEnter = FindHook(type, "OnCollisionEnter"), OnCollisionExit = FindHook(type, "OnCollisionExit"),
                OnCollisionStay = FindHook(type, "OnCollisionStay"), OnTriggerEnter = FindHook(type, "OnTriggerEnter"),
                OnTriggerExit = FindHook(type, "OnTriggerExit"), OnTriggerStay = FindHook(type, "OnTriggerStay"),
            };
            _infos[type] = info;
            return info;
        }

        /// <summary>Calls a hook; an exception is logged and swallowed (as Unity does), and the frame goes on.</summary>
        internal static object Call(MonoBehaviour b, Hook hook, object arg = null)
        {
            if (hook == null) return null;
            return Call(b, hook.Method, hook.Parameters == 1 ? new[] { arg } : null);
        }

        private static object Call(MonoBehaviour b, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(b, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            catch (Exception ex)
            {
                Console.Out.WriteLine("Exception in " + m.DeclaringType.Name + "." + m.Name + " (" + b._go?.name + "): " + ex);
                return null;
            }
        }

        /// <summary>SendMessage to one script: the method with the value, or without arguments. False when it has none.</summary>
        internal static bool Invoke(MonoBehaviour b, string methodName, object value)
        {
            var info = Info(b.GetType());
            MethodInfo[] methods;
            if (!info.Named.TryGetValue(methodName, out methods)) info.Named[methodName] = methods = Methods(b.GetType(), methodName);
            if (methods.Length == 0) return false;
            var m = methods.FirstOrDefault(x => x.GetParameters().Length == 1 && (value == null || x.GetParameters()[0].ParameterType.IsInstanceOfType(value)))
                ?? methods.FirstOrDefault(x => x.GetParameters().Length == 0) ?? methods[0];
            Call(b, m, m.GetParameters().Length == 1 ? new[] { value } : null);
            return true;
        }

        /// <summary>A physics message to every script on the object (disabled ones too, as in Unity).</summary>
        internal static void Message(GameObject go, Func<ScriptInfo, Hook> pick, object arg)
        {
            if (go._destroyed) return;
            foreach (var c in go._components.ToArray())
                if (c is MonoBehaviour mb && mb._awoken && !mb._destroyed) Call(mb, pick(Info(mb.GetType())), arg);
        }

        /// <summary>Calls the hook on every started, active and enabled script, in creation order.</summary>
        private static void Each(Func<ScriptInfo, Hook> pick)
        {
            foreach (var b in _behaviours.ToArray())
            {
                if (!b._started || !b._onEnabled || b._destroyed) continue;
                var hook = pick(Info(b.GetType()));
                if (hook != null) Call(b, hook);
            }
        }

        private static void RunStarts()
        {
            bool any;
            do
            {
                any = false;
                foreach (var b in _behaviours.ToArray())
                {
                    if (b._started || !b._onEnabled || b._destroyed) continue;
                    any = true;
                    b._started = true;
                    if (Call(b, Info(b.GetType()).Start) is IEnumerator routine) StartCoroutine(b, routine);
                }
            } while (any);
        }

        #endregion

        #region Life cycle

        internal static void Register(GameObject go) { _objects.Add(go); }

        internal static void Attach(GameObject go, Component c)
        {
            c._go = go;
            go._components.Add(c);
            if (c is MonoBehaviour mb) _behaviours.Add(mb);
            else if (c is Collider col) Colliders.Add(col);
            else if (c is Rigidbody rb) Bodies.Add(rb);
        }

        /// <summary>
        /// Brings a script's life cycle in line with its object's state: Awake the first time the object is
        /// active, then OnEnable or OnDisable as it becomes active and enabled or stops being so.
        /// Deferred while a scene is being built; nothing for prefabs.
        /// </summary>
        internal static void Sync(MonoBehaviour b)
        {
            if (_building || b._destroyed) return;
            var active = b._go.activeInHierarchy;
            if (active && !b._awoken)
            {
                b._awoken = true;
                Call(b, Info(b.GetType()).Awake);
                if (b._destroyed) return;
                active = b._go.activeInHierarchy;
            }
            var want = active && b.enabled && b._awoken;
            if (want && !b._onEnabled)
            {
                b._onEnabled = true;
                Call(b, Info(b.GetType()).OnEnable);
            }
            else if (!want && b._onEnabled)
            {
                b._onEnabled = false;
                Call(b, Info(b.GetType()).OnDisable);
            }
            if (!active && _coroutines.Count > 0) StopCoroutines(b);
        }

        private static List<GameObject> Tree(GameObject root)
        {
            var list = new List<GameObject>();
            void Walk(Transform t)
            {
                list.Add(t._go);
                foreach (var c in t._children) Walk(c);
            }
            Walk(root._transform);
            return list;
        }

        internal static void SyncTree(GameObject root)
        {
            if (_building) return;
            foreach (var go in Tree(root))
                foreach (var c in go._components.ToArray())
                    if (c is MonoBehaviour mb) Sync(mb);
        }

        /// <summary>After a parent change: joins or leaves the scene list with prefabs, then syncs the tree.</summary>
        internal static void Reparented(GameObject go, bool wasPrefab)
        {
            var isPrefab = go.InPrefab;
            if (isPrefab != wasPrefab)
                foreach (var o in Tree(go))
                {
                    if (isPrefab) _objects.Remove(o);
                    else _objects.Add(o);
                }
            SyncTree(go);
        }

        internal static void QueueDestroy(Object obj)
        {
            if (obj != null && !_destroyQueue.Contains(obj)) _destroyQueue.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go) DestroyTree(go);
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not allowed.");
            else if (obj is Component c)
            {
                DestroyComponent(c);
                c._go._components.Remove(c);
            }
            else obj._destroyed = true;
        }

        private static void DestroyTree(GameObject root)
        {
            if (root._destroyed) return;
            var tree = Tree(root);
            foreach (var go in tree)
                foreach (var c in go._components.ToArray())
                    if (!(c is Transform)) DestroyComponent(c);
            root._transform._parent?._children.Remove(root._transform);
            foreach (var go in tree)
            {
                go._destroyed = true;
                go._transform._destroyed = true;
            }
        }

        private static void DestroyComponent(Component c)
        {
            if (c._destroyed) return;
            if (c is MonoBehaviour mb)
            {
                var info = Info(mb.GetType());
                if (mb._onEnabled)
                {
                    mb._onEnabled = false;
                    Call(mb, info.OnDisable);
                }
                if (mb._awoken) Call(mb, info.OnDestroy);
                StopCoroutines(mb);
            }
            else if (c is AudioSource a) a.Stop();
            c._destroyed = true;
        }

        /// <summary>Drops destroyed objects and components from the engine's lists.</summary>
        private static void Compact()
        {
            _objects.RemoveAll(o => o._destroyed);
            _behaviours.RemoveAll(b => b._destroyed);
            Colliders.RemoveAll(c => c._destroyed);
            Bodies.RemoveAll(b => b._destroyed);
        }

        internal static void RequestLoad(string name) { _pendingLoad = name; }

        #endregion

        #region Coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { _owner = owner, _routine = routine };
            _coroutines.Add(co);
            Step(co);
            return co;
        }

        private static void Step(Coroutine co)
        {
            co._lastFrame = FrameCount;
            co._waitFor = null;
            co._resumeAt = 0;
            try
            {
                if (!co._routine.MoveNext())
                {
                    co._done = true;
                    return;
                }
            }
            catch (Exception ex)
            {
                co._done = true;
                Console.Out.WriteLine("Exception in coroutine of " + co._owner.GetType().Name + ": " + ex);
                return;
            }
            var y = co._routine.Current;
            if (y is WaitForSeconds w) co._resumeAt = Time.Now + w._seconds;
            else if (y is Coroutine other) co._waitFor = other;
            else if (y is IEnumerator nested) co._waitFor = StartCoroutine(co._owner, nested);
        }

        private static void RunCoroutines()
        {
            foreach (var co in _coroutines.ToArray())
            {
                if (co._done || co._lastFrame == FrameCount) continue;
                if (co._owner._destroyed || !co._owner._go.activeInHierarchy)
                {
                    co._done = true;
                    continue;
                }
                if ((co._waitFor != null && !co._waitFor._done) || Time.Now < co._resumeAt - 1e-6) continue;
                Step(co);
            }
            _coroutines.RemoveAll(co => co._done);
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var co in _coroutines)
                if (ReferenceEquals(co._owner, owner)) co._done = true;
        }

        #endregion

        #region Instantiate

        /// <summary>
        /// Clones the GameObject tree of the original: every GameObject, component and field. A reference
        /// into the source tree points at the clone's counterpart; arrays and lists are new ones;
        /// [Serializable] game classes are copied one level deep and other game classes shared; delegates
        /// and framework objects such as dictionaries keep the clone's own initial value. The root is
        /// named "&lt;name&gt;(Clone)" and placed where the original is (or at the position given).
        /// </summary>
        internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
        {
            var source = original as GameObject ?? (original as Component)?._go;
            if (source == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var order = new List<GameObject>();
            var root = CloneTree(source, null, map, order);
            root.name = source.name + "(Clone)";
            root._transform.localPosition = position ?? source._transform.position;
            root._transform.localEulerAngles = rotation.HasValue ? rotation.Value.eulerAngles : source._transform.eulerAngles;
            foreach (var pair in map)
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
            _objects.AddRange(order);
            SyncTree(root);
            return original is Component ? map[original] : root;
        }

        private static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<GameObject> order)
        {
            var go = new GameObject(src.name, false) { tag = src.tag, layer = src.layer };
            go._activeSelf = src._activeSelf;
            var t = go._transform;
            t.localPosition = src._transform.localPosition;
            t.localEulerAngles = src._transform.localEulerAngles;
            t.localScale = src._transform.localScale;
            t._parent = parent;
            parent?._children.Add(t);
            map[src] = go;
            map[src._transform] = t;
            order.Add(go);
            foreach (var c in src._components)
            {
                if (c is Transform) continue;
                var clone = (Component)Activator.CreateInstance(c.GetType(), true);
                Attach(go, clone);
                map[c] = clone;
            }
            foreach (var child in src._transform._children) CloneTree(child._go, t, map, order);
            return go;
        }

        private static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();

        private static readonly Func<object, object> _memberwiseClone = (Func<object, object>)Delegate.CreateDelegate(
            typeof(Func<object, object>), typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic));

        private static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            for (var t = src.GetType(); t != typeof(Component); t = t.BaseType)
            {
                FieldInfo[] fields;
                if (!_fields.TryGetValue(t, out fields))
                    _fields[t] = fields = t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
#pragma warning disable SYSLIB0050 // [NonSerialized] marks the engine's own per-object state
                        .Where(f => (f.Attributes & FieldAttributes.NotSerialized) == 0).ToArray();
#pragma warning restore SYSLIB0050
                foreach (var f in fields)
                {
                    object value;
                    if (TryCopy(f.GetValue(src), map, out value)) f.SetValue(dst, value);
                }
            }
        }

        private static bool TryCopy(object v, Dictionary<Object, Object> map, out object result)
        {
            result = v;
            if (v == null || v is string || v is ValueType) return true;
            if (v is Object o)
            {
                Object mapped;
                if (map.TryGetValue(o, out mapped)) result = mapped;
                return true;
            }
            if (v is Delegate) return false;
            var type = v.GetType();
            if (v is Array array)
            {
                var copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (var i = 0; i < array.Length; i++)
                {
                    object e;
                    if (TryCopy(array.GetValue(i), map, out e)) copy.SetValue(e, i);
                }
                result = copy;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)v)
                {
                    object e;
                    copy.Add(TryCopy(item, map, out e) ? e : null);
                }
                result = copy;
                return true;
            }
            if (type.Assembly == typeof(object).Assembly) return false;
            // This copy is one level deep, so reference fields inside the clone still point at the
            // original's objects; Unity's serializer copies nested [Serializable] classes by value
            // as well. A game class without [Serializable] is shared here, while Unity would not
            // copy it and would leave the clone's own initial value.
            if (type.IsDefined(typeof(SerializableAttribute), false)) result = _memberwiseClone(v);
            return true;
        }

        #endregion
    }

    /// <summary>
    /// Unity's clock: deltaTime is the frame's unscaled time times timeScale (fixedDeltaTime inside
    /// FixedUpdate), time is scaled, realtimeSinceStartup is the sum of unscaled frame times.
    /// </summary>
    public static class Time
    {
        private static double _time, _fixedTime, _realtime;
        private static float _deltaTime;
        private static bool _inFixed;

        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float deltaTime { get { return _inFixed ? fixedDeltaTime : _deltaTime; } }
        public static float time { get { return (float)Now; } }
        /// <summary>
        /// Unity reads the real clock for realtimeSinceStartup; here it moves only when Frame()
        /// runs, by FrameDelta each time, however much real time passes between calls.
        /// </summary>
        public static float realtimeSinceStartup { get { return (float)_realtime; } }

        internal static double Now { get { return _inFixed ? _fixedTime : _time; } }

        internal static void Reset()
        {
            _time = _fixedTime = _realtime = 0;
            _deltaTime = 0f;
            _inFixed = false;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }

        internal static void BeginFrame(float unscaled)
        {
            _realtime += unscaled;
            _deltaTime = unscaled * timeScale;
            _time += _deltaTime;
        }

        /// <summary>True (and inside the step) while a fixed step fits in the scaled time that passed.</summary>
        internal static bool BeginFixedStep()
        {
            // Unity caps how much scaled time one frame may catch up on with
            // Time.maximumDeltaTime; this loop has no cap, so every fixed step that fits runs. For
            // example, FrameDelta 0.02 with timeScale 3 adds 0.06 to the scaled time, which gives
            // three steps of 0.02 in that frame.
            if (fixedDeltaTime <= 0f || _fixedTime + fixedDeltaTime > _time + 1e-6) return false;
            _fixedTime += fixedDeltaTime;
            _inFixed = true;
            return true;
        }

        internal static void EndFixedSteps() { _inFixed = false; }
    }
}
