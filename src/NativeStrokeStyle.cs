/// <summary>
/// What OutlineBuilder widens a path by and what the outline is filled with. Width is 16.16
/// fixed point; caps are 1 flat, 2 square, 3 round, 4 triangle; joins 1 miter, 2 bevel, 3 round.
/// </summary>
public sealed class NativeStrokeStyle
{
	public Brush Fill;
	public int Width;
	public int StartCap;
	public int EndCap;
	public int LineJoin;

	/// <summary>
	/// cap sets both the start and the end cap.
	/// </summary>
	public NativeStrokeStyle(Brush fill, int width, int cap, int lineJoin)
	{
		this.Fill = fill;
		this.Width = width;
		this.StartCap = cap;
		this.EndCap = cap;
		this.LineJoin = lineJoin;
	}

	public NativeStrokeStyle(int argb, int width, int cap, int lineJoin) : this(new SolidColorSource(argb), width, cap, lineJoin)
	{
	}
}
