// Stand-in for Unity's AudioClip and AudioSource: nothing is heard; a source plays on the frame clock,
// and isPlaying stays true until the clip's length has passed in frame time.
using System;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }
        public int samples { get; private set; }
        public int frequency { get; private set; }
        public int channels { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            // The stream argument is ignored here; Unity uses it to make a streamed clip.
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, length = (float)lengthSamples / frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public float pitch = 1;
        public bool loop;
        public bool mute;
        bool playing, paused;
        double endTime, oneShotEnd, pausedAt;

        double Duration(AudioClip c) { return c.length / Math.Max(0.01f, Math.Abs(pitch)); }

        public bool isPlaying
        {
            get
            {
                if (paused) return false;
                return (playing && clip != null && (loop || World.clock < endTime)) || World.clock < oneShotEnd;
            }
        }

        public void Play()
        {
            paused = false;
            playing = clip != null;
            if (playing) endTime = World.clock + Duration(clip);
        }
        public void Stop() { playing = false; paused = false; oneShotEnd = 0; }
        public void Pause() { if (isPlaying) { paused = true; pausedAt = World.clock; } }
        public void UnPause()
        {
            if (!paused) return;
            paused = false;
            var gap = World.clock - pausedAt;
            endTime += gap;
            if (oneShotEnd > 0) oneShotEnd += gap;
        }
        public void PlayOneShot(AudioClip c) { PlayOneShot(c, 1); }
        /// <summary>
        /// volumeScale is ignored in this stub, whereas Unity multiplies the source's volume by it
        /// for that one shot.
        /// </summary>
        public void PlayOneShot(AudioClip c, float volumeScale)
        {
            if (c == null) return;
            oneShotEnd = Math.Max(oneShotEnd, World.clock + Duration(c));
        }
    }
}
