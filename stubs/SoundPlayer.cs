// Stand-in for OpenNETCF.Media.SoundPlayer (OpenNETCF Smart Device Framework, not served by any
// registry): hands the WAV file on to System.Media.SoundPlayer. The device plays one sound at a
// time, so starting a sound stops the one playing before it, a loop included.
// Each sound plays on a thread of its own: Mono's SoundPlayer forgets a Stop that comes before its
// sound has started (or between two rounds of a loop), so Stop repeats it until that thread ends.
namespace OpenNETCF.Media
{
    public class SoundPlayer
    {
        private static SoundPlayer playing;

        private readonly System.Media.SoundPlayer player;
        private System.Threading.Thread sound;
        private volatile bool looping;

        public SoundPlayer(string soundLocation)
        {
            player = new System.Media.SoundPlayer(soundLocation);
        }

        public void Play()
        {
            Start(false);
        }

        public void PlayLooping()
        {
            Start(true);
        }

        public void Stop()
        {
            looping = false;
            while (sound != null && sound.IsAlive)
            {
                player.Stop();
                sound.Join(10);
            }
            sound = null;
            if (playing == this)
            {
                playing = null;
            }
        }

        private void Start(bool loop)
        {
            if (playing != null)
            {
                playing.Stop();
            }
            playing = this;
            looping = loop;
            sound = new System.Threading.Thread(() =>
            {
                do
                {
                    player.PlaySync();
                } while (looping);
            });
            sound.IsBackground = true;
            sound.Start();
        }
    }
}
