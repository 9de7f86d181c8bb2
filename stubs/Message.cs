// Stand-in for Microsoft.WindowsCE.Forms.Message (.NET Compact Framework): the message that
// MessageWindow.SendMessage delivers to the window named by HWnd.
namespace Microsoft.WindowsCE.Forms
{
    public struct Message
    {
        public System.IntPtr HWnd { get; set; }

        public int Msg { get; set; }
    }
}
