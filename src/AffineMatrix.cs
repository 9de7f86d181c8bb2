/// <summary>
/// Holds a 2D affine transform in 16.16 fixed point, where 65536 is 1.0: M11 and M12 are the
/// diagonal terms, M21 and M22 the cross terms, and two offsets follow. As Multiply reads it, a
/// point maps as x' = M11·x + M22·y + OffsetX and y' = M21·x + M12·y + OffsetY. Rotate, Shear,
/// ScaleBy, Translate, Multiply and Invert change this instance in place and return it, so calls
/// chain and each composes after the transform already held. The default constructor leaves the
/// cross terms and offsets at zero, which is the identity.
/// </summary>
public sealed class AffineMatrix
{
	public AffineMatrix()
	{
		this.M11 = (this.M12 = 65536);
	}

	public AffineMatrix(int v00, int v11, int v01, int v10, int offsetx, int offsety)
	{
		this.SetValues(v00, v11, v01, v10, offsetx, offsety);
	}

	public AffineMatrix(AffineMatrix transform)
	{
		this.SetValues(transform.M11, transform.M12, transform.M21, transform.M22, transform.OffsetX, transform.OffsetY);
	}

	public void SetIdentity()
	{
		this.SetValues(65536, 65536, 0, 0, 0, 0);
	}

	public static AffineMatrix Identity()
	{
		return new AffineMatrix(65536, 65536, 0, 0, 0, 0);
	}

	public bool IsIdentity()
	{
		return this.M11 == 65536 && this.M12 == 65536 && this.M21 == 0 && this.M22 == 0 && this.OffsetX == 0 && this.OffsetY == 0;
	}

	public bool IsInvertible()
	{
		return this.GetDeterminant() != 0;
	}

	public override int GetHashCode()
	{
		// Built from the same six terms that Equals compares, so equal matrices hash alike.
		return this.M11 ^ this.M12 << 5 ^ this.M21 << 10 ^ this.M22 << 15 ^ this.OffsetX << 20 ^ this.OffsetY << 25;
	}

	public void SetValues(int v00, int v11, int v01, int v10, int offsetx, int offsety)
	{
		this.M11 = v00;
		this.M12 = v11;
		this.M21 = v01;
		this.M22 = v10;
		this.OffsetX = offsetx;
		this.OffsetY = offsety;
	}

	public AffineMatrix Rotate(int radians)
	{
		int sin = MathUtil.Sin(radians);
		int cos = MathUtil.Cos(radians);
		// With M11 = M12 = cos, M21 = sin and M22 = -sin, a point maps as x' = cos·x − sin·y and
		// y' = sin·x + cos·y, applied after the current transform.
		return this.Multiply(new AffineMatrix(cos, cos, sin, -sin, 0, 0));
	}

	/// <summary>
	/// Post-multiplies a shear: x goes into M21 and y into M22; the offsets are not touched.
	/// SkewWith builds its skew with it.
	/// </summary>
	public AffineMatrix Shear(int x, int y)
	{
		return this.Multiply(new AffineMatrix(65536, 65536, x, y, 0, 0));
	}

	public AffineMatrix Translate(int x, int y)
	{
		// Adding straight to the offsets is the same as multiplying by a pure translation, so the
		// shift happens after the existing transform, in output units.
		this.OffsetX += x;
		this.OffsetY += y;
		return this;
	}

	public AffineMatrix ScaleBy(int x, int y)
	{
		// Each output row is scaled as a whole: M11, M22 and OffsetX feed x', so they take x,
		// while M21, M12 and OffsetY feed y', so they take y. Example: the identity scaled by
		// (131072, 65536) doubles x only.
		this.SetValues(MathUtil.Multiply(x, this.M11), MathUtil.Multiply(y, this.M12), MathUtil.Multiply(y, this.M21), MathUtil.Multiply(x, this.M22), MathUtil.Multiply(x, this.OffsetX), MathUtil.Multiply(y, this.OffsetY));
		return this;
	}

	public AffineMatrix Multiply(AffineMatrix other)
	{
		// All six new terms are computed from the old values before SetValues stores any of them,
		// so no sum sees a half-updated matrix. The sums compose this transform first and other
		// second; other's offsets are added unscaled.
		this.SetValues(MathUtil.Multiply(other.M11, this.M11) + MathUtil.Multiply(other.M22, this.M21), MathUtil.Multiply(other.M21, this.M22) + MathUtil.Multiply(other.M12, this.M12), MathUtil.Multiply(other.M21, this.M11) + MathUtil.Multiply(other.M12, this.M21), MathUtil.Multiply(other.M11, this.M22) + MathUtil.Multiply(other.M22, this.M12), MathUtil.Multiply(other.M11, this.OffsetX) + MathUtil.Multiply(other.M22, this.OffsetY) + other.OffsetX, MathUtil.Multiply(other.M21, this.OffsetX) + MathUtil.Multiply(other.M12, this.OffsetY) + other.OffsetY);
		return this;
	}

	public override bool Equals(object other)
	{
		AffineMatrix matrix = other as AffineMatrix;
		// All six fields must match exactly; null or an object of another type gives false.
		return matrix != null && matrix.M21 == this.M21 && matrix.M22 == this.M22 && matrix.M11 == this.M11 && matrix.M12 == this.M12 && matrix.OffsetX == this.OffsetX && matrix.OffsetY == this.OffsetY;
	}

	public int GetDeterminant()
	{
		// Determinant of the 2×2 part in fixed point; zero means Invert has no inverse to build.
		return MathUtil.Multiply(this.M11, this.M12) - MathUtil.Multiply(this.M21, this.M22);
	}

	public AffineMatrix Invert()
	{
		int determinant = this.GetDeterminant();
		// A singular matrix is not reported as an error: it becomes the identity and is returned
		// as such.
		if (determinant == 0)
		{
			this.SetIdentity();
		}
		else
		{
			// Closed-form 2×2 inverse: the diagonal terms swap and the cross terms flip sign, each
			// divided by the determinant. Example: a uniform scale of 2 (131072 on the diagonal)
			// has determinant 262144 and inverts to 32768, that is 0.5.
			int v00_ = MathUtil.Divide(this.M12, determinant);
			int v11_ = MathUtil.Divide(this.M11, determinant);
			int v01_ = -MathUtil.Divide(this.M21, determinant);
			int v10_ = -MathUtil.Divide(this.M22, determinant);
			// The new offsets are the old offsets pushed back through the inverted 2×2 part and
			// negated, so applying the result after the original returns each point to where it
			// started.
			int offsetx_ = MathUtil.Divide(MathUtil.Multiply(this.OffsetY, this.M22) - MathUtil.Multiply(this.OffsetX, this.M12), determinant);
			int offsety_ = -MathUtil.Divide(MathUtil.Multiply(this.OffsetY, this.M11) - MathUtil.Multiply(this.OffsetX, this.M21), determinant);
			this.SetValues(v00_, v11_, v01_, v10_, offsetx_, offsety_);
		}
		return this;
	}

	public override string ToString()
	{
		// Each of the six values is printed as a decimal through Fixed16.ToString; the text
		// between them comes from StringResources by token.
		return string.Concat(new object[]
		{
			StringResources.ReadResourceString(-156589712),
			new Fixed16(this.M11),
			StringResources.ReadResourceString(-156589741),
			new Fixed16(this.M12),
			StringResources.ReadResourceString(-156589741),
			new Fixed16(this.M21),
			StringResources.ReadResourceString(-156589741),
			new Fixed16(this.M22),
			StringResources.ReadResourceString(-156589741),
			new Fixed16(this.OffsetX),
			StringResources.ReadResourceString(-156589741),
			new Fixed16(this.OffsetY),
			StringResources.ReadResourceString(-156589733)
		});
	}

	public int M11;

	public int M12;

	public int M21;

	public int M22;

	public int OffsetX;

	public int OffsetY;
}
