/*
 * Sets the music and in-game audio categories to volume 0 when muted or 1 otherwise, then starts a
 * random music track, completing in the same call.
 */
using Zaltanix.Core.Game.Audio;
using zaltanix.taskmanager;
using Zenject;

namespace Zaltanix.IdleMarket.Tasks
{
    public class TaskInitAudio : Task
    {
        [Inject] private AudioSystem _audioSystem;
        [Inject] private DiContainer _container;

        protected override void DoStart()
        {
            InitializeSounds();
            Complete();
        }


        private void InitializeSounds()
        {
            bool mute = _audioSystem.IsMute(AudioSystem.ECategory.MUSIC);
            _audioSystem.SetVolume(AudioSystem.ECategory.MUSIC, mute ? 0 : 1, 0);

            mute = _audioSystem.IsMute(AudioSystem.ECategory.INGAME);
            _audioSystem.SetVolume(AudioSystem.ECategory.INGAME, mute ? 0 : 1, 0);

            // Runs after both volumes are set, so the track starts at the volume just applied.
            _audioSystem.PlayRandomMusic();
        }
    }
}
