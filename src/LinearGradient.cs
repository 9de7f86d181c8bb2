/*
 * A GradientFill that overrides nothing, so it keeps the base gradient type of 1, linear. Each
 * constructor forwards to the matching base constructor, and the forms without an angle pass 0
 * explicitly.
 */
using System.Drawing;

public sealed class LinearGradient : GradientFill
{
	public LinearGradient(Point point1, Point point2, Color color1, Color color2) :  base(new FloatPoint(point1.X,point1.Y), new FloatPoint(point2.X,point2.Y), color1, color2)
	{

	}

	public LinearGradient(FloatPoint point1, FloatPoint point2, Color color1, Color color2) : base(point1, point2, color1, color2)
	{

	}

	public LinearGradient(Rectangle rect, Color color1, Color color2) : base(rect, color1, color2, 0f)
	{

	}

	public LinearGradient(Rectangle rect, Color color1, Color color2, float angle) : base(rect, color1, color2, angle)
	{

	}

	public LinearGradient(RectangleF rect, Color color1, Color color2) : base(rect, color1, color2, 0f)
	{

	}

	public LinearGradient(RectangleF rect, Color color1, Color color2, float angle) : base(rect, color1, color2, angle)  
	{
	}
}
