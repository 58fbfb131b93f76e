// Plain stand-in for Unity's camera, screen and rendering data (renderers, materials, textures, sprites, particles, animator) so that the game's scripts run without the engine; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Screen size in pixels, settable by the host (stand-in).</summary>
    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }

    public class Camera : Behaviour
    {
        private static readonly List<Camera> _all = new();

        public bool orthographic;
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;

        /// <summary>The first active camera tagged "MainCamera", else the first active camera.</summary>
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (Camera c in _all)
                {
                    if (!c.isActiveAndEnabled) continue;
                    if (c.CompareTag("MainCamera")) return c;
                    first ??= c;
                }
                // With no active camera tagged "MainCamera" this falls back to the first active
                // camera, unlike Unity, which gives null.
                return first;
            }
        }

        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        public float aspect => (float)pixelWidth / pixelHeight;

        /// <summary>Screen pixels to world; z is the distance in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float halfHeight = HalfHeight(position.z);
            var local = new Vector3(
                (position.x / pixelWidth * 2f - 1f) * halfHeight * aspect,
                (position.y / pixelHeight * 2f - 1f) * halfHeight,
                position.z);
            return transform.position + transform.rotation * local;
        }

        private float HalfHeight(float depth) =>
            orthographic ? orthographicSize : depth * MathF.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        internal override void Attached() => _all.Add(this);
        internal override void Detached() => _all.Remove(this);
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        [SerializeField] private Material m_Material;
        private MaterialPropertyBlock _block;

        public Material sharedMaterial
        {
            get => m_Material;
            set => m_Material = value;
        }

        public Material material
        {
            // Returns the shared material itself, so a change here reaches every renderer that
            // shares it. Unity instead clones sharedMaterial on first access and gives each
            // renderer its own copy.
            get => m_Material ??= new Material((Shader)null);
            set => m_Material = value;
        }

        public void GetPropertyBlock(MaterialPropertyBlock properties)
        {
            properties.Clear();
            if (_block != null) properties.CopyFrom(_block);
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            _block = new MaterialPropertyBlock();
            if (properties != null) _block.CopyFrom(properties);
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class LineRenderer : Renderer
    {
        [SerializeField] private Vector3[] m_Positions = Array.Empty<Vector3>();

        public float startWidth = 1f;
        public float endWidth = 1f;
        public Color startColor = Color.white;
        public Color endColor = Color.white;
        public bool useWorldSpace = true;

        public int positionCount
        {
            get => m_Positions.Length;
            set => Array.Resize(ref m_Positions, value);
        }

        public void SetPosition(int index, Vector3 position) => m_Positions[index] = position;
        public Vector3 GetPosition(int index) => m_Positions[index];
    }

    public sealed class MaterialPropertyBlock
    {
        private readonly Dictionary<int, object> _values = new();

        public void SetColor(int nameID, Color value) => _values[nameID] = value;
        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);
        public void SetFloat(int nameID, float value) => _values[nameID] = value;
        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public void Clear() => _values.Clear();

        internal void CopyFrom(MaterialPropertyBlock other)
        {
            foreach (KeyValuePair<int, object> pair in other._values) _values[pair.Key] = pair.Value;
        }
    }

    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, int> _ids = new();

        public static int PropertyToID(string name)
        {
            if (!_ids.TryGetValue(name, out int id)) _ids[name] = id = _ids.Count + 1;
            return id;
        }

        /// <summary>
        /// Always builds a new Shader under the given name, unlike Unity, which gives null for a
        /// shader it cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        private readonly Dictionary<int, object> _values = new();

        public Shader shader;

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Color color
        {
            get => GetColor("_Color");
            set => SetColor("_Color", value);
        }

        public void SetColor(string name, Color value) => _values[Shader.PropertyToID(name)] = value;
        public void SetColor(int nameID, Color value) => _values[nameID] = value;
        public Color GetColor(string name) => _values.TryGetValue(Shader.PropertyToID(name), out object v) && v is Color c ? c : Color.white;
        public void SetFloat(string name, float value) => _values[Shader.PropertyToID(name)] = value;
        public void SetFloat(int nameID, float value) => _values[nameID] = value;
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        private readonly Color[] _pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            _pixels = new Color[width * height];
        }

        public void SetPixel(int x, int y, Color color) => _pixels[y * width + x] = color;
        /// <summary>
        /// Coordinates index the array with no bounds handling: an x past the width reads from the
        /// next row, and anything outside the array throws. Unity instead clamps or repeats the
        /// coordinates according to the wrap mode.
        /// </summary>
        public Color GetPixel(int x, int y) => _pixels[y * width + x];

        public void Apply()
        {
        }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        /// <summary>
        /// pivot and pixelsPerUnit are dropped, while Unity keeps both on the sprite.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite
            {
                texture = texture,
                rect = rect
            };
        }
    }

    /// <summary>Plays for its duration (or on, when looping) in game time; nothing is emitted.</summary>
    public class ParticleSystem : Component
    {
        [SerializeField] private float m_Duration = 5f;
        [SerializeField] private bool m_Loop = true;
        [SerializeField] private MinMaxCurve m_StartLifetime = 5f;
        private bool _playing;
        private float _startTime;

        public MainModule main => new MainModule(this);

        public bool isPlaying => _playing && (m_Loop || Time.time - _startTime < m_Duration);
        public bool IsAlive() => isPlaying || _playing && Time.time - _startTime < m_Duration + m_StartLifetime.constantMax;

        public void Play()
        {
            _playing = true;
            _startTime = Time.time;
        }

        public void Stop() => _playing = false;

        public readonly struct MainModule
        {
            private readonly ParticleSystem _system;

            internal MainModule(ParticleSystem system)
            {
                _system = system;
            }

            public float duration
            {
                get => _system.m_Duration;
                set => _system.m_Duration = value;
            }

            public MinMaxCurve startLifetime
            {
                get => _system.m_StartLifetime;
                set => _system.m_StartLifetime = value;
            }
        }

        [Serializable]
        public struct MinMaxCurve
        {
            public float constantMax;

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve { constantMax = constant };
        }
    }

    /// <summary>Holds the parameters the scripts set; no states are played.</summary>
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, object> _parameters = new();

        public void SetTrigger(string name) => _parameters[name] = true;
        public void SetBool(string name, bool value) => _parameters[name] = value;
    }
}
