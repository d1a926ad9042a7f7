// A stand-in for the Unity engine: sound and animation. Nothing sounds or moves; the parts keep
// their settings, and playing a sound prints the name of its object.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length { get; private set; }
        // A silent clip of that length.
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public sealed class AudioSource : Behaviour
    {
        public float volume { get; set; } = 1;
        public float time { get; set; }
        public AudioClip clip { get; set; }
        public bool isPlaying { get; private set; }
        public void Play()
        {
            isPlaying = true;
            Console.WriteLine("sound: " + gameObject.name);
        }
        public void Pause() => isPlaying = false;
    }

    // With no clips every state is finished at once.
    public struct AnimatorStateInfo
    {
        public float length => 0;
        public float normalizedTime => 1;
    }

    public sealed class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        // Stand-in extra: the state last played, null before any.
        [field: NonSerialized] public string CurrentState { get; private set; }
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out var v) && v;
        public void Play(string stateName) => CurrentState = stateName;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo();
    }
}
