/*
 * Wraps a 16.16 fixed-point int, where 65536 is 1.0, with static conversions and checks for the
 * sentinel values int.MinValue, int.MaxValue and int.MinValue + 1.
 */
using System;

public sealed class Fixed16
{
	public Fixed16(int value)
	{
		this.rawValue = value;
	}

	public Fixed16(Fixed16 other)
	{
		this.rawValue = other.rawValue;
	}

	public static bool IsUnset(int variable)
	{
		return variable == -2147483647;
	}

	public static bool IsSpecialValue(int variable)
	{
		return variable == int.MinValue || variable == int.MaxValue;
	}

	public static bool IsMinValue(int variable)
	{
		return variable == int.MinValue;
	}

	public static bool IsMaxValue(int variable)
	{
		return variable == int.MaxValue;
	}

	public static int FloatToFixed(float floatValue)
	{
		// The cast truncates toward zero; 0.5f gives 32768.
		return (int)(floatValue * 65536f);
	}

	public static float FixedToFloat(int fixed16x16)
	{
		return (float)fixed16x16 / 65536f;
	}

	public static int IntToFixed(int integer)
	{
		return integer << 16;
	}

	public static int FixedToInt(int fixed16x16)
	{
		// The arithmetic shift floors instead of truncating: -1.5 (-98304) gives -2.
		return fixed16x16 >> 16;
	}

	public static Fixed16 Parse(string value)
	{
		string text = value;
		bool flag = false;
		int num2;
		int num = num2 = 0;
		int num3 = text.IndexOf('E');
		if (num3 == -1)
		{
			num3 = text.IndexOf('e');
		}
		if (num3 != -1)
		{
			// The exponent is parsed as an int from after the first E or e, and the mantissa is
			// parsed without it.
			num = int.Parse(text.Substring(num3 + 1));
			if (num < 0)
			{
				flag = true;
				num = -num;
			}
			text = text.Substring(0, num3);
		}
		int num4 = text.IndexOf('.');
		int num5;
		if (num4 == -1)
		{
			num5 = int.Parse(text);
			num5 <<= 16;
		}
		else
		{
			// The sign is recorded apart because int.Parse of "-0" returns 0, which would lose the
			// sign of values such as -0.5.
			bool negative = text.TrimStart().StartsWith("-");
			num5 = int.Parse(text.Substring(0, num4)) << 16;
			text = text.Substring(num4 + 1);
			// Appending the resource string and keeping the first four characters uses at most
			// four fractional digits. Example: "1.2500" gives 65536 + (2500 << 16) / 10000 = 65536
			// + 16384 = 81920, that is 1.25.
			text = text + StringResources.ReadResourceString(-156589907);
			text = text.Substring(0, 4);
			int num6 = int.Parse(text);
			num6 = (num6 << 16) / 10000;
			if (num5 < 0 || negative)
			{
				num5 -= num6;
			}
			else
			{
				num5 += num6;
			}
		}
		// The exponent scales the raw 16.16 value by ten per step, and integer division drops low
		// bits for negative exponents.
		for (int i = 0; i < num; i++)
		{
			if (flag)
			{
				num5 /= 10;
			}
			else
			{
				num5 *= 10;
			}
		}
		return new Fixed16(num5);
	}

	public override string ToString()
	{
		float num = (float)this.rawValue;
		num /= 65536f;
		return Convert.ToString(num);
	}

	public int rawValue;
}
