using System.Runtime.InteropServices;

/// <summary>
/// The 40-byte BITMAPINFOHEADER. DibBitmap writes it after the file header and hands its address
/// to CreateDIBSection, so the layout is the one GDI reads. A positive Height means the rows are
/// stored bottom-up.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct InfoHeader
{
	public uint Size;

	public int Width;

	public int Height;

	public ushort Planes;

	public ushort BitCount;

	public uint Compression;

	public uint SizeImage;

	public int XPelsPerMeter;

	public int YPelsPerMeter;

	public uint ClrUsed;

	public uint ClrImportant;
}
