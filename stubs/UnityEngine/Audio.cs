/*
 * Stand-in for the Unity engine (not Unity itself): audio sources, listeners and clips. Nothing is
 * heard; a source only keeps whether it is playing.
 */
namespace UnityEngine
{
    public class AudioClip : Object
    {
    }

    public class AudioListener : Behaviour
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = clip != null;
        public void Stop() => isPlaying = false;
    }
}
