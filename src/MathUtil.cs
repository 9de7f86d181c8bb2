using System;

/// <summary>
/// Integer and 16.16 fixed-point arithmetic for the drawing engine. Angles are 16.16 radians;
/// ToAngle turns 16.16 degrees into one. Sin, Cos and Atan take and give 16.16 values.
/// </summary>
public static class MathUtil
{
	public static int Abs(int value)
	{
		return value < 0 ? -value : value;
	}

	public static int Min(int a, int b)
	{
		return a < b ? a : b;
	}

	public static int Max(int a, int b)
	{
		return a > b ? a : b;
	}

	/// <summary>
	/// 16.16 product, taken in 64 bits: Multiply(3 * 65536, 32768) is 1.5 * 65536.
	/// </summary>
	public static int Multiply(int a, int b)
	{
		return (int)((long)a * b >> 16);
	}

	/// <summary>
	/// 16.16 quotient: Divide(1, 4) and Divide(65536, 262144) are both 16384 (0.25).
	/// </summary>
	public static int Divide(int a, int b)
	{
		return (int)(((long)a << 16) / b);
	}

	/// <summary>
	/// 16.16 degrees to 16.16 radians; 2^32 * pi / 180 is 74961321.
	/// </summary>
	public static int ToAngle(int degrees)
	{
		return (int)((long)degrees * 74961321 >> 32);
	}

	public static int Sin(int angle)
	{
		return (int)Math.Round(Math.Sin(angle / 65536.0) * 65536.0);
	}

	public static int Cos(int angle)
	{
		return (int)Math.Round(Math.Cos(angle / 65536.0) * 65536.0);
	}

	public static int Atan(int value)
	{
		return (int)Math.Round(Math.Atan(value / 65536.0) * 65536.0);
	}
}
