// Plain stand-in for Unity's 2D physics queries and trigger messages (circle colliders over GameObject layers) so that the game's scripts run without the engine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        internal static readonly List<Collider2D> All = new();

        public bool isTrigger;
        public Vector2 offset;

        internal bool Live => !_destroyed && enabled && gameObject.activeInHierarchy;
        internal Vector2 WorldCenter => transform.TransformPoint(offset);
        internal abstract float WorldRadius { get; }

        internal override void Attached() => All.Add(this);
        internal override void Detached() => All.Remove(this);
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        /// <summary>Radius times the larger absolute world scale of x and y, as Unity scales circles.</summary>
        internal override float WorldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y));
            }
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public Vector2 normal;
        public float distance;

        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    /// <summary>Queries see every live collider (triggers too) whose GameObject layer is in the mask; there is no layer collision matrix.</summary>
    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        private static Dictionary<(int, int), (Collider2D a, Collider2D b)> _contacts = new();

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
        {
            var result = new List<Collider2D>();
            foreach (Collider2D c in Collider2D.All)
                if (InMask(c, layerMask) && Overlap(point, radius, c)) result.Add(c);
            return result.ToArray();
        }

        public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results, int layerMask = DefaultRaycastLayers)
        {
            int count = 0;
            foreach (Collider2D c in Collider2D.All)
            {
                if (count >= results.Length) break;
                if (InMask(c, layerMask) && Overlap(point, radius, c)) results[count++] = c;
            }
            return count;
        }

        /// <summary>The nearest circle along the ray; a ray starting inside a collider hits it at the origin.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            var best = new RaycastHit2D { distance = float.PositiveInfinity };
            Vector2 d = direction.normalized;
            foreach (Collider2D c in Collider2D.All)
            {
                if (!InMask(c, layerMask)) continue;
                Vector2 center = c.WorldCenter;
                float r = c.WorldRadius;
                Vector2 m = origin - center;
                float b = Vector2.Dot(m, d), cc = m.sqrMagnitude - r * r;
                float t;
                Vector2 normal;
                if (cc <= 0f)
                {
                    t = 0f;
                    normal = -d;
                }
                else
                {
                    float disc = b * b - cc;
                    if (disc < 0f) continue;
                    t = -b - MathF.Sqrt(disc);
                    if (t < 0f) continue;
                    normal = (origin + d * t - center).normalized;
                }
                if (t > distance || t >= best.distance) continue;
                best = new RaycastHit2D { collider = c, point = origin + d * t, normal = normal, distance = t };
            }
            if (best.collider == null) best.distance = 0f;
            return best;
        }

        private static bool InMask(Collider2D c, int layerMask) => c.Live && (layerMask & (1 << c.gameObject.layer)) != 0;

        private static bool Overlap(Vector2 point, float radius, Collider2D c)
        {
            float r = radius + c.WorldRadius;
            return (c.WorldCenter - point).sqrMagnitude <= r * r;
        }

        /// <summary>
        /// Once a frame: OnTriggerEnter2D(other) on both objects when a pair with at least one trigger
        /// starts overlapping, OnTriggerExit2D when it stops.
        /// </summary>
        internal static void SendTriggerMessages()
        {
            var live = Collider2D.All.FindAll(c => c.Live);
            var centers = live.ConvertAll(c => c.WorldCenter);
            var radii = live.ConvertAll(c => c.WorldRadius);
            var now = new Dictionary<(int, int), (Collider2D a, Collider2D b)>();
            for (int i = 0; i < live.Count; i++)
            {
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider2D a = live[i], b = live[j];
                    // A pair is tested with no Rigidbody2D involved, unlike Unity, which sends
                    // trigger messages only when one of the two objects has a Rigidbody2D.
                    if (!a.isTrigger && !b.isTrigger || ReferenceEquals(a.gameObject, b.gameObject)) continue;
                    float r = radii[i] + radii[j];
                    if ((centers[i] - centers[j]).sqrMagnitude <= r * r) now[Key(a, b)] = (a, b);
                }
            }
            foreach (KeyValuePair<(int, int), (Collider2D a, Collider2D b)> pair in now)
            {
                if (_contacts.ContainsKey(pair.Key)) continue;
                Collider2D a = pair.Value.a, b = pair.Value.b;
                if (a.Live && b.Live) Send(a, "OnTriggerEnter2D", b);
                if (a.Live && b.Live) Send(b, "OnTriggerEnter2D", a);
            }
            foreach (KeyValuePair<(int, int), (Collider2D a, Collider2D b)> pair in _contacts)
            {
                if (now.ContainsKey(pair.Key)) continue;
                Send(pair.Value.a, "OnTriggerExit2D", pair.Value.b);
                Send(pair.Value.b, "OnTriggerExit2D", pair.Value.a);
            }
            _contacts = now;
        }

        private static (int, int) Key(Collider2D a, Collider2D b)
        {
            int x = a.GetInstanceID(), y = b.GetInstanceID();
            return x < y ? (x, y) : (y, x);
        }

        private static void Send(Collider2D target, string message, Collider2D other)
        {
            if (target._gameObject._destroyed) return;
            foreach (Component c in target.gameObject._components.ToArray())
                if (c is MonoBehaviour b && !b._destroyed) Host.Send(b, message, other);
        }

        internal static void ResetState() => _contacts.Clear();
    }

    /// <summary>Layer names the host registers (stand-in): "Default" is 0 and "UI" is 5 as in Unity.</summary>
    [Serializable]
    public struct LayerMask
    {
        private static readonly string[] _names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null };

        [SerializeField] private int m_Mask;

        public int value
        {
            get => m_Mask;
            set => m_Mask = value;
        }

        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int mask) => new LayerMask { m_Mask = mask };

        public static void SetLayerName(int layer, string name) => _names[layer] = name;
        public static string LayerToName(int layer) => layer >= 0 && layer < 32 ? _names[layer] ?? "" : "";
        public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(_names, layerName);

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames)
            {
                int layer = NameToLayer(n);
                if (layer >= 0) mask |= 1 << layer;
            }
            return mask;
        }
    }

    /// <summary>3D physics holders: only named by the scripts (a primitive's collider), never simulated.</summary>
    public static class Physics
    {
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class SphereCollider : Collider
    {
    }

    public class BoxCollider : Collider
    {
    }
}
