/*
 * Holds a 24-bit, bottom-up device-independent bitmap as a GDI DIB section, and reaches its pixel
 * memory directly through the pixels pointer. Each constructor path reaches Allocate, which fills
 * in the file and info headers and creates the section once. Images from files, resources and
 * streams arrive as GDI bitmap handles, and LoadFromHandle copies them into the section with
 * BitBlt. Pixels are read and written as blue, green and red bytes. WriteToStream emits the
 * headers and then the raw rows to form a bitmap file, and Dispose deletes the section handle.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

[DefaultMember("Item")]
public sealed class DibBitmap : IDisposable
{
	/// <summary>
	/// Raster operation handed to BitBlt and StretchBlt so that source pixels are copied unchanged.
	/// </summary>
	private const uint SrcCopy = 0x00CC0020;

	/// <summary>
	/// Bytes per pixel row, padded to a multiple of four, so rows are stride bytes apart rather
	/// than Width * 3.
	/// </summary>
	internal uint stride;
	private FileHeader fileHeader;
	private InfoHeader infoHeader;
	private IntPtr handle = IntPtr.Zero;
	/// <summary>
	/// Set to the section's memory by Allocate and null until then; ToBitmap checks that null.
	/// </summary>
	internal unsafe byte* pixels = null;

	public unsafe DibBitmap(int cx, int cy)
	{
		// Allocate creates the section first, so the Allocate inside LoadFromHandle returns early
		// and only the BitBlt of the new compatible bitmap into the section takes effect.
		this.Allocate(cx, cy);
		IntPtr display = GdiDispatch.GetDc(GdiDispatch.GetActiveWindow());
		IntPtr compatibleDC = GdiDispatch.CreateCompatibleDc(IntPtr.Zero);
		IntPtr hBitmap = GdiDispatch.CreateCompatibleBitmap(compatibleDC, cx, cy);
		this.LoadFromHandle(hBitmap);
		GdiDispatch.DeleteObject(hBitmap);
		GdiDispatch.DeleteDc(compatibleDC);
		GdiDispatch.ReleaseDc(display);
	}

	public unsafe DibBitmap(string path)
	{
		if(System.IO.File.Exists(path))
		{
			// A zero handle means the native loader failed. The temporary GDI bitmap is deleted
			// once its pixels have been copied into the section.
			IntPtr bitmap = GdiDispatch.LoadBitmap(path);
			if(bitmap == System.IntPtr.Zero)
			{
				throw new FileNotFoundException(StringResources.ReadResourceString(-156589234));
			}
			this.LoadFromHandle(bitmap);
			GdiDispatch.DeleteObject(bitmap);
		}
		else
		{
			throw new FileNotFoundException(StringResources.ReadResourceString(-156589272));
		}
	}

	public unsafe DibBitmap(Type type, string name)
	{
		// The name is tried as given, then prefixed with the type's namespace and a separator from
		// the resource strings; if neither is found, a plain Exception is thrown.
		Stream manifestResourceStream = type.Assembly.GetManifestResourceStream(name);
		if (manifestResourceStream == null)
		{
			manifestResourceStream = type.Assembly.GetManifestResourceStream(type.Namespace + StringResources.ReadResourceString(-156589195) + name);
		}
		if(manifestResourceStream == null)
		{
			throw new Exception(StringResources.ReadResourceString(-156589304));
		}
		// This constructor opened the stream, so it closes it; the Stream constructor leaves
		// closing to its caller.
		this.LoadFromStream(manifestResourceStream);
		manifestResourceStream.Close();
	}

	public unsafe DibBitmap(Stream stream)
	{
		this.LoadFromStream(stream);
	}

	public unsafe DibBitmap(DibBitmap bitmap)
	{
		this.LoadFromHandle(bitmap.handle);
	}

	private static unsafe void Swap(DibBitmap first, DibBitmap second)
	{
		FileHeader fileHeaderTemp = first.fileHeader;
		first.fileHeader = second.fileHeader;
		second.fileHeader = fileHeaderTemp;
		InfoHeader infoHeaderTemp = first.infoHeader;
		first.infoHeader = second.infoHeader;
		second.infoHeader = infoHeaderTemp;
		IntPtr handleTemp = first.handle;
		first.handle = second.handle;
		second.handle = handleTemp;
		byte* pixelsTemp = first.pixels;
		first.pixels = second.pixels;
		second.pixels = pixelsTemp;
		uint strideTemp = first.stride;
		first.stride = second.stride;
		second.stride = strideTemp;
	}

	/// <summary>
	/// The finalizer runs the same Dispose, which acts only while a handle is still held.
	/// </summary>
	~DibBitmap()
	{
		this.Dispose();
	}

	/// <summary>
	/// Release unmanaged resources
	/// </summary>
	public void Dispose()
	{
		// Zeroing the handle makes repeated calls do nothing, and finalization is suppressed only
		// when a handle was actually released.
		if(handle != System.IntPtr.Zero)
		{
			GdiDispatch.DeleteObject(handle);
			handle = System.IntPtr.Zero;
			GC.SuppressFinalize(this);
		}
	}

	/// <summary>
	/// The native loader takes a file path, so the stream is copied from its current position to
	/// its end into a temporary file in 4096-byte chunks and then loaded. A failed load deletes the
	/// file and throws; an error on the final delete is ignored.
	/// </summary>
	private void LoadFromStream(Stream stream)
	{
		byte[] buffer = new byte[4096];
		int count;
		string path = System.IO.Path.GetTempFileName();
		FileStream stream2 = System.IO.File.OpenWrite(path);
		while((count = stream.Read(buffer, 0, 4096)) > 0)
		{
			stream2.Write(buffer, 0, count);
		}
		stream2.Close();
		IntPtr hBitmap = GdiDispatch.LoadBitmap(path);
		if(hBitmap == System.IntPtr.Zero)
		{
			System.IO.File.Delete(path);
			throw new Exception(StringResources.ReadResourceString(-156589082));
		}
		this.LoadFromHandle(hBitmap);
		GdiDispatch.DeleteObject(hBitmap);
		stream2.Close();
		try
		{
			System.IO.File.Delete(path);
		}
		catch {}
	}

	/// <summary>
	/// Returns a new width-by-height bitmap with the whole source stretched onto it; the source
	/// bitmap is left as it was.
	/// </summary>
	public static DibBitmap Resize(DibBitmap bitmap, int width, int height)
	{
		DibBitmap res = new DibBitmap(width, height);

		IntPtr dDC = GdiDispatch.GetDc(GdiDispatch.GetActiveWindow());
		IntPtr mDC1 = GdiDispatch.CreateCompatibleDc(IntPtr.Zero);
		IntPtr mDC2 = GdiDispatch.CreateCompatibleDc(IntPtr.Zero);
		IntPtr oldObj1 = GdiDispatch.SelectObject(mDC2, bitmap.handle);
		IntPtr oldObj2 = GdiDispatch.SelectObject(mDC1, res.handle);
		GdiDispatch.StretchBlt(mDC1, 0, 0, width, height, mDC2, 0, 0, bitmap.Width(), bitmap.Height(), SrcCopy);
		GdiDispatch.SelectObject(mDC2, oldObj1);
		GdiDispatch.SelectObject(mDC1, oldObj2);
		GdiDispatch.DeleteDc(mDC2);
		GdiDispatch.DeleteDc(mDC1);
		GdiDispatch.ReleaseDc(dDC);
		return res;
	}

	public IntPtr GetHandle()
	{
		return this.handle;
	}

	/// <summary>
	/// The colour's alpha is dropped because SetPixelArgb stores only the low three bytes. Width
	/// and Height are re-read on every loop step.
	/// </summary>
	public void Fill(System.Drawing.Color color)
	{
		int c = color.ToArgb();
		for(int x=0; x<this.Width(); x++)
		{
			for(int y=0; y<this.Height(); y++)
			{
				this.SetPixelArgb(x, y, c);
			}
		}
	}

	public void LoadFromHandle(IntPtr hbmp)
	{
		BitmapInfo b = default(BitmapInfo);
		// GetObject supplies the handle's width and height, which size the section only when
		// Allocate has not run before.
		GdiDispatch.GetObject(hbmp, Marshal.SizeOf(b), ref b);
		this.Allocate(b.Width, b.Height);

		IntPtr hdcScreen = GdiDispatch.GetDc(GdiDispatch.GetActiveWindow());
		IntPtr hdcDest = GdiDispatch.CreateCompatibleDc(IntPtr.Zero);
		IntPtr hdcSource = GdiDispatch.CreateCompatibleDc(IntPtr.Zero);
		// Each bitmap is selected into its own memory DC for the copy. The earlier selections are
		// put back before the DCs are deleted, so neither bitmap stays selected in a DC.
		IntPtr oldObj1 = GdiDispatch.SelectObject(hdcSource, hbmp);
		IntPtr oldObj2 = GdiDispatch.SelectObject(hdcDest, this.handle);
		GdiDispatch.BitBlt(hdcDest, 0, 0, b.Width, b.Height, hdcSource, 0, 0, SrcCopy);
		GdiDispatch.SelectObject(hdcSource, oldObj1);
		GdiDispatch.SelectObject(hdcDest, oldObj2);
		GdiDispatch.DeleteDc(hdcSource);
		GdiDispatch.DeleteDc(hdcDest);
		GdiDispatch.ReleaseDc(hdcScreen);
	}

	public int Width()
	{
		return this.infoHeader.Width;
	}

	public int Height()
	{
		return this.infoHeader.Height;
	}

	public System.Drawing.Size Size()
	{
		return new System.Drawing.Size(this.Width(), this.Height());
	}

	internal int Stride()
	{
		return (int)stride;
	}

	/// <summary>
	/// The bitmap holds no alpha, so its pixels are opaque.
	/// </summary>
	public Color GetPixel(int iX, int iY)
	{
		return System.Drawing.Color.FromArgb(255, System.Drawing.Color.FromArgb(this.GetPixelArgb(iX, iY)));
	}

	public void SetPixel(int iX, int iY, System.Drawing.Color color)
	{
		this.SetPixelArgb(iX, iY, color.ToArgb());
	}

	/// <summary>
	/// Rows are stored bottom-up, so image row iY sits at memory row Height - iY - 1, and each
	/// pixel takes three bytes in blue, green, red order. For a 10-by-5 bitmap the stride is 32, so
	/// pixel (2, 0) starts at 4 * 32 + 2 * 3 = 134. The result has red in bits 16-23 and a zero
	/// alpha byte.
	/// </summary>
	public unsafe int GetPixelArgb(int iX, int iY)
	{
		long offset = (infoHeader.Height - iY - 1) * stride + iX * 3;
		int blue, green, red;
		byte* ptr = pixels + offset;
		blue = *ptr++;
		green = *ptr++;
		red = *ptr;
		return (red << 16) | (green << 8) | blue;
	}

	/// <summary>
	/// Uses the same bottom-up offset as GetPixelArgb, writing the low byte as blue, the next as
	/// green and the third as red; bits 24-31 of c are ignored. Coordinates are not checked and
	/// must lie within Width and Height.
	/// </summary>
	public unsafe void SetPixelArgb(int iX, int iY, int c)
	{
		long offset = (infoHeader.Height - iY - 1) * stride + iX * 3;
		byte* ptr = pixels + offset;
		*ptr++ = (byte)(c & 0xff);
		*ptr++ = (byte)(c >> 8 & 0xff);
		*ptr = (byte)(c >> 16 & 0xff);
	}

	public unsafe Bitmap ToBitmap()
	{
		if(pixels == null)
		{
			return null;
		}
		// The capacity is the full file size, headers plus rows, so WriteToStream fills the stream
		// without it growing.
		System.IO.MemoryStream stream = new MemoryStream((int)fileHeader.Size);
		this.WriteToStream(stream);
		// Decoding starts where the stream stands, so it is wound back to the file's start.
		stream.Position = 0;
		return new System.Drawing.Bitmap(stream);
	}

	public unsafe void WriteToStream(Stream stream)
	{
		// Fields are written in the order of the bitmap file header and then the info header. The
		// writer is flushed but not closed, so the caller's stream stays open.
		BinaryWriter writer = new BinaryWriter(stream);
		writer.Write(fileHeader.Type);
		writer.Write(fileHeader.Size);
		writer.Write(fileHeader.Reserved1);
		writer.Write(fileHeader.Reserved2);
		writer.Write(fileHeader.OffBits);
		writer.Write(infoHeader.Size);
		writer.Write(infoHeader.Width);
		writer.Write(infoHeader.Height);
		writer.Write(infoHeader.Planes);
		writer.Write(infoHeader.BitCount);
		writer.Write(infoHeader.Compression);
		writer.Write(infoHeader.SizeImage);
		writer.Write(infoHeader.XPelsPerMeter);
		writer.Write(infoHeader.YPelsPerMeter);
		writer.Write(infoHeader.ClrUsed);
		writer.Write(infoHeader.ClrImportant);
		byte* ptr = pixels;
		// fileHeader.Size minus the 54 header bytes equals stride * Height, which covers every
		// byte of every padded row; for 10 by 5 that is 160 bytes.
		for(int i=0; i<(fileHeader.Size - 54u); i++)
		{
			writer.Write(*ptr++);
		}
		writer.Flush();
	}

	public void Save(string fileName)
	{
		// Create truncates, so nothing of a longer existing file is left after the bitmap.
		System.IO.FileStream stream = new System.IO.FileStream(fileName, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.Write);
		this.WriteToStream(stream);
		stream.Flush();
		stream.Close();
	}

	/// <summary>
	/// Runs only while pixels is null. Once a section exists, later calls keep its headers and its
	/// size.
	/// </summary>
	private unsafe void Allocate(int width, int height)
	{
		if(pixels != null)
		{
			return;
		}
		infoHeader.BitCount = 24;
		infoHeader.ClrImportant = 0;
		infoHeader.ClrUsed = 0;
		infoHeader.Compression = 0;
		infoHeader.Height = height;
		infoHeader.Width = width;
		infoHeader.Planes = 1;
		infoHeader.Size = 40u;
		infoHeader.SizeImage = 0;
		infoHeader.XPelsPerMeter = 0;
		infoHeader.YPelsPerMeter = 0;
		// Bits per row are rounded up to a multiple of 32 and then turned into bytes: width 10
		// gives 240 bits, 256 after rounding, so the stride is 32.
		stride = (uint)(((width * 24 + 31) & ~31)/8);

		fileHeader.Type = 19778;
		// The 54 bytes of headers come before the rows, which matches OffBits.
		fileHeader.Size = 54u + (stride * (uint)height);
		fileHeader.OffBits = 54u;
		fileHeader.Reserved1 = 0;
		fileHeader.Reserved2 = 0;

		// The info header is pinned so its address can be passed as the bitmap info.
		// CreateDibSection returns the section handle and stores the address of its pixel memory
		// in buf.
		fixed(InfoHeader * pinfo = &infoHeader)
		{
			byte * buf;
			IntPtr hdc = GdiDispatch.GetDc(GdiDispatch.GetActiveWindow());
			handle = GdiDispatch.CreateDibSection(hdc, (byte*)pinfo, 0u, &buf, IntPtr.Zero, 0u);
			GdiDispatch.ReleaseDc(hdc);
			pixels = buf;
		}
	}
}
