// Stand-in for OpenNETCF.Media.SoundPlayer (OpenNETCF Smart Device Framework, not served by any
// registry): hands the WAV file on to System.Media.SoundPlayer. The device plays one sound at a
// time, so starting a sound stops the one playing before it, a loop included.
namespace OpenNETCF.Media
{
    public class SoundPlayer
    {
        private static SoundPlayer playing;

        private readonly System.Media.SoundPlayer player;

        public SoundPlayer(string soundLocation)
        {
            player = new System.Media.SoundPlayer(soundLocation);
        }

        public void Play()
        {
            TakeChannel();
            player.Play();
        }

        public void PlayLooping()
        {
            TakeChannel();
            player.PlayLooping();
        }

        public void Stop()
        {
            player.Stop();
            if (playing == this)
            {
                playing = null;
            }
        }

        private void TakeChannel()
        {
            if (playing != null && playing != this)
            {
                playing.Stop();
            }
            playing = this;
        }
    }
}
