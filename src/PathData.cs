/// <summary>
/// A path built by the caller (through Geometry's MoveTo, LineTo, BezierTo and CloseFigure, in 16.16
/// fixed point) for DrawingSurface.DrawPath and FillShapePath.
/// </summary>
public sealed class PathData
{
	public readonly PathGeometry Geometry = new PathGeometry();
}
