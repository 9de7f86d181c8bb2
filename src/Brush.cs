/// <summary>
/// Source of fill colours for the rasterizer. FillSpan writes the colours of a run of pixels on one
/// row; IsSolid tells that every pixel has one colour, so the rasterizer reads it only once. A
/// brush is its own render target.
/// GetTransform and SetTransform hold the brush's transform from its own space onto the device;
/// Transform composes a further matrix after it. A subclass sets patternMap, its own map into
/// pattern space, and reads DeviceToPatternMap, the map from device pixels (16.16) into pattern
/// space: the inverse of the transform followed by patternMap.
/// </summary>
public abstract class Brush : IRenderTarget
{
    protected AffineMatrix patternMap;
    private AffineMatrix transform;

    protected AffineMatrix DeviceToPatternMap
    {
        get
        {
            if (this.transform == null)
            {
                return this.patternMap;
            }
            AffineMatrix map = new AffineMatrix(this.transform).Invert();
            return (this.patternMap == null) ? map : map.Multiply(this.patternMap);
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
