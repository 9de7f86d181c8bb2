/*
 * Stores a start and end colour key as 24-bit RGB: masking with 16777215 drops the alpha byte, and
 * the starting -1 can never equal a masked key.
 */
using System.Drawing;

public sealed class ColorKeyRange
{
	public void SetColorKeys(Color color1, Color color2)
	{
		this.StartColorKey = (color1.ToArgb() & 16777215);
		this.EndColorKey = (color2.ToArgb() & 16777215);
	}

	public void SetColorKeys(int color1, int color2)
	{
		this.StartColorKey = (color1 & 16777215);
		this.EndColorKey = (color2 & 16777215);
	}

	internal int StartColorKey = -1;

	internal int EndColorKey = -1;
}
