/// <summary>
/// How a stroke turns a corner; StrokeStyle turns it into OutlineBuilder's join code.
/// </summary>
public enum LineJoinStyle
{
	Miter,
	Bevel,
	Round
}
