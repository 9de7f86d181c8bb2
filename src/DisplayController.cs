/*
 * Builds a PathGeometry for each Draw or Fill call and passes it, with the current transform, to
 * the PathRasterizer that owns the drawing surface. Draw calls meet in DrawPath, which widens the
 * path by the stroke style and rasterizes the outline with that style's Fill under rule 2. Fill
 * calls meet in FillPath, which uses the brush and the stored fill rule. Both flag the surface
 * invalidated first. Style, brush, rule and transform are plain state read at the moment of each
 * call, so changing them affects only later calls.
 */
using System;

/// <summary>
/// Drawing front end over a PathRasterizer: it holds the stroke style, fill brush, fill rule and
/// an optional transform, and turns each Draw or Fill call into a path.
/// </summary>
public sealed class DisplayController
{
    private NativeStrokeStyle strokeStyle;
    /// <summary>
    /// Null until PixelSource(value) is called; FillPath passes it to the rasterizer as it stands,
    /// so Fill calls made before then pass a null brush.
    /// </summary>
    private Brush brush;
    /// <summary>
    /// Owns the surface; Device asks it for the surface on every call instead of keeping a copy
    /// here.
    /// </summary>
    internal PathRasterizer renderer;
    private Int32 fillRule;
    /// <summary>
    /// Null until set; it is passed as it stands to every rasterize call.
    /// </summary>
    private AffineMatrix transform;

    /// <summary>
    /// Builds a new PixelImage of the given size to serve as the surface.
    /// </summary>
    public DisplayController(Int32 width, Int32 height) : this(new PixelImage(width, height)) { }
    public DisplayController(ImageSource source)
    {
        this.renderer = new PathRasterizer(source);
        // Fills pass this rule to the rasterizer; strokes always pass 2.
        this.fillRule = 1;
    }
    public ImageSource Device()
    {
        return this.renderer.GetSurface();
    }
    public Brush PixelSource() { return this.brush; }
    public void PixelSource(Brush value) { this.brush = value; }
    public NativeStrokeStyle Stroke() { return this.strokeStyle; }
    public void Stroke(NativeStrokeStyle value) { this.strokeStyle = value; }
    public Int32 FillRule() { return this.fillRule; }
    public void FillRule(Int32 value) { this.fillRule = value; }
    public AffineMatrix Transform() { return this.transform; }
    /// <summary>
    /// Stores a new AffineMatrix built from value rather than the caller's object, and keeps null
    /// as null; the getter returns the stored instance itself.
    /// </summary>
    public void Transform(AffineMatrix value) { this.transform = (value == null) ? null : new AffineMatrix(value); }

    /// <summary>
    /// Clears the surface directly, without the rasterizer or the transform, and without calling
    /// SetInvalidated.
    /// </summary>
    public void Clear(Int32 color)
    {
        this.Device().Clear(color);
    }

    public void DrawLine(Int32 x1, Int32 y1, Int32 x2, Int32 y2)
    {
        this.DrawPath(PathGeometry.CreateLine(x1, y1, x2, y2));
    }
    public void DrawPolyline(IntPoint[] points)
    {
        this.DrawPath(PathGeometry.CreatePolyline(points));
    }
    public void DrawPolygon(IntPoint[] points)
    {
        this.DrawPath(PathGeometry.CreatePolygon(points));
    }
    /// <summary>
    /// DrawCurve and DrawClosedCurve differ only in the last argument to CreateCurve: false here,
    /// true for the closed form.
    /// </summary>
    public void DrawCurve(IntPoint[] points, Int32 offset, Int32 count, Int32 tension)
    {
        this.DrawPath(PathGeometry.CreateCurve(points, offset, count, tension, false));
    }
    public void DrawClosedCurve(IntPoint[] points, Int32 offset, Int32 count, Int32 tension)
    {
        this.DrawPath(PathGeometry.CreateCurve(points, offset, count, tension, true));
    }
    public void DrawArc(Int32 x, Int32 y, Int32 width, Int32 height, Int32 startAngle, Int32 sweepAngle)
    {
        this.DrawPath(PathGeometry.CreateArc(x, y, width, height, startAngle, sweepAngle));
    }
    public void DrawEllipse(Int32 x, Int32 y, Int32 width, Int32 height)
    {
        this.DrawPath(PathGeometry.CreateEllipse(x, y, width, height));
    }
    public void DrawRectangle(Int32 x, Int32 y, Int32 width, Int32 height)
    {
        this.DrawPath(PathGeometry.CreateRectangle(x, y, width, height));
    }
    /// <summary>
    /// DrawChord and DrawPie both use CreatePie and differ only in its last flag: false here, true
    /// for DrawPie and FillPie.
    /// </summary>
    public void DrawChord(Int32 x, Int32 y, Int32 width, Int32 height, Int32 startAngle, Int32 sweepAngle)
    {
        this.DrawPath(PathGeometry.CreatePie(x, y, width, height, startAngle, sweepAngle, false));
    }
    public void DrawPie(Int32 x, Int32 y, Int32 width, Int32 height, Int32 startAngle, Int32 sweepAngle)
    {
        this.DrawPath(PathGeometry.CreatePie(x, y, width, height, startAngle, sweepAngle, true));
    }
    public void DrawRoundedRectangle(Int32 x, Int32 y, Int32 width, Int32 height, Int32 radiusX, Int32 radiusY)
    {
        this.DrawPath(RoundedRectangle(x, y, width, height, radiusX, radiusY));
    }
    /// <summary>
    /// Strokes widen the path by the current stroke style and fill the outline with the style's own
    /// fill, so Stroke must be set before any Draw call or this throws.
    /// </summary>
    public void DrawPath(PathGeometry path)
    {
        this.Device().SetInvalidated(true);
        // Strokes always use rule 2 and the stroke style's Fill, so the brush and fillRule fields
        // have no effect on Draw calls.
        this.renderer.RasterizeWithMap(path.Widen(this.strokeStyle), this.transform, this.strokeStyle.Fill, 2);
    }

    public void FillClosedCurve(IntPoint[] points, Int32 offset, Int32 count, Int32 tension)
    {
        this.FillPath(PathGeometry.CreateCurve(points, offset, count, tension, true));
    }
    public void FillPolygon(IntPoint[] points)
    {
        this.FillPath(PathGeometry.CreatePolygon(points));
    }
    public void FillArc(Int32 x, Int32 y, Int32 width, Int32 height, Int32 startAngle, Int32 sweepAngle)
    {
        // The arc path is filled as returned, without the CloseFigure that FillEllipse and
        // FillRectangle add.
        this.FillPath(PathGeometry.CreateArc(x, y, width, height, startAngle, sweepAngle));
    }
    public void FillEllipse(Int32 x, Int32 y, Int32 width, Int32 height)
    {
        PathGeometry path = PathGeometry.CreateEllipse(x, y, width, height);
        // Closes the figure before filling so the outline ends back at its start point.
        path.CloseFigure();
        this.FillPath(path);
    }
    public void FillRectangle(Int32 x, Int32 y, Int32 width, Int32 height)
    {
        PathGeometry path = PathGeometry.CreateRectangle(x, y, width, height);
        path.CloseFigure();
        this.FillPath(path);
    }
    public void FillPie(Int32 x, Int32 y, Int32 width, Int32 height, Int32 startAngle, Int32 sweepAngle)
    {
        this.FillPath(PathGeometry.CreatePie(x, y, width, height, startAngle, sweepAngle, true));
    }
    public void FillRoundedRectangle(Int32 x, Int32 y, Int32 width, Int32 height, Int32 radiusX, Int32 radiusY)
    {
        this.FillPath(RoundedRectangle(x, y, width, height, radiusX, radiusY));
    }
    /// <summary>
    /// Like the other builders this takes the box as two corners, (x, y) and (width, height). Each
    /// corner is a quarter ellipse of radii radiusX and radiusY, drawn as one Bezier whose handles
    /// are 0.5523 (36195 in 16.16) of the radius long.
    /// </summary>
    private static PathGeometry RoundedRectangle(Int32 x, Int32 y, Int32 width, Int32 height, Int32 radiusX, Int32 radiusY)
    {
        // The product is taken in 64 bits because radius * 36195 passes Int32.MaxValue once the
        // radius exceeds about 59331. For radiusX 10: 10 * 36195 = 361950, and 361950 >> 16 = 5.
        Int32 handleX = (Int32)((long)radiusX * 36195 >> 16);
        Int32 handleY = (Int32)((long)radiusY * 36195 >> 16);
        PathGeometry path = new PathGeometry();
        // For the box (0, 0)-(100, 50) with radii 10, the outline starts at (10, 0) and runs to
        // (90, 0). It then curves through handles (95, 0) and (100, 5) to (100, 10), and continues
        // round the right, bottom and left edges back to (10, 0).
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
    public void FillPath(PathGeometry path)
    {
        this.Device().SetInvalidated(true);
        // Uses the brush and the stored fill rule; unlike DrawPath, the path is rasterized without
        // being widened.
        this.renderer.RasterizeWithMap(path, this.transform, this.brush, this.fillRule);
    }

    public void FlattenOnto(Int32 color)
    {
        // Marks the surface invalidated like the draw calls, then leaves the work to the
        // rasterizer's own FlattenOnto.
        this.Device().SetInvalidated(true);
        this.renderer.FlattenOnto(color);
    }
}
