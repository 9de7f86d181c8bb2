/*
 * A mutable three-component double vector held by value: Scale and Normalize return new copies,
 * and GetDominantDirection reduces it to the axis and sign with the largest magnitude.
 */
using System;

public struct Vector3
{
	public Vector3(double x, double y, double z)
	{
		this.x = x;
		this.y = y;
		this.z = z;
	}

	public double GetX()
	{
		return this.x;
	}

	public void SetX(double value)
	{
		this.x = value;
	}

	public double GetY()
	{
		return this.y;
	}

	public void SetY(double value)
	{
		this.y = value;
	}

	public double GetZ()
	{
		return this.z;
	}

	public void SetZ(double value)
	{
		this.z = value;
	}

	public Vector3 Normalize()
	{
		// A zero-length vector gives an infinite factor, so every component comes back NaN.
		double factor = 1.0 / this.GetLength();
		return this.Scale(factor);
	}

	public Vector3 Scale(double factor)
	{
		// this is copied into result, so the original is left unchanged.
		Vector3 result = this;
		result.x = result.x * factor;
		result.y = result.y * factor;
		result.z = result.z * factor;
		return result;
	}

	public double GetLength()
	{
		return Math.Sqrt(this.x * this.x + this.y * this.y + this.z * this.z);
	}

	public override string ToString()
	{
		// Each component is rounded to four decimals and formatted through a pattern string from
		// StringResources.
		return string.Format(StringResources.ReadResourceString(-156589928), new object[]
		{
			Math.Round(this.x, 4),
			Math.Round(this.y, 4),
			Math.Round(this.z, 4)
		});
	}

	public DeviceOrientation GetDominantDirection()
	{
		// Ties go to the later axis: when |x| equals |y| the test moves on to y against z, so (1,
		// 1, 0) gives PositiveY, and a zero vector gives NegativeZ.
		if (Math.Abs(this.GetX()) > Math.Abs(this.GetY()))
		{
			if (Math.Abs(this.GetX()) > Math.Abs(this.GetZ()))
			{
				if (this.GetX() > 0.0)
				{
					return DeviceOrientation.PositiveX;
				}
				return DeviceOrientation.NegativeX;
			}
		}
		else if (Math.Abs(this.GetY()) > Math.Abs(this.GetZ()))
		{
			if (this.GetY() > 0.0)
			{
				return DeviceOrientation.PositiveY;
			}
			return DeviceOrientation.NegativeY;
		}
		if (this.GetZ() > 0.0)
		{
			return DeviceOrientation.PositiveZ;
		}
		return DeviceOrientation.NegativeZ;
	}

	private double x;

	private double y;

	private double z;
}
