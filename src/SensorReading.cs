using System.Runtime.InteropServices;

/// <summary>
/// What HTCSensorGetDataOutput fills for the light sensor: one raw count.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal struct SensorReading
{
	public int Level;
}
