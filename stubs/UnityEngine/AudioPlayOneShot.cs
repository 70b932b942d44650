// Stand-in for UnityEngine.AudioSource.PlayOneShot: sound is silent; the clip counts as played.
namespace UnityEngine
{
    public partial class AudioSource
    {
        public AudioClip lastOneShot { get; private set; }

        public void PlayOneShot(AudioClip clip) { lastOneShot = clip; }

        public void PlayOneShot(AudioClip clip, float volumeScale) { lastOneShot = clip; }
    }
}
