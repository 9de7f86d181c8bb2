using System;

/// <summary>
/// A source of acceleration readings, as OrientationSourceFactory opens it. Orientation changes
/// reach the handlers on the thread that created the source.
/// </summary>
public interface IOrientationSource : IDisposable
{
	Vector3 GetAcceleration();

	DeviceOrientation GetOrientation();

	void AddOrientationChangedHandler(OrientationChangedHandler handler);

	void RemoveOrientationChangedHandler(OrientationChangedHandler handler);
}
