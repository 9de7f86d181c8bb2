using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using Xunit;

/// <summary>
/// Pen strokes on a DrawingSurface, read back pixel by pixel, and TransformMatrix on points.
/// </summary>
public class GeometryTests
{
	internal static DrawingSurface White(int width, int height)
	{
		DrawingSurface surface = new DrawingSurface(width, height);
		surface.Clear(Color.White);
		return surface;
	}

	static void Ink(DrawingSurface surface, int x, int y, bool dark)
	{
		int red = Color.FromArgb(surface.GetBuffer().Device().GetPixel(x, y)).R;
		Assert.True(dark ? red < 100 : red > 200, "pixel (" + x + ", " + y + ") has red " + red + ", expected it " + (dark ? "dark" : "white"));
	}

	/// <summary>
	/// Each stroke family, 4 wide: a point on its line is dark, and a point the shape leaves alone
	/// (its inside, a rounded-off corner, the chord of a curve) stays white.
	/// </summary>
	[Theory]
	[InlineData("line", 50, 50, 50, 45)]
	[InlineData("curve", 50, 20, 30, 50)]
	[InlineData("polyline", 30, 50, 50, 60)]
	[InlineData("closed curve", 50, 20, 50, 60)]
	[InlineData("polygon", 50, 80, 50, 60)]
	[InlineData("arc", 71, 71, 28, 28)]
	[InlineData("bezier", 50, 30, 50, 50)]
	[InlineData("rectangle", 20, 50, 50, 50)]
	[InlineData("ellipse", 50, 20, 22, 22)]
	[InlineData("round rectangle", 50, 20, 21, 21)]
	[InlineData("pie", 60, 60, 35, 50)]
	[InlineData("path", 50, 50, 30, 70)]
	public void EachStrokeLandsWhereItShould(string shape, int onX, int onY, int offX, int offY)
	{
		DrawingSurface surface = White(100, 100);
		StrokeStyle pen = new StrokeStyle(Color.Black, 4f);
		Point[] peak = { new Point(10, 80), new Point(50, 20), new Point(90, 80) };
		Point[] triangle = { new Point(20, 80), new Point(50, 20), new Point(80, 80) };
		switch (shape)
		{
			case "line": surface.DrawLineInts(pen, 10, 50, 90, 50); break;
			case "curve": surface.DrawCurve(pen, peak); break;
			case "polyline": surface.DrawLines(pen, peak); break;
			case "closed curve": surface.DrawClosedCurve(pen, triangle); break;
			case "polygon": surface.DrawPolygon(pen, triangle); break;
			case "arc": surface.DrawArcInts(pen, 20, 20, 60, 60, 0, 90); break;
			case "bezier": surface.DrawBezierPoints(pen, new Point(10, 90), new Point(10, 10), new Point(90, 10), new Point(90, 90)); break;
			case "rectangle": surface.DrawRectInts(pen, 20, 20, 60, 60); break;
			case "ellipse": surface.DrawEllipseInts(pen, 20, 20, 60, 60); break;
			case "round rectangle": surface.DrawRoundedRectF(pen, new RectangleF(20, 20, 60, 60), 15, 15); break;
			// On a wide ellipse the 45 degree side of the pie still runs along the diagonal.
			case "pie": surface.DrawPieInts(pen, 0, 30, 100, 40, 0, 45); break;
			default: surface.DrawPath(pen, Path(20, 20, 20, 80, 80, 80, true)); break;
		}
		Ink(surface, onX, onY, true);
		Ink(surface, offX, offY, false);
	}

	static PathData Path(int x0, int y0, int x1, int y1, int x2, int y2, bool closed)
	{
		PathData path = new PathData();
		path.Geometry.MoveTo(new IntPoint(x0 << 16, y0 << 16));
		path.Geometry.LineTo(new IntPoint(x1 << 16, y1 << 16));
		path.Geometry.LineTo(new IntPoint(x2 << 16, y2 << 16));
		if (closed)
		{
			path.Geometry.CloseFigure();
		}
		return path;
	}

	/// <summary>
	/// A line 20 wide from (30, 30) to (70, 30): past its end, at the corner of a square cap and
	/// beside the tip, 45 degrees out.
	/// </summary>
	[Theory]
	[InlineData(LineCap.Flat, false, false, false)]
	[InlineData(LineCap.Square, true, true, true)]
	[InlineData(LineCap.Round, true, false, true)]
	[InlineData(LineCap.Triangle, true, false, false)]
	public void ThickLineEndsInItsCap(LineCap cap, bool pastEnd, bool squareCorner, bool roundSide)
	{
		DrawingSurface surface = White(100, 60);
		StrokeStyle pen = new StrokeStyle(Color.Black, 20f);
		pen.SetCaps(cap, cap);
		surface.DrawLineInts(pen, 30, 30, 70, 30);
		Ink(surface, 50, 30, true);
		Ink(surface, 74, 30, pastEnd);
		Ink(surface, 78, 22, squareCorner);
		Ink(surface, 75, 35, roundSide);
	}

	/// <summary>
	/// A path 20 wide turning at (60, 70): a miter fills the outer corner, a round join the part of
	/// it within the half width, a bevel neither.
	/// </summary>
	[Theory]
	[InlineData(LineJoin.Miter, true, true)]
	[InlineData(LineJoin.Bevel, false, false)]
	[InlineData(LineJoin.Round, false, true)]
	public void ThickPathTurnsWithItsJoin(LineJoin join, bool miterCorner, bool roundCorner)
	{
		DrawingSurface surface = White(100, 100);
		StrokeStyle pen = new StrokeStyle(Color.Black, 20f);
		pen.SetJoinStyle(join);
		surface.DrawPath(pen, Path(20, 70, 60, 70, 60, 20, false));
		Ink(surface, 40, 70, true);
		Ink(surface, 68, 78, miterCorner);
		Ink(surface, 65, 75, roundCorner);
	}

	/// <summary>
	/// Translate then Rotate(90): the line along the top edge lands upright at x = 50.
	/// </summary>
	[Fact]
	public void RotatedSurfaceTurnsTheStroke()
	{
		DrawingSurface surface = White(100, 60);
		surface.Translate(50, 0);
		surface.Rotate(90);
		surface.DrawLineInts(new StrokeStyle(Color.Black, 4f), 10, 0, 40, 0);
		Ink(surface, 50, 25, true);
		Ink(surface, 25, 0, false);
	}

	[Fact]
	public void TransformMatrixMovesPoints()
	{
		TransformMatrix matrix = new TransformMatrix();
		matrix.Translate(50, 0);
		matrix.Rotate(90);
		Point[] points = { new Point(10, 0), new Point(0, 20) };
		matrix.TransformPoints(points);
		Assert.Equal(new Point(50, 10), points[0]);
		Assert.Equal(new Point(30, 0), points[1]);
	}

	/// <summary>
	/// A rotation around a point, put before the matrix, leaves that point where the matrix maps it.
	/// </summary>
	[Fact]
	public void RotateAroundKeepsItsPivot()
	{
		TransformMatrix matrix = new TransformMatrix(2f, 0.5f, -1f, 3f, 10f, 20f);
		matrix.RotateAround(90f, new FloatPoint(10f, 5f));
		Point[] pivot = { new Point(10, 5) };
		matrix.TransformPoints(pivot);
		Assert.Equal(new Point(25, 40), pivot[0]);
	}

	/// <summary>
	/// Equal matrices and points hash alike, as hashed collections need; a point never equals
	/// another type.
	/// </summary>
	[Fact]
	public void EqualMatricesAndPointsHashAlike()
	{
		TransformMatrix matrix = new TransformMatrix();
		matrix.Scale(2, 3);
		matrix.Translate(5, 7);
		Assert.Equal(matrix.GetHashCode(), matrix.Clone().GetHashCode());
		Assert.Equal(new IntPoint(3, 4).GetHashCode(), new IntPoint(3, 4).GetHashCode());
		Assert.False(new IntPoint(3, 4).Equals("(3, 4)"));
	}

	[Theory]
	[InlineData("none", true, true)]
	[InlineData("translate", false, true)]
	[InlineData("flatten", false, false)]
	public void TransformMatrixTellsIdentityAndInvertible(string kind, bool identity, bool invertible)
	{
		TransformMatrix matrix = new TransformMatrix();
		if (kind == "translate") matrix.Translate(5, 5);
		if (kind == "flatten") matrix.Scale(0, 1);
		Assert.Equal(identity, matrix.IsIdentity());
		Assert.Equal(invertible, matrix.IsInvertible());
	}
}
