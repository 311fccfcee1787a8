// Stand-in for the Unity engine so that the scripts in src/ run here: camera, sound, effects and
// animation. Nothing is rendered or heard: sounds and effects print a line, the animator keeps
// its parameters.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        /// <summary>The first enabled camera tagged "MainCamera" on an active object.</summary>
        public static Camera main => Engine.Components<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));
    }

    public class AudioClip : Object
    {
        public AudioClip(string name)
        {
            this.name = name;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float pitch = 1f;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            Console.WriteLine($"Sound: {clip?.name} ({name})");
        }

        public void Stop() => isPlaying = false;

        public void PlayOneShot(AudioClip clip) => Console.WriteLine($"Sound: {clip.name} ({name})");

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) => Console.WriteLine($"Sound: {clip.name} at {position}");
    }

    public class ParticleSystem : Component
    {
        internal bool playOnAwake = true;
        public bool isPlaying { get; private set; }

        public MainModule main => new MainModule(this);

        public void Play()
        {
            isPlaying = true;
            Console.WriteLine($"Effect: {name} at {transform.position}");
        }

        /// <summary>The system's main settings; what is set on it is written through to the system.</summary>
        public struct MainModule
        {
            readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public bool playOnAwake
            {
                get => system.playOnAwake;
                set => system.playOnAwake = value;
            }
        }
    }

    public class Animator : Behaviour
    {
        /// <summary>The parameters as last set, by name; a trigger reads true once set.</summary>
        public readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        public void SetFloat(string name, float value) => parameters[name] = value;
        public void SetBool(string name, bool value) => parameters[name] = value;
        public void SetTrigger(string name) => parameters[name] = true;
    }
}
