// Stand-in for Microsoft.WindowsCE.Forms.MessageWindow (.NET Compact Framework): a hidden
// Windows Forms window made on the thread that constructs the MessageWindow. SendMessage runs the
// target window's WndProc on that thread and blocks the sender until it has run, as the Windows CE
// SendMessage does (that thread must be pumping messages for a sender on another thread to go on).
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Microsoft.WindowsCE.Forms
{
    public class MessageWindow : IDisposable
    {
        // The live windows by handle, as SendMessage finds its target.
        private static readonly Dictionary<IntPtr, MessageWindow> windows = new Dictionary<IntPtr, MessageWindow>();

        private readonly HiddenWindow window;

        private readonly IntPtr hwnd;

        public MessageWindow()
        {
            window = new HiddenWindow();
            window.Visible = false;
            // Reading Handle creates the window on this thread.
            hwnd = window.Handle;
            lock (windows)
            {
                windows[hwnd] = this;
            }
        }

        public IntPtr Hwnd
        {
            get { return hwnd; }
        }

        /// <summary>
        /// What the window does with a message; the base hands it to the default window procedure.
        /// </summary>
        protected virtual void WndProc(ref Message m)
        {
            System.Windows.Forms.Message message = System.Windows.Forms.Message.Create(m.HWnd, m.Msg, IntPtr.Zero, IntPtr.Zero);
            window.DefaultWndProc(ref message);
        }

        public static void SendMessage(ref Message m)
        {
            MessageWindow target;
            lock (windows)
            {
                windows.TryGetValue(m.HWnd, out target);
            }
            if (target == null)
            {
                return;
            }
            Message sent = m;
            if (target.window.InvokeRequired)
            {
                target.window.Invoke((MethodInvoker)delegate { target.WndProc(ref sent); });
            }
            else
            {
                target.WndProc(ref sent);
            }
            m = sent;
        }

        public void Dispose()
        {
            lock (windows)
            {
                windows.Remove(hwnd);
            }
            window.Dispose();
        }

        private sealed class HiddenWindow : Control
        {
            public void DefaultWndProc(ref System.Windows.Forms.Message m)
            {
                DefWndProc(ref m);
            }
        }
    }
}
