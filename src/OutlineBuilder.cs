/// <summary>
/// Turns a path into the filled outline of its stroke by appending closed figures to the target
/// PathGeometry. Each straight LineTo adds a quadrilateral built from two offset cross pieces, and
/// each corner adds a join figure. Each open subpath gets its start and end caps when the next
/// BeginAt or Finish arrives. During a curve, BeginCurve sets isInCurve, so LineTo calls made while
/// it is set only collect offset points, which EndCurve then closes into one polygon. currentPoint,
/// previousPoint and firstStart/firstEnd carry direction between calls, so BeginAt must come first
/// and Finish last.
/// </summary>
internal sealed class OutlineBuilder : PathBuilder
{
	private PathGeometry sourcePath;
	private int halfWidth;
	private int startCap;
	private int endCap;
	private int lineJoin;
	private bool isFirstSegment;
	private IntPoint previousPoint;
	/// <summary>
	/// The end cross piece of the latest curve piece, held back one LineTo before it is added to
	/// leftCurve and rightCurve.
	/// </summary>
	private Segment pendingSegment;
	private PathGeometry leftCurve;
	private PathGeometry rightCurve;
	private IntPoint curveStart;
	private bool isInCurve;
	private PathGeometry outline;
	private NativeStrokeStyle style;
	private IntPoint firstStart;
	private IntPoint firstEnd;
	/// <summary>
	/// Starts true, so AddCaps adds nothing before the first BeginAt.
	/// </summary>
	private bool isFinished = true;
	
	public OutlineBuilder(PathGeometry source, PathGeometry target, NativeStrokeStyle strokeStyle)
	{
		this.sourcePath = source;
		this.outline = target;
		this.style = strokeStyle;
		// The width is halved with integer division, so an odd width loses its remainder; all
		// offsets and caps use this value.
		this.halfWidth = strokeStyle.Width / 2;
		this.startCap = strokeStyle.StartCap;
		this.endCap = strokeStyle.EndCap;
		this.lineJoin = strokeStyle.LineJoin;
	}

	/// <summary>
	/// The start cap points back along the first segment (firstEnd to firstStart). The end cap
	/// points along the last segment (previousPoint to currentPoint). Nothing is added once ClosePath
	/// has set isFinished.
	/// </summary>
	private void AddCaps()
	{
		if(this.isFinished)
		{
			return;
		}
		if(this.firstStart != null && this.firstEnd != null)
		{
			this.AddCap(this.firstEnd, this.firstStart, this.startCap);
		}
		if(this.previousPoint != null)
		{
			this.AddCap(this.previousPoint, this.currentPoint, this.endCap);
		}
	}

	public override void Finish()
	{
		this.AddCaps();
	}

	public override void BeginAt(IntPoint point)
	{
		this.AddCaps();
		this.isFirstSegment = true;
		this.isFinished = false;
		this.firstStart = this.firstEnd = null;
		this.previousPoint = this.currentPoint = new IntPoint(point);
		base.BeginAt(point);
	}

	private void AddCap(IntPoint from, IntPoint to, int cap)
	{
		// Cap 1 adds nothing. A zero-length direction is skipped as well, because length would be
		// zero in the divisions below.
		if(cap == 1 || from.Equals(to))
		{
			return;
		}
		int dx = to.X - from.X;
		int dy = to.Y - from.Y;
		int length = IntPoint.Hypot(dx, dy);
		IntPoint[] shape;
		// Cap 4 uses only one point of RoundCapPoints, cap 3 all of them, and any other value the
		// square shape.
		if(cap == 4)
		{
			shape = new IntPoint[] { PathGeometry.RoundCapPoints[3] };
		}
		else
		{
			shape = cap == 3 ? PathGeometry.RoundCapPoints : PathGeometry.SquareCapPoints;
		}
		// dx and dy become the direction scaled to halfWidth, so the cap's size follows the stroke
		// width.
		dx = MathUtil.Multiply(this.halfWidth, MathUtil.Divide(dx, length));
		dy = MathUtil.Multiply(this.halfWidth, MathUtil.Divide(dy, length));
		AffineMatrix transform = new AffineMatrix(dx, dx, dy, -dy, to.X, to.Y);
		// The figure runs from (0, CapExtent) through the shape points to (0, -CapExtent), each
		// point mapped by a transform built from the scaled direction and moved to to, and is then
		// closed.
		this.outline.MoveTo(new IntPoint(0, PathGeometry.CapExtent).Transform(transform));
		for(int i = 0; i < shape.Length; i++)
		{
			this.outline.LineTo(new IntPoint(shape[i]).Transform(transform));
		}
		this.outline.LineTo(new IntPoint(0, -PathGeometry.CapExtent).Transform(transform));
		this.outline.CloseFigure();
	}

	private void OffsetSegment(IntPoint from, IntPoint to, Segment atStart, Segment atEnd)
	{
		Segment segment = new Segment(from, to);
		atStart.Assign(segment.Offset(this.halfWidth));
		int dx = to.X - from.X;
		int dy = to.Y - from.Y;
		// atEnd is atStart moved by the vector from→to, so LineTo can join the ends of the two
		// pieces into the segment's quadrilateral.
		atEnd.Set(atStart.Start.X + dx, atStart.Start.Y + dy, atStart.End.X + dx, atStart.End.Y + dy);
	}

	private void AddJoin(IntPoint previous, IntPoint corner, IntPoint next)
	{
		// No join is added at a path start, or where either neighbour equals the corner, since
		// that would leave no direction.
		if(previous == null || corner == null || next == null || next.Equals(corner) || previous.Equals(corner))
		{
			return;
		}
		IntPoint previousCorner = null;
		IntPoint nextCorner = null;
		Segment nextStart = new Segment();
		Segment nextEnd = new Segment();
		this.OffsetSegment(corner, next, nextStart, nextEnd);
		Segment previousStart = new Segment();
		Segment previousEnd = new Segment();
		this.OffsetSegment(previous, corner, previousStart, previousEnd);
		bool draw = false;
		IntPoint startCross = new IntPoint();
		IntPoint endCross = new IntPoint();
		// The lines through the Start ends of the two segments' cross pieces are intersected, then
		// the lines through their End ends; which side crosses decides where the join figure goes.
		bool startHit = Segment.Intersect(new Segment(nextStart.Start, nextEnd.Start), new Segment(previousStart.Start, previousEnd.Start), startCross);
		bool endHit = Segment.Intersect(new Segment(nextStart.End, nextEnd.End), new Segment(previousStart.End, previousEnd.End), endCross);
		// A figure is drawn only when exactly one side crosses and that crossing's X is not
		// -2147483647; when both cross, or neither does, no join is added.
		if(startHit && !endHit && startCross.X != -2147483647)
		{
			previousCorner = previousEnd.End;
			nextCorner = nextStart.End;
			draw = true;
		}
		else if(!startHit)
		{
			if(endHit && endCross.X != -2147483647)
			{
				previousCorner = previousEnd.Start;
				nextCorner = nextStart.Start;
				draw = true;
			}
		}
		if(draw)
		{
			// The figure runs from the crossing to the next segment's corner and then to the
			// previous segment's corner, or in the reverse order for an End-side hit, and then
			// closes.
			this.outline.MoveTo(startHit ? startCross : endCross);
			this.outline.LineTo(startHit ? nextCorner : previousCorner);
			// Join 1 adds the other crossing as an extra corner. Join 3 adds a cap of shape 3 at
			// the corner as well.
			if(this.lineJoin == 1)
			{
				this.outline.LineTo(startHit ? endCross : startCross);
			}
			this.outline.LineTo(startHit ? previousCorner : nextCorner);
			this.outline.CloseFigure();
			if(this.lineJoin == 3)
			{
				this.AddCap(endHit ? endCross : startCross, corner, 3);
			}
		}
	}

	private void BeginCurve(IntPoint control)
	{
		// The join at the curve's start uses the first control point as the outgoing direction.
		this.AddJoin(this.previousPoint, this.currentPoint, control);
		this.isInCurve = true;
		this.leftCurve = new PathGeometry();
		this.rightCurve = new PathGeometry();
		this.curveStart = new IntPoint(this.currentPoint);
	}

	private void EndCurve(IntPoint firstControl, IntPoint lastControl, IntPoint end)
	{
		this.isInCurve = false;
		if(this.isFirstSegment)
		{
			// A curve that opens a subpath sets the start cap's direction from its start toward
			// firstControl.
			this.firstStart = new IntPoint(this.curveStart);
			this.firstEnd = new IntPoint(firstControl);
			this.isFirstSegment = false;
		}
		Segment startSide = new Segment();
		Segment endSide = new Segment();
		// Only the cross piece at the curve's start and the one at its end are needed here; the
		// other halves go into throwaway Segments.
		this.OffsetSegment(this.curveStart, firstControl, startSide, new Segment());
		this.outline.MoveTo(startSide.Start);
		// The polygon goes out along leftCurve, across the end cross piece, back along rightCurve
		// in reverse, and across the start piece, so the whole curve becomes one closed figure.
		this.outline.Append(this.leftCurve);
		this.OffsetSegment(lastControl, end, new Segment(), endSide);
		this.outline.LineTo(endSide.Start);
		this.outline.LineTo(endSide.End);
		this.outline.EnsureCapacity(this.leftCurve.SegmentCount, this.leftCurve.PointCount);
		int index = this.rightCurve.PointCount - 1;
		for(int i = this.rightCurve.SegmentCount - 1; i >= 0; i--)
		{
			this.outline.LineTo(this.rightCurve.Points[index--]);
		}
		this.outline.LineTo(startSide.End);
		this.outline.CloseFigure();
		this.leftCurve = null;
		this.rightCurve = null;
		// pendingSegment is dropped rather than added, because the end cross piece from
		// lastControl to end stands in for the last piece.
		this.pendingSegment = null;
		// The next join measures the incoming direction from lastControl, which lies along the
		// curve's end tangent.
		this.previousPoint = new IntPoint(lastControl);
		this.isInCurve = false;
	}

	public override void QuadraticCurveTo(IntPoint control, IntPoint end)
	{
		this.BeginCurve(control);
		base.QuadraticCurveTo(control, end);
		// A quadratic has one control point, so it serves as both the start direction and the end
		// direction.
		this.EndCurve(control, control, end);
	}

	public override void CubicCurveTo(IntPoint control1, IntPoint control2, IntPoint end)
	{
		this.BeginCurve(control1);
		base.CubicCurveTo(control1, control2, end);
		this.EndCurve(control1, control2, end);
	}

	public override void ClosePath()
	{
		// Set before the closing LineTo, so the next BeginAt or Finish adds no caps to a closed
		// figure.
		this.isFinished = true;
		if(this.firstStart != null && this.firstEnd != null && this.previousPoint != null && this.currentPoint != null)
		{
			// Joins the closing edge to the first segment. If the path already stands at
			// firstStart, previousPoint gives the incoming direction; otherwise the closing edge
			// from currentPoint does.
			this.AddJoin(this.firstStart.Equals(this.currentPoint) ? this.previousPoint : this.currentPoint, this.firstStart, this.firstEnd);
		}
		// LineTo returns at once if the path is already at startPoint; otherwise it adds the
		// closing edge, with its own join at the last corner.
		this.LineTo(this.startPoint);
		this.pathOpen = false;
	}

	public override void LineTo(IntPoint point)
	{
		// A zero-length step is dropped, so no degenerate offset or join is built from it.
		if(point.Equals(this.currentPoint))
		{
			return;
		}
		Segment startSide = new Segment();
		Segment endSide = new Segment();
		this.OffsetSegment(this.currentPoint, point, startSide, endSide);
		if(this.isInCurve)
		{
			// Each piece's end cross piece is added one call later, so leftCurve and rightCurve
			// get one point per piece, except for the last piece.
			if(this.pendingSegment != null)
			{
				this.leftCurve.LineTo(this.pendingSegment.Start);
				this.rightCurve.LineTo(this.pendingSegment.End);
			}
			this.pendingSegment = new Segment(endSide);
		}
		else
		{
			if(this.isFirstSegment)
			{
				this.firstStart = new IntPoint(this.currentPoint);
				this.firstEnd = new IntPoint(point);
				this.isFirstSegment = false;
			}
			// The join at the current corner is added before the segment's quadrilateral, while
			// previousPoint still holds the point before that corner.
			this.AddJoin(this.previousPoint, this.currentPoint, point);
			this.outline.MoveTo(startSide.Start);
			this.outline.LineTo(endSide.Start);
			this.outline.LineTo(endSide.End);
			this.outline.LineTo(startSide.End);
			this.outline.LineTo(startSide.Start);
			this.outline.CloseFigure();
			this.previousPoint = new IntPoint(this.currentPoint);
		}
		// Comes last because everything above reads currentPoint as the start of this segment.
		base.LineTo(point);
	}
}
