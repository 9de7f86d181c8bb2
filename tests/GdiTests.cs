using System;
using System.Drawing;
using System.IO;
using Xunit;

/// <summary>
/// DibBitmap, labels and images on a DrawingSurface, through GdiDispatch and the GDI stand-in.
/// </summary>
public class GdiTests
{
	static readonly int[] Colors = { 0xFF0000, 0x00FF00, 0x0000FF, 0x102030, 0xFFFFFF, 0x000000 };

	/// <summary>
	/// A 3x2 bitmap holding the six colours, row by row.
	/// </summary>
	static DibBitmap Sample()
	{
		DibBitmap bitmap = new DibBitmap(3, 2);
		for (int i = 0; i < Colors.Length; i++)
		{
			bitmap.SetPixel(i % 3, i / 3, Color.FromArgb(Colors[i]));
		}
		return bitmap;
	}

	static int Rgb(DrawingSurface surface, int x, int y)
	{
		return surface.GetBuffer().Device().GetPixel(x, y) & 0xFFFFFF;
	}

	/// <summary>
	/// The rasterizer gives a fill's first column 15/16 coverage and the column after it 1/16.
	/// </summary>
	static void Near(int expected, int actual)
	{
		for (int shift = 0; shift < 24; shift += 8)
		{
			Assert.True(Math.Abs((expected >> shift & 255) - (actual >> shift & 255)) <= 16, expected.ToString("X6") + " but was " + actual.ToString("X6"));
		}
	}

	/// <summary>
	/// Saved over a longer file, the file holds only the bitmap, and it reads back from the file and
	/// from a stream with the same size and pixels.
	/// </summary>
	[Fact]
	public void SavedBitmapLoadsBackFromFileAndStream()
	{
		string path = Path.GetTempFileName();
		File.WriteAllBytes(path, new byte[4096]);
		DibBitmap bitmap = Sample();
		bitmap.Save(path);
		// 54 header bytes and two rows of 9 bytes padded to 12.
		Assert.Equal(54 + 2 * 12, new FileInfo(path).Length);
		DibBitmap fromFile = new DibBitmap(path);
		DibBitmap fromStream;
		using (FileStream stream = File.OpenRead(path))
		{
			fromStream = new DibBitmap(stream);
		}
		File.Delete(path);
		foreach (DibBitmap loaded in new[] { fromFile, fromStream })
		{
			Assert.Equal(new Size(3, 2), loaded.Size());
			for (int i = 0; i < Colors.Length; i++)
			{
				Assert.Equal(Colors[i], loaded.GetPixelArgb(i % 3, i / 3));
				Assert.Equal(Colors[i] | unchecked((int)0xFF000000), loaded.GetPixel(i % 3, i / 3).ToArgb());
			}
		}
	}

	[Fact]
	public void MissingFileThrowsFileNotFound()
	{
		Assert.Throws<FileNotFoundException>(() => new DibBitmap(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".bmp")));
	}

	/// <summary>
	/// The image lands at its point (scaled when drawn into a larger rectangle); with a colour key
	/// the pixels in its range leave the surface as it was, those outside it are drawn.
	/// </summary>
	[Theory]
	[InlineData(2, false)]
	[InlineData(1, true)]
	public void DrawImagePutsThePixelsOnTheSurface(int scale, bool keyed)
	{
		DrawingSurface surface = new DrawingSurface(20, 20);
		surface.Clear(Color.FromArgb(0x808080));
		ColorKeyRange key = new ColorKeyRange();
		// 0x0000FF up to 0x00FF00 holds blue and green, its ends, but not 0x102030, red, white or black.
		key.SetColorKeys(0x0000FF, 0x00FF00);
		if (keyed)
		{
			surface.DrawImageWithEffect(Sample(), new Point(4, 5), key);
		}
		else
		{
			surface.DrawImageRect(Sample(), new Rectangle(4, 5, 3 * scale, 2 * scale));
		}
		for (int i = 0; i < Colors.Length; i++)
		{
			int expected = keyed && Colors[i] >= 0x0000FF && Colors[i] <= 0x00FF00 ? 0x808080 : Colors[i];
			for (int d = 0; d < scale * scale; d++)
			{
				Near(expected, Rgb(surface, 4 + (i % 3) * scale + d % scale, 5 + (i / 3) * scale + d / scale));
			}
		}
		Near(0x808080, Rgb(surface, 3, 5));
		Near(0x808080, Rgb(surface, 4 + 3 * scale, 5 + 2 * scale - 1));
	}

	/// <summary>
	/// The text is painted in the brush's colour, only inside the box MeasureText gives; the white
	/// around the text in the label's bitmap is left out.
	/// </summary>
	[Fact]
	public void LabelIsPaintedInTheBrushColourInsideTheMeasuredBox()
	{
		DrawingSurface surface = new DrawingSurface(80, 40);
		surface.Clear(Color.White);
		FontDescriptor descriptor = new FontDescriptor();
		descriptor.Height = -12;
		FontHandle font = new FontHandle(descriptor);
		Size size = surface.MeasureText("Sleep 8h", font);
		Assert.True(size.Width > 0 && size.Height > 0);
		surface.DrawLabel("Sleep 8h", font, new SolidColorSource(Color.Red.ToArgb()), new Point(6, 9));
		int painted = 0;
		for (int y = 0; y < 40; y++)
		{
			for (int x = 0; x < 80; x++)
			{
				int rgb = Rgb(surface, x, y);
				// Left alone, or blended with nothing, which rounds white down to 0xFEFEFE.
				if ((rgb & 0xF0F0F0) == 0xF0F0F0)
				{
					continue;
				}
				painted++;
				Assert.True(x >= 6 && x < 6 + size.Width && y >= 9 && y < 9 + size.Height, "painted at " + x + "," + y);
				Near(0xFF0000, rgb);
			}
		}
		Assert.True(painted > 0);
	}

	[Fact]
	public void ToImageCopiesTheSurface()
	{
		DrawingSurface surface = new DrawingSurface(10, 8);
		surface.Clear(Color.White);
		surface.FillShapeRect(new SolidColorSource(Color.Blue.ToArgb()), new Rectangle(2, 3, 4, 2));
		DibBitmap image = surface.ToImage();
		surface.Clear(Color.Black);
		Assert.Equal(new Size(10, 8), image.Size());
		Near(0x0000FF, image.GetPixelArgb(2, 3));
		Near(0x0000FF, image.GetPixelArgb(5, 4));
		Near(0xFFFFFF, image.GetPixelArgb(6, 4));
		Near(0xFFFFFF, image.GetPixelArgb(2, 5));
	}
}
