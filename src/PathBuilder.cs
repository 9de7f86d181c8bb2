/// <summary>
/// Keeps the start and current pen points of a path and reduces every drawing call to LineTo.
/// Quadratic and cubic curves are flattened into 24 straight segments by forward differencing, and
/// ClosePath draws back to the start. Subclasses override LineTo to consume the segments. The base
/// LineTo only moves currentPoint, so an override has to call it to keep later segments starting in
/// the right place.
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
    /// Both points move to the given point, so a later ClosePath draws back to the most recent
    /// BeginAt.
    /// </summary>
    public virtual void BeginAt(IntPoint point)
    {
        if (!pathOpen)
        {
            pathOpen = true;
        }

        startPoint.Assign(point);
        currentPoint.Assign(point);
    }

    public virtual void LineTo(IntPoint point)
    {
        currentPoint.Assign(point);
    }

    public virtual void QuadraticCurveTo(IntPoint control, IntPoint end)
    {
        IntPoint normal = new IntPoint(currentPoint);
        // Forward differences at step 1/24: origins is (current - 2 × control + end) / 576, the t²
        // term for one step. halfNormal is the constant second difference and accelerationStep the
        // first difference.
        IntPoint origins = new IntPoint((currentPoint.X - control.X * 2 + end.X) / 576, (currentPoint.Y - control.Y * 2 + end.Y) / 576);
        IntPoint halfNormal = new IntPoint(origins.X * 2, origins.Y * 2);
        IntPoint accelerationStep = new IntPoint(origins.X + (control.X - currentPoint.X) * 2 / 24, origins.Y + (control.Y - currentPoint.Y) * 2 / 24);

        // 23 interior points plus LineTo(end) give 24 segments, and the last call lands exactly on
        // end despite truncation. Example in x: current 0, control 0 and end 576 give points 1, 4,
        // 9 ... 529, then 576.
        for (int i = 0; i < 23; i++)
        {
            normal.Add(accelerationStep);
            accelerationStep.Add(halfNormal);
            LineTo(normal);
        }

        LineTo(end);
    }

    public virtual void CubicCurveTo(IntPoint control1, IntPoint control2, IntPoint end)
    {
        IntPoint origins = new IntPoint(currentPoint.X - control1.X * 2 + control2.X, currentPoint.Y - control1.Y * 2 + control2.Y);
        IntPoint halfNormal = new IntPoint((control1.X - control2.X) * 3 - currentPoint.X + end.X, (control1.Y - control2.Y) * 3 - currentPoint.Y + end.Y);
        IntPoint normal = new IntPoint(currentPoint);
        // Same scheme for the cubic, with 13824 = 24³ scaling the t³ term: step2 is the second
        // difference and step3 the constant third difference.
        IntPoint accelerationStep = new IntPoint((control1.X - currentPoint.X) * 3 / 24 + origins.X * 3 / 576 + halfNormal.X / 13824, (control1.Y - currentPoint.Y) * 3 / 24 + origins.Y * 3 / 576 + halfNormal.Y / 13824);
        IntPoint step2 = new IntPoint(origins.X * 6 / 576 + halfNormal.X * 6 / 13824, origins.Y * 6 / 576 + halfNormal.Y * 6 / 13824);
        IntPoint step3 = new IntPoint(halfNormal.X * 6 / 13824, halfNormal.Y * 6 / 13824);

        for (int i = 0; i < 23; i++)
        {
            normal.Add(accelerationStep);
            accelerationStep.Add(step2);
            step2.Add(step3);
            LineTo(normal);
        }

        LineTo(end);
    }

    public virtual void ClosePath()
    {
        LineTo(startPoint);
        pathOpen = false;
    }
}
