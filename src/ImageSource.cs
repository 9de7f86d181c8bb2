/// <summary>
/// A width by height grid of ARGB pixels that the rasterizer paints into and DrawingSurface reads
/// back.
/// </summary>
public abstract class ImageSource
{
    private readonly int width;
    private readonly int height;

    protected ImageSource(int width, int height)
    {
        this.width = width;
        this.height = height;
    }

    public int GetWidth()
    {
        return this.width;
    }

    public int GetHeight()
    {
        return this.height;
    }

    /// <summary>
    /// Drawing calls mark the grid changed; nothing keeps a copy of it to refresh, since
    /// DrawingSurface reads the pixels afresh each time, so there is nothing to do.
    /// </summary>
    public void SetInvalidated(bool value)
    {
    }

    public abstract int GetPixel(int x, int y);

    public abstract void SetPixel(int x, int y, int argb);

    /// <summary>
    /// Sets every pixel to the one ARGB colour.
    /// </summary>
    public void Clear(int argb)
    {
        for (int x = 0; x < this.width; x++)
        {
            for (int y = 0; y < this.height; y++)
            {
                this.SetPixel(x, y, argb);
            }
        }
    }

    /// <summary>
    /// Returns a new 32-bit ARGB bitmap holding a copy of the pixels; the caller owns it.
    /// </summary>
    public System.Drawing.Bitmap ToBitmap()
    {
        int[] pixels = new int[this.width * this.height];
        for (int y = 0; y < this.height; y++)
        {
            for (int x = 0; x < this.width; x++)
            {
                pixels[y * this.width + x] = this.GetPixel(x, y);
            }
        }
        System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(this.width, this.height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
        System.Drawing.Imaging.BitmapData data = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, this.width, this.height), System.Drawing.Imaging.ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
        for (int y = 0; y < this.height; y++)
        {
            System.Runtime.InteropServices.Marshal.Copy(pixels, y * this.width, new System.IntPtr(data.Scan0.ToInt64() + (long)y * data.Stride), this.width);
        }
        bitmap.UnlockBits(data);
        return bitmap;
    }
}
