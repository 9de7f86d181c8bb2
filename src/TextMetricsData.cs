using System.Runtime.InteropServices;

/// <summary>
/// The Win32 TEXTMETRIC (Unicode form, as Windows CE has it) that GetTextMetrics fills, field by
/// field in the order GDI writes them.
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
public struct TextMetricsData
{
	public int Height;

	public int Ascent;

	public int Descent;

	public int InternalLeading;

	public int ExternalLeading;

	public int AveCharWidth;

	public int MaxCharWidth;

	public int Weight;

	public int Overhang;

	public int DigitizedAspectX;

	public int DigitizedAspectY;

	public char FirstChar;

	public char LastChar;

	public char DefaultChar;

	public char BreakChar;

	public byte Italic;

	public byte Underlined;

	public byte StruckOut;

	public byte PitchAndFamily;

	public byte CharSet;
}
