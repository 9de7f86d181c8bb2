using System;

public sealed class IntPoint
{
	public int X;
	public int Y;

	public static readonly IntPoint Empty = new IntPoint(0, 0);

	/// <summary>
	/// A sentinel at int.MinValue + 1 in both coordinates, compared by value in IsUndefined.
	/// </summary>
	public static readonly IntPoint Undefined = new IntPoint(-2147483647, -2147483647);

	public IntPoint()
	{
	}

	public IntPoint(IntPoint p)
	{
		this.X = p.X;
		this.Y = p.Y;
	}

	public IntPoint (int x, int y)
	{
		this.X = x;
		this.Y = y;
	}

	public static bool IsUndefined(IntPoint p)
	{
		return Undefined.Equals(p);
	}

	public IntPoint Assign(IntPoint p)
	{
		X = p.X;
		Y = p.Y;
		return this;
	}

	public IntPoint Set(int x, int y)
	{
		this.X = x;
		this.Y = y;
		return this;
	}

	/// <summary>
	/// Matrix entries, offsets and the point are all 16.16 fixed point; each
	/// product is done in 64 bits and shifted back. For example X = 655360 (10.0) with M11 = 65536
	/// (1.0) gives 655360 * 65536 &gt;&gt; 16 = 655360. The point is changed in place.
	/// </summary>
	public IntPoint Transform (AffineMatrix m)
	{
		int px = (int)((long)X * m.M11 + (long)Y * m.M22 >> 16) + m.OffsetX;
		int py = (int)((long)Y * m.M12 + (long)X * m.M21 >> 16) + m.OffsetY;
		X = px;
		Y = py;

		return this;
	}

	public static int DistanceBetween (IntPoint p1, IntPoint p2)
	{
		return Hypot (p1.X - p2.X, p1.Y - p2.Y);
	}

	/// <summary>
	/// Integer distance estimate: starts from dx + dy - min/2 and refines it with two Newton steps
	/// on the squared length scaled by 2^16.
	/// </summary>
	public static int Hypot (int dx, int dy)
	{
		dx = MathUtil.Abs(dx);
		dy = MathUtil.Abs(dy);
		// A zero component gives the exact answer and skips the division steps.
		if (dx == 0) return dy;
		else if (dy == 0) return dx;

		long fx = ((long)dx * dx) >> 16;  //16.16
		long fy = ((long)dy * dy) >> 16;  //16.16
		// For dx = 3 and dy = 4 the start value is 3 + 4 - 1 = 6.
		long dxy = dx + dy - (MathUtil.Min(dx, dy) >> 1);

		dxy = dxy + ((fx + fy) << 16) / dxy >> 1;    //16.16
		dxy = dxy + ((fx + fy) << 16) / dxy >> 1;    //16.16

		return (int)dxy;
	}

	public IntPoint Add(IntPoint p)
	{
		this.Set(this.X + p.X, this.Y + p.Y);
		return this;
	}

	public IntPoint Subtract(IntPoint p)
	{
		this.Set(this.X - p.X, this.Y - p.Y);
		return this;
	}

	public override bool Equals(object o)
	{
		IntPoint  other = o as IntPoint;
		return (other != null) && (this.X == other.X) && (this.Y == other.Y);
	}

	public override String ToString()
	{
		return StringResources.ReadResourceString(-156589114) + new Fixed16(X) + StringResources.ReadResourceString(-156589741) + new Fixed16(Y) + StringResources.ReadResourceString(-156589733);
	}

	public override int GetHashCode()
	{
		// From the coordinates that Equals compares, so equal points hash alike.
		return X ^ Y << 16 ^ (int)((uint)Y >> 16);
	}
}
