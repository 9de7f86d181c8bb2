/// <summary>
/// A straight piece from Start to End, in the 16.16 coordinates of the path it belongs to.
/// </summary>
public sealed class Segment
{
	public IntPoint Start = new IntPoint();
	public IntPoint End = new IntPoint();

	public Segment()
	{
	}

	public Segment(IntPoint start, IntPoint end)
	{
		this.Start.Assign(start);
		this.End.Assign(end);
	}

	public Segment(Segment other) : this(other.Start, other.End)
	{
	}

	public Segment Assign(Segment other)
	{
		this.Start.Assign(other.Start);
		this.End.Assign(other.End);
		return this;
	}

	public Segment Set(int x0, int y0, int x1, int y1)
	{
		this.Start.Set(x0, y0);
		this.End.Set(x1, y1);
		return this;
	}

	/// <summary>
	/// The cross piece at Start, halfWidth to each side: for (0,0)-(10,0) and 2 it is (0,-2)-(0,2).
	/// A segment of no length gives a cross piece of no length.
	/// </summary>
	public Segment Offset(int halfWidth)
	{
		int dx = this.End.X - this.Start.X;
		int dy = this.End.Y - this.Start.Y;
		int length = IntPoint.Hypot(dx, dy);
		int nx = 0;
		int ny = 0;
		if(length != 0)
		{
			nx = MathUtil.Multiply(halfWidth, MathUtil.Divide(dy, length));
			ny = MathUtil.Multiply(halfWidth, MathUtil.Divide(-dx, length));
		}
		return new Segment().Set(this.Start.X + nx, this.Start.Y + ny, this.Start.X - nx, this.Start.Y - ny);
	}

	/// <summary>
	/// Puts the crossing of the two lines through a and b into result and tells whether it lies on
	/// both segments. Parallel lines do not cross: result becomes IntPoint.Undefined.
	/// </summary>
	public static bool Intersect(Segment a, Segment b, IntPoint result)
	{
		double ax = a.End.X - (double)a.Start.X;
		double ay = a.End.Y - (double)a.Start.Y;
		double bx = b.End.X - (double)b.Start.X;
		double by = b.End.Y - (double)b.Start.Y;
		double denominator = ax * by - ay * bx;
		if(denominator == 0)
		{
			result.Assign(IntPoint.Undefined);
			return false;
		}
		double sx = b.Start.X - (double)a.Start.X;
		double sy = b.Start.Y - (double)a.Start.Y;
		double t = (sx * by - sy * bx) / denominator;
		double u = (sx * ay - sy * ax) / denominator;
		result.Set((int)System.Math.Round(a.Start.X + t * ax), (int)System.Math.Round(a.Start.Y + t * ay));
		return t >= 0 && t <= 1 && u >= 0 && u <= 1;
	}
}
