using System;
using System.Runtime.InteropServices;

/// <summary>
/// The Win32 BITMAP that GetObject fills for a bitmap handle. All fields are laid out as GDI
/// writes them; the program reads Width and Height.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct BitmapInfo
{
	public int Type;

	public int Width;

	public int Height;

	public int WidthBytes;

	public ushort Planes;

	public ushort BitsPixel;

	public IntPtr Bits;
}
