using System;

/// <summary>
/// Drawing front end over a PathRasterizer: it holds the stroke style, fill brush, copy count and
/// an optional transform, and turns each Draw or Fill call into a path.
/// </summary>
public sealed class DisplayController
{
    private NativeStrokeStyle strokeStyle;
    private Brush brush;
    internal PathRasterizer renderer;
    private Int32 copies;
    private AffineMatrix clipRegion;

    public DisplayController(Int32 width, Int32 height) : this(new PixelImage(width, height)) { }
    public DisplayController(ImageSource source)
    {
        this.renderer = new PathRasterizer(source);
        // Fills pass this count to the rasterizer; strokes always pass 2.
        this.copies = 1;
    }
    public ImageSource Device()
    {
        return this.renderer.GetSurface();
    }
    public Brush PixelSource() { return this.brush; }
    public void PixelSource(Brush value) { this.brush = value; }
    public NativeStrokeStyle Target() { return this.strokeStyle; }
    public void Target(NativeStrokeStyle value) { this.strokeStyle = value; }
    public Int32 Copies() { return this.copies; }
    public void Copies(Int32 value) { this.copies = value; }
    public AffineMatrix ClipRegion() { return this.clipRegion; }
    /// <summary>
    /// Stores a copy, so later changes to the caller's matrix have no effect here; null clears the
    /// transform.
    /// </summary>
    public void ClipRegion(AffineMatrix value) { this.clipRegion = (value == null) ? null : new AffineMatrix(value); }

    public void PrintPage(Int32 color)
    {
        this.Device().Clear(color);
    }

    public void DrawLine(Int32 x1, Int32 y1, Int32 x2, Int32 y2)
    {
        this.Start(PathGeometry.CreateLine(x1, y1, x2, y2));
    }
    public void DrawPolyline(IntPoint[] points)
    {
        this.Start(PathGeometry.CreatePolyline(points));
    }
    public void DrawPolygon(IntPoint[] points)
    {
        this.Start(PathGeometry.CreatePolygon(points));
    }
    public void DrawCurve(IntPoint[] points, Int32 offset, Int32 count, Int32 tension)
    {
        this.Start(PathGeometry.CreateCurve(points, offset, count, tension, false));
    }
    public void DrawClosedCurve(IntPoint[] points, Int32 offset, Int32 count, Int32 tension)
    {
        this.Start(PathGeometry.CreateCurve(points, offset, count, tension, true));
    }
    public void DrawArc(Int32 x, Int32 y, Int32 width, Int32 height, Int32 startAngle, Int32 sweepAngle)
    {
        this.Start(PathGeometry.CreateArc(x, y, width, height, startAngle, sweepAngle));
    }
    public void DrawEllipse(Int32 x, Int32 y, Int32 width, Int32 height)
    {
        this.Start(PathGeometry.CreateEllipse(x, y, width, height));
    }
    public void DrawRectangle(Int32 x, Int32 y, Int32 width, Int32 height)
    {
        this.Start(PathGeometry.CreateRectangle(x, y, width, height));
    }
    public void DrawChord(Int32 x, Int32 y, Int32 width, Int32 height, Int32 startAngle, Int32 sweepAngle)
    {
        this.Start(PathGeometry.CreatePie(x, y, width, height, startAngle, sweepAngle, false));
    }
    public void DrawPie(Int32 x, Int32 y, Int32 width, Int32 height, Int32 startAngle, Int32 sweepAngle)
    {
        this.Start(PathGeometry.CreatePie(x, y, width, height, startAngle, sweepAngle, true));
    }
    public void DrawRoundedRectangle(Int32 x, Int32 y, Int32 width, Int32 height, Int32 radiusX, Int32 radiusY)
    {
        this.Start(RoundedRectangle(x, y, width, height, radiusX, radiusY));
    }
    /// <summary>
    /// Strokes widen the path by the current stroke style and fill the outline with the style's own
    /// fill, so Target must be set before any Draw call or this throws.
    /// </summary>
    public void Start(PathGeometry path)
    {
        // The surface is marked invalid before drawing so a repaint picks up the change.
        this.Device().SetInvalidated(true);
        this.renderer.RasterizeWithMap(path.Widen(this.strokeStyle), this.clipRegion, this.strokeStyle.Fill, 2);
    }

    public void FillClosedCurve(IntPoint[] points, Int32 offset, Int32 count, Int32 tension)
    {
        this.StartAsync(PathGeometry.CreateCurve(points, offset, count, tension, true));
    }
    public void FillPolygon(IntPoint[] points)
    {
        this.StartAsync(PathGeometry.CreatePolygon(points));
    }
    public void FillArc(Int32 x, Int32 y, Int32 width, Int32 height, Int32 startAngle, Int32 sweepAngle)
    {
        this.StartAsync(PathGeometry.CreateArc(x, y, width, height, startAngle, sweepAngle));
    }
    public void FillEllipse(Int32 x, Int32 y, Int32 width, Int32 height)
    {
        PathGeometry path = PathGeometry.CreateEllipse(x, y, width, height);
        // Ellipse and rectangle paths are closed explicitly before filling; the curve, polygon and
        // pie builders are called without this step.
        path.CloseFigure();
        this.StartAsync(path);
    }
    public void FillRectangle(Int32 x, Int32 y, Int32 width, Int32 height)
    {
        PathGeometry path = PathGeometry.CreateRectangle(x, y, width, height);
        path.CloseFigure();
        this.StartAsync(path);
    }
    public void FillPie(Int32 x, Int32 y, Int32 width, Int32 height, Int32 startAngle, Int32 sweepAngle)
    {
        this.StartAsync(PathGeometry.CreatePie(x, y, width, height, startAngle, sweepAngle, true));
    }
    public void FillRoundedRectangle(Int32 x, Int32 y, Int32 width, Int32 height, Int32 radiusX, Int32 radiusY)
    {
        this.StartAsync(RoundedRectangle(x, y, width, height, radiusX, radiusY));
    }
    /// <summary>
    /// Like the other builders this takes the box as two corners, (x, y) and (width, height). Each
    /// corner is a quarter ellipse of radii radiusX and radiusY, drawn as one Bezier whose handles
    /// are 0.5523 (36195 in 16.16) of the radius long.
    /// </summary>
    private static PathGeometry RoundedRectangle(Int32 x, Int32 y, Int32 width, Int32 height, Int32 radiusX, Int32 radiusY)
    {
        Int32 handleX = (Int32)((long)radiusX * 36195 >> 16);
        Int32 handleY = (Int32)((long)radiusY * 36195 >> 16);
        PathGeometry path = new PathGeometry();
        path.MoveTo(new IntPoint(x + radiusX, y));
        path.LineTo(new IntPoint(width - radiusX, y));
        path.BezierTo(new IntPoint(width - radiusX + handleX, y), new IntPoint(width, y + radiusY - handleY), new IntPoint(width, y + radiusY));
        path.LineTo(new IntPoint(width, height - radiusY));
        path.BezierTo(new IntPoint(width, height - radiusY + handleY), new IntPoint(width - radiusX + handleX, height), new IntPoint(width - radiusX, height));
        path.LineTo(new IntPoint(x + radiusX, height));
        path.BezierTo(new IntPoint(x + radiusX - handleX, height), new IntPoint(x, height - radiusY + handleY), new IntPoint(x, height - radiusY));
        path.LineTo(new IntPoint(x, y + radiusY));
        path.BezierTo(new IntPoint(x, y + radiusY - handleY), new IntPoint(x + radiusX - handleX, y), new IntPoint(x + radiusX, y));
        path.CloseFigure();
        return path;
    }
    /// <summary>
    /// Fills rasterize the path itself with the current brush, so PixelSource must be set first.
    /// </summary>
    public void StartAsync(PathGeometry path)
    {
        this.Device().SetInvalidated(true);
        this.renderer.RasterizeWithMap(path, this.clipRegion, this.brush, this.copies);
    }

    public void CancelPage(Int32 color)
    {
        this.Device().SetInvalidated(true);
        this.renderer.FlattenOnto(color);
    }
}
