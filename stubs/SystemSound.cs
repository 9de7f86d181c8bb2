// Stand-in for OpenNETCF.Media.SystemSound (OpenNETCF Smart Device Framework): the device's
// wave-out volume is kept here, and every change prints one line to standard error. Playing a
// system sound hands on to System.Media.
namespace OpenNETCF.Media
{
    public class SystemSound
    {
        // Both 16-bit channels at half volume, as a device might start.
        private static int volume = 0x7FFF7FFF;

        private readonly System.Media.SystemSound sound;

        internal SystemSound(System.Media.SystemSound sound)
        {
            this.sound = sound;
        }

        public void Play()
        {
            sound.Play();
        }

        public static int GetVolume()
        {
            return volume;
        }

        public static void SetVolume(int value)
        {
            volume = value;
            System.Console.Error.WriteLine("volume: set to " + value);
        }
    }
}
