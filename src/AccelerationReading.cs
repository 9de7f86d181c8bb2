using System.Runtime.InteropServices;

/// <summary>
/// What HTCSensorGetDataOutput fills for the tilt sensor: raw counts along X, Y and Z.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal struct AccelerationReading
{
	public int X;

	public int Y;

	public int Z;
}
