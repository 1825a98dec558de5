// Stand-in for the Unity engine (UnityEngine): assets, textures, audio, particles, sprites and
// the legacy Animation component. The renderer is a stand-in: reading rendered pixels gives white.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        Color32[] pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width;
            this.height = height;
            pixels = Enumerable.Repeat(new Color32(205, 205, 205, 255), width * height).ToArray();
        }

        public Color[] GetPixels() => pixels.Select(p => (Color)p).ToArray();
        public void SetPixels(Color[] colors) => pixels = colors.Select(c => (Color32)c).ToArray();
        public Color32[] GetPixels32() => (Color32[])pixels.Clone();
        public void Apply() { }

        /// <summary>Copies from RenderTexture.active; the stand-in renderer draws white.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                    if (destX + x < width && destY + y < height)
                        pixels[(destY + y) * width + destX + x] = new Color32(255, 255, 255, 255);
        }

        /// <summary>A real PNG; Unity's rows run bottom-up, PNG's top-down.</summary>
        public byte[] EncodeToPNG()
        {
            using var image = new Image<Rgba32>(width, height);
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    var p = pixels[(height - 1 - y) * width + x];
                    image[x, y] = new Rgba32(p.r, p.g, p.b, p.a);
                }
            using var ms = new MemoryStream();
            image.SaveAsPng(ms);
            return ms.ToArray();
        }

        internal static Texture2D Decode(byte[] bytes)
        {
            try
            {
                using var image = SixLabors.ImageSharp.Image.Load<Rgba32>(bytes);
                var t = new Texture2D(image.Width, image.Height);
                for (int y = 0; y < image.Height; y++)
                    for (int x = 0; x < image.Width; x++)
                    {
                        var p = image[x, image.Height - 1 - y];
                        t.pixels[y * image.Width + x] = new Color32(p.R, p.G, p.B, p.A);
                    }
                return t;
            }
            catch (Exception) { return null; }
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        /// <summary>
        /// Ignores rect and pivot and keeps no texture, unlike Unity, which builds the sprite from
        /// that part of the texture.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { name = "texture " + texture.width + "x" + texture.height };
    }

    public class Material : Object { }
    public class Font : Object { }
    public class ScriptableObject : Object { }

    public class AudioSource : Behaviour
    {
        public float volume = 1;
        public bool playOnAwake;
        public bool isPlaying { get; private set; }
        bool paused;
        void OnEnable() { if (playOnAwake) Play(); }
        /// <summary>
        /// Nothing sounds and no clip ends, so isPlaying stays true until Stop or Pause; in Unity
        /// it turns false when the clip finishes.
        /// </summary>
        public void Play() { isPlaying = true; paused = false; }
        public void Stop() { isPlaying = false; paused = false; }
        public void Pause() { if (isPlaying) { isPlaying = false; paused = true; } }
        public void UnPause() { if (paused) { isPlaying = true; paused = false; } }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        public void Pause() => isPlaying = false;
        public void Clear(bool withChildren = true) { }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class CanvasGroup : Behaviour
    {
        public bool interactable = true;
    }

    public class AnimationEvent
    {
        public float time;
        public string functionName;
    }

    public class AnimationClip : Object
    {
        public float length;
        public readonly List<AnimationEvent> events = new List<AnimationEvent>();
        public void AddEvent(AnimationEvent e) => events.Add(e);
    }

    /// <summary>Legacy animation: a playing clip's events call their method on the GameObject
    /// (SendMessage) when its time passes them; a clip plays once.</summary>
    public class Animation : Behaviour
    {
        public AnimationClip clip;
        [SerializeField] List<AnimationClip> clips = new List<AnimationClip>();
        AnimationClip current;
        float t;
        bool sampled;

        public bool isPlaying => current != null;
        public string PlayingClip => current?.name;

        public void AddClip(AnimationClip c, string newName)
        {
            c.name = newName;
            clips.Add(c);
        }

        public bool Play() => clip != null && Play(clip.name);

        public bool Play(string animation)
        {
            var c = clips.FirstOrDefault(x => x.name == animation) ?? (clip?.name == animation ? clip : null);
            if (c == null)
            {
                Debug.LogWarning($"The animation state {animation} could not be played because it couldn't be found on {name}");
                return false;
            }
            current = c;
            t = 0;
            sampled = false;
            return true;
        }

        public void Stop() => current = null;

        void Update()
        {
            if (current == null) return;
            var c = current;
            float from = t;
            t += Time.deltaTime;
            foreach (var e in c.events.ToArray())
                if ((e.time > from || (!sampled && e.time == 0)) && e.time <= t && current == c)
                    gameObject.SendMessage(e.functionName);
            sampled = true;
            if (current == c && t >= c.length) current = null;
        }
    }

    /// <summary>There is no network: a file: URL reads the file, any other URL gives a blank
    /// texture.</summary>
    public class WWW : CustomYieldInstruction
    {
        public byte[] bytes { get; }
        /// <summary>
        /// Done at once, whereas Unity's WWW waits for the download.
        /// </summary>
        public override bool keepWaiting => false;

        public WWW(string url)
        {
            bytes = url.StartsWith("file:") && File.Exists(new Uri(url).LocalPath) ? File.ReadAllBytes(new Uri(url).LocalPath) : new byte[0];
        }

        public Texture2D texture => Texture2D.Decode(bytes) ?? new Texture2D(8, 8);

        public static string EscapeURL(string s) => System.Net.WebUtility.UrlEncode(s);
    }
}
