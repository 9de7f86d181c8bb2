/*
 * Holds parallel arrays of gradient colours and float offsets, one slot each by default; the
 * setters keep the caller's arrays themselves, uncopied and unchecked, so later edits to them show
 * through.
 */
using System.Drawing;

public sealed class ColorStops
{
	public ColorStops()
	{
		this.offsets = new float[1];
		this.colors = new Color[1];
	}

	public ColorStops(int size)
	{
		this.offsets = new float[size];
		this.colors = new Color[size];
	}

	public Color[] GetColors()
	{
		return this.colors;
	}

	public void SetColors(Color[] colors)
	{
		this.colors = colors;
	}

	public float[] GetOffsets()
	{
		return this.offsets;
	}

	public void SetOffsets(float[] positions)
	{
		this.offsets = positions;
	}

	private float[] offsets;

	private Color[] colors;
}
