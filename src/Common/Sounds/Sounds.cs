/*
 * Plays named sound effects and looping music tracks through two AudioSources. Awake builds
 * name-to-clip lookups from the inspector-filled arrays, so PlaySound and PlayTrack can find clips
 * only after Awake has run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Common.Sounds
{
    public class Sounds : MonoBehaviour
    {
        private Dictionary<string, AudioClip> _soundMap = new Dictionary<string, AudioClip>();
        private Dictionary<string, AudioClip> _trackMap = new Dictionary<string, AudioClip>();

        [SerializeField]
        private AudioClipPair[] _sounds;
        [SerializeField]
        private AudioClipPair[] _tracks;

        [SerializeField]
        AudioSource _soundPlayer;

        [SerializeField]
        AudioSource _musicPlayer;

        private string _currentTrackName = string.Empty;

        /// <summary>
        /// Dictionary.Add throws on a repeated key, so each name must be unique within its own
        /// array.
        /// </summary>
        private void Awake()
        {
            foreach (var pair in _sounds)
            {
                _soundMap.Add (pair.name, pair.clip);
            }
            foreach (var pair in _tracks)
            {
                _trackMap.Add(pair.name, pair.clip);
            }
        }

        /// <summary>
        /// An unknown name throws KeyNotFoundException, which is caught and logged as a warning
        /// instead of reaching the caller.
        /// </summary>
        public void PlaySound(string name)
        {
            try {
                var clip = _soundMap[name];
                _soundPlayer.PlayOneShot(clip);
            }
            catch (Exception) {
                Debug.LogWarning("- PlaySound Error: " + name + " gived exception clip");
            }
        }

        public void PlayTrack(string trackName)
        {
            // Asking for the track already playing returns early, so the music continues without
            // restarting.
            if (_currentTrackName == trackName)
            {
                return;
            }

            _currentTrackName = trackName;
            // An unknown track name throws KeyNotFoundException, which is not caught here.
            _musicPlayer.clip = _trackMap[trackName];
            _musicPlayer.loop = true;
            _musicPlayer.Play();
		}
    }
}
