// Stand-in for UnityEngine.AudioClip, AudioSource and Microphone (Unity engine): clip sample data is
// kept; there is no sound device, so playing makes no sound and there are no microphones.
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        private float[] m_Data;

        public int samples { get; private set; }

        public int channels { get; private set; }

        public int frequency { get; private set; }

        public float length
        {
            get { return frequency > 0 ? (float)samples / frequency : 0f; }
        }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip clip = new AudioClip();
            clip.name = name;
            clip.samples = Math.Max(0, lengthSamples);
            clip.channels = Math.Max(1, channels);
            clip.frequency = frequency;
            clip.m_Data = new float[clip.samples * clip.channels];
            return clip;
        }

        /// <summary>Copies samples from offsetSamples on into data (as far as both reach).</summary>
        public bool GetData(float[] data, int offsetSamples)
        {
            int start = offsetSamples * channels;
            if (data == null || start < 0 || start > m_Data.Length)
            {
                return false;
            }
            Array.Copy(m_Data, start, data, 0, Math.Min(data.Length, m_Data.Length - start));
            return true;
        }

        /// <summary>Copies data into the clip from offsetSamples on (as far as both reach).</summary>
        public bool SetData(float[] data, int offsetSamples)
        {
            int start = offsetSamples * channels;
            if (data == null || start < 0 || start > m_Data.Length)
            {
                return false;
            }
            Array.Copy(data, 0, m_Data, start, Math.Min(data.Length, m_Data.Length - start));
            return true;
        }

        internal static AudioClip Placeholder(string name)
        {
            return Create(name, 0, 1, 44100, false);
        }
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }

        public bool loop { get; set; }

        public float volume { get; set; } = 1f;

        public bool playOnAwake { get; set; } = true;

        /// <summary>Always false: nothing plays without a sound device.</summary>
        public bool isPlaying
        {
            get { return false; }
        }

        public void Play()
        {
        }

        public void PlayOneShot(AudioClip clip)
        {
        }

        public void Stop()
        {
        }

        /// <summary>Silence: fills the array with zeros.</summary>
        public void GetOutputData(float[] samples, int channel)
        {
            if (samples != null)
            {
                Array.Clear(samples, 0, samples.Length);
            }
        }
    }

    public static class Microphone
    {
        public static string[] devices
        {
            get { return new string[0]; }
        }

        /// <summary>No microphone: returns null.</summary>
        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            return null;
        }

        public static void End(string deviceName)
        {
        }

        public static bool IsRecording(string deviceName)
        {
            return false;
        }

        public static int GetPosition(string deviceName)
        {
            return 0;
        }
    }
}
