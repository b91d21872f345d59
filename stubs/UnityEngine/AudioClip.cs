// Stand-in for UnityEngine.AudioClip (Unity engine): sample data kept in memory, never played.
using System;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        private float[] data = new float[0];

        public int samples { get; private set; }
        public int channels { get; private set; } = 1;
        public int frequency { get; private set; } = 44100;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip
            {
                name = name,
                samples = lengthSamples,
                channels = channels,
                frequency = frequency,
                data = new float[lengthSamples * channels],
            };
        }

        /// <summary>Copies interleaved samples in, starting at sample offsetSamples.</summary>
        public bool SetData(float[] values, int offsetSamples)
        {
            int start = offsetSamples * channels;
            if (values == null || start < 0 || start > data.Length)
                return false;
            Array.Copy(values, 0, data, start, Math.Min(values.Length, data.Length - start));
            return true;
        }

        /// <summary>Copies interleaved samples out, starting at sample offsetSamples.</summary>
        public bool GetData(float[] values, int offsetSamples)
        {
            int start = offsetSamples * channels;
            if (values == null || start < 0 || start > data.Length)
                return false;
            Array.Copy(data, start, values, 0, Math.Min(values.Length, data.Length - start));
            return true;
        }

        /// <summary>The data is always in memory here.</summary>
        public bool LoadAudioData() => true;
    }
}
