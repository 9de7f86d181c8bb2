using System;

/// <summary>
/// Figures in 16.16 fixed point, as the rasterizer takes them. Each segment is a move, a line, a
/// cubic Bezier or a close; Points holds the points of all segments in order (one for a move or a
/// line, three for a Bezier, none for a close). The Create methods take a box as two corners,
/// (x0, y0) and (x1, y1), and angles in 16.16 radians (MathUtil.ToAngle), clockwise on screen
/// from the positive x axis.
/// </summary>
public sealed class PathGeometry
{
	private const byte MoveSegment = 0;
	private const byte LineSegment = 1;
	private const byte BezierSegment = 2;
	private const byte CloseSegment = 3;

	/// <summary>
	/// pi / 2 in 16.16; arcs are cut into Beziers of at most this sweep.
	/// </summary>
	private const int QuarterTurn = 102944;

	/// <summary>
	/// 0.5523 in 16.16: the handle length, as a part of the radius, of a quarter ellipse Bezier.
	/// </summary>
	private const int QuarterHandle = 36195;

	/// <summary>
	/// OutlineBuilder lays a cap out in units of the half width, the x axis pointing out of the
	/// line: the cap's base runs from (0, CapExtent) through these points to (0, -CapExtent). They
	/// go round the same way as the outline of the segment the cap ends, so where the two overlap
	/// their windings add up instead of cancelling. RoundCapPoints[3] is the tip.
	/// </summary>
	internal const int CapExtent = -65536;

	internal static readonly IntPoint[] RoundCapPoints = new IntPoint[]
	{
		new IntPoint(25080, -60547),
		new IntPoint(46341, -46341),
		new IntPoint(60547, -25080),
		new IntPoint(65536, 0),
		new IntPoint(60547, 25080),
		new IntPoint(46341, 46341),
		new IntPoint(25080, 60547)
	};

	internal static readonly IntPoint[] SquareCapPoints = new IntPoint[]
	{
		new IntPoint(65536, -65536),
		new IntPoint(65536, 65536)
	};

	private byte[] segments = new byte[16];
	private IntPoint[] points = new IntPoint[16];
	private int segmentCount;
	private int pointCount;

	public PathGeometry()
	{
	}

	/// <summary>
	/// A copy of path with every point mapped through matrix.
	/// </summary>
	public PathGeometry(PathGeometry path, AffineMatrix matrix)
	{
		this.EnsureCapacity(path.segmentCount, path.pointCount);
		Array.Copy(path.segments, this.segments, path.segmentCount);
		this.segmentCount = path.segmentCount;
		for(int i = 0; i < path.pointCount; i++)
		{
			this.points[i] = new IntPoint(path.points[i]).Transform(matrix);
		}
		this.pointCount = path.pointCount;
	}

	/// <summary>
	/// The stored points; only the first PointCount are in use.
	/// </summary>
	public IntPoint[] Points
	{
		get { return this.points; }
	}

	public int PointCount
	{
		get { return this.pointCount; }
	}

	public int SegmentCount
	{
		get { return this.segmentCount; }
	}

	public void MoveTo(IntPoint point)
	{
		this.Add(MoveSegment, point);
	}

	/// <summary>
	/// With no MoveTo before it, the line simply continues whatever the path is appended to.
	/// </summary>
	public void LineTo(IntPoint point)
	{
		this.Add(LineSegment, point);
	}

	public void BezierTo(IntPoint control1, IntPoint control2, IntPoint end)
	{
		this.EnsureCapacity(1, 3);
		this.segments[this.segmentCount++] = BezierSegment;
		this.points[this.pointCount++] = new IntPoint(control1);
		this.points[this.pointCount++] = new IntPoint(control2);
		this.points[this.pointCount++] = new IntPoint(end);
	}

	/// <summary>
	/// Closes the open figure back to its start; a figure already closed is left as it is.
	/// </summary>
	public void CloseFigure()
	{
		if(this.segmentCount > 0 && this.segments[this.segmentCount - 1] != CloseSegment)
		{
			this.EnsureCapacity(1, 0);
			this.segments[this.segmentCount++] = CloseSegment;
		}
	}

	/// <summary>
	/// Makes room for that many more segments and points. The figure stays open.
	/// </summary>
	public void EnsureCapacity(int segmentRoom, int pointRoom)
	{
		if(this.segmentCount + segmentRoom > this.segments.Length)
		{
			Array.Resize(ref this.segments, Math.Max(this.segments.Length * 2, this.segmentCount + segmentRoom));
		}
		if(this.pointCount + pointRoom > this.points.Length)
		{
			Array.Resize(ref this.points, Math.Max(this.points.Length * 2, this.pointCount + pointRoom));
		}
	}

	/// <summary>
	/// Adds path's segments after this path's own; lines at its start continue the figure open here.
	/// </summary>
	public void Append(PathGeometry path)
	{
		this.EnsureCapacity(path.segmentCount, path.pointCount);
		Array.Copy(path.segments, 0, this.segments, this.segmentCount, path.segmentCount);
		this.segmentCount += path.segmentCount;
		for(int i = 0; i < path.pointCount; i++)
		{
			this.points[this.pointCount++] = new IntPoint(path.points[i]);
		}
	}

	/// <summary>
	/// Hands every segment to visitor in order, then calls Finish.
	/// </summary>
	public void Accept(PathVisitor visitor)
	{
		int point = 0;
		for(int i = 0; i < this.segmentCount; i++)
		{
			switch(this.segments[i])
			{
				case MoveSegment:
					visitor.BeginAt(this.points[point++]);
					break;
				case LineSegment:
					visitor.LineTo(this.points[point++]);
					break;
				case BezierSegment:
					visitor.CubicCurveTo(this.points[point], this.points[point + 1], this.points[point + 2]);
					point += 3;
					break;
				default:
					visitor.ClosePath();
					break;
			}
		}
		visitor.Finish();
	}

	/// <summary>
	/// The outline of a stroke along this path, to be filled with the non-zero rule.
	/// </summary>
	public PathGeometry Widen(NativeStrokeStyle style)
	{
		PathGeometry outline = new PathGeometry();
		this.Accept(new OutlineBuilder(this, outline, style));
		return outline;
	}

	private void Add(byte kind, IntPoint point)
	{
		this.EnsureCapacity(1, 1);
		this.segments[this.segmentCount++] = kind;
		this.points[this.pointCount++] = new IntPoint(point);
	}

	/// <summary>
	/// Continues the figure along the ellipse of centre (cx, cy) and radii rx, ry from angle start,
	/// which must be the current point, by sweep.
	/// </summary>
	private void AddArc(int cx, int cy, int rx, int ry, int start, int sweep)
	{
		int pieces = (MathUtil.Abs(sweep) + QuarterTurn - 1) / QuarterTurn;
		for(int i = 0; i < pieces; i++)
		{
			int a0 = start + (int)((long)sweep * i / pieces);
			int a1 = start + (int)((long)sweep * (i + 1) / pieces);
			int quarter = (a1 - a0) / 4;
			// A Bezier's handles for an arc of angle a are 4/3 tan(a / 4) long (87381 is 4/3).
			int handle = MathUtil.Multiply(87381, MathUtil.Divide(MathUtil.Sin(quarter), MathUtil.Cos(quarter)));
			int c0 = MathUtil.Cos(a0);
			int s0 = MathUtil.Sin(a0);
			int c1 = MathUtil.Cos(a1);
			int s1 = MathUtil.Sin(a1);
			this.BezierTo(new IntPoint(cx + MathUtil.Multiply(rx, c0 - MathUtil.Multiply(handle, s0)), cy + MathUtil.Multiply(ry, s0 + MathUtil.Multiply(handle, c0))), new IntPoint(cx + MathUtil.Multiply(rx, c1 + MathUtil.Multiply(handle, s1)), cy + MathUtil.Multiply(ry, s1 - MathUtil.Multiply(handle, c1))), new IntPoint(cx + MathUtil.Multiply(rx, c1), cy + MathUtil.Multiply(ry, s1)));
		}
	}

	private static IntPoint PointAt(int cx, int cy, int rx, int ry, int angle)
	{
		return new IntPoint(cx + MathUtil.Multiply(rx, MathUtil.Cos(angle)), cy + MathUtil.Multiply(ry, MathUtil.Sin(angle)));
	}

	public static PathGeometry CreateLine(int x0, int y0, int x1, int y1)
	{
		PathGeometry path = new PathGeometry();
		path.MoveTo(new IntPoint(x0, y0));
		path.LineTo(new IntPoint(x1, y1));
		return path;
	}

	public static PathGeometry CreatePolyline(IntPoint[] points)
	{
		PathGeometry path = new PathGeometry();
		for(int i = 0; i < points.Length; i++)
		{
			if(i == 0)
			{
				path.MoveTo(points[i]);
			}
			else
			{
				path.LineTo(points[i]);
			}
		}
		return path;
	}

	public static PathGeometry CreatePolygon(IntPoint[] points)
	{
		PathGeometry path = CreatePolyline(points);
		path.CloseFigure();
		return path;
	}

	/// <summary>
	/// A cardinal spline through points[offset] to points[offset + count] (or the last point), one
	/// Bezier between each two; closed joins the last back to the first. Each point's handles run
	/// along the line between its neighbours, tension / 3 of that line long (tension in 16.16).
	/// </summary>
	public static PathGeometry CreateCurve(IntPoint[] points, int offset, int count, int tension, bool closed)
	{
		PathGeometry path = new PathGeometry();
		int last = Math.Min(offset + count, points.Length - 1);
		if(last < offset)
		{
			return path;
		}
		IntPoint[] handles = new IntPoint[last - offset + 1];
		for(int i = offset; i <= last; i++)
		{
			IntPoint previous = closed ? points[i == offset ? last : i - 1] : points[Math.Max(i - 1, 0)];
			IntPoint next = closed ? points[i == last ? offset : i + 1] : points[Math.Min(i + 1, points.Length - 1)];
			handles[i - offset] = new IntPoint(MathUtil.Multiply(tension, next.X - previous.X) / 3, MathUtil.Multiply(tension, next.Y - previous.Y) / 3);
		}
		path.MoveTo(points[offset]);
		for(int i = offset; i < last; i++)
		{
			path.BezierTo(new IntPoint(points[i]).Add(handles[i - offset]), new IntPoint(points[i + 1]).Subtract(handles[i + 1 - offset]), points[i + 1]);
		}
		if(closed)
		{
			path.BezierTo(new IntPoint(points[last]).Add(handles[last - offset]), new IntPoint(points[offset]).Subtract(handles[0]), points[offset]);
			path.CloseFigure();
		}
		return path;
	}

	public static PathGeometry CreateArc(int x0, int y0, int x1, int y1, int startAngle, int sweepAngle)
	{
		int cx = (x0 + x1) / 2;
		int cy = (y0 + y1) / 2;
		PathGeometry path = new PathGeometry();
		path.MoveTo(PointAt(cx, cy, x1 - cx, y1 - cy, startAngle));
		path.AddArc(cx, cy, x1 - cx, y1 - cy, startAngle, sweepAngle);
		return path;
	}

	/// <summary>
	/// Four quarter Beziers clockwise from the right end of the box's middle, closed.
	/// </summary>
	public static PathGeometry CreateEllipse(int x0, int y0, int x1, int y1)
	{
		int cx = (x0 + x1) / 2;
		int cy = (y0 + y1) / 2;
		int hx = MathUtil.Multiply(x1 - cx, QuarterHandle);
		int hy = MathUtil.Multiply(y1 - cy, QuarterHandle);
		PathGeometry path = new PathGeometry();
		path.MoveTo(new IntPoint(x1, cy));
		path.BezierTo(new IntPoint(x1, cy + hy), new IntPoint(cx + hx, y1), new IntPoint(cx, y1));
		path.BezierTo(new IntPoint(cx - hx, y1), new IntPoint(x0, cy + hy), new IntPoint(x0, cy));
		path.BezierTo(new IntPoint(x0, cy - hy), new IntPoint(cx - hx, y0), new IntPoint(cx, y0));
		path.BezierTo(new IntPoint(cx + hx, y0), new IntPoint(x1, cy - hy), new IntPoint(x1, cy));
		path.CloseFigure();
		return path;
	}

	public static PathGeometry CreateRectangle(int x0, int y0, int x1, int y1)
	{
		PathGeometry path = new PathGeometry();
		path.MoveTo(new IntPoint(x0, y0));
		path.LineTo(new IntPoint(x1, y0));
		path.LineTo(new IntPoint(x1, y1));
		path.LineTo(new IntPoint(x0, y1));
		path.CloseFigure();
		return path;
	}

	/// <summary>
	/// The arc closed into a figure: through the centre (a pie) when pie is true, straight from
	/// its end back to its start (a chord) when it is false.
	/// </summary>
	public static PathGeometry CreatePie(int x0, int y0, int x1, int y1, int startAngle, int sweepAngle, bool pie)
	{
		int cx = (x0 + x1) / 2;
		int cy = (y0 + y1) / 2;
		PathGeometry path = new PathGeometry();
		if(pie)
		{
			path.MoveTo(new IntPoint(cx, cy));
			path.LineTo(PointAt(cx, cy, x1 - cx, y1 - cy, startAngle));
		}
		else
		{
			path.MoveTo(PointAt(cx, cy, x1 - cx, y1 - cy, startAngle));
		}
		path.AddArc(cx, cy, x1 - cx, y1 - cy, startAngle, sweepAngle);
		path.CloseFigure();
		return path;
	}
}
