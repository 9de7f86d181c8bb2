using System;
using System.Runtime.InteropServices;

/// <summary>
/// The desktop Windows imports (gdi32, user32, kernel32) behind GdiDispatch, the same members as
/// NativeGdi holds for Windows CE. Strings go to the Unicode ("W") entry points.
/// </summary>
public sealed class NativeDesktop
{
	/// <summary>
	/// LoadImage type and flag for a bitmap read from a file rather than from a module.
	/// </summary>
	private const uint ImageBitmap = 0;

	private const uint LoadFromFile = 0x10;

	[DllImport("gdi32.dll", EntryPoint = "CreateFontIndirectW")]
	public static extern IntPtr CreateFontIndirect(IntPtr lpLogFont);

	[DllImport("gdi32.dll", EntryPoint = "SetTextColor")]
	public static extern int SetTextColor(IntPtr hdc, int color);

	[DllImport("gdi32.dll", EntryPoint = "SetBkColor")]
	public static extern int SetBkColor(IntPtr hdc, int color);

	[DllImport("gdi32.dll", EntryPoint = "SetBkMode")]
	public static extern int SetBkMode(IntPtr hdc, int mode);

	[DllImport("user32.dll", EntryPoint = "DrawTextW", CharSet = CharSet.Unicode)]
	public static extern int DrawText(IntPtr hdc, string str, int len, ref NativeRect pRect, uint flags);

	[DllImport("kernel32.dll", EntryPoint = "RtlMoveMemory")]
	public unsafe static extern void CopyMemory(byte* Destination, byte* Source, int Length);

	[DllImport("kernel32.dll", EntryPoint = "LocalAlloc")]
	public static extern IntPtr LocalAlloc(int flags, int size);

	[DllImport("kernel32.dll", EntryPoint = "LocalFree")]
	public static extern IntPtr LocalFree(IntPtr hMem);

	[DllImport("kernel32.dll", EntryPoint = "GetLastError")]
	public static extern int GetLastError();

	[DllImport("gdi32.dll", EntryPoint = "GetDeviceCaps")]
	public static extern int GetDeviceCaps(IntPtr hdc, int index);

	[DllImport("user32.dll", EntryPoint = "GetActiveWindow")]
	public static extern IntPtr GetActiveWindow();

	[DllImport("user32.dll", EntryPoint = "GetCapture")]
	public static extern IntPtr GetCapture();

	[DllImport("user32.dll", EntryPoint = "GetDC")]
	public static extern IntPtr GetDC(IntPtr hwnd);

	[DllImport("user32.dll", EntryPoint = "ReleaseDC")]
	public static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

	/// <summary>
	/// Callers hand over only the DC; the desktop ReleaseDC takes the window too, so none is
	/// named.
	/// </summary>
	public static void ReleaseDC(IntPtr hDC)
	{
		NativeDesktop.ReleaseDC(IntPtr.Zero, hDC);
	}

	[DllImport("gdi32.dll", EntryPoint = "CreateCompatibleDC")]
	public static extern IntPtr CreateCompatibleDC(IntPtr hdc);

	[DllImport("gdi32.dll", EntryPoint = "CreateCompatibleBitmap")]
	public static extern IntPtr CreateCompatibleBitmap(IntPtr hDC, int width, int height);

	[DllImport("gdi32.dll", EntryPoint = "DeleteDC")]
	public static extern bool DeleteDC(IntPtr hDC);

	[DllImport("gdi32.dll", EntryPoint = "DeleteObject")]
	public static extern bool DeleteObject(IntPtr hObject);

	[DllImport("gdi32.dll", EntryPoint = "SelectObject")]
	public static extern IntPtr SelectObject(IntPtr hDC, IntPtr hObject);

	[DllImport("gdi32.dll", EntryPoint = "BitBlt")]
	public static extern bool BitBlt(IntPtr hdcDest, int nXDest, int nYDest, int nWidth, int nHeight, IntPtr hdcSrc, int nXSrc, int nYSrc, uint dwRop);

	[DllImport("gdi32.dll", EntryPoint = "StretchBlt")]
	public static extern int StretchBlt(IntPtr hdcDest, int nXDest, int nYDest, int nWidth, int nHeight, IntPtr hdcSrc, int nXSrc, int nYSrc, int wSrc, int hSrc, uint dwRop);

	[DllImport("gdi32.dll", EntryPoint = "GetObjectW")]
	public static extern int GetObject(IntPtr hgdiobj, int cbBuffer, ref BitmapInfo lpvObject);

	[DllImport("gdi32.dll", EntryPoint = "CreateDIBSection", SetLastError = true)]
	public unsafe static extern IntPtr CreateDIBSection(IntPtr hdc, byte* bmi, uint usage, byte** lplpBits, IntPtr hSection, uint dwOffset);

	[DllImport("user32.dll", EntryPoint = "LoadImageW", CharSet = CharSet.Unicode)]
	public static extern IntPtr LoadImage(IntPtr hInst, string name, uint type, int cx, int cy, uint load);

	/// <summary>
	/// Loads a .bmp file at its own size (cx and cy 0).
	/// </summary>
	public static IntPtr LoadBitmapFile(string fileName)
	{
		return NativeDesktop.LoadImage(IntPtr.Zero, fileName, ImageBitmap, 0, 0, LoadFromFile);
	}
}
