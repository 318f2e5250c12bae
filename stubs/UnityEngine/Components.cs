// Stands in for the Unity engine: the built-in components and assets the scripts touch
// (renderers, text mesh, audio, particles, 2D collider, camera, sprites and textures).
using System;
using UnityStandIn;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material mat;

        public Material material
        {
            get
            {
                // On first read this makes a new blank Material, unlike Unity, which hands out the
                // renderer's own copy of its shared material.
                if (mat == null)
                {
                    mat = new Material();
                }
                return mat;
            }
            set { mat = value; }
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public sealed class Material : Object
    {
        public Vector2 mainTextureOffset { get; set; }
    }

    public sealed class TextMesh : Component
    {
        public string text { get; set; }
        public int fontSize { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public sealed class AudioClip : Object
    {
        /// <summary>
        /// Every clip counts as one second long here, not the length of its real audio.
        /// </summary>
        internal float length = 1f;

        public bool LoadAudioData()
        {
            return true;
        }
    }

    public sealed class AudioSource : Behaviour
    {
        [NonSerialized] bool playing;
        [NonSerialized] double playStart;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }

        // A clip that does not loop stops after its length.
        public bool isPlaying
        {
            get { return playing && clip != null && (loop || Engine.Clock < playStart + clip.length); }
        }

        public void Play()
        {
            playing = true;
            playStart = Engine.Clock;
        }

        public void Stop()
        {
            playing = false;
        }
    }

    public sealed class ParticleSystem : Component
    {
        [NonSerialized] bool wasLive;
        [NonSerialized] double playStart = double.MinValue;
        internal Color startColor = Color.white;

        public bool isStopped
        {
            get { return Engine.Clock >= playStart + Engine.ParticleSeconds - 1e-6; }
        }

        public MainModule main
        {
            get { return new MainModule(this); }
        }

        internal void Play()
        {
            playStart = Engine.Clock;
        }

        // Plays when its object becomes active.
        internal override void Refresh()
        {
            bool live = !destroyed && go.activeInHierarchy && !go.IsAsset;
            if (live && !wasLive)
            {
                Play();
            }
            wasLive = live;
        }

        public struct MainModule
        {
            readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public Color startColor
            {
                get { return system.startColor; }
                set { system.startColor = value; }
            }
        }
    }

    public sealed class BoxCollider2D : Behaviour
    {
        public Vector2 size { get; set; } = new Vector2(1f, 1f);
        public Vector2 offset { get; set; }
    }

    public sealed class Camera : Behaviour
    {
        /// <summary>
        /// This takes the first active camera on an object named "Main Camera", else the first
        /// active camera of any name, even a disabled one; Unity takes an enabled camera tagged
        /// MainCamera and gives null when there is none.
        /// </summary>
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (GameObject go in Engine.Objects)
                {
                    Camera c = go.GetComponent<Camera>();
                    if (c != null && go.activeInHierarchy)
                    {
                        if (go.name == "Main Camera" && c.enabled)
                        {
                            return c;
                        }
                        if (first == null)
                        {
                            first = c;
                        }
                    }
                }
                return first;
            }
        }

        // Orthographic, centred on the 1080x1920 screen: this many pixels a world unit.
        internal const float PixelsPerUnit = 100f;

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (position.x - Screen.width / 2f) / PixelsPerUnit, c.y + (position.y - Screen.height / 2f) / PixelsPerUnit, position.z);
        }

        // The way back, for the host's touches at world objects.
        internal Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            return new Vector3(Screen.width / 2f + (position.x - c.x) * PixelsPerUnit, Screen.height / 2f + (position.y - c.y) * PixelsPerUnit, 0f);
        }
    }

    public sealed class Sprite : Object
    {
        internal Texture2D texture;

        /// <summary>
        /// The rect and pivot are ignored here, unlike Unity, which cuts the sprite from that rect
        /// and pivots it there.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            Sprite s = new Sprite();
            s.texture = texture;
            s.name = texture == null ? "" : texture.name;
            return s;
        }
    }

    public enum TextureFormat
    {
        DXT1 = 10
    }

    public sealed class Texture2D : Object
    {
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
        }

        internal Texture2D(byte[] image)
        {
            width = 1;
            height = 1;
            LoadImage(image);
        }

        public int width { get; private set; }
        public int height { get; private set; }

        // Reads the size from a PNG header; the pixels are not kept.
        internal void LoadImage(byte[] data)
        {
            if (data != null && data.Length >= 24 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            }
        }
    }
}
