// Plain stand-in for Unity's object model (Object, GameObject, Component, Behaviour, MonoBehaviour) so that the game's scripts run without the engine.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private static int _nextId;
        private int _id = ++_nextId;
        private string _name = "";
        internal bool _destroyed;

        public virtual string name
        {
            get => _name;
            set => _name = value;
        }

        public int GetInstanceID() => _id;

        /// <summary>Destroys at the end of the frame, or once t seconds of game time have passed.</summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            if (obj is not null) Host.QueueDestroy(obj, t);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // Any GameObject is flagged here, whether it is a root or a child, while Unity applies
            // DontDestroyOnLoad only to root GameObjects and warns for the others.
            if (go is not null) go._dontDestroy = true;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Cloner.Instantiate(original, null, original is Component c ? c.transform : (original as GameObject)?.transform);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            Transform source = original is Component c ? c.transform : (original as GameObject)?.transform;
            return Cloner.Instantiate(original, parent, worldPositionStays ? source : null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return Instantiate(original, position, rotation, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            T copy = Cloner.Instantiate(original, parent, null);
            Transform t = copy is Component c ? c.transform : (copy as GameObject)?.transform;
            if (t is not null)
            {
                t.position = position;
                t.rotation = rotation;
            }
            return copy;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            T[] all = FindObjectsOfType<T>();
            return all.Length > 0 ? all[0] : null;
        }

        /// <summary>Objects of active GameObjects only, as in Unity.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var result = new List<T>();
            foreach (GameObject go in Host.Objects)
            {
                if (!go.activeInHierarchy) continue;
                if (go is T g) result.Add(g);
                foreach (Component c in go._components)
                    if (c is T t) result.Add(t);
            }
            return result.ToArray();
        }

        internal Object CloneAsset()
        {
            var copy = (Object)MemberwiseClone();
            copy._id = ++_nextId;
            copy._name = _name + "(Clone)";
            return copy;
        }

        /// <summary>Unity's null: a destroyed object equals null.</summary>
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a._destroyed;
            bool bNull = b is null || b._destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o is not null && !o._destroyed;

        public override bool Equals(object other) => other is Object o ? this == o : other is null && _destroyed;
        public override int GetHashCode() => _id;
        public override string ToString() => $"{name} ({GetType().FullName})";
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new();
        internal bool _dontDestroy;
        private Transform _transform;
        private bool _activeSelf = true;

        public int layer;
        public string tag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, Type.EmptyTypes)
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            _transform = Array.Exists(components, t => t == typeof(RectTransform)) ? new RectTransform() : new Transform();
            Attach(_transform);
            Host.Objects.Add(this);
            foreach (Type t in components) AddComponent(t);
        }

        public Transform transform => _transform;
        public bool activeSelf => _activeSelf;

        public bool activeInHierarchy =>
            !_destroyed && _activeSelf && (_transform._parent is null || _transform._parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            _activeSelf = value;
            Host.RefreshTree(this);
        }

        /// <summary>
        /// Any string is compared as it stands, while Unity reports an error when the tag is not
        /// defined in the project.
        /// </summary>
        public bool CompareTag(string value) => tag == value;

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            // Only a MeshRenderer and one collider are added here: Sphere gets a SphereCollider
            // and every other type gets a BoxCollider. Unity also adds a MeshFilter holding the
            // mesh, gives Capsule and Cylinder a CapsuleCollider, and gives Plane and Quad a
            // MeshCollider.
            go.AddComponent<MeshRenderer>();
            if (type == PrimitiveType.Sphere) go.AddComponent<SphereCollider>();
            else go.AddComponent<BoxCollider>();
            return go;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>Adds the [RequireComponent] types first; Awake/OnEnable run at once when the object is active.</summary>
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && _transform is not RectTransform) ReplaceTransform();
                return _transform;
            }
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type required in r.Types)
                    if (required != null && GetComponent(required) is null) AddComponent(required);
            }
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            Host.Refresh(c);
            return c;
        }

        internal void Attach(Component c)
        {
            c._gameObject = this;
            _components.Add(c);
            c.Attached();
        }

        /// <summary>A UI object's Transform becomes a RectTransform in place, keeping its parent, children and values.</summary>
        private void ReplaceTransform()
        {
            Transform old = _transform;
            var rect = new RectTransform();
            rect._gameObject = this;
            rect._parent = old._parent;
            rect.localPosition = old.localPosition;
            rect.localRotation = old.localRotation;
            rect.localScale = old.localScale;
            if (old._parent is not null) old._parent._children[old._parent._children.IndexOf(old)] = rect;
            foreach (Transform child in old._children)
            {
                child._parent = rect;
                rect._children.Add(child);
            }
            _components[_components.IndexOf(old)] = rect;
            old._destroyed = true;
            _transform = rect;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in _components)
                if (c is T t) return t;
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in _components)
                if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            var result = new List<T>();
            foreach (Component c in _components)
                if (c is T t) result.Add(t);
            return result.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            CollectInChildren(result, includeInactive);
            return result.Count > 0 ? result[0] : default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            CollectInChildren(result, includeInactive);
            return result.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            // This walks up through every ancestor, active or not, while Unity's default skips
            // inactive GameObjects.
            for (Transform t = _transform; t is not null; t = t._parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default;
        }

        private void CollectInChildren<T>(List<T> result, bool includeInactive)
        {
            if (!includeInactive && !_activeSelf) return;
            foreach (Component c in _components)
                if (c is T t) result.Add(t);
            foreach (Transform child in _transform._children)
                child.gameObject.CollectInChildren(result, includeInactive);
        }
    }

    public enum PrimitiveType
    {
        Sphere,
        Capsule,
        Cylinder,
        Cube,
        Plane,
        Quad
    }

    public class Component : Object
    {
        internal GameObject _gameObject;

        public GameObject gameObject => _gameObject;
        public Transform transform => _gameObject.transform;

        public override string name
        {
            get => _gameObject.name;
            set => _gameObject.name = value;
        }

        public string tag
        {
            get => _gameObject.tag;
            set => _gameObject.tag = value;
        }

        public bool CompareTag(string value) => _gameObject.CompareTag(value);
        public T GetComponent<T>() => _gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => _gameObject.GetComponent(type);
        public T[] GetComponents<T>() => _gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => _gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => _gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => _gameObject.GetComponentInParent<T>();

        /// <summary>Stand-in hooks: the component joined or left its GameObject.</summary>
        internal virtual void Attached()
        {
        }

        internal virtual void Detached()
        {
        }
    }

    public class Behaviour : Component
    {
        [SerializeField] private bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                Host.Refresh(this);
            }
        }

        public bool isActiveAndEnabled => m_Enabled && _gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool _awoken;
        internal bool _on;
        internal bool _started;

        public Coroutine StartCoroutine(IEnumerator routine) => Host.StartCoroutine(this, routine);

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) routine._done = true;
        }

        public void StopCoroutine(IEnumerator routine) => Host.StopCoroutines(this, routine);
        public void StopAllCoroutines() => Host.StopCoroutines(this, null);

        internal override void Attached() => Host.AddBehaviour(this);
        internal override void Detached() => Host.RemoveBehaviour(this);
    }
}
