// Stand-in for the Unity engine: sound, animation, particles, renderers and textures, and the UI and
// TextMeshPro components that the scripts use. Nothing is drawn or heard: sounds are printed.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public AudioClip(string name) { this.name = name; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool isPlaying { get; private set; }

        /// <summary>
        /// isPlaying stays true until Stop here, whereas in Unity it turns false once the clip
        /// ends.
        /// </summary>
        public void Play()
        {
            isPlaying = true;
            Console.WriteLine($"[sound] play {clip?.name}");
        }

        public void Stop()
        {
            isPlaying = false;
            Console.WriteLine($"[sound] stop {clip?.name}");
        }

        public void PlayOneShot(AudioClip oneShot) => Console.WriteLine($"[sound] {oneShot?.name}");
    }

    public class Animator : Behaviour
    {
        /// <summary>The last trigger set.</summary>
        public string trigger;
        /// <summary>
        /// Only the name is kept. Unity's Animator would also use the trigger in its transitions.
        /// </summary>
        public void SetTrigger(string name) => trigger = name;
    }

    public class ParticleSystem : Component
    {
        public Color startColor = Color.white;
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
    }

    public class Material : Object
    {
        public Color color = Color.white;
    }

    public class TrailRenderer : Component
    {
        public Material material = new Material();
    }

    public class SpriteRenderer : Behaviour
    {
        public Color color = Color.white;
    }

    public class Texture2D : Object
    {
        public int width { get; }
        public int height { get; }
        readonly Color[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
            Array.Fill(pixels, Color.white);
        }

        public Color[] GetPixels() => (Color[])pixels.Clone();
        /// <summary>
        /// Coordinates out of range are always clamped here, whereas Unity clamps or repeats them
        /// according to the texture's wrap mode.
        /// </summary>
        public Color GetPixel(int x, int y) => pixels[Math.Clamp(y, 0, height - 1) * width + Math.Clamp(x, 0, width - 1)];

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color;
        }

        public void Apply() { }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; }
        public Sprite(Texture2D texture) { this.texture = texture; }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
    }

    public class ScrollRect : Behaviour
    {
        float position = 1;
        public float verticalNormalizedPosition { get => position; set => position = Math.Clamp(value, 0, 1); }
    }

    public class Slider : Behaviour
    {
        public float minValue = 0, maxValue = 1;
        float current;
        [NonSerialized] public SliderEvent onValueChanged = new SliderEvent();

        /// <summary>Listeners hear of it only when the value changes.</summary>
        public float value
        {
            get => current;
            set
            {
                float v = Math.Clamp(value, minValue, maxValue);
                if (v == current) return;
                current = v;
                onValueChanged.Invoke(v);
            }
        }

        public float normalizedValue
        {
            get => maxValue == minValue ? 0 : (value - minValue) / (maxValue - minValue);
            set => this.value = minValue + value * (maxValue - minValue);
        }

        public class SliderEvent
        {
            readonly List<Action<float>> listeners = new List<Action<float>>();
            public void AddListener(Action<float> call) => listeners.Add(call);
            internal void Invoke(float v) { foreach (var call in listeners.ToArray()) call(v); }
        }
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.Behaviour
    {
        public string text = "";
    }
}
