// Stand-in for OpenNETCF.Media.SoundPlayer (OpenNETCF Smart Device Framework, not served by any
// registry): hands the WAV file on to System.Media.SoundPlayer.
namespace OpenNETCF.Media
{
    public class SoundPlayer
    {
        private readonly System.Media.SoundPlayer player;

        public SoundPlayer(string soundLocation)
        {
            player = new System.Media.SoundPlayer(soundLocation);
        }

        public void Play()
        {
            player.Play();
        }

        public void PlayLooping()
        {
            player.PlayLooping();
        }

        public void Stop()
        {
            player.Stop();
        }
    }
}
