/// <summary>
/// The source MainForm falls back on when no sensor opens. There is no sensor behind it, so it
/// reads no acceleration at all: a zero vector, which never counts as movement.
/// </summary>
internal sealed class DefaultOrientationSource : OrientationMonitorBase
{
	public override Vector3 GetAcceleration()
	{
		return default(Vector3);
	}
}
