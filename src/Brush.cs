/// <summary>
/// Source of fill colours for the rasterizer. FillSpan writes the colours of a run of pixels on one
/// row; IsSolid tells that every pixel has one colour, so the rasterizer reads it only once. A
/// brush is its own render target.
/// GetTransform and SetTransform hold the brush's transform from its own space onto the device;
/// Transform composes a further matrix after it. A subclass sets ep, its own map into pattern
/// space, and reads er, the map from device pixels (16.16) into pattern space: the inverse of
/// the transform followed by ep.
/// </summary>
public abstract class Brush : IRenderTarget
{
    protected AffineMatrix ep;
    private AffineMatrix transform;

    protected AffineMatrix er
    {
        get
        {
            if (this.transform == null)
            {
                return this.ep;
            }
            AffineMatrix map = new AffineMatrix(this.transform).Invert();
            return (this.ep == null) ? map : map.Multiply(this.ep);
        }
    }

    public abstract void FillSpan(int x, int y, int[] destination, int length);

    public abstract bool IsSolid();

    public Brush GetBrush()
    {
        return this;
    }

    public AffineMatrix GetTransform()
    {
        return this.transform;
    }

    /// <summary>
    /// Stores a copy; null clears the transform.
    /// </summary>
    public void SetTransform(AffineMatrix value)
    {
        this.transform = (value == null) ? null : new AffineMatrix(value);
    }

    /// <summary>
    /// Applies matrix after the current transform. The result is a new matrix, so one obtained
    /// earlier from GetTransform is left as it was.
    /// </summary>
    public void Transform(AffineMatrix matrix)
    {
        this.transform = (this.transform == null) ? new AffineMatrix(matrix) : new AffineMatrix(this.transform).Multiply(matrix);
    }
}
