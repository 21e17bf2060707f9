// Stand-in for Unity's UnityEngine.AudioClip, AudioSource and AudioType (engine not available here): clips know their length; sources keep clip, time and playing state on the simulated clock; no sound is made.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AudioType { MPEG = 13 }

    public class AudioClip : Object
    {
        int samples, frequency;
        public float length => frequency > 0 ? (float)samples / frequency : 0;
        public bool UnloadAudioData() => true;

        internal static AudioClip Create(string name, int lengthSamples, int frequency) => new AudioClip { name = name, samples = lengthSamples, frequency = frequency };

        // A clip from WAV bytes (length from the header) or MPEG audio (length from its frames); a blank clip otherwise.
        internal static AudioClip FromBytes(string name, byte[] b)
        {
            if (b != null && b.Length > 12 && b[0] == 'R' && b[8] == 'W')
            {
                int ch = 1, rate = 0, bits = 16;
                for (int i = 12; i + 8 <= b.Length; i += 8 + U32(b, i + 4) + (U32(b, i + 4) & 1))
                {
                    if (b[i] == 'f' && b[i + 1] == 'm') { ch = b[i + 10]; rate = U32(b, i + 12); bits = b[i + 22]; }
                    else if (b[i] == 'd' && b[i + 1] == 'a' && rate > 0) return Create(name, U32(b, i + 4) / Math.Max(1, ch * bits / 8), rate);
                }
            }
            return Mpeg(name, b ?? new byte[0]) ?? Create(name, 0, 44100);
        }

        static int U32(byte[] b, int i) => b[i] | b[i + 1] << 8 | b[i + 2] << 16 | b[i + 3] << 24;

        static readonly int[] Kbps1 = { 0, 32, 40, 48, 56, 64, 80, 96, 112, 128, 160, 192, 224, 256, 320 };
        static readonly int[] Kbps2 = { 0, 8, 16, 24, 32, 40, 48, 56, 64, 80, 96, 112, 128, 144, 160 };

        static AudioClip Mpeg(string name, byte[] b)
        {
            int i = 0, frames = 0, rate = 0, spf = 1152;
            if (b.Length > 10 && b[0] == 'I' && b[1] == 'D' && b[2] == '3') i = 10 + (b[6] << 21 | b[7] << 14 | b[8] << 7 | b[9]);
            while (i + 4 <= b.Length)
            {
                int ver = b[i + 1] >> 3 & 3, br = b[i + 2] >> 4, sr = b[i + 2] >> 2 & 3;
                if (b[i] != 0xFF || (b[i + 1] & 0xE0) != 0xE0 || ver == 1 || (b[i + 1] >> 1 & 3) != 1 || br == 0 || br == 15 || sr == 3) { i++; continue; }
                rate = new[] { 44100, 48000, 32000 }[sr] >> (ver == 3 ? 0 : ver == 2 ? 1 : 2);
                spf = ver == 3 ? 1152 : 576;
                i += spf / 8 * (ver == 3 ? Kbps1 : Kbps2)[br] * 1000 / rate + (b[i + 2] >> 1 & 1);
                frames++;
            }
            return frames > 0 ? Create(name, frames * spf, rate) : null;
        }
    }

    public class AudioSource : Behaviour
    {
        static readonly List<AudioSource> playing = new List<AudioSource>();
        static AudioSource() { EngineHost.afterFrame += Advance; }

        public AudioClip clip;
        public bool playOnAwake = true;
        float t;
        public bool isPlaying { get; private set; }
        public float time { get => t; set => t = clip != null ? Mathf.Clamp(value, 0, clip.length) : 0; }

        void OnEnable() { if (playOnAwake) Play(); }
        void OnDisable() { Stop(); }

        // Plays from the current time, so a paused source resumes.
        public void Play()
        {
            if (clip == null) return;
            isPlaying = true;
            if (!playing.Contains(this)) playing.Add(this);
        }

        public void Pause() { isPlaying = false; }
        public void Stop() { isPlaying = false; t = 0; }
        /// <summary>
        /// This is ignored here: the clip is neither played nor timed, while Unity plays it on top
        /// of the source's own clip.
        /// </summary>
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }

        static void Advance()
        {
            foreach (AudioSource s in playing.ToArray())
            {
                if (s == null || !s.isPlaying) continue;
                if (s.clip == null) { s.Stop(); continue; }
                s.t += Time.deltaTime;
                // A clip that reaches its length stops and rewinds here. There is no loop setting,
                // unlike Unity's AudioSource.loop.
                if (s.t >= s.clip.length) s.Stop();
            }
            playing.RemoveAll(s => s == null || !s.isPlaying);
        }
    }
}
