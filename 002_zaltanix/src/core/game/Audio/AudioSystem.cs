/*
 * Clip lookups go through FindClip, which searches the music array for the MUSIC category and the
 * general clip array for every other category. Play builds on it: it adds a fresh AudioSource to
 * this GameObject for each sound and scales the requested volume by the category volume set
 * through SetVolume. Looping sources are remembered by clip id so Stop can end them.
 * PlayRandomMusic picks a music clip by index and plays it looping through the same path.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zaltanix.Core.Game.Audio
{
    /// <summary>
    /// Plays the game's sounds by clip name, per category (music, in-game, sfx), each category with
    /// its own volume and mute flag kept in PlayerPrefs.
    /// </summary>
    public class AudioSystem : MonoBehaviour
    {
        public enum ECategory { None, MUSIC, INGAME, SFX }
        public enum EPlayMode { OneShot, Looping }
        public enum EPriority { Low, Medium, High }

        /// <summary>
        /// Prefix of the PlayerPrefs mute key; the category's enum name is appended, so SFX reads
        /// the key AUDIO_MUTE_SFX.
        /// </summary>
        private const string MUTE_KEY = "AUDIO_MUTE_";

        [SerializeField] private AudioClip[] _clips = new AudioClip[0];
        [SerializeField] private AudioClip[] _music = new AudioClip[0];

        private readonly Dictionary<ECategory, float> _volumes = new Dictionary<ECategory, float>();
        private readonly Dictionary<string, AudioSource> _playing = new Dictionary<string, AudioSource>();

        public AudioClip FindClip(string id)
        {
            return FindClip(id, ECategory.None);
        }

        public AudioClip FindClip(string id, ECategory category)
        {
            // None, INGAME and SFX all search _clips; only MUSIC searches _music, so a music clip
            // is not found under SFX.
            AudioClip[] clips = category == ECategory.MUSIC ? _music : _clips;
            foreach (AudioClip clip in clips)
            {
                if (clip != null && clip.name == id)
                {
                    return clip;
                }
            }
            return null;
        }

        public void Play(string id)
        {
            Play(id, ECategory.SFX, 1f, EPlayMode.OneShot, EPriority.Low);
        }

        public void Play(string id, ECategory category, float volume, EPlayMode playMode, EPriority priority)
        {
            AudioClip clip = FindClip(id, category);
            if (clip == null || IsMute(category))
            {
                return;
            }

            // Each sound that passes the check gets its own component, so overlapping sounds don't
            // cut each other off.
            AudioSource source = gameObject.AddComponent<AudioSource>();
            source.clip = clip;
            source.loop = playMode == EPlayMode.Looping;
            // A request of 0.5 in a category set to 0.8 plays at 0.4; a category never set counts
            // as 1.
            source.volume = volume * GetVolume(category);
            source.Play();
            if (source.loop)
            {
                // Only looping sources are recorded, keyed by clip id; Stop finds nothing for
                // one-shot sounds.
                _playing[id] = source;
            }
        }

        public void Stop(string id)
        {
            if (_playing.TryGetValue(id, out AudioSource source))
            {
                source.Stop();
                _playing.Remove(id);
            }
        }

        public void PlayRandomMusic()
        {
            if (_music.Length > 0)
            {
                Play(_music[Random.Range(0, _music.Length)].name, ECategory.MUSIC, 1f, EPlayMode.Looping, EPriority.High);
            }
        }

        public bool IsMute(ECategory category)
        {
            // A missing key reads as 0, so a category stays audible until 1 is stored for it.
            return PlayerPrefs.GetInt(MUTE_KEY + category, 0) == 1;
        }

        public void SetVolume(ECategory category, float volume, float fadeTime)
        {
            _volumes[category] = volume;
        }

        private float GetVolume(ECategory category)
        {
            return _volumes.TryGetValue(category, out float volume) ? volume : 1f;
        }
    }
}
