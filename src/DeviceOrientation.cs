/// <summary>
/// The axis, and its sign, that a reading points along most strongly.
/// </summary>
public enum DeviceOrientation
{
	PositiveX,
	NegativeX,
	PositiveY,
	NegativeY,
	PositiveZ,
	NegativeZ
}
