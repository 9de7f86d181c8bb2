/// <summary>
/// Integer rectangle as position and size; GradientFill and GradientRamp hold it in 16.16 fixed
/// point.
/// </summary>
public sealed class RectangleValues
{
    private int x;
    private int y;
    private int width;
    private int height;

    public RectangleValues()
    {
    }

    public RectangleValues(int x, int y, int width, int height)
    {
        this.x = x;
        this.y = y;
        this.width = width;
        this.height = height;
    }

    /// <summary>
    /// Sets the rectangle from two corners, (x0, y0) and (x1, y1).
    /// </summary>
    public void SetCorners(int x0, int y0, int x1, int y1)
    {
        this.x = x0;
        this.y = y0;
        this.width = x1 - x0;
        this.height = y1 - y0;
    }

    public int GetX()
    {
        return this.x;
    }

    public int GetY()
    {
        return this.y;
    }

    public int GetWidth()
    {
        return this.width;
    }

    public int GetHeight()
    {
        return this.height;
    }
}
