using System.Drawing;

/// <summary>
/// Paints a DibBitmap into a rectangle of the surface, scaled to fill it. Pixels whose colour lies
/// in ColorKey's range are left transparent; every other pixel is painted opaque, since DibBitmap
/// pixels carry no alpha byte.
/// </summary>
public class ImageStamp : IRenderTarget
{
	private readonly DibBitmap raster;

	private readonly Rectangle bounds;

	/// <summary>
	/// Null paints every pixel. The range compares the 24-bit RGB values as numbers, so a key that
	/// was never set (-1 to -1) matches none.
	/// </summary>
	public ColorKeyRange ColorKey;

	public ImageStamp(DibBitmap raster, Rectangle bounds)
	{
		this.raster = raster;
		this.bounds = bounds;
	}

	/// <summary>
	/// A new brush each time, since the rasterizer composes the surface transform into the brush
	/// it is given.
	/// </summary>
	public Brush GetBrush()
	{
		return new StampBrush(this);
	}

	/// <summary>
	/// Writes the colours of length pixels of row y from x on. map takes device pixels (16.16) to
	/// bitmap pixels; each device pixel takes the bitmap pixel under its centre, and pixels mapped
	/// past the bitmap's edge take the nearest edge pixel.
	/// </summary>
	protected virtual void FillSpan(AffineMatrix map, int x, int y, int[] destination, int length)
	{
		IntPoint start = new IntPoint((x << 16) + 32768, (y << 16) + 32768);
		IntPoint end = new IntPoint(start.X + (length << 16), start.Y);
		start.Transform(map);
		end.Transform(map);
		long stepX = ((long)end.X - start.X) / length;
		long stepY = ((long)end.Y - start.Y) / length;
		int width = this.raster.Width();
		int height = this.raster.Height();
		for (int i = 0; i < length; i++)
		{
			int px = (int)((start.X + stepX * i) >> 16);
			int py = (int)((start.Y + stepY * i) >> 16);
			px = (px < 0) ? 0 : ((px >= width) ? (width - 1) : px);
			py = (py < 0) ? 0 : ((py >= height) ? (height - 1) : py);
			int rgb = this.raster.GetPixelArgb(px, py);
			if (this.ColorKey != null && rgb >= this.ColorKey.StartColorKey && rgb <= this.ColorKey.EndColorKey)
			{
				destination[i] = 0;
			}
			else
			{
				destination[i] = unchecked((int)0xFF000000) | rgb;
			}
		}
	}

	/// <summary>
	/// Maps the rectangle onto the bitmap: device (bounds.X, bounds.Y) is bitmap (0, 0) and the
	/// rectangle's size is the bitmap's.
	/// </summary>
	private sealed class StampBrush : PatternFill
	{
		private readonly ImageStamp stamp;

		public StampBrush(ImageStamp stamp)
		{
			this.stamp = stamp;
			int scaleX = (int)(((long)stamp.raster.Width() << 16) / System.Math.Max(1, stamp.bounds.Width));
			int scaleY = (int)(((long)stamp.raster.Height() << 16) / System.Math.Max(1, stamp.bounds.Height));
			this.patternMap = new AffineMatrix(scaleX, scaleY, 0, 0, -stamp.bounds.X * scaleX, -stamp.bounds.Y * scaleY);
		}

		public override void FillSpan(int x, int y, int[] destination, int length)
		{
			this.stamp.FillSpan(this.DeviceToPatternMap, x, y, destination, length);
		}
	}
}
