/// <summary>
/// DrawText format flags (DT_*). None draws the text; CalcRect only measures it into the rectangle.
/// </summary>
[System.Flags]
public enum ModeFlags : uint
{
	None = 0,

	CalcRect = 0x400
}
