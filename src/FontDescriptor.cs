using System.Runtime.InteropServices;

/// <summary>
/// Sequential layout keeps the field order that native code relies on when it reads this class as a
/// font description block (LOGFONT, Unicode face name of 32 characters).
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
public sealed class FontDescriptor
{
	public int Height;

	public int Width;

	public int Escapement;

	public int Orientation;

	public int Weight;

	public byte Italic;

	public byte Underline;

	public byte StrikeOut;

	public byte CharSet;

	public byte OutPrecision;

	public byte ClipPrecision;

	public byte Quality;

	public byte PitchAndFamily;

	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
	public char[] FaceName;
}
