/*
 * Wraps a NativeStrokeStyle that holds the fill, a 16.16 width and native cap and join codes.
 * Setters translate System.Drawing values into those codes and also keep the managed values, and
 * the getters return the kept values instead of reading the native object back. Wrap and Unwrap
 * pass the same native object in and out without copying it, so changes made through either side
 * are shared.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

public sealed class StrokeStyle
{
	public StrokeStyle(IRenderTarget texture) : this(texture, 1f)
	{
	}

	public StrokeStyle(Color color) : this(color, 1f)
	{
	}

	public StrokeStyle(IRenderTarget texture, float width)
	{
		// The width is stored as 16.16 and truncated: 1.5f becomes 98304.
		this.native = new NativeStrokeStyle(texture.GetBrush(), Fixed16.FloatToFixed(width), 1, 1);
	}

	public StrokeStyle(Color color, float width)
	{
		this.native = new NativeStrokeStyle(color.ToArgb(), Fixed16.FloatToFixed(width), 1, 1);
	}

	private StrokeStyle(NativeStrokeStyle wrapped)
	{
		this.native = wrapped;
	}

	public static StrokeStyle Wrap(NativeStrokeStyle wrapped)
	{
		return new StrokeStyle(wrapped);
	}

	public static NativeStrokeStyle Unwrap(StrokeStyle wrapped)
	{
		return wrapped.native;
	}

	public IRenderTarget GetBrush()
	{
		return null;
	}

	public void SetBrush(IRenderTarget texture)
	{
		this.native.Fill = texture.GetBrush();
	}

	public Color GetColor()
	{
		if (this.native.Fill is SolidColorSource)
		{
			// Only a solid fill has a colour; any other fill reports ARGB 0.
			return Color.FromArgb(((SolidColorSource)this.native.Fill).ArgbValue);
		}
		return Color.FromArgb(0);
	}

	public void SetColor(Color color)
	{
		// With a fill that is not solid, the colour is silently ignored.
		if (this.native.Fill is SolidColorSource)
		{
			((SolidColorSource)this.native.Fill).ArgbValue = color.ToArgb();
		}
	}

	public LineCap GetStartCap()
	{
		return this.startCap;
	}

	public void SetStartCap(LineCap startCap)
	{
		this.startCap = startCap;
		// Native cap codes: Flat 1, Square 2, Round 3, Triangle 4; any other LineCap is kept in
		// the field but leaves the native cap unchanged.
		if (startCap != LineCap.Flat)
		{
			if (startCap == LineCap.Square)
			{
				this.native.StartCap = 2;
				return;
			}
			if (startCap != LineCap.Round)
			{
				if (startCap != LineCap.Triangle)
				{
					return;
				}
				this.native.StartCap = 4;
			}
			else
			{
				this.native.StartCap = 3;
			}
		}
		else
		{
			this.native.StartCap = 1;
		}
	}

	public LineCap GetEndCap()
	{
		return this.endCap;
	}

	public void SetEndCap(LineCap endCap)
	{
		this.endCap = endCap;
		// Uses the same mapping as SetStartCap, applied to the native end cap.
		if (endCap != LineCap.Flat)
		{
			if (endCap == LineCap.Square)
			{
				this.native.EndCap = 2;
				return;
			}
			if (endCap != LineCap.Round)
			{
				if (endCap != LineCap.Triangle)
				{
					return;
				}
				this.native.EndCap = 4;
			}
			else
			{
				this.native.EndCap = 3;
			}
		}
		else
		{
			this.native.EndCap = 1;
		}
	}

	public LineJoin GetJoinStyle()
	{
		return this.joinStyle;
	}

	public void SetJoinStyle(LineJoin joinStyle)
	{
		this.joinStyle = joinStyle;
		// Native join codes: Miter 1, Bevel 2, Round 3; any other LineJoin changes only the
		// managed field.
		if (joinStyle != LineJoin.Miter)
		{
			if (joinStyle != LineJoin.Round)
			{
				if (joinStyle != LineJoin.Bevel)
				{
					return;
				}
				this.native.LineJoin = 2;
				return;
			}
			else
			{
				this.native.LineJoin = 3;
			}
		}
		else
		{
			this.native.LineJoin = 1;
		}
	}

	public FillKind GetFillKind()
	{
		if (this.GetBrush() is PatternFill)
		{
			return FillKind.Pattern;
		}
		return FillKind.Solid;
	}

	public AffineMatrix GetTransform()
	{
		// The transform is read from and written to the fill, not the stroke itself.
		return this.native.Fill.GetTransform();
	}

	public void SetTransform(AffineMatrix transform)
	{
		this.native.Fill.SetTransform(transform);
	}

	public float GetWidth()
	{
		return Fixed16.FixedToFloat(this.native.Width);
	}

	public void SetWidth(float width)
	{
		this.native.Width = Fixed16.FloatToFixed(width);
	}

	public void SetCaps(LineCap startCap, LineCap endCap)
	{
		this.SetStartCap(startCap);
		this.SetEndCap(endCap);
	}

	private NativeStrokeStyle native;

	private LineCap startCap;

	private LineCap endCap;

	private LineJoin joinStyle;
}
