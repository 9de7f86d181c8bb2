/// <summary>
/// ImageSource kept in memory: Pixels[x, y] holds one ARGB value per pixel, transparent black
/// until something is drawn.
/// </summary>
public sealed class PixelImage : ImageSource
{
    public readonly int[,] Pixels;

    public PixelImage(int width, int height) : base(width, height)
    {
        this.Pixels = new int[width, height];
    }

    public override int GetPixel(int x, int y)
    {
        return this.Pixels[x, y];
    }

    public override void SetPixel(int x, int y, int argb)
    {
        this.Pixels[x, y] = argb;
    }
}
