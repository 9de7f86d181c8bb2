/// <summary>
/// Gradient fill whose gradient type is fixed at 2 (radial) through GetGradientType.
/// </summary>
public sealed class GradientFill2 : GradientFill
{
	/// <summary>
	/// Points are turned into FloatPoint before they reach the base constructor.
	/// </summary>
	public GradientFill2(System.Drawing.Point point1, System.Drawing.Point point2, System.Drawing.Color color1, System.Drawing.Color color2) : base(new FloatPoint(point1.X, point1.Y), new FloatPoint(point2.X, point2.Y), color1, color2)
	{
	}

	public GradientFill2(FloatPoint point1, FloatPoint point2, System.Drawing.Color color1, System.Drawing.Color color2) : base(point1, point2, color1, color2)
	{
	}
	
	/// <summary>
	/// The rectangle overloads without an angle pass 0f to the base.
	/// </summary>
	public GradientFill2(System.Drawing.Rectangle rect, System.Drawing.Color color1, System.Drawing.Color color2) : base(rect, color1, color2, 0f)
	{
	}

	public GradientFill2(System.Drawing.Rectangle rect, System.Drawing.Color color1, System.Drawing.Color color2, float angle) : base(rect, color1, color2, angle)
	{
	}

	public GradientFill2(System.Drawing.RectangleF rect, System.Drawing.Color color1, System.Drawing.Color color2) : base(rect, color1, color2, 0f)
	{
	}
	
	public GradientFill2(System.Drawing.RectangleF rect, System.Drawing.Color color1, System.Drawing.Color color2, float angle) : base(rect, color1, color2, angle)
	{
	}
	
	/// <summary>
	/// Always 2. The constructors add nothing of their own, so this value is the only thing that
	/// sets this class apart from GradientFill.
	/// </summary>
	protected override int GetGradientType()
	{
		return 2;
	}
}
