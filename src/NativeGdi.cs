/*
 * Declares platform calls into coredll, aygshell and imageloader for fonts, text, device contexts,
 * bitmaps, memory and window state, plus LoadBitmapFile, which tries two loaders in turn. Handles
 * come back as raw IntPtr values, and each must be released through its matching call: ReleaseDC
 * for GetDC, DeleteDC for CreateCompatibleDC, DeleteObject for GDI objects and LocalFree for
 * LocalAlloc.
 */
using System;
using System.Runtime.InteropServices;

public sealed class NativeGdi
{
	/// <summary>
	/// Takes an unmanaged pointer, so the font block must be marshalled into memory the caller owns
	/// before the call.
	/// </summary>
	[DllImport("coredll", EntryPoint = "CreateFontIndirect")]
	public static extern IntPtr CreateFontIndirect(IntPtr lpLogFont);

	[DllImport("coredll", EntryPoint = "SetTextColor")]
	public static extern int SetTextColor(IntPtr hdc, int color);

	[DllImport("coredll", EntryPoint = "SetBkColor")]
	public static extern int SetBkColor(IntPtr hdc, int color);

	[DllImport("coredll", EntryPoint = "SetBkMode")]
	public static extern int SetBkMode(IntPtr hdc, int mode);

	[DllImport("coredll", EntryPoint = "SetROP2")]
	public static extern IntPtr SetROP2(IntPtr hdc, DrawMode rop);

	/// <summary>
	/// Two DrawText overloads share one entry point: this one takes the rectangle as a raw pointer,
	/// the next passes a NativeRect by reference.
	/// </summary>
	[DllImport("coredll", EntryPoint = "DrawText")]
	public static extern int DrawText(IntPtr hdc, string str, int len, IntPtr pRect, uint flags);

	[DllImport("coredll", EntryPoint = "DrawText")]
	public static extern int DrawText(IntPtr hdc, string str, int len, ref NativeRect pRect, uint flags);

	/// <summary>
	/// The int between the string and the array fills the count argument of ExtTextOut; pDxs may
	/// carry per-character advances.
	/// </summary>
	[DllImport("coredll", EntryPoint = "ExtTextOut")]
	public static extern int ExtTextOut(IntPtr hdc, int x, int y, uint flags, ref NativeRect pRect, string str, int pDxs_len, int[] pDxs);

	[DllImport("coredll.dll", EntryPoint = "GetTextMetrics")]
	public static extern int GetTextMetrics(IntPtr hdc, ref TextMetricsData tm);

	/// <summary>
	/// On return charsFit holds how many characters fit within nMaxExtent, pDx receives the partial
	/// extents and tmSize the overall size.
	/// </summary>
	[DllImport("coredll.dll", EntryPoint = "GetTextExtentExPoint")]
	public static extern int GetTextExtentExPoint(IntPtr hdc, string pszText, int cchText, int nMaxExtent, out int charsFit, int[] pDx, ref TextExtent tmSize);

	/// <summary>
	/// Imported by ordinal 75 instead of by name, and kept private so that only LoadBitmapFile
	/// calls it.
	/// </summary>
	[DllImport("aygshell.dll", EntryPoint = "#75")]
	private static extern IntPtr LoadDIBitmap(string fileName);

	/// <summary>
	/// Unicode marshalling sends the image type and file names as UTF-16 strings.
	/// </summary>
	[DllImport("imageloader.dll", EntryPoint = "LoadBitmapFromResource", CharSet = CharSet.Unicode)]
	public static extern IntPtr LoadBitmapFromResource(IntPtr dllHandle, uint bmId, string imageType, IntPtr resPath);

	[DllImport("imageloader.dll", EntryPoint = "LoadBitmapFromFilename", CharSet = CharSet.Unicode)]
	public static extern IntPtr LoadBitmapFromFilename(IntPtr hdc, string filename);

	[DllImport("coredll.dll", EntryPoint = "GetLastError")]
	public static extern int GetLastError();

	/// <summary>
	/// Copies raw bytes between unmanaged pointers; Length is a byte count.
	/// </summary>
	[DllImport("coredll.dll", EntryPoint = "memcpy")]
	public unsafe static extern void MemCopy(byte* Destination, byte* Source, int Length);

	[DllImport("coredll.dll", EntryPoint = "LocalAlloc")]
	public static extern IntPtr LocalAlloc(int flags, int size);

	[DllImport("coredll.dll", EntryPoint = "LocalFree")]
	public static extern IntPtr LocalFree(IntPtr hMem);

	[DllImport("coredll.dll", EntryPoint = "GetDeviceCaps")]
	public static extern int GetDeviceCaps(IntPtr hdc, int index);

	[DllImport("coredll.dll", EntryPoint = "GetActiveWindow")]
	public static extern IntPtr GetActiveWindow();

	[DllImport("coredll.dll", EntryPoint = "GetCapture")]
	public static extern IntPtr GetCapture();

	[DllImport("coredll.dll", EntryPoint = "GetDC")]
	public static extern IntPtr GetDC(IntPtr hwnd);

	/// <summary>
	/// Two ReleaseDC overloads share one entry point: this one passes only the DC, the next passes
	/// the window and the DC.
	/// </summary>
	[DllImport("coredll.dll", EntryPoint = "ReleaseDC")]
	public static extern void ReleaseDC(IntPtr hDC);

	[DllImport("coredll.dll", EntryPoint = "ReleaseDC")]
	public static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

	[DllImport("coredll.dll", EntryPoint = "CreateCompatibleDC")]
	public static extern IntPtr CreateCompatibleDC(IntPtr hdc);

	[DllImport("coredll.dll", EntryPoint = "CreateCompatibleBitmap")]
	public static extern IntPtr CreateCompatibleBitmap(IntPtr hDC, int width, int height);

	[DllImport("coredll.dll", EntryPoint = "DeleteDC")]
	public static extern bool DeleteDC(IntPtr hDC);

	[DllImport("coredll.dll", EntryPoint = "DeleteObject")]
	public static extern bool DeleteObject(IntPtr hObject);

	/// <summary>
	/// Returns the object it replaced, which should be selected back before the DC is deleted.
	/// </summary>
	[DllImport("coredll.dll", EntryPoint = "SelectObject")]
	public static extern IntPtr SelectObject(IntPtr hDC, IntPtr hObject);

	/// <summary>
	/// dwRop is the raster-operation code that says how source and destination pixels combine.
	/// </summary>
	[DllImport("coredll.dll", EntryPoint = "BitBlt")]
	public static extern bool BitBlt(IntPtr hdcDest, int nXDest, int nYDest, int nWidth, int nHeight, IntPtr hdcSrc, int nXSrc, int nYSrc, uint dwRop);

	[DllImport("coredll.dll", EntryPoint = "StretchBlt")]
	public static extern int StretchBlt(IntPtr hdcDest, int nXDest, int nYDest, int nWidth, int nHeight, IntPtr hdcSrc, int nXSrc, int nYSrc, int wSrc, int hSrc, uint dwRop);

	[DllImport("coredll.dll", EntryPoint = "GetObject")]
	public static extern int GetObject(IntPtr hgdiobj, int cbBuffer, ref BitmapInfo lpvObject);

	/// <summary>
	/// Both CreateDIBSection overloads return the bitmap handle and write the address of its pixel
	/// memory through the fourth argument; the pointer form also records the last error.
	/// </summary>
	[DllImport("coredll.dll", EntryPoint = "CreateDIBSection")]
	public static extern IntPtr CreateDIBSection(IntPtr hdc, IntPtr bmi, uint usage, ref IntPtr lplpBits, IntPtr hSection, uint dwOffset);

	[DllImport("coredll.dll", EntryPoint = "CreateDIBSection", SetLastError = true)]
	public unsafe static extern IntPtr CreateDIBSection(IntPtr hdc, byte* bmi, uint usage, byte** lplpBits, IntPtr hSection, uint dwOffset);

	public static IntPtr LoadBitmapFile(string fileName)
	{
		IntPtr bitmap = NativeGdi.LoadDIBitmap(fileName);
		// The ordinal loader is tried first; only when it returns zero does the image loader run,
		// with a screen DC.
		if (bitmap == IntPtr.Zero)
		{
			// The screen DC is released once the image loader is done with it.
			IntPtr dc = NativeGdi.GetDC(IntPtr.Zero);
			bitmap = NativeGdi.LoadBitmapFromFilename(dc, fileName);
			NativeGdi.ReleaseDC(IntPtr.Zero, dc);
		}
		return bitmap;
	}

	/// <summary>
	/// Carries the numeric LOGFONT fields in the same order as FontDescriptor, without the face
	/// name.
	/// </summary>
	public sealed class FontStyleBlock
	{
		public int Height;

		public int Width;

		public int Escapement;

		public int Orientation;

		public int Weight;

		public byte Italic;

		public byte Underline;

		public byte StrikeOut;

		public byte CharSet;

		public byte OutPrecision;

		public byte ClipPrecision;

		public byte Quality;

		public byte PitchAndFamily;
	}
}
