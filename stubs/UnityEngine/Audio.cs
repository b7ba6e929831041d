// Stand-in for the game engine's audio (not available here): there is no sound device, so a
// source only keeps what it was told.
namespace UnityEngine
{
    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public float volume = 1;
        public bool isPlaying { get; private set; }

        public void PlayOneShot(AudioClip clip)
        {
            isPlaying = (object)clip != null;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }
}
