using System;
using System.Drawing;
using Xunit;

/// <summary>
/// Brush fills on a DrawingSurface, read back pixel by pixel.
/// </summary>
public class RasterTests
{
	static Color Px(DrawingSurface surface, int x, int y)
	{
		return Color.FromArgb(surface.GetBuffer().Device().GetPixel(x, y));
	}

	/// <summary>
	/// Blending rounds opaque channels down by one, and a gradient ramp has 1024 steps.
	/// </summary>
	static void Near(Color expected, Color actual, int tolerance = 8)
	{
		Assert.True(Math.Abs(expected.R - actual.R) <= tolerance && Math.Abs(expected.G - actual.G) <= tolerance && Math.Abs(expected.B - actual.B) <= tolerance,
			"expected " + expected + " but was " + actual);
	}

	static readonly Color Mid = Color.FromArgb(127, 0, 127);

	/// <summary>
	/// On a surface never cleared (every pixel 0) a solid fill colours its inside, not only its edges.
	/// </summary>
	[Fact]
	public void SolidFillOnAFreshSurfaceFillsItsInside()
	{
		DrawingSurface surface = new DrawingSurface(40, 40);
		surface.FillShapeRect(new SolidColorSource(Color.Red.ToArgb()), new Rectangle(5, 5, 30, 30));
		Near(Color.Red, Px(surface, 20, 20));
	}

	/// <summary>
	/// Each gradient spans the box (40, 20, 100, 30), away from the origin, red at one end and blue
	/// at the other; the box's centre shows the middle of a linear ramp and the start of a radial one.
	/// </summary>
	[Theory]
	[InlineData("horizontal", 41, 35, 138, 35)]
	[InlineData("two points", 41, 21, 138, 48)]
	[InlineData("two points back", 138, 48, 41, 21)]
	[InlineData("radial", 90, 35, 41, 21)]
	public void GradientRunsFromEndToEndOfItsRectangle(string kind, int redX, int redY, int blueX, int blueY)
	{
		Rectangle box = new Rectangle(40, 20, 100, 30);
		GradientFill fill;
		switch (kind)
		{
			case "horizontal": fill = new LinearGradient(box, Color.Red, Color.Blue); break;
			case "two points": fill = new GradientFill(new Point(40, 20), new Point(140, 50), Color.Red, Color.Blue); break;
			case "two points back": fill = new GradientFill(new Point(140, 50), new Point(40, 20), Color.Red, Color.Blue); break;
			default: fill = new GradientFill2(box, Color.Red, Color.Blue); break;
		}
		DrawingSurface surface = GeometryTests.White(180, 80);
		surface.FillShapeRect(fill, box);
		Near(Color.Red, Px(surface, redX, redY), 16);
		Near(Color.Blue, Px(surface, blueX, blueY), 16);
		Near(kind == "radial" ? Color.Red : Mid, Px(surface, 90, 35), 16);
		Near(Color.White, Px(surface, 39, 35));
	}

	/// <summary>
	/// Each brush-fill family in the box (20, 20, 60, 60): a point inside is red, one outside is left
	/// white.
	/// </summary>
	[Theory]
	[InlineData("rectangle", 21, 50, 18, 50)]
	[InlineData("ellipse", 50, 22, 23, 23)]
	[InlineData("polygon", 30, 30, 70, 70)]
	[InlineData("closed curve", 50, 60, 22, 22)]
	[InlineData("pie", 60, 60, 60, 40)]
	[InlineData("round rectangle", 50, 21, 21, 21)]
	[InlineData("path", 30, 70, 70, 30)]
	public void EachShapeFillsWhereItShould(string shape, int inX, int inY, int outX, int outY)
	{
		DrawingSurface surface = GeometryTests.White(100, 100);
		IRenderTarget red = new SolidColorSource(Color.Red.ToArgb());
		switch (shape)
		{
			case "rectangle": surface.FillShapeRect(red, new Rectangle(20, 20, 60, 60)); break;
			case "ellipse": surface.FillShapeEllipse(red, new Rectangle(20, 20, 60, 60)); break;
			case "polygon": surface.FillShapePolygon(red, new[] { new Point(20, 20), new Point(80, 20), new Point(20, 80) }); break;
			case "closed curve": surface.FillShapeClosedCurve(red, new[] { new Point(20, 80), new Point(50, 20), new Point(80, 80) }); break;
			case "pie": surface.FillShapePieInts(red, 20, 20, 60, 60, 0, 90); break;
			case "round rectangle": surface.FillShapeRoundedRectF(red, new RectangleF(20, 20, 60, 60), 15, 15); break;
			default: surface.FillShapePath(red, Triangle()); break;
		}
		Near(Color.Red, Px(surface, inX, inY));
		Near(Color.White, Px(surface, outX, outY));
	}

	/// <summary>
	/// A path crossing more quarter rows than the edge array holds (ten segments of 8000) is cut
	/// off, not written past.
	/// </summary>
	[Fact]
	public void PathWithMoreEdgesThanTheArrayHoldsIsCutOff()
	{
		DrawingSurface surface = GeometryTests.White(20, 2000);
		PathData path = new PathData();
		path.Geometry.MoveTo(new IntPoint(0, 0));
		for (int i = 1; i <= 10; i++)
		{
			path.Geometry.LineTo(new IntPoint((i % 2) * (10 << 16), (i % 2) * (2000 << 16)));
		}
		Assert.Null(Record.Exception(() => surface.FillShapePath(new SolidColorSource(Color.Red.ToArgb()), path)));
	}

	static PathData Triangle()
	{
		PathData path = new PathData();
		path.Geometry.MoveTo(new IntPoint(20 << 16, 20 << 16));
		path.Geometry.LineTo(new IntPoint(20 << 16, 80 << 16));
		path.Geometry.LineTo(new IntPoint(80 << 16, 80 << 16));
		path.Geometry.CloseFigure();
		return path;
	}

	/// <summary>
	/// Translate moves and Scale scales what is drawn after it.
	/// </summary>
	[Theory]
	[InlineData("translate", 55, 10, 10, 10)]
	[InlineData("scale", 35, 35, 45, 10)]
	public void SurfaceTransformMovesTheFill(string kind, int inX, int inY, int outX, int outY)
	{
		DrawingSurface surface = GeometryTests.White(100, 60);
		if (kind == "translate") surface.Translate(50, 0); else surface.Scale(2, 2);
		surface.FillShapeRect(new SolidColorSource(Color.Red.ToArgb()), new Rectangle(0, 0, 20, 20));
		Near(Color.Red, Px(surface, inX, inY));
		Near(Color.White, Px(surface, outX, outY));
	}

	/// <summary>
	/// The gradient follows a translated surface, and filling with it again gives the same pixels.
	/// </summary>
	[Fact]
	public void GradientMovesWithTheSurfaceFillAfterFill()
	{
		DrawingSurface surface = GeometryTests.White(120, 40);
		surface.Translate(60, 0);
		GradientFill fill = new LinearGradient(new Rectangle(0, 0, 50, 20), Color.Red, Color.Blue);
		for (int i = 0; i < 2; i++)
		{
			surface.FillShapeRect(fill, new Rectangle(0, 0, 50, 20));
			Near(Color.Red, Px(surface, 61, 10), 16);
			Near(Mid, Px(surface, 85, 10), 16);
			Near(Color.Blue, Px(surface, 108, 10), 16);
		}
	}

	[Fact]
	public void PaintToDrawsTheSurfaceOnAGraphicsAtItsOffset()
	{
		DrawingSurface surface = new DrawingSurface(40, 30);
		surface.Clear(Color.Red);
		using (Bitmap bitmap = new Bitmap(60, 50))
		{
			using (Graphics graphics = Graphics.FromImage(bitmap))
			{
				graphics.Clear(Color.White);
				surface.PaintTo(graphics, 10, 5);
			}
			Near(Color.Red, bitmap.GetPixel(10, 5));
			Near(Color.Red, bitmap.GetPixel(49, 34));
			Near(Color.White, bitmap.GetPixel(9, 5));
			Near(Color.White, bitmap.GetPixel(50, 35));
		}
	}
}
