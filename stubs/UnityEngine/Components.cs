// Plain stand-in of Unity engine components and assets (camera, light, renderer, material, particles,
// canvas group, sprite, textures, audio) for running the game's scripts without Unity. Nothing is drawn
// and no sound is made: audio writes what it starts to the log.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; }
        public RenderTexture targetTexture { get; set; }
        public void Render() { }
    }

    public class Light : Behaviour { }

    public class Renderer : Component
    {
        Material shared;
        internal bool own; // shared is this renderer's own copy

        public Material sharedMaterial { get => shared; set { shared = value; own = false; } }

        public Material material
        {
            get
            {
                if (!own) { shared = shared == null ? new Material() : new Material(shared); own = true; }
                return shared;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public Material() { }
        public Material(Material source)
        {
            name = source.name;
            foreach (var p in source.colors) colors[p.Key] = p.Value;
        }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Color GetColor(string name) => colors.TryGetValue(name, out var c) ? c : Color.white;
        public void SetColor(string name, Color c) => colors[name] = c;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class CanvasGroup : Component
    {
        public float alpha { get; set; } = 1;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }

    public class Sprite : Object { }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        public static RenderTexture active { get; set; }
    }

    public enum TextureFormat { RGB24 }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) { this.width = width; this.height = height; }
        public void ReadPixels(Rect source, int destX, int destY) { } // blank image: nothing to copy
        public void Apply() { }
    }

    public class AudioClip : Object
    {
        /// <summary>
        /// Always zero, where a Unity clip reports its length in seconds.
        /// </summary>
        public float length => 0;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1;
        public float pitch { get; set; } = 1;
        public bool loop { get; set; }
        /// <summary>
        /// Once Play sets it, it stays true until Stop, even for a clip that is not looped, whereas
        /// Unity's turns false when the clip ends.
        /// </summary>
        public bool isPlaying { get; private set; }

        public void Play() => PlayDelayed(0);

        public void PlayDelayed(float delay)
        {
            isPlaying = true;
            Debug.Log("Audio: play " + clip.name + " volume " + volume + " pitch " + pitch + (loop ? " loop" : "") + (delay > 0 ? " after " + delay + " s" : ""));
        }

        public void Stop()
        {
            if (isPlaying) Debug.Log("Audio: stop " + clip.name);
            isPlaying = false;
        }
    }
}
