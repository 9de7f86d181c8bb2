/// <summary>
/// The sensors of the HTC sensor SDK, as HTCSensorOpen takes them.
/// </summary>
internal enum SensorKind
{
	Light = 1,
	Tilt = 2
}
