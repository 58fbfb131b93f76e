// Plain stand-in for Unity's player loop (messages, coroutines, Time, destroys) so that the game's scripts run without the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// The engine's part (stand-in only): Step runs one frame; Reset starts over in the same process.
    /// </summary>
    public static class Host
    {
        /// <summary>Raised once a frame after Update and the coroutines (DOTween, UniTask, UniRx hook it).</summary>
        public static event Action FrameUpdate;

        internal static readonly List<GameObject> Objects = new();
        private static readonly List<MonoBehaviour> _behaviours = new();
        private static MonoBehaviour[] _sorted;
        private static readonly List<Coroutine> _coroutines = new();
        private static readonly List<Object> _destroyQueue = new();
        private static readonly List<(Object obj, float at)> _delayed = new();
        private static readonly List<Component> _pending = new();
        private static int _defer;
        private static readonly Dictionary<(Type, string), MethodInfo> _methods = new();
        private static readonly Dictionary<Type, int> _orders = new();
        private static readonly FrameContext _context = new();

        internal static bool InFrame { get; private set; }

        public static void Step(float dt)
        {
            SynchronizationContext previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(_context);
            InFrame = true;
            try
            {
                Time.Advance(dt);
                Input.BeginFrame();
                ResourceRequest.CompletePending();
                AudioSource.Advance(dt);

                MonoBehaviour[] order = Sorted();
                foreach (MonoBehaviour b in order)
                {
                    if (b._started || !b._on || b._destroyed) continue;
                    b._started = true;
                    if (Send(b, "Start") is IEnumerator routine) b.StartCoroutine(routine);
                }
                foreach (MonoBehaviour b in order)
                    if (b._started && b._on && !b._destroyed) Send(b, "Update");

                _context.Run();
                RunCoroutines(false);
                foreach (Delegate d in FrameUpdate?.GetInvocationList() ?? Array.Empty<Delegate>())
                {
                    try
                    {
                        ((Action)d)();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
                // Trigger messages go out here, after Update, the coroutines and the FrameUpdate
                // handlers; Unity sends OnTrigger messages from its physics step, which runs
                // before Update.
                Physics2D.SendTriggerMessages();
                foreach (MonoBehaviour b in Sorted())
                    if (b._started && b._on && !b._destroyed) Send(b, "LateUpdate");
                RunCoroutines(true);

                for (int i = 0; i < _delayed.Count; i++)
                {
                    if (Time.time < _delayed[i].at) continue;
                    QueueDestroy(_delayed[i].obj, 0f);
                    _delayed.RemoveAt(i--);
                }
                FlushDestroys();
                SceneManager.LoadPending();
            }
            finally
            {
                InFrame = false;
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        /// <summary>Destroys every object (DontDestroyOnLoad ones too) and clears the stand-in's static state.</summary>
        public static void Reset()
        {
            foreach (GameObject go in Objects.ToArray())
                if (go.transform._parent is null) DestroyNow(go);
            Objects.Clear();
            _behaviours.Clear();
            _sorted = null;
            _coroutines.Clear();
            _destroyQueue.Clear();
            _delayed.Clear();
            _pending.Clear();
            _defer = 0;
            _context.Clear();
            SceneManager.ResetState();
            Resources.ResetState();
            Input.ResetState();
            Time.ResetState();
            PlayerPrefs.ResetState();
            Physics2D.ResetState();
            DG.Tweening.DOTween.ResetState();
            Cysharp.Threading.Tasks.FrameWait.ResetState();
        }

        // ==================== MESSAGES ====================

        internal static void AddBehaviour(MonoBehaviour b)
        {
            _behaviours.Add(b);
            _sorted = null;
        }

        internal static void RemoveBehaviour(MonoBehaviour b)
        {
            _behaviours.Remove(b);
            _sorted = null;
        }

        private static MonoBehaviour[] Sorted()
        {
            return _sorted ??= _behaviours.OrderBy(b => ExecutionOrder(b.GetType())).ToArray();
        }

        private static int ExecutionOrder(Type type)
        {
            if (_orders.TryGetValue(type, out int order)) return order;
            var attr = (DefaultExecutionOrder)Attribute.GetCustomAttribute(type, typeof(DefaultExecutionOrder), true);
            return _orders[type] = attr?.order ?? 0;
        }

        /// <summary>Calls a message by name (private or public, declared here or in a base); exceptions are logged as Unity does.</summary>
        internal static object Send(MonoBehaviour b, string message, params object[] args)
        {
            Type type = b.GetType();
            if (!_methods.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type t = type; method == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message && m.GetParameters().Length == args.Length);
                }
                _methods[(type, message)] = method;
            }
            if (method == null) return null;
            try
            {
                return method.Invoke(b, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        /// <summary>Brings a component's Awake/OnEnable/OnDisable up to date with its object's activity.</summary>
        internal static void Refresh(Component c)
        {
            if (_defer > 0)
            {
                _pending.Add(c);
                return;
            }
            if (c is not MonoBehaviour b || b._destroyed) return;
            bool active = b.gameObject.activeInHierarchy;
            if (active && !b._awoken)
            {
                b._awoken = true;
                Send(b, "Awake");
                active = !b._destroyed && b.gameObject.activeInHierarchy;
            }
            bool on = active && b.enabled;
            if (on != b._on)
            {
                b._on = on;
                Send(b, on ? "OnEnable" : "OnDisable");
            }
            if (!active) StopCoroutines(b, null);
        }

        internal static void RefreshTree(GameObject go)
        {
            foreach (Component c in go._components.ToArray()) Refresh(c);
            foreach (Transform child in go.transform._children.ToArray()) RefreshTree(child.gameObject);
        }

        /// <summary>While deferred (a scene build, an Instantiate), Awake/OnEnable wait until the objects are complete.</summary>
        internal static void BeginDefer() => _defer++;

        internal static void EndDefer()
        {
            if (--_defer > 0) return;
            Component[] pending = _pending.OrderBy(c => c is MonoBehaviour ? ExecutionOrder(c.GetType()) : 0).ToArray();
            _pending.Clear();
            foreach (Component c in pending) Refresh(c);
        }

        // ==================== DESTROY ====================

        internal static void QueueDestroy(Object obj, float t)
        {
            if (t > 0f) _delayed.Add((obj, Time.time + t));
            else if (!_destroyQueue.Contains(obj)) _destroyQueue.Add(obj);
        }

        internal static void FlushDestroys()
        {
            while (_destroyQueue.Count > 0)
            {
                Object[] items = _destroyQueue.ToArray();
                _destroyQueue.Clear();
                foreach (Object o in items) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (o is null || o._destroyed) return;
            if (o is GameObject go)
            {
                var all = new List<GameObject>();
                Collect(go, all);
                foreach (GameObject g in all)
                    foreach (Component c in g._components.ToArray())
                        if (c is MonoBehaviour b && b._on)
                        {
                            b._on = false;
                            Send(b, "OnDisable");
                        }
                foreach (GameObject g in all)
                    foreach (Component c in g._components.ToArray())
                        if (c is MonoBehaviour b)
                        {
                            StopCoroutines(b, null);
                            if (b._awoken) Send(b, "OnDestroy");
                        }
                foreach (GameObject g in all)
                {
                    foreach (Component c in g._components)
                    {
                        c._destroyed = true;
                        c.Detached();
                    }
                    g._destroyed = true;
                    Objects.Remove(g);
                }
                go.transform._parent?._children.Remove(go.transform);
            }
            else if (o is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            }
            else if (o is Component c)
            {
                if (c is MonoBehaviour b)
                {
                    if (b._on)
                    {
                        b._on = false;
                        Send(b, "OnDisable");
                    }
                    StopCoroutines(b, null);
                    if (b._awoken) Send(b, "OnDestroy");
                }
                c._destroyed = true;
                c.gameObject._components.Remove(c);
                c.Detached();
            }
            else
            {
                o._destroyed = true;
            }
        }

        private static void Collect(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (Transform child in go.transform._children) Collect(child.gameObject, all);
        }

        // ==================== COROUTINES ====================

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
                return null;
            }
            var c = new Coroutine(owner, routine);
            _coroutines.Add(c);
            Run(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine c in _coroutines)
                if (c._owner == owner && (routine == null || c._root == routine)) c._done = true;
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in _coroutines.ToArray())
            {
                if (c._done || endOfFrame != c._wait is WaitForEndOfFrame) continue;
                bool ready = c._wait switch
                {
                    WaitForSeconds w => Time.time >= c._resumeAt && Time.frameCount > c._frame,
                    Coroutine other => other._done,
                    AsyncOperation op => op.isDone,
                    WaitForEndOfFrame => true,
                    _ => Time.frameCount > c._frame
                };
                if (ready) Run(c);
            }
            _coroutines.RemoveAll(c => c._done);
        }

        /// <summary>Runs a coroutine until it yields something to wait for; nested enumerators run in place.</summary>
        private static void Run(Coroutine c)
        {
            while (!c._done)
            {
                if (c._stack.Count == 0)
                {
                    c._done = true;
                    return;
                }
                IEnumerator top = c._stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    c._done = true;
                    return;
                }
                if (!more)
                {
                    c._stack.Pop();
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    c._stack.Push(nested);
                    continue;
                }
                c._wait = y;
                c._frame = Time.frameCount;
                if (y is WaitForSeconds w) c._resumeAt = Time.time + w._seconds;
                return;
            }
        }

        /// <summary>Like UnitySynchronizationContext: continuations posted during a frame run on the next one; async void exceptions are logged.</summary>
        private sealed class FrameContext : SynchronizationContext
        {
            private readonly List<(SendOrPostCallback callback, object state)> _queue = new();

            public override void Post(SendOrPostCallback d, object state)
            {
                lock (_queue) _queue.Add((d, state));
            }

            public override void Send(SendOrPostCallback d, object state) => d(state);
            public override SynchronizationContext CreateCopy() => this;

            internal void Run()
            {
                (SendOrPostCallback callback, object state)[] items;
                lock (_queue)
                {
                    items = _queue.ToArray();
                    _queue.Clear();
                }
                foreach (var (callback, state) in items)
                {
                    try
                    {
                        callback(state);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }

            internal void Clear()
            {
                lock (_queue) _queue.Clear();
            }
        }
    }

    /// <summary>Instantiate: a deep copy of the object tree; references into the copied tree point at the copies.</summary>
    internal static class Cloner
    {
        internal static T Instantiate<T>(T original, Transform parent, Transform worldSource) where T : Object
        {
            if (original is null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source is null) return (T)original.CloneAsset();

            var map = new Dictionary<Object, Object>();
            Host.BeginDefer();
            try
            {
                GameObject copy = CloneTree(source, map);
                copy.name = source.name + "(Clone)";
                foreach (KeyValuePair<Object, Object> pair in map)
                    if (pair.Key is Component c) CopyFields(c, pair.Value, map);
                if (parent is not null) copy.transform.SetParent(parent, false);
                if (worldSource is not null)
                {
                    copy.transform.position = worldSource.position;
                    copy.transform.rotation = worldSource.rotation;
                }
                foreach (Object o in map.Values)
                    if (o is Component c) Host.Refresh(c);
                return (T)map[original];
            }
            finally
            {
                Host.EndDefer();
            }
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            go.layer = source.layer;
            go.tag = source.tag;
            go.SetActive(source.activeSelf);
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            foreach (Component c in source._components)
            {
                if (c is Transform) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform._children)
            {
                Transform childCopy = CloneTree(child.gameObject, map).transform;
                childCopy._parent = go.transform;
                go.transform._children.Add(childCopy);
            }
            return go;
        }

        /// <summary>Copies what Unity serializes: public or [SerializeField] fields, not [NonSerialized], readonly, delegates or dictionaries.</summary>
        private static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            for (Type t = source.GetType(); t != null && t != typeof(Object) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!JsonUtility.IsSerialized(f)) continue;
                    f.SetValue(target, CopyValue(f.GetValue(source), map));
                }
            }
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                // A null field value stays null in the copy; Unity's serializer gives a null
                // array, list or serializable class field a new, empty value instead.
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case string:
                    return value;
                case Array array:
                    var newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++) newArray.SetValue(CopyValue(array.GetValue(i), map), i);
                    return newArray;
                case IList list:
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list) newList.Add(CopyValue(item, map));
                    return newList;
            }
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum) return value;
            object copy = Activator.CreateInstance(type, true);
            CopyFields(value, copy, map);
            return copy;
        }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            // deltaTime is not capped here; Unity limits it to Time.maximumDeltaTime, a third of a
            // second by default, so a single long dt moves game time further here than it would in
            // Unity.
            deltaTime = dt * timeScale;
            time += deltaTime;
            unscaledTime += dt;
            frameCount++;
        }

        internal static void ResetState()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = 0f;
            timeScale = 1f;
            frameCount = 0;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour _owner;
        internal readonly IEnumerator _root;
        internal readonly Stack<IEnumerator> _stack = new();
        internal object _wait;
        internal int _frame;
        internal float _resumeAt;
        internal bool _done;

        internal Coroutine(MonoBehaviour owner, IEnumerator root)
        {
            _owner = owner;
            _root = root;
            _stack.Push(root);
        }
    }

    /// <summary>Waits in game time (Time.time), so it pauses while timeScale is 0.</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;

        public WaitForSeconds(float seconds)
        {
            _seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;

        public void Reset()
        {
        }
    }

    /// <summary>Waits in unscaled time, so it runs on while timeScale is 0.</summary>
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        public float waitTime;
        private float _until = -1f;

        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
        }

        public override bool keepWaiting
        {
            get
            {
                // Unity measures this wait with Time.realtimeSinceStartup, the real clock; here it
                // moves on only by the dt values given to Host.Step.
                if (_until < 0f) _until = Time.unscaledTime + waitTime;
                if (Time.unscaledTime < _until) return true;
                _until = -1f;
                return false;
            }
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;

        public WaitUntil(Func<bool> predicate)
        {
            _predicate = predicate;
        }

        public override bool keepWaiting => !_predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;

        public WaitWhile(Func<bool> predicate)
        {
            _predicate = predicate;
        }

        public override bool keepWaiting => _predicate();
    }
}
