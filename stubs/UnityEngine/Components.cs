// Stand-in for Unity's built-in components (Camera, SpriteRenderer, BoxCollider, AudioSource) and
// the AudioClip asset: they hold their values; the speaker prints what it plays.
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;

        /// <summary>The live camera.</summary>
        public static Camera main
        {
            get
            {
                foreach (var go in Host.All)
                {
                    var camera = go.GetComponent<Camera>();
                    if (camera != null && go.activeInHierarchy) return camera;
                }
                return null;
            }
        }
    }

    public class SpriteRenderer : Component
    {
        public bool enabled { get; set; } = true;
        public Color color { get; set; } = new Color(1, 1, 1, 1);
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
    }

    public class BoxCollider : Component
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
    }

    /// <summary>A blank sound: only its name.</summary>
    public class AudioClip : Object
    {
        public AudioClip(string name)
        {
            this.name = name;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }

        public void PlayOneShot(AudioClip clip)
        {
            Console.WriteLine("sound " + clip.name);
        }

        public void Play()
        {
            Console.WriteLine("music " + clip.name);
        }
    }
}
