using System.Runtime.InteropServices;

/// <summary>
/// The Win32 RECT: left and top inclusive, right and bottom exclusive, in device pixels.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct NativeRect
{
	public int left;

	public int top;

	public int right;

	public int bottom;
}
