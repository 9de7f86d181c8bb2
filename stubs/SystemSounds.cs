// Stand-in for OpenNETCF.Media.SystemSounds (OpenNETCF Smart Device Framework): the beep hands on
// to System.Media.SystemSounds.
namespace OpenNETCF.Media
{
    public static class SystemSounds
    {
        public static readonly SystemSound Beep = new SystemSound(System.Media.SystemSounds.Beep);
    }
}
