/// <summary>
/// How an open stroke ends; StrokeStyle turns it into OutlineBuilder's cap code.
/// </summary>
public enum LineCap
{
	Flat,
	Square,
	Round,
	Triangle
}
