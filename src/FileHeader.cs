using System.Runtime.InteropServices;

/// <summary>
/// The BITMAPFILEHEADER of a .bmp file. With these field types DibBitmap.WriteToStream writes
/// exactly its 14 bytes: 2 + 4 + 2 + 2 + 4.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 2)]
public struct FileHeader
{
	/// <summary>
	/// "BM" read as a little-endian number.
	/// </summary>
	public ushort Type;

	public uint Size;

	public ushort Reserved1;

	public ushort Reserved2;

	/// <summary>
	/// Offset of the pixel rows from the start of the file.
	/// </summary>
	public uint OffBits;
}
