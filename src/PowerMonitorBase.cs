/*
 * Turns a subclass's level readings into LoadLevel change notifications. Adding a handler starts,
 * if none is running, a background thread that samples ReadLevel every second into a five-slot
 * ring and classifies the average. On a change, the thread wakes the message window so handlers
 * run on that window's thread. GetLevel classifies one fresh reading without averaging. Removing
 * the last handler stops the thread.
 */
using System;
using System.Threading;

internal abstract class PowerMonitorBase : MessageWindowHost, ILoadMonitor, IDisposable
{
    private int index;
    private LoadLevel currentLevel;
    private LoadChangedHandler loadChanged;
    /// <summary>
    /// Starts as zeros, so the first averages count unfilled slots as 0 and lean toward Low.
    /// </summary>
    private double[] samples = new double[5];

    protected PowerMonitorBase()
    { }

    public abstract double ReadLevel();

    public LoadLevel GetLevel()
    {
        return ToLoadLevel(ReadLevel());
    }

    private void Poll()
    {
        while (true)
        {
            samples[index++] = ReadLevel();
            index %= samples.Length;

            LoadLevel newValue = GetAverageLevel();

            // Notifies only when the class changes, not when the value changes.
            if (newValue != currentLevel)
            {
                currentLevel = newValue;
                SendWakeMessage();
            }

            Thread.Sleep(1000);
        }
    }

    protected override void OnMessageReceived()
    {
        if (loadChanged != null)
        {
            loadChanged(this);
        }
    }

    private LoadLevel GetAverageLevel()
    {
        double sum = 0;

        for (int i = 0; i < samples.Length; i++)
        {
            sum += samples[i];
        }

        sum /= samples.Length;

        // Same thresholds as ToLoadLevel. Example: samples 10, 10, 10, 115 and 115 average 52,
        // which is Medium.
        if (sum < 20d)
        {
            return LoadLevel.Low;
        }

        if (sum < 80d)
        {
            return LoadLevel.Medium;
        }

        if (sum < 300d)
        {
            return LoadLevel.High;
        }

        return LoadLevel.VeryHigh;
    }

    private static LoadLevel ToLoadLevel(double v)
    {
        if (v < 20d)
        {
            return LoadLevel.Low;
        }

        if (v < 80d)
        {
            return LoadLevel.Medium;
        }

        if (v < 300d)
        {
            return LoadLevel.High;
        }

        return LoadLevel.VeryHigh;
    }

    public void AddLoadChangedHandler(LoadChangedHandler handler)
    {
        loadChanged += handler;
        // Later handlers reuse the running thread, since StartThread ignores calls while one
        // exists.
        StartThread(new ThreadStart(Poll));
    }

    public void RemoveLoadChangedHandler(LoadChangedHandler handler)
    {
        loadChanged -= handler;

        if (loadChanged == null)
        {
            StopThread();
        }
    }
}
