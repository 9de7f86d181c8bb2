/// <summary>
/// Receives the source that changed; its GetOrientation gives the new axis.
/// </summary>
public delegate void OrientationChangedHandler(IOrientationSource source);
