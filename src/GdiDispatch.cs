/*
 * Forwards graphics, window and memory calls to one of two native binding sets: NativeGdi when the
 * process runs on Windows CE, and NativeDesktop otherwise. The platform is read once into a static
 * flag. Each wrapper tests that flag and passes its arguments through unchanged, except DrawText,
 * which adds the string length and casts its flags to uint. DibBitmap depends on these wrappers
 * for its DC, bitmap and blit work.
 */
using System;

public sealed class GdiDispatch
{
	/// <summary>
	/// Evaluated once, when the class is first used, so every wrapper takes the same branch for the
	/// life of the process.
	/// </summary>
	static bool _isCE = (Environment.OSVersion.Platform == PlatformID.WinCE);

	/// <summary>
	/// The class keeps no instance state.
	/// </summary>
	public GdiDispatch()
	{
	}

	public static IntPtr CreateFont(IntPtr logFont)
	{
		if(_isCE)
		{
			return NativeGdi.CreateFontIndirect(logFont);
		}
		return NativeDesktop.CreateFontIndirect(logFont);
	}

	public static int SetTextColor(IntPtr hDC, int color)
	{
		if(_isCE)
		{
			return NativeGdi.SetTextColor(hDC, color);
		}
		return NativeDesktop.SetTextColor(hDC, color);
	}

	/// <summary>
	/// The whole string is drawn because its own length is passed as the count; lpStr must not be
	/// null, since its Length is read.
	/// </summary>
	public static int DrawText(IntPtr hDC, string lpStr, ref NativeRect r, ModeFlags flags)
	{
		if(_isCE)
		{
			return NativeGdi.DrawText(hDC, lpStr, lpStr.Length, ref r, (uint)flags);
		}
		return NativeDesktop.DrawText(hDC, lpStr, lpStr.Length, ref r, (uint)flags);
	}

	/// <summary>
	/// Copies size bytes from src to dst through the platform's memory-copy entry point; both
	/// buffers must hold at least size bytes.
	/// </summary>
	public static unsafe void CopyMemory(byte* dst, byte* src, int size)
	{
		if(_isCE)
		{
			NativeGdi.MemCopy(dst, src, size);
		}
		else
		{
			NativeDesktop.CopyMemory(dst, src, size);
		}
	}

	/// <summary>
	/// Returns whatever the native local allocator gives for flags u and the requested size; such
	/// memory is handed back through FreeLocal.
	/// </summary>
	public static IntPtr AllocLocal(int u, int size)
	{
		if(_isCE)
		{
			return NativeGdi.LocalAlloc(u, size);
		}
		return NativeDesktop.LocalAlloc(u, size);
	}

	public static void FreeLocal(IntPtr p)
	{
		if(_isCE)
		{
			NativeGdi.LocalFree(p);
		}
		else
		{
			NativeDesktop.LocalFree(p);
		}
	}

	/// <summary>
	/// DibBitmap calls this for its section and for temporary loaded bitmaps, each time after the
	/// bitmap has been deselected from any DC.
	/// </summary>
	public static bool DeleteObject(IntPtr hObject)
	{
		if(_isCE)
		{
			return NativeGdi.DeleteObject(hObject);
		} 
		return NativeDesktop.DeleteObject(hObject);
	}

	public static IntPtr SelectObject(IntPtr hdc, IntPtr hObject)
	{
		if(_isCE)
		{
			return NativeGdi.SelectObject(hdc, hObject);
		}
		return NativeDesktop.SelectObject(hdc, hObject);
	}

	/// <summary>
	/// Fills a BitmapInfo for the handle; size should be the marshalled size of that structure,
	/// which is what LoadFromHandle passes.
	/// </summary>
	public static int GetObject(IntPtr hObject, int size, ref BitmapInfo bitmap)
	{
		if(_isCE)
		{
			return NativeGdi.GetObject(hObject, size, ref bitmap);
		}

		return NativeDesktop.GetObject(hObject, size, ref bitmap);

	}

	/// <summary>
	/// Returns the loaded bitmap's handle, or zero on failure, which DibBitmap reports as an
	/// exception.
	/// </summary>
	public static IntPtr LoadBitmap(string file)
	{
		if(_isCE)
		{
			return NativeGdi.LoadBitmapFile(file);
		}
		return NativeDesktop.LoadBitmapFile(file);
	}

	/// <summary>
	/// bits receives the address of the section's pixel memory, and bitmapInfo points at a pinned
	/// info header.
	/// </summary>
	public static unsafe IntPtr CreateDibSection(IntPtr hdc, byte * bitmapInfo, uint usage, byte * * bits, IntPtr section, uint offset)
	{
		if(_isCE)
		{
			return NativeGdi.CreateDIBSection(hdc, bitmapInfo, usage, bits, section, offset);
		}
		return NativeDesktop.CreateDIBSection(hdc, bitmapInfo, usage, bits, section, offset);
	}

	public static IntPtr CreateCompatibleBitmap(IntPtr p, int width, int height)
	{
		if(_isCE)
		{
			return NativeGdi.CreateCompatibleBitmap(p, width, height);
		}
		return NativeDesktop.CreateCompatibleBitmap(p, width, height);
	}

	public static bool BitBlt(IntPtr hDc, int x, int y, int nWidth, int nHeight, IntPtr hSrcDC, int xSrc, int ySrc, uint dwRop)
	{
		if(_isCE)
		{
			return NativeGdi.BitBlt(hDc, x, y, nWidth, nHeight, hSrcDC, xSrc, ySrc, dwRop);
		}
		return NativeDesktop.BitBlt(hDc, x, y, nWidth, nHeight, hSrcDC, xSrc, ySrc, dwRop);
	}

	public static int StretchBlt(IntPtr hDc, int x, int y, int width, int height, IntPtr hSrcDC, int xSrc, int ySrc, int nSrcWidth, int nSrcHeight, uint dwRop)
	{
		if(_isCE)
		{
			return NativeGdi.StretchBlt(hDc, x, y, width, height, hSrcDC, xSrc, ySrc, nSrcWidth, nSrcHeight, dwRop);
		}
		return NativeDesktop.StretchBlt(hDc, x, y, width, height, hSrcDC, xSrc, ySrc, nSrcWidth, nSrcHeight, dwRop);
	}

	public static int GetDeviceCaps(IntPtr hDC, int i)
	{
		if(_isCE)
		{
			return NativeGdi.GetDeviceCaps(hDC, i);
		}
		return NativeDesktop.GetDeviceCaps(hDC, i);
	}

	public static int SetBkColor(IntPtr hDC, int c)
	{
		if(_isCE)
		{
			return NativeGdi.SetBkColor(hDC, c);
		}
		return NativeDesktop.SetBkColor(hDC, c);
	}

	public static int SetBkMode(IntPtr hDC, int mode)
	{
		if(_isCE)
		{
			return NativeGdi.SetBkMode(hDC, mode);
		}
		return NativeDesktop.SetBkMode(hDC, mode);
	}

	public static int GetLastError()
	{
		if(_isCE)
		{
			return NativeGdi.GetLastError();
		}
		return NativeDesktop.GetLastError();
	}

	public static IntPtr GetCapture()
	{
		if(_isCE)
		{
			return NativeGdi.GetCapture();
		}
		return NativeDesktop.GetCapture();
	}

	public static IntPtr GetActiveWindow()
	{
		if(_isCE)
		{
			return NativeGdi.GetActiveWindow();
		}
		return NativeDesktop.GetActiveWindow();
	}

	public static IntPtr GetDc(IntPtr hwnd)
	{
		if(_isCE)
		{
			return NativeGdi.GetDC(hwnd);
		}
		return NativeDesktop.GetDC(hwnd);
	}

	/// <summary>
	/// Releases a DC obtained through GetDc; ReleaseDcWindow is the form that also names the
	/// window.
	/// </summary>
	public static void ReleaseDc(IntPtr hdc)
	{
		if(_isCE)
		{
			NativeGdi.ReleaseDC(hdc);
		}
		else
		{
			NativeDesktop.ReleaseDC(hdc);
		}
	}

	public static int ReleaseDcWindow(IntPtr hwnd, IntPtr hDC)
	{
		if(_isCE)
		{
			return NativeGdi.ReleaseDC(hwnd, hDC);
		}
		return NativeDesktop.ReleaseDC(hwnd, hDC);
	}

	public static IntPtr CreateCompatibleDc(IntPtr hdc)
	{
		if(_isCE)
		{
			return NativeGdi.CreateCompatibleDC(hdc);
		}
		return NativeDesktop.CreateCompatibleDC(hdc);
	}

	public static bool DeleteDc(IntPtr hdc)
	{
		if(_isCE)
		{
			return NativeGdi.DeleteDC(hdc);
		}
		return NativeDesktop.DeleteDC(hdc);
	}
}
