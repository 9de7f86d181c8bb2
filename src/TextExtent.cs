using System.Runtime.InteropServices;

/// <summary>
/// The Win32 SIZE that GetTextExtentExPoint fills: width and height of the text in pixels.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct TextExtent
{
	public int cx;

	public int cy;
}
