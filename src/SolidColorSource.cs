using System;

/// <summary>
/// Brush that paints every pixel of a span with one ARGB colour, white by default.
/// </summary>
public sealed class SolidColorSource : Brush
{
    public Int32 ArgbValue = System.Drawing.Color.White.ToArgb();
    public SolidColorSource() { }
    public SolidColorSource(Int32 value) { this.ArgbValue = value; }

    public override bool IsSolid()
    {
        // One colour whatever the alpha of ArgbValue.
        return true;
    }
    public override void FillSpan(Int32 x, Int32 y, Int32[] destination, Int32 length)
    {
        // Writes only the first length entries of destination; x and y are ignored since the colour
        // is constant.
        for (Int32 i = 0; i < length; i++)
        {
            destination[i] = this.ArgbValue;
        }
    }
}
