using System;

/// <summary>
/// A level source, as SensorFactory opens it. Level changes reach the handlers on the thread that
/// created the monitor.
/// </summary>
public interface ILoadMonitor : IDisposable
{
    LoadLevel GetLevel();

    void AddLoadChangedHandler(LoadChangedHandler handler);

    void RemoveLoadChangedHandler(LoadChangedHandler handler);
}
