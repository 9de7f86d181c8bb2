/*
 * Describes a two-colour gradient over a rectangle at an angle, and turns it into a GradientRamp
 * brush when asked. Every constructor path ends in SetGradient, which stores the rectangle and the
 * angle, writes two stops at offsets 0 and 1 into the shared ColorStops, and drops any brush
 * already built. GetBrush builds the ramp from that state once and caches it. The transform
 * helpers create an identity TransformMatrix on first use and compose into it, prepending by
 * default.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

public class GradientFill : IRenderTarget
{
	private System.Drawing.RectangleF rectangle;

	private float angle;

	private bool scaled;

	/// <summary>
	/// Cached by GetBrush and cleared only by SetGradient, so blend or transform changes made later
	/// do not reach a brush that is already built.
	/// </summary>
	private GradientRamp nativeBrush;

	private WrapMode fillStyle;

	/// <summary>
	/// Created lazily by GetBlend and shared by SetGradient and GetBrush.
	/// </summary>
	private ColorStops colorBlend;

	private Color[] colors;

	private TransformMatrix transform;

	private Blend border;

	public GradientFill(Point point1, Point point2, Color color1, Color color2) : this(new FloatPoint(point1.X, point1.Y), new FloatPoint(point2.X, point2.Y), color1, color2)
	{
	}

	public GradientFill(FloatPoint point1, FloatPoint point2, Color color1, Color color2)
	{
		// The rectangle is the box spanned by the two points in any order, and the angle points from
		// the first to the second: a second point left of the first gives 180 degrees, one straight
		// above it -90, and two equal points give 0.
		float width = System.Math.Abs(point2.X() - point1.X());
		float height = System.Math.Abs(point2.Y() - point1.Y());
		this.SetGradient(new RectangleF(System.Math.Min(point1.X(), point2.X()), System.Math.Min(point1.Y(), point2.Y()), width, height), color1, color2, (float)(180.0 * System.Math.Atan2(point2.Y() - point1.Y(), point2.X() - point1.X()) / System.Math.PI));
	}

	/// <summary>
	/// Without an angle the rectangle form uses 0, the same angle the two-point form gives when the
	/// second point lies to the right of the first.
	/// </summary>
	public GradientFill(Rectangle rect, Color color1, Color color2) : this(rect, color1, color2, 0f)
	{
	}

	public GradientFill(Rectangle rect, Color color1, Color color2, float angle)
	{
		this.SetGradient(new RectangleF(rect.X, rect.Y, rect.Width, rect.Height), color1, color2, angle);
	}

	public GradientFill(RectangleF rect, Color color1, Color color2) : this(rect, color1, color2, 0f)
	{
	}

	public GradientFill(RectangleF rect, Color color1, Color color2, float angle)
	{
		this.SetGradient(rect, color1, color2, angle);
	}

	/// <summary>
	/// Gradient type handed to GradientRamp: 1 is linear, anything else radial. This class always
	/// asks for linear, and subclasses may override it.
	/// </summary>
	protected virtual int GetGradientType()
	{
		return 1;
	}

	/// <summary>
	/// The rectangle is passed as left, top, right and bottom, and the angle goes through a
	/// fixed-point conversion before the ramp is created. One stop is added per colour, using the
	/// offset at the same index, so the offsets array must be at least as long as the colours. The
	/// lookup table is built after all the stops and before the transform is set.
	/// </summary>
	public Brush GetBrush()
	{
		if (this.nativeBrush == null)
		{
			RectangleValues bounds = Converter.ToRectangleValues(this.rectangle);
			this.nativeBrush = new GradientRamp(bounds.GetX(), bounds.GetY(), bounds.GetX() + bounds.GetWidth(), bounds.GetY() + bounds.GetHeight(), MathUtil.ToAngle(Fixed16.FloatToFixed(this.angle)), this.GetGradientType());
			float[] positions = this.GetBlend().GetOffsets();
			Color[] stopColors = this.GetBlend().GetColors();
			for (int i = 0; i < stopColors.Length; i++)
			{
				this.nativeBrush.AddStop(Fixed16.FloatToFixed(positions[i]), stopColors[i].ToArgb());
			}
			this.nativeBrush.BuildLookupTable();
			if (this.transform != null)
			{
				this.nativeBrush.SetTransform(this.transform.matrix);
			}
		}
		return this.nativeBrush;
	}

	/// <summary>
	/// Offsets and colours go into the same ColorStops object and replace any blend set earlier.
	/// Clearing nativeBrush makes the next GetBrush rebuild the brush from the new values.
	/// </summary>
	public void SetGradient(RectangleF rect, Color color1, Color color2, float angle)
	{
		this.rectangle = rect;
		ColorStops offsetStops = this.GetBlend();
		float[] offsets = new float[2];
		offsets[1] = 1f;
		offsetStops.SetOffsets(offsets);
		ColorStops colorStops = this.GetBlend();
		Color[] stopColors = new Color[2];
		stopColors[0] = color1;
		stopColors[1] = color2;
		colorStops.SetColors(stopColors);
		this.angle = angle;
		this.nativeBrush = null;
	}

	public WrapMode GetStyle()
	{
		return this.fillStyle;
	}

	public void SetStyle(WrapMode style)
	{
		this.fillStyle = style;
	}

	public bool IsScaled()
	{
		return this.scaled;
	}

	public void SetScaled(bool value)
	{
		this.scaled = value;
	}

	/// <summary>
	/// Never returns null: a null stored by SetBlend is replaced with a fresh, empty ColorStops on
	/// the next call.
	/// </summary>
	public ColorStops GetBlend()
	{
		if (this.colorBlend == null)
		{
			this.colorBlend = new ColorStops();
		}
		return this.colorBlend;
	}

	public void SetBlend(ColorStops value)
	{
		this.colorBlend = value;
	}

	public Color[] GetColors()
	{
		return this.colors;
	}

	public void SetColors(Color[] values)
	{
		this.colors = values;
	}

	public RectangleF GetBounds()
	{
		return this.rectangle;
	}

	public TransformMatrix GetTransform()
	{
		return this.transform;
	}

	public void SetTransform(TransformMatrix value)
	{
		this.transform = value;
	}

	public Blend GetBorder()
	{
		return this.border;
	}

	public void SetBorder(Blend value)
	{
		this.border = value;
	}

	public void ApplyMatrix(TransformMatrix value)
	{
		this.ApplyMatrixWith(value, MatrixOrder.Prepend);
	}

	/// <summary>
	/// A null value becomes a new TransformMatrix, which is the identity, so the call then only
	/// ensures that a transform exists. With Prepend, value is placed before the current transform.
	/// </summary>
	public void ApplyMatrixWith(TransformMatrix value, MatrixOrder order)
	{
		if (value == null)
		{
			value = new TransformMatrix();
		}
		if (this.transform == null)
		{
			this.transform = new TransformMatrix();
		}
		this.transform.MultiplyWith(value, order);
	}

	/// <summary>
	/// Creates the transform if needed and sets it to the identity rather than removing it, so
	/// GetTransform returns non-null afterwards.
	/// </summary>
	public void ResetTransform()
	{
		if (this.transform == null)
		{
			this.transform = new TransformMatrix();
		}
		this.transform.Reset();
	}

	/// <summary>
	/// The rotation is prepended to the existing transform, matching the default order of the other
	/// helpers.
	/// </summary>
	public void Rotate(float angle)
	{
		if (this.transform == null)
		{
			this.transform = new TransformMatrix();
		}
		this.transform.RotateWith(angle, MatrixOrder.Prepend);
	}

	public void RotateWith(float angle, MatrixOrder order)
	{
		if (this.transform == null)
		{
			this.transform = new TransformMatrix();
		}
		this.transform.RotateWith(angle, order);
	}

	public void Scale(float x, float y)
	{
		this.ScaleWith(x, y, MatrixOrder.Prepend);
	}

	public void ScaleWith(float x, float y, MatrixOrder order)
	{
		if (this.transform == null)
		{
			this.transform = new TransformMatrix();
		}
		this.transform.ScaleWith(x, y, order);
	}

	public void TranslateX(float value1)
	{
		this.TranslateTo(value1, 1f);
	}

	public void TranslateTo(float value1, float value2)
	{
	}

	public void ShearX(float value1)
	{
		this.ShearTo(value1, 1f);
	}

	public void ShearTo(float value1, float value2)
	{
	}

	public void TranslateBy(float x, float y)
	{
		this.TranslateWith(x, y, MatrixOrder.Prepend);
	}

	/// <summary>
	/// TranslateBy calls this with Prepend; the offset goes through TransformMatrix.TranslateWith
	/// in the order given.
	/// </summary>
	public void TranslateWith(float x, float y, MatrixOrder order)
	{
		if (this.transform == null)
		{
			this.transform = new TransformMatrix();
		}
		this.transform.TranslateWith(x, y, order);
	}
}
