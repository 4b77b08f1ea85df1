/*
 * Serializable name-and-clip pair, so the Unity inspector can fill named audio lists.
 */
using UnityEngine;

namespace Common.Sounds
{
    [System.Serializable]
    public class AudioClipPair
    {
        public string name;
        public AudioClip clip;
    }
}
