/*
 * Lets a background thread hand work to the thread that owns a hidden message window. The worker
 * calls SendWakeMessage, MessageReceiver catches that message in WndProc, and it calls the
 * abstract OnMessageReceived, so subclass callbacks run on the window's thread. StartThread and
 * StopThread keep at most one background thread. Dispose stops that thread and releases the window
 * once, and later calls do nothing.
 */
using System;
using System.Threading;
using Microsoft.WindowsCE.Forms;

internal abstract class MessageWindowHost : IDisposable
{
    /// <summary>
    /// The message number the receiver reacts to; any other message goes only to the base window
    /// procedure.
    /// </summary>
    private const int WakeMessage = 50000;

    private MessageReceiver receiver;
    private Thread thread;
    private bool disposed;

    protected abstract void OnMessageReceived();

    public MessageWindowHost()
    {
        receiver = new MessageReceiver(this);
    }

    protected void SendWakeMessage()
    {
        Message message = default(Message);
        message.Msg = WakeMessage;
        message.HWnd = receiver.Hwnd;
        // SendMessage returns only after WndProc has run, so the calling worker waits while
        // OnMessageReceived runs.
        MessageWindow.SendMessage(ref message);
    }

    public void Dispose()
    {
        Dispose(true);
    }

    protected void StartThread(ThreadStart start)
    {
        // Keeps at most one worker; later calls are ignored, even when they pass a different
        // delegate.
        if (thread != null)
        {
            return;
        }

        thread = new Thread(start);
        thread.IsBackground = true;
        thread.Start();
    }

    protected void StopThread()
    {
        if (thread != null)
        {
            thread.Abort();
            thread = null;
        }
    }

    private void Dispose(bool disposing)
    {
        if (disposed)
        {
            return;
        }

        ReleaseResources(disposing);
        disposed = true;
    }

    protected virtual void ReleaseResources(bool disposing)
    {
        if (disposing)
        {
            StopThread();
        }

        if (disposing && receiver != null)
        {
            receiver.Dispose();
            receiver = null;
        }
    }

    ~MessageWindowHost()
    {
        // The finalizer passes false, so ReleaseResources leaves the thread and the receiver's
        // window, which belong to other threads, alone.
        Dispose(false);
    }

    private sealed class MessageReceiver : MessageWindow
    {
        public MessageWindowHost owner;

        public MessageReceiver(MessageWindowHost owner)
        {
            this.owner = owner;
        }

        protected override void WndProc(ref Message message)
        {
            if (message.Msg == WakeMessage)
            {
                owner.OnMessageReceived();
            }

            base.WndProc(ref message);
        }
    }
}
