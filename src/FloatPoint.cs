/*
 * Mutable pair of Single coordinates with value equality, which can be offset by a
 * System.Drawing.Size through + and -.
 */
using System;
using System.Drawing;

public struct FloatPoint
{
    private Single fX;
    private Single fY;
    public static readonly FloatPoint Empty = new FloatPoint();

    public FloatPoint(Single x, Single y)
    {
        this.fX = x;
        this.fY = y;
    }
    public static FloatPoint operator +(FloatPoint p, System.Drawing.Size sz)
    {
        return new FloatPoint(p.X() + sz.Width, p.Y() + sz.Height);
    }
    public static bool operator ==(FloatPoint left, FloatPoint right)
    {
        // Compares with exact float equality, so a NaN coordinate makes a point unequal even to
        // itself.
        return left.X() == right.X() && left.Y() == right.Y();
    }
    public static bool operator !=(FloatPoint left, FloatPoint right)
    {
        return left.X() != right.X() || left.Y() != right.Y();
    }
    public static FloatPoint operator -(FloatPoint p, System.Drawing.Size sz)
    {
        return new FloatPoint(p.X() - sz.Width, p.Y() - sz.Height);
    }
    public bool IsEmpty()
    {
        // A point at (0, 0), Empty included, counts as empty.
        return this.fX == 0.0 && this.fY == 0.0;
    }
    public Single X()
    {
        return this.fX;
    }
    public void X(Single value)
    {
        this.fX = value;
    }
    public Single Y()
    {
        return this.fY;
    }
    public void Y(Single value)
    {
        this.fY = value;
    }
    public override bool Equals(object obj)
    {
        if (!(obj is FloatPoint)) return false;
        return this == (FloatPoint)obj;
    }
    public override int GetHashCode()
    {
        // Truncates each coordinate to Int32 and XORs them, so (1.2, 3.9) hashes as 1 ^ 3 = 2;
        // points equal under == always get the same hash.
        return (Int32)this.fX ^ (Int32)this.fY;
    }
    public override string ToString()
    {
        return String.Format("{{X={0}, Y={1}}}", this.fX, this.fY);
    }
}
