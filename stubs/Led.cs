// Stand-in for OpenNETCF.WindowsCE.Notification.Led (OpenNETCF Smart Device Framework): there is
// no LED here, so each request prints one line to standard error.
namespace OpenNETCF.WindowsCE.Notification
{
    public class Led
    {
        public enum LedState
        {
            Off = 0,
            On = 1
        }

        public void SetLedStatus(int led, LedState state)
        {
            System.Console.Error.WriteLine("led " + led + ": " + state);
        }
    }
}
