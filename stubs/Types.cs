// Stand-in for the Unity engine: values, attributes and the built-in components this project uses. Not Unity; only what it calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [Serializable]
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    [Serializable]
    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 down => new Vector3(0, -1, 0);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    }

    [Serializable]
    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1, 1, 1, 1);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class Sprite : Object { }

    /// <summary>An orthographic camera whose screen and world points coincide.</summary>
    public class Camera : Behaviour
    {
        public static Camera main => Engine.objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c is not null);
        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Once played, isPlaying stays true here and in Animation; in Unity it turns false when
        /// the system or clip finishes.
        /// </summary>
        public void Play() => isPlaying = true;
    }

    public class Animation : Behaviour
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1;
        public bool interactable = true;
    }

    public class AudioClip : Object
    {
        public int samples { get; private set; }
        public int frequency { get; private set; }
        public float length => (float)samples / frequency;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, frequency = frequency };
    }

    /// <summary>Plays silently: its clock moves on with the frame time until the clip's end.</summary>
    public class AudioSource : Behaviour
    {
        static readonly HashSet<AudioSource> playing = new HashSet<AudioSource>();

        public AudioClip clip;
        public int timeSamples { get; private set; }
        public bool isPlaying => playing.Contains(this);

        /// <summary>Plays the clip from its start.</summary>
        public void Play()
        {
            // This plays even a disabled source; Unity refuses to play a disabled AudioSource.
            timeSamples = 0;
            playing.Add(this);
        }

        public void Stop()
        {
            timeSamples = 0;
            playing.Remove(this);
        }

        internal static void Advance(float deltaTime)
        {
            foreach (AudioSource source in playing.ToArray())
            {
                if (source.destroyed || source.clip is null) { playing.Remove(source); continue; }
                source.timeSamples = Math.Min(source.clip.samples, source.timeSamples + (int)Math.Round(deltaTime * source.clip.frequency));
                if (source.timeSamples == source.clip.samples) playing.Remove(source);
            }
        }
    }
}
