using System;
using System.Drawing;
using System.Drawing.Drawing2D;

/// <summary>
/// Wraps a 16.16 fixed-point affine matrix. Prepend puts the new operation before the existing one,
/// Append after it.
/// </summary>
public sealed class TransformMatrix
{
	internal AffineMatrix matrix;

	public TransformMatrix()
	{
		matrix = AffineMatrix.Identity();
	}

	/// <summary>
	/// Copies the given matrix so later changes to it are not shared; null gives identity.
	/// </summary>
	internal TransformMatrix(AffineMatrix matrix)
	{
		this.matrix = matrix == null ? AffineMatrix.Identity() : new AffineMatrix(matrix);
	}

	public TransformMatrix(float m00, float m10, float m01, float m11, float m20, float m21)
	{
		// Arguments are passed to AffineMatrix in the order m00, m11, m10, m01, offsets.
		matrix = new AffineMatrix(Fixed16.FloatToFixed(m00), Fixed16.FloatToFixed(m11), Fixed16.FloatToFixed(m10), Fixed16.FloatToFixed(m01), Fixed16.FloatToFixed(m20), Fixed16.FloatToFixed(m21));
	}

	public float[] ToElements()
	{
		if(matrix != null)
		{
			// Element order is M11, M21, M22, M12, OffsetX, OffsetY.
			float[] elements = new float[6];
			elements[0] = Fixed16.FixedToFloat(matrix.M11);
			elements[1] = Fixed16.FixedToFloat(matrix.M21);
			elements[2] = Fixed16.FixedToFloat(matrix.M22);
			elements[3] = Fixed16.FixedToFloat(matrix.M12);
			elements[4] = Fixed16.FixedToFloat(matrix.OffsetX);
			elements[5] = Fixed16.FixedToFloat(matrix.OffsetY);
			return elements;
		}
		return null;
	}

	/// <summary>
	/// Calculates the hash code for this Matrix.
	/// </summary>
	public override int GetHashCode() 
	{
		return matrix.GetHashCode();
	}

	public bool IsInvertible() 
	{
		return (matrix != null && matrix.IsInvertible());
	}

	public bool IsIdentity()
	{
		return (matrix != null && matrix.IsIdentity());
	}

	/// <summary> 
	/// Indicates the horizontal value to translate objects.
	/// </summary>
	public float GetOffsetX() 
	{
		return Fixed16.FixedToFloat(matrix.OffsetX);
	}

	/// <summary> 
	/// Indicates the vertical value to translate objects.
	/// </summary>
	public float GetOffsetY() 
	{
		return Fixed16.FixedToFloat(matrix.OffsetY);
	}

	/// <summary>
	/// Creates a clone of this Matrix.
	/// </summary>
	public TransformMatrix Clone() 
	{
		return new TransformMatrix(matrix);
	}

	/// <summary>
	/// Tests whether another Matrix is equal to this one.
	/// </summary>
	public override bool Equals(object o) 
	{
		TransformMatrix other = o as TransformMatrix;
		return other != null && other.matrix.Equals(matrix);
	}

	public void Invert() 
	{
		matrix.Invert();
	}

	/// <summary>
	/// Multiplies this matrix with <code>value</code>.
	/// </summary>
	/// <param name="value">the right hand side element in multiplication</param>
	public void Multiply(TransformMatrix value) 
	{
		MultiplyWith(value, MatrixOrder.Prepend);
	}

	/// <summary>
	/// Multiplies this matrix with <code>value</code>.
	/// </summary>
	/// <param name="value">the right hand side element in multiplication</param>
	/// <param name="order"> if <code>Prepend</code>, multiplies <code>value</code> with <code>this</code>, 
	///        else multiplies <code>this</code> with <code>value</code></param>
	public void MultiplyWith(TransformMatrix value, MatrixOrder order) 
	{
		if(order == MatrixOrder.Prepend)
		{
			// Copies value, multiplies the current matrix into the copy, then makes the copy
			// current, so value is left unchanged.
			AffineMatrix t = new AffineMatrix(value.matrix);
			t.Multiply(matrix);
			matrix = t;
		}
		else
		{
			matrix.Multiply(value.matrix);
		}
	}

	public void Reset()
	{
		matrix = AffineMatrix.Identity();
	}

	public void Rotate(float angle)
	{
		RotateWith(angle, MatrixOrder.Prepend);
	}

	public void RotateWith(float angle, MatrixOrder order)
	{
		if(order == MatrixOrder.Prepend)
		{
			AffineMatrix t = AffineMatrix.Identity();
			t.Rotate(MathUtil.ToAngle(Fixed16.FloatToFixed(angle)));
			t.Multiply(matrix);
			matrix = t;
		}
		else
		{
			matrix.Rotate(MathUtil.ToAngle(Fixed16.FloatToFixed(angle)));
		}
	}

	public void RotateAround(float angle, FloatPoint point)
	{
		RotateAroundWith(angle, point, MatrixOrder.Prepend);
	}

	public void RotateAroundWith(float angle, FloatPoint point, MatrixOrder order)
	{
		if(order == MatrixOrder.Prepend)
		{
			AffineMatrix t = AffineMatrix.Identity();
			// Moves the pivot to the origin, rotates, then moves back.
			t.Translate(Fixed16.FloatToFixed(-point.X()), Fixed16.FloatToFixed(-point.Y()));
			t.Rotate(MathUtil.ToAngle(Fixed16.FloatToFixed(angle)));
			t.Translate(Fixed16.FloatToFixed(point.X()), Fixed16.FloatToFixed(point.Y()));
			t.Multiply(matrix);
			matrix = t;
		}
		else
		{
			matrix.Translate(Fixed16.FloatToFixed(-point.X()), Fixed16.FloatToFixed(-point.Y()));
			matrix.Rotate(MathUtil.ToAngle(Fixed16.FloatToFixed(angle)));
			matrix.Translate(Fixed16.FloatToFixed(point.X()), Fixed16.FloatToFixed(point.Y()));
		}
	}

	/// <summary>
	/// Scales this matrix around <code>0, 0</code> with the given x, y factors.
	/// </summary>
	/// <param name="x">scale factor </param>
	/// <param name="y">scale factor </param>
	public void Scale(float x, float y) 
	{
		ScaleWith(x, y, MatrixOrder.Prepend);
	}

	/// <summary>
	/// Scales this matrix around <code>0, 0</code> with the given x, y factors.
	/// </summary>
	/// <param name="x">scale factor </param>
	/// <param name="y">scale factor </param>
	/// <param name="order"> if <code>Prepend</code>, multiplies the <code>x, y</code> scale
	///        with <code>this</code>, else multiplies <code>this</code> with the scale.
	/// </param>
	public void ScaleWith(float x, float y, MatrixOrder order) 
	{
		if(order == MatrixOrder.Prepend)
		{
			AffineMatrix scaleMatrix = AffineMatrix.Identity();
			scaleMatrix.ScaleBy(Fixed16.FloatToFixed(x), Fixed16.FloatToFixed(y));
			scaleMatrix.Multiply(matrix);
			matrix = scaleMatrix;
		}
		else
		{
			matrix.ScaleBy(Fixed16.FloatToFixed(x), Fixed16.FloatToFixed(y));
		}
	}

	public void Skew(float x, float y) 
	{
		SkewWith(x, y, MatrixOrder.Prepend);
	}

	public void SkewWith(float x, float y, MatrixOrder order) 
	{
		if(order == MatrixOrder.Prepend)
		{
			AffineMatrix skewMatrix = AffineMatrix.Identity();
			skewMatrix.Shear(Fixed16.FloatToFixed(x), Fixed16.FloatToFixed(y));
			skewMatrix.Multiply(matrix);
			matrix = skewMatrix;
		}
		else
		{
			matrix.Shear(Fixed16.FloatToFixed(x), Fixed16.FloatToFixed(y));
		}
	}

	public void TransformPoints(Point[] pts)
	{
		IntPoint[] copy = Converter.ToFixedPoints(pts);
		for (int i = 0; i < pts.Length; i++)
		{
			// Transform returns 'this'
			copy[i].Transform(matrix);
		}

		Point[] result = Converter.ToPoints(copy);

		for (int i = 0; i < pts.Length; i++)
		{
			pts[i].X = result[i].X;
			pts[i].Y = result[i].Y;
		}
	}

	public void TransformFloatPoints(FloatPoint[] pts)
	{
		IntPoint[] copy = Converter.ToIntPoints(pts);
		for (int i = 0; i < pts.Length; i++)
		{
			// Transform returns 'this'
			copy[i].Transform(matrix);
		}

		FloatPoint[] result = Converter.ToFloatPoints(copy);

		for (int i = 0; i < pts.Length; i++)
		{
			pts[i].X(result[i].X());
			pts[i].Y(result[i].Y());
		}
	}

	/// <summary>
	/// The translation is cleared while vectors are transformed so only the linear part applies,
	/// then restored.
	/// </summary>
	public void TransformVectors(Point[] pts)
	{
		int tX = matrix.OffsetX;
		int tY = matrix.OffsetY;
		matrix.OffsetX = 0;
		matrix.OffsetY = 0;

		TransformPoints(pts);

		matrix.OffsetX = tX;
		matrix.OffsetY = tY;
	}

	public void TransformFloatVectors(FloatPoint[] pts)
	{
		int tX = matrix.OffsetX;
		int tY = matrix.OffsetY;
		matrix.OffsetX = 0;
		matrix.OffsetY = 0;

		TransformFloatPoints(pts);

		matrix.OffsetX = tX;
		matrix.OffsetY = tY;
	}

	public void Translate(float x, float y) 
	{
		TranslateWith(x, y, MatrixOrder.Prepend);
	}

	public void TranslateWith(float x, float y, MatrixOrder order) 
	{
		if(order == MatrixOrder.Prepend)
		{
			AffineMatrix translateMatrix = AffineMatrix.Identity();
			translateMatrix.Translate(Fixed16.FloatToFixed(x), Fixed16.FloatToFixed(y));
			translateMatrix.Multiply(matrix);
			matrix = translateMatrix;
		}
		else
		{
			matrix.Translate(Fixed16.FloatToFixed(x), Fixed16.FloatToFixed(y));
		}
	}

	public void ApplyLinear(Point[] pts) 
	{
		TransformVectors(pts);
	}
}
