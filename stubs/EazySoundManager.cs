// Stand-in for the Eazy Sound Manager package (Hellmade.Sound): plays through AudioSources that no one
// hears, one music at a time, and logs what starts.
using UnityEngine;

namespace Hellmade.Sound
{
    public static class EazySoundManager
    {
        public static float GlobalMusicVolume { get; set; } = 1;
        public static float GlobalSoundsVolume { get; set; } = 1;

        /// <summary>The music playing, or null.</summary>
        public static AudioSource Music { get; private set; }

        public static int PlayMusic(AudioClip clip, float volume, bool loop, bool persist, float fadeInSeconds, float fadeOutSeconds)
        {
            if (Music != null && Music.clip == clip) return 0;
            Music = Play("music", clip, volume);
            Music.loop = loop;
            return 0;
        }

        public static int PlaySound(AudioClip clip) => PlaySound(clip, 1);

        public static int PlaySound(AudioClip clip, float volume)
        {
            Play("sound", clip, volume);
            return 0;
        }

        public static int PlayUISound(AudioClip clip)
        {
            Play("UI sound", clip, 1);
            return 0;
        }

        static AudioSource Play(string kind, AudioClip clip, float volume)
        {
            var source = new AudioSource { clip = clip, volume = volume };
            source.Play();
            Debug.Log("Playing " + kind + " " + clip?.name);
            return source;
        }

        internal static void Clear() => Music = null;
    }
}
