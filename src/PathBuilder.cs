/// <summary>
/// Tracks the start and current point of a path and flattens quadratic and cubic curves into 24
/// straight segments passed to LineTo, so subclasses only need to handle lines.
/// </summary>
public class PathBuilder : PathVisitor
{
    protected bool pathOpen;

    protected IntPoint startPoint = new IntPoint();

    protected IntPoint currentPoint = new IntPoint();

    public PathBuilder()
    {
    }

    public virtual IntPoint GetCurrentPoint()
    {
        return currentPoint;
    }

    public virtual IntPoint GetStartPoint()
    {
        return startPoint;
    }

    public virtual void Reset()
    {
        pathOpen = false;
    }

    public virtual void Finish()
    {
    }

    /// <summary>
    /// Both points move to d, so a later ClosePath draws back to the most recent BeginAt.
    /// </summary>
    public virtual void BeginAt(IntPoint d)
    {
        if (!pathOpen)
        {
            pathOpen = true;
        }

        startPoint.Assign(d);
        currentPoint.Assign(d);
    }

    public virtual void LineTo(IntPoint d)
    {
        currentPoint.Assign(d);
    }

    public virtual void QuadraticCurveTo(IntPoint d, IntPoint originStart)
    {
        IntPoint normal = new IntPoint(currentPoint);
        // Second difference of the control polygon divided by 24 squared (576), so stepping 24
        // times by forward differences walks the curve at t = k/24.
        IntPoint origins = new IntPoint((currentPoint.X - d.X * 2 + originStart.X) / 576, (currentPoint.Y - d.Y * 2 + originStart.Y) / 576);
        IntPoint halfNormal = new IntPoint(origins.X * 2, origins.Y * 2);
        IntPoint accelerationStep = new IntPoint(origins.X + (d.X - currentPoint.X) * 2 / 24, origins.Y + (d.Y - currentPoint.Y) * 2 / 24);

        // 23 interpolated points plus the final LineTo give 24 segments; the last one ends exactly
        // on the endpoint and absorbs integer rounding drift.
        for (int i = 0; i < 23; i++)
        {
            normal.Add(accelerationStep);
            accelerationStep.Add(halfNormal);
            LineTo(normal);
        }

        LineTo(originStart);
    }

    public virtual void CubicCurveTo(IntPoint d, IntPoint originStart, IntPoint originEnd)
    {
        // origins holds the second difference and halfNormal the third difference of the four
        // control points; 576 and 13824 are 24 squared and 24 cubed.
        IntPoint origins = new IntPoint(currentPoint.X - d.X * 2 + originStart.X, currentPoint.Y - d.Y * 2 + originStart.Y);
        IntPoint halfNormal = new IntPoint((d.X - originStart.X) * 3 - currentPoint.X + originEnd.X, (d.Y - originStart.Y) * 3 - currentPoint.Y + originEnd.Y);
        IntPoint normal = new IntPoint(currentPoint);
        IntPoint accelerationStep = new IntPoint((d.X - currentPoint.X) * 3 / 24 + origins.X * 3 / 576 + halfNormal.X / 13824, (d.Y - currentPoint.Y) * 3 / 24 + origins.Y * 3 / 576 + halfNormal.Y / 13824);
        IntPoint step2 = new IntPoint(origins.X * 6 / 576 + halfNormal.X * 6 / 13824, origins.Y * 6 / 576 + halfNormal.Y * 6 / 13824);
        IntPoint step3 = new IntPoint(halfNormal.X * 6 / 13824, halfNormal.Y * 6 / 13824);

        for (int i = 0; i < 23; i++)
        {
            normal.Add(accelerationStep);
            accelerationStep.Add(step2);
            step2.Add(step3);
            LineTo(normal);
        }

        LineTo(originEnd);
    }

    public virtual void ClosePath()
    {
        // Drawing back to the start point gives the edge list a closed outline, which the winding
        // count in PathRasterizer relies on.
        LineTo(startPoint);
        pathOpen = false;
    }
}
