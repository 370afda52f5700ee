// Stand-in for Unity's assets and media components: textures (decoded and encoded by SkiaSharp),
// sprites, audio clips (length from the WAV header), AudioSource, Animator with named states and
// animation events, VideoPlayer, renderers and CanvasGroup. They keep state only, driven by the
// player. Not Unity; written from the app's calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SkiaSharp;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3 }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        SKBitmap bitmap;
        public Texture2D(int width, int height) { Resize(width, height); }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }
        void Resize(int w, int h)
        {
            width = w; height = h;
            bitmap = new SKBitmap(Math.Max(w, 1), Math.Max(h, 1));
        }

        public bool LoadImage(byte[] data)
        {
            var decoded = SKBitmap.Decode(data);
            if (decoded == null) return false;
            bitmap = decoded;
            width = decoded.Width; height = decoded.Height;
            return true;
        }
        public byte[] EncodeToJPG() => SKImage.FromBitmap(bitmap).Encode(SKEncodedImageFormat.Jpeg, 75).ToArray();
        /// <summary>Reads the active render target, which the stand-in's camera leaves blank.</summary>
        public void ReadPixels(Rect source, int destX, int destY) => bitmap.Erase(SKColors.Black);
        /// <summary>
        /// Does nothing, since the bitmap already holds the pixels. Unity's Apply uploads them to
        /// the GPU.
        /// </summary>
        public void Apply() { }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        internal Rect rect;
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { rect = rect, name = texture.name };
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }
        /// <summary>Reads the clip length from a PCM WAV header: data bytes over bytes a second.</summary>
        internal static AudioClip FromWav(string name, byte[] wav)
        {
            int byteRate = BitConverter.ToInt32(wav, 28);
            int pos = 12;
            while (pos + 8 <= wav.Length && System.Text.Encoding.ASCII.GetString(wav, pos, 4) != "data")
                pos += 8 + BitConverter.ToInt32(wav, pos + 4);
            int size = pos + 8 <= wav.Length ? BitConverter.ToInt32(wav, pos + 4) : 0;
            return new AudioClip { name = name, length = byteRate > 0 ? (float)size / byteRate : 0 };
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1f;
        internal float time;
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;
        public void Pause() => isPlaying = false;
        public void Stop() { isPlaying = false; time = 0; }
        /// <summary>
        /// Counts play time only and outputs no sound, unlike Unity's AudioSource.
        /// </summary>
        void Update()
        {
            if (!isPlaying || clip == null) return;
            time += Time.deltaTime;
            if (time < clip.length) return;
            if (loop) time = 0; else Stop();
        }
    }

    [Serializable]
    public class AnimationEvent
    {
        public float time;
        public string functionName;
    }

    /// <summary>A named state of the stand-in's Animator, with its length and its events.</summary>
    [Serializable]
    public class AnimatorState
    {
        public string name;
        public float length = 1f;
        public AnimationEvent[] events = new AnimationEvent[0];
    }

    public struct AnimatorStateInfo
    {
        internal string name;
        public float normalizedTime { get; internal set; }
        /// <summary>
        /// Matches the plain state name only, while Unity's IsName also takes the layer-qualified
        /// name.
        /// </summary>
        public bool IsName(string stateName) => name == stateName;
    }

    public class Animator : Behaviour
    {
        public AnimatorState[] states = new AnimatorState[0];
        public float speed = 1f;
        AnimatorState current;
        float elapsed;
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        void Start() { if (current == null && states.Length > 0) Play(states[0].name, 0, 0); }
        /// <summary>
        /// The layer is ignored and only the states array is searched, by plain name. Unity looks
        /// up the state on the given layer of its controller.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime)
        {
            current = states.FirstOrDefault(s => s.name == stateName);
            elapsed = current == null ? 0 : normalizedTime * current.length;
        }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) =>
            new AnimatorStateInfo { name = current?.name, normalizedTime = current == null ? 0 : elapsed / current.length };
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;

        /// <summary>Advances the state by speed and calls, by name, each event that it passes.</summary>
        void Update()
        {
            if (current == null || speed == 0) return;
            float before = elapsed;
            elapsed += Time.deltaTime * speed;
            foreach (var e in current.events)
                if (e.time > before && e.time <= elapsed)
                    foreach (var c in gameObject.components.OfType<MonoBehaviour>()) Player.Send(c, e.functionName);
        }
    }

    public class Material : Object
    {
        public Texture mainTexture;
    }

    public class Renderer : Component { }

    public class MeshRenderer : Renderer
    {
        [SerializeField] Material m_Material = new Material();
        /// <summary>
        /// Gives back the shared material itself, while Unity's getter gives the renderer its own
        /// copy on first use.
        /// </summary>
        public Material material { get => m_Material; set => m_Material = value; }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1f;
        public bool blocksRaycasts = true;
    }
}

namespace UnityEngine.Video
{
    public class VideoPlayer : Behaviour
    {
        public string url;
        public bool playOnAwake;
        internal bool isPlaying;
        /// <summary>
        /// Only sets a flag: no video is loaded or shown.
        /// </summary>
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }
}
