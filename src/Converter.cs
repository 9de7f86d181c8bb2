using System;
using System.Drawing;

/// <summary>
/// Moves points, rectangles and angles between System.Drawing's types and the drawing engine's
/// 16.16 fixed point.
/// </summary>
public static class Converter
{
	public static IntPoint[] ToFixedPoints(Point[] points)
	{
		IntPoint[] result = new IntPoint[points.Length];
		for(int i = 0; i < points.Length; i++)
		{
			result[i] = new IntPoint(Fixed16.IntToFixed(points[i].X), Fixed16.IntToFixed(points[i].Y));
		}
		return result;
	}

	public static IntPoint[] ToIntPoints(FloatPoint[] points)
	{
		IntPoint[] result = new IntPoint[points.Length];
		for(int i = 0; i < points.Length; i++)
		{
			result[i] = new IntPoint(Fixed16.FloatToFixed(points[i].X()), Fixed16.FloatToFixed(points[i].Y()));
		}
		return result;
	}

	/// <summary>
	/// Rounds each point to the nearest whole pixel.
	/// </summary>
	public static Point[] ToPoints(IntPoint[] points)
	{
		Point[] result = new Point[points.Length];
		for(int i = 0; i < points.Length; i++)
		{
			result[i] = new Point(Fixed16.FixedToInt(points[i].X + 32768), Fixed16.FixedToInt(points[i].Y + 32768));
		}
		return result;
	}

	public static FloatPoint[] ToFloatPoints(IntPoint[] points)
	{
		FloatPoint[] result = new FloatPoint[points.Length];
		for(int i = 0; i < points.Length; i++)
		{
			result[i] = new FloatPoint(Fixed16.FixedToFloat(points[i].X), Fixed16.FixedToFloat(points[i].Y));
		}
		return result;
	}

	public static RectangleValues ToRectangleValues(RectangleF rect)
	{
		return new RectangleValues(Fixed16.FloatToFixed(rect.X), Fixed16.FloatToFixed(rect.Y), Fixed16.FloatToFixed(rect.Width), Fixed16.FloatToFixed(rect.Height));
	}

	/// <summary>
	/// An arc's angle on an ellipse of that width and height is the angle of the ray from its
	/// centre; this gives the angle that places the same point on the ellipse's parameter circle,
	/// in degrees from 0 up to 360. A circle keeps the angle.
	/// </summary>
	public static double NormalizeAngle(float angle, float width, float height)
	{
		double radians = angle * Math.PI / 180.0;
		double result = Math.Atan2(width * Math.Sin(radians), height * Math.Cos(radians)) * 180.0 / Math.PI;
		return result < 0 ? result + 360.0 : result;
	}
}
