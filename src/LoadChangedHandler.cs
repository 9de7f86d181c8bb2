/// <summary>
/// Receives the monitor whose level changed; its GetLevel gives the new band.
/// </summary>
public delegate void LoadChangedHandler(ILoadMonitor monitor);
