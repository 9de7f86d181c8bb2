/*
 * Signed fixed-point number kept in an Int64 with 24 fraction bits, so 1.0 is stored as 1 << 24 =
 * 16777216. ToString writes the exact decimal form of the stored bits, and Parse reads decimal
 * text with an optional exponent. Int64.MinValue and MaxValue act as sentinels, and MinValue + 1
 * as the no-value mark.
 */
using System;

public sealed class FixedPoint
{
    public Int64 Value;

    public FixedPoint(Int64 value) { this.Value = value; }
    public FixedPoint(FixedPoint value) { this.Value = value.Value; }

    public static Boolean IsNoValue(Int64 value)
    {
        return value == Int64.MinValue + 1;
    }
    public static Boolean IsSentinel(Int64 value)
    {
        return value == Int64.MinValue || value == Int64.MaxValue;
    }
    public static Boolean IsMinValue(Int64 value)
    {
        return value == Int64.MinValue;
    }
    public static Boolean IsMaxValue(Int64 value)
    {
        return value == Int64.MaxValue;
    }
    public override String ToString()
    {
        String S = String.Empty;

        Int64 absValue = Value;
        if (absValue < 0)
        {
            S = S + "-";
            absValue = -absValue;
        }

        // The upper 40 bits hold the integer part and the low 24 bits the fraction; for 25165824,
        // i is 1 and d is 8388608.
        Int64 i = absValue >> 24;
        Int64 d = absValue & 0xFFFFFFL;
        S = S + Convert.ToString(i);
        if (d != 0)
        {
            S = S + ".";
        }
        while (d != 0)
        {
            // Multiplying the 24-bit fraction by 10 pushes the next decimal digit above bit 24.
            // For example, 8388608 * 10 = 83886080, whose top part is 5 with nothing left, giving
            // "1.5". A binary fraction always ends, so the loop stops after at most 24 digits.
            d *= 10;
            S = S + Convert.ToString(d >> 24);
            d = d & 0xFFFFFFL;
        }
        return S;
    }
    public static FixedPoint Parse(String S)
    {
        Int64 v;
        Boolean negative = false;
        Int32 multi = 0;
        Int32 E = S.IndexOf('E');
        if (E == -1)
        {
            E = S.IndexOf('e');
        }
        if (E != -1)
        {
            multi = Int32.Parse(S.Substring(E + 1));
            if (multi < 0)
            {
                negative = true;
                multi = -multi;
            }
            S = S.Substring(0, E);
        }
        Int32 D = S.IndexOf('.');
        Int64 Z = 0;
        if (D == -1)
        {
            v = Int64.Parse(S);
            v <<= 24;
        }
        else
        {
            Boolean negativeText = S.TrimStart().StartsWith("-");
            v = Int64.Parse(S.Substring(0, D)) << 24;
            S = S.Substring(D + 1);
            // Padding and cutting fix the fraction at exactly eight digits, so ".5" reads as
            // 50000000 and digits past the eighth are dropped. Then (50000000 << 24) / 100000000 =
            // 8388608, which is 0.5.
            S = S + "00000000";
            S = S.Substring(0, 8);
            Z = Int64.Parse(S);
            Z = (Z << 24) / 100000000;
            // A negative number has the fraction subtracted, so "-1.5" gives -(1.5). The sign is
            // checked on the text, because "-0.5" has an integer part of 0.
            if (v < 0 || negativeText)
            {
                v -= Z;
            }
            else
            {
                v += Z;
            }
        }
        // The exponent scales by whole powers of ten; a negative one divides and truncates at each
        // step, so "15E-1" gives (15 << 24) / 10.
        for (Int32 i = 0; i < multi; ++i)
        {
            if (negative)
            {
                v /= 10;
            }
            else
            {
                v *= 10;
            }
        }
        return new FixedPoint(v);
    }

}
