/// <summary>
/// Something a shape can be filled or stroked with: it hands over the Brush that paints it.
/// </summary>
public interface IRenderTarget
{
    Brush GetBrush();
}
