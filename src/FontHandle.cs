using System;
using System.Runtime.InteropServices;

/// <summary>
/// A GDI font made from a FontDescriptor, for DrawingSurface.DrawLabel and MeasureText to select.
/// </summary>
public sealed class FontHandle
{
	/// <summary>
	/// LocalAlloc flag for fixed, zero-filled memory.
	/// </summary>
	private const int ZeroFilled = 0x40;

	/// <summary>
	/// The font handle that CreateFontIndirect returned.
	/// </summary>
	public readonly IntPtr Handle;

	/// <summary>
	/// The descriptor is copied into a LOGFONT block in local memory, which is freed once the font
	/// is made; a null FaceName leaves the face name empty.
	/// </summary>
	public FontHandle(FontDescriptor descriptor)
	{
		int size = Marshal.SizeOf(typeof(FontDescriptor));
		IntPtr block = GdiDispatch.AllocLocal(ZeroFilled, size);
		Marshal.StructureToPtr(descriptor, block, false);
		this.Handle = GdiDispatch.CreateFont(block);
		GdiDispatch.FreeLocal(block);
	}
}
