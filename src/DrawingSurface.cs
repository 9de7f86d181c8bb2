/// <summary>
/// Keeps a DisplayController as a pixel buffer and turns System.Drawing-style calls into its
/// fixed-point drawing calls. Most overloads funnel into one method per shape. That method takes
/// the lock on this object, loads the pen through Stroke or the brush through PixelSource, pushes
/// the current _matrix with Transform, and then draws, so those steps must stay together inside one
/// lock. Text goes through GDI: the string is drawn black on a white DibBitmap, then filled onto
/// the surface by a stamp that turns darkness into brush alpha. Transform methods only edit
/// _matrix, which reaches the controller on the next draw.
/// </summary>
public sealed class DrawingSurface
{
	/// <summary>
	/// Replaced wholesale by Resize, so a reference obtained from GetBuffer stops being this
	/// surface's buffer after a resize.
	/// </summary>
	private DisplayController _surface;
	/// <summary>
	/// Null until a transform method first creates it. Null is passed to Transform as "no
	/// transform".
	/// </summary>
	private TransformMatrix _matrix;

	/// <summary>
	/// Resize creates the buffer; nothing else is set up, so _matrix starts null.
	/// </summary>
	public DrawingSurface(int width, int height)
	{
		this.Resize(width, height);
	}
	
	/// <summary>
	/// Copies the other surface's device pixel by pixel into a new buffer of the same size; its
	/// transform is not carried over, so the copy starts with a null _matrix.
	/// </summary>
	public DrawingSurface(DrawingSurface image)
	{
		int width = image._surface.Device().GetWidth();
		int height = image._surface.Device().GetHeight();

		this.Resize(width, height);

		for(int x = 0; x < width; x++)
		{
			for(int y = 0; y < height; y++)
			{
				_surface.Device().SetPixel(x, y, image._surface.Device().GetPixel(x, y));
			}
		}
	}
	
	/// <summary>
	/// Builds a fresh DibBitmap of the device's size and copies every pixel into it as ARGB; the
	/// caller owns the result and should Dispose it, as DrawLabelAt does with its own bitmap.
	/// </summary>
	public DibBitmap ToImage()
	{
		int width = this._surface.Device().GetWidth();
		int height = this._surface.Device().GetHeight();
		DibBitmap image = new DibBitmap(width, height);
		for(int x = 0; x < width; x++)
		{
			for(int y = 0; y < height; y++)
			{
				image.SetPixelArgb(x, y, this._surface.Device().GetPixel(x, y));
			}
		}
		return image;
	}

	/// <summary>
	/// Returns the live controller, not a copy; drawing on it directly goes around this class's
	/// lock and stored transform.
	/// </summary>
	public DisplayController GetBuffer()
	{
		return _surface;
	}

	/// <summary>
	/// Discards the old content by replacing the controller, under the same lock the draw calls
	/// take, so no draw sees the swap halfway through.
	/// </summary>
	public void Resize(int width, int height)
	{
		lock(this)
		{
			_surface = new DisplayController(width, height);
		}
	}

	public void Clear(System.Drawing.Color color)
	{
		lock(this)
		{
			// ToArgb packs the colour into one 32-bit ARGB int for the controller.
			_surface.Clear(color.ToArgb());
		}
	}

	public void DrawLabel(string text, FontHandle font, IRenderTarget brush, System.Drawing.Point point)
	{
		DrawLabelAt(text, font, brush, point.X, point.Y);
	}

	public void DrawLabelAt(string text, FontHandle font, IRenderTarget brush, int x, int y)
	{
		// Skips only a label whose origin lies strictly past the right or bottom edge; an origin
		// exactly on an edge, or at a negative position, still goes on to render.
		if((x > _surface.renderer.GetWidth()) || (y > _surface.renderer.GetHeight())) return;

		System.Drawing.Size size = MeasureText(text, font);
		// The bitmap is as wide as the text plus its height and as tall as the text, so a 40×12
		// measurement gives a 52×12 bitmap; the white fill is what ShadowStamp reads as no ink.
		DibBitmap image = new DibBitmap(size.Width + size.Height, size.Height);
		image.Fill(System.Drawing.Color.White);

		// hdc is only fetched and released; the drawing happens in memDC, which is created with
		// IntPtr.Zero as its reference DC.
		System.IntPtr hdc = GdiDispatch.GetDc(GdiDispatch.GetActiveWindow());
		System.IntPtr memDC = GdiDispatch.CreateCompatibleDc(System.IntPtr.Zero);
		// Selecting the bitmap makes DrawText write into image; the previously selected objects
		// are kept so they can be selected back before the DC is deleted.
		System.IntPtr oldBitmap = GdiDispatch.SelectObject(memDC, image.GetHandle());
		System.IntPtr oldFont = GdiDispatch.SelectObject(memDC, font.Handle);
		NativeRect rect = default(NativeRect);
		rect.left = 0;
		rect.top = 0;
		rect.right  = size.Width + size.Height;
		rect.bottom = size.Height;
		// Black text on the white fill keeps ShadowStamp's darkness reading valid; the background
		// colour has 255 in all three bytes, matching the white Fill.
		GdiDispatch.SetTextColor(memDC, 0);
		GdiDispatch.SetBkColor(memDC, 255 << 16 | 255 << 8 | 255);
		GdiDispatch.SetBkMode(memDC, 1);

		// rect spans the whole bitmap, so the text starts at the bitmap's top-left corner.
		GdiDispatch.DrawText(memDC, text, ref rect, ModeFlags.None);

		// The original font and bitmap go back into memDC before DeleteDc, so the bitmap is no
		// longer selected when image is disposed.
		GdiDispatch.SelectObject(memDC, oldFont);
		GdiDispatch.SelectObject(memDC, oldBitmap);

		GdiDispatch.DeleteDc(memDC);
		GdiDispatch.ReleaseDc(hdc);

		System.Drawing.Rectangle copyRect = new System.Drawing.Rectangle(x, y, image.Width(), image.Height());

		// copyRect places the bitmap's full size at (x, y); FillShapeRect takes the lock, applies
		// the current transform, and lets ShadowStamp colour each pixel from the brush and the
		// text darkness.
		FillShapeRect(new ShadowStamp(brush.GetBrush(), image, copyRect), copyRect);	
		
		// Disposed only after the fill has returned, because the stamp holds image while filling.
		image.Dispose();
	}
    
	public System.Drawing.Size MeasureText(string text, FontHandle font)
	{
		System.IntPtr hDC = GdiDispatch.GetDc(GdiDispatch.GetActiveWindow());
		System.IntPtr memDC = GdiDispatch.CreateCompatibleDc(System.IntPtr.Zero);

		NativeRect rect = default(NativeRect);

		System.IntPtr oldFont = GdiDispatch.SelectObject(memDC, font.Handle);

		// With CalcRect, DrawText measures instead of drawing: starting from the zeroed rect, it
		// extends right and bottom to fit the text in the selected font.
		GdiDispatch.DrawText(memDC, text, ref rect, ModeFlags.CalcRect);

		GdiDispatch.SelectObject(memDC, oldFont);

		GdiDispatch.DeleteDc(memDC);
		GdiDispatch.ReleaseDc(hDC);

		return new System.Drawing.Size((rect.right - rect.left), (rect.bottom - rect.top));
	}

	public void DrawImage(DibBitmap bitmap, System.Drawing.Point pt)
	{
		// Draws at natural size by turning the point into a rectangle as big as the bitmap.
		DrawImageRect(bitmap, new System.Drawing.Rectangle(pt.X, pt.Y, bitmap.Width(), bitmap.Height()));
	}

	public void DrawImageWithEffect(DibBitmap bitmap, System.Drawing.Point pt, ColorKeyRange colorKey)
	{
		DrawImageRectWithEffect(bitmap, new System.Drawing.Rectangle(pt.X, pt.Y, bitmap.Width(), bitmap.Height()), colorKey);
	}
    
	public void DrawImageRect(DibBitmap bitmap, System.Drawing.Rectangle rect)
	{
		DrawImageRectWithEffect(bitmap, rect, null);
	}

	/// <summary>
	/// colorKey may be null; DrawImageRect passes null for a plain copy.
	/// </summary>
	public void DrawImageRectWithEffect(DibBitmap bitmap, System.Drawing.Rectangle rect, ColorKeyRange colorKey)
	{
		// The bitmap becomes a fill source: an ImageStamp over rect is the brush, and
		// FillShapeRect fills that same rect, so the stamp decides how the bitmap's pixels map
		// onto a rect of another size.
		ImageStamp stamp = new ImageStamp(bitmap, rect);
		stamp.ColorKey = colorKey;
		FillShapeRect(stamp, rect);
	}
	
	public void DrawArc(StrokeStyle pen, System.Drawing.Rectangle pos, float arcStartAngle, float sweepAngle)
	{
		DrawArcFloats(pen, pos.X, pos.Y, pos.Width, pos.Height, arcStartAngle, sweepAngle);
	}
	
	public void DrawArcF(StrokeStyle pen, System.Drawing.RectangleF pos, float arcStartAngle, float sweepAngle)
	{
		DrawArcFloats(pen, pos.X, pos.Y, pos.Width, pos.Height, arcStartAngle, sweepAngle);
	}
    
	public void DrawArcInts(StrokeStyle pen, int x, int y, int width, int height, int arcStartAngle, int sweepAngle)
	{
		DrawArcFloats(pen, (float)x, (float)y, (float)width, (float)height, (float)arcStartAngle, (float)sweepAngle);
	}
	
	/// <summary>
	/// The direction comes from the sign of the requested sweep before normalising. After both ends
	/// are normalised, the sweep is wrapped by 360 so it keeps that sign. For example, a positive
	/// request whose normalised ends differ by -340 becomes a sweep of 20. DrawPieFloats and
	/// FillShapePieFloats repeat this logic and must be kept in step.
	/// </summary>
	public void DrawArcFloats(StrokeStyle pen, float x, float y, float width, float height, float arcStartAngle, float sweepAngle)
	{
		lock(this)
		{
			_surface.Stroke(StrokeStyle.Unwrap(pen));
			
			// A zero sweep counts as clockwise, so a normalised difference of 0 stays 0 instead of
			// turning into -360.
			bool clockWise = sweepAngle >= 0;
			float arcEndAngle = arcStartAngle + sweepAngle;	
			arcStartAngle = (float)Converter.NormalizeAngle(arcStartAngle, width, height);
			// Both ends go through NormalizeAngle with the same width and height; the end is taken
			// from the raw start plus the raw sweep.
			sweepAngle = (float)Converter.NormalizeAngle(arcEndAngle, width, height) - arcStartAngle;
			
			if(clockWise && sweepAngle < 0)
			{
				sweepAngle += 360;
			}
			else if(!clockWise && sweepAngle >= 0)
			{
				sweepAngle -= 360;
			}
			
			// Re-sent on every draw because Rotate, Translate and the other transform methods
			// change only the field, never the controller.
			_surface.Transform(_matrix == null ? null : _matrix.matrix);
			
			// The controller takes corners, not a size: x 10 and width 30 give a right edge of 40.
			// The angles pass through Fixed16.FloatToFixed and then MathUtil.ToAngle.
			_surface.DrawArc(Fixed16.FloatToFixed(x), Fixed16.FloatToFixed(y), Fixed16.FloatToFixed(x + width), Fixed16.FloatToFixed(y + height), MathUtil.ToAngle(Fixed16.FloatToFixed(arcStartAngle)), MathUtil.ToAngle(Fixed16.FloatToFixed(sweepAngle)));
		}
	}

	public void DrawBezierPoints(StrokeStyle pen, System.Drawing.Point p0, System.Drawing.Point p1, System.Drawing.Point p2, System.Drawing.Point p3)
	{
		DrawBezierFloats(pen, p0.X, p0.Y, p1.X, p1.Y, p2.X, p2.Y, p3.X, p3.Y);
	}

	public void DrawBezierFloats(StrokeStyle pen, float x0, float y0, float x1, float y1, float x2, float y2, float x3, float y3)
	{
		lock(this)
		{
			_surface.Stroke(StrokeStyle.Unwrap(pen));

			// One cubic segment that starts at p0, uses p1 and p2 as control points, and ends at
			// p3.
			PathGeometry p = new PathGeometry();
			p.MoveTo(new IntPoint(Fixed16.FloatToFixed(x0), Fixed16.FloatToFixed(y0)));
			p.BezierTo(new IntPoint(Fixed16.FloatToFixed(x1), Fixed16.FloatToFixed(y1)), new IntPoint(Fixed16.FloatToFixed(x2), Fixed16.FloatToFixed(y2)), new IntPoint(Fixed16.FloatToFixed(x3), Fixed16.FloatToFixed(y3)));
			_surface.Transform(_matrix == null ? null : _matrix.matrix);
			_surface.DrawPath(p);
		}
	}
    
	public void DrawPolyBezier(StrokeStyle pen, System.Drawing.Point[] points)
	{
		lock(this)
		{
			int pointCount = points.Length;
			// Fewer than four points cannot form a single cubic, so nothing is drawn and no stroke
			// is set.
			if(pointCount < 4) return;

			_surface.Stroke(StrokeStyle.Unwrap(pen));
			
			PathGeometry p = new PathGeometry();
			p.MoveTo(new IntPoint(Fixed16.IntToFixed(points[0].X), Fixed16.IntToFixed(points[0].Y)));
			// Each pass takes the next three points as two controls and an end. So 7 points give 2
			// curves, and 8 points also give 2, with the last point left unused.
			for(int i = 1; i <= (pointCount - 3); i += 3)
			{
				System.Drawing.Point point = points[i];
				System.Drawing.Point point1 = points[i + 1];
				System.Drawing.Point point2 = points[i + 2];
				p.BezierTo(new IntPoint(Fixed16.IntToFixed(point.X), Fixed16.IntToFixed(point.Y)), new IntPoint(Fixed16.IntToFixed(point1.X), Fixed16.IntToFixed(point1.Y)), new IntPoint(Fixed16.IntToFixed(point2.X), Fixed16.IntToFixed(point2.Y)));
			}
			_surface.Transform(_matrix == null ? null : _matrix.matrix);
			_surface.DrawPath(p);
		}
	}

	public void DrawClosedCurve(StrokeStyle pen, System.Drawing.Point[] points)
	{
		lock(this)
		{
			_surface.Stroke(StrokeStyle.Unwrap(pen));

			_surface.Transform(_matrix == null ? null : _matrix.matrix);

			// Passes 0, the last index and the raw value 45875 in the places where DrawCurveRange
			// passes its offset, its segment count and its converted tension.
			_surface.DrawClosedCurve(Converter.ToFixedPoints(points), 0, points.Length - 1, 45875);
		}
	}

	public void DrawCurve(StrokeStyle pen, System.Drawing.Point[] points)
	{
		// Uses tension 1f.
		DrawCurveTension(pen, points, 1f);
	}

	public void DrawCurveTension(StrokeStyle pen, System.Drawing.Point[] points, float tension)
	{
		// Covers the whole array: offset 0, with points.Length as numberOfSegments.
		DrawCurveRange(pen, points, 0, points.Length, tension);
	}
	
	public void DrawCurveRange(StrokeStyle pen, System.Drawing.Point[] points, int offset, int numberOfSegments, float tension)
	{
		lock(this)
		{
			_surface.Stroke(StrokeStyle.Unwrap(pen));
			
			_surface.Transform(_matrix == null ? null : _matrix.matrix);

			_surface.DrawCurve(Converter.ToFixedPoints(points), offset, numberOfSegments, Fixed16.FloatToFixed(tension));
		}
	}
    
	public void DrawRect(StrokeStyle pen, System.Drawing.Rectangle rect)
	{
		DrawRectInts(pen, rect.X, rect.Y, rect.Width, rect.Height);
	}

	public void DrawRectF(StrokeStyle pen, System.Drawing.RectangleF rect)
	{
		DrawRectFloats(pen, rect.X, rect.Y, rect.Width, rect.Height);
	}

	public void DrawRectInts(StrokeStyle pen, int x, int y, int width, int height)
	{
		DrawRectFloats(pen, (float)x, (float)y, (float)width, (float)height);
	}
	
	public void DrawRectFloats(StrokeStyle pen, float x, float y, float width, float height)
	{
		lock(this)
		{
			_surface.Stroke(StrokeStyle.Unwrap(pen));

			_surface.Transform(_matrix == null ? null : _matrix.matrix);

			// Right and bottom are x + width and y + height, each converted by
			// Fixed16.FloatToFixed.
			_surface.DrawRectangle(Fixed16.FloatToFixed(x), Fixed16.FloatToFixed(y), Fixed16.FloatToFixed(x + width), Fixed16.FloatToFixed(y + height));
		}
	}
	
	public void DrawLine(StrokeStyle pen, System.Drawing.Point p0, System.Drawing.Point p1)
	{
		DrawLineInts(pen, p0.X, p0.Y, p1.X, p1.Y);
	}

	public void DrawLineInts(StrokeStyle pen, int x0, int y0, int x1, int y1)
	{
		DrawLineFloats(pen, (float)x0, (float)y0, (float)x1, (float)y1);
	}
	
	public void DrawLineFloats(StrokeStyle pen, float x0, float y0, float x1, float y1)
	{
		lock(this)
		{
			_surface.Stroke(StrokeStyle.Unwrap(pen));

			_surface.Transform(_matrix == null ? null : _matrix.matrix);

			_surface.DrawLine(Fixed16.FloatToFixed(x0), Fixed16.FloatToFixed(y0), Fixed16.FloatToFixed(x1), Fixed16.FloatToFixed(y1));
		}
	}

	public void DrawPie(StrokeStyle pen, System.Drawing.Rectangle pos, float arcStartAngle, float sweepAngle)
	{
		DrawPieFloats(pen, pos.X, pos.Y, pos.Width, pos.Height, arcStartAngle, sweepAngle);
	}
	
	public void DrawPieF(StrokeStyle pen, System.Drawing.RectangleF pos, float arcStartAngle, float sweepAngle)
	{
		DrawPieFloats(pen, pos.X, pos.Y, pos.Width, pos.Height, arcStartAngle, sweepAngle);
	}

	public void DrawPieFloats(StrokeStyle pen, float x, float y, float width, float height, float arcStartAngle, float sweepAngle)
	{
		lock(this)
		{
			// Angles get the same handling as in DrawArcFloats; see that method's summary before
			// changing either.
			_surface.Stroke(StrokeStyle.Unwrap(pen));
		
			bool clockWise = sweepAngle >= 0;
			float arcEndAngle = arcStartAngle + sweepAngle;
			arcStartAngle = (float)Converter.NormalizeAngle(arcStartAngle, width, height);
			sweepAngle = (float)Converter.NormalizeAngle(arcEndAngle, width, height) - arcStartAngle;

			if(clockWise && sweepAngle < 0)
			{
				sweepAngle += 360;
			}
			else if(!clockWise && sweepAngle >= 0)
			{
				sweepAngle -= 360;
			}

			_surface.Transform(_matrix == null ? null : _matrix.matrix);

			_surface.DrawPie(Fixed16.FloatToFixed(x), Fixed16.FloatToFixed(y), Fixed16.FloatToFixed(x + width), Fixed16.FloatToFixed(y + height), MathUtil.ToAngle(Fixed16.FloatToFixed(arcStartAngle)), MathUtil.ToAngle(Fixed16.FloatToFixed(sweepAngle)));
		}
	}

	public void DrawPieInts(StrokeStyle pen, int x, int y, int width, int height, int arcStartAngle, int sweepAngle)
	{
		DrawPieFloats(pen, (float)x, (float)y, (float)width, (float)height, (float)arcStartAngle, (float)sweepAngle);
	}

	public void DrawPolygon(StrokeStyle pen, System.Drawing.Point[] points)
	{
		lock(this)
		{
			_surface.Stroke(StrokeStyle.Unwrap(pen));

			_surface.Transform(_matrix == null ? null : _matrix.matrix);

			_surface.DrawPolygon(Converter.ToFixedPoints(points));
		}
	}

	public void DrawLines(StrokeStyle pen, System.Drawing.Point[] points)
	{
		lock(this)
		{
			_surface.Stroke(StrokeStyle.Unwrap(pen));

			_surface.Transform(_matrix == null ? null : _matrix.matrix);

			_surface.DrawPolyline(Converter.ToFixedPoints(points));
		}
	}

	public void DrawEllipseF(StrokeStyle pen, System.Drawing.RectangleF rect)
	{
		DrawEllipseFloats(pen, rect.Left, rect.Top, rect.Width, rect.Height);
	}

	public void DrawEllipse(StrokeStyle pen, System.Drawing.Rectangle rect)
	{
		DrawEllipseInts(pen, rect.Left, rect.Top, rect.Width, rect.Height);
	}
	
	public void DrawEllipseFloats(StrokeStyle pen, float x, float y, float width, float height)
	{
		lock(this)
		{
			_surface.Stroke(StrokeStyle.Unwrap(pen));

			_surface.Transform(_matrix == null ? null : _matrix.matrix);

			_surface.DrawEllipse(Fixed16.FloatToFixed(x), Fixed16.FloatToFixed(y), Fixed16.FloatToFixed(x + width), Fixed16.FloatToFixed(y + height));
		}
	}

	public void DrawRoundedRectF(StrokeStyle pen, System.Drawing.RectangleF rect, float radiusX, float radiusY)
	{
		DrawRoundedRect(pen, rect.Left, rect.Top, rect.Width, rect.Height, radiusX, radiusY);
	}

	public void DrawRoundedRect(StrokeStyle pen, float x, float y, float width, float height, float radiusX, float radiusY)
	{
		lock(this)
		{
			_surface.Stroke(StrokeStyle.Unwrap(pen));

			_surface.Transform(_matrix == null ? null : _matrix.matrix);

			_surface.DrawRoundedRectangle(Fixed16.FloatToFixed(x), Fixed16.FloatToFixed(y), Fixed16.FloatToFixed(x + width), Fixed16.FloatToFixed(y + height), Fixed16.FloatToFixed(radiusX), Fixed16.FloatToFixed(radiusY));
		}
	}

	public void DrawEllipseInts(StrokeStyle pen, int x, int y, int width, int height)
	{
		DrawEllipseFloats(pen, (float)x, (float)y, (float)width, (float)height);
	}

	public void DrawPath(StrokeStyle pen, PathData path)
	{
		lock(this)
		{
			_surface.Stroke(StrokeStyle.Unwrap(pen));
			
			_surface.Transform(_matrix == null ? null : _matrix.matrix);
			
			// Strokes the caller's PathData geometry as it is; only the current transform is
			// applied on top.
			_surface.DrawPath(path.Geometry);
		}
	}

	public void ClipRect(System.Drawing.Rectangle rect)
	{
	}

	public void ClipRegion(System.Drawing.Region region)
	{
	}

	public void FillShapeClosedCurve(IRenderTarget brush, System.Drawing.Point[] points)
	{
		lock(this)
		{
			// Fills load the brush through PixelSource, where draws load the pen through Stroke;
			// each call sets its own source before drawing rather than relying on an earlier call.
			_surface.PixelSource(brush.GetBrush());

			_surface.Transform(_matrix == null ? null : _matrix.matrix);

			// Unlike DrawClosedCurve, this passes the raw value 65536 as the last argument.
			_surface.FillClosedCurve(Converter.ToFixedPoints(points), 0, points.Length - 1, 65536);
		}
	}
    
	public void FillShapeEllipse(IRenderTarget brush, System.Drawing.Rectangle rect)
	{
		FillShapeEllipseInts(brush, rect.X, rect.Y, rect.Width, rect.Height);
	}

	public void FillShapeEllipseF(IRenderTarget brush, System.Drawing.RectangleF rect)
	{
		FillShapeEllipseFloats(brush, rect.X, rect.Y, rect.Width, rect.Height);
	}
	
	public void FillShapeEllipseFloats(IRenderTarget brush, float x, float y, float width, float height)
	{
		lock(this)
		{
			_surface.PixelSource(brush.GetBrush());

			_surface.Transform(_matrix == null ? null : _matrix.matrix);

			_surface.FillEllipse(Fixed16.FloatToFixed(x), Fixed16.FloatToFixed(y), Fixed16.FloatToFixed(x + width), Fixed16.FloatToFixed(y + height));
		}
	}

	public void FillShapeEllipseInts(IRenderTarget brush, int x, int y, int width, int height)
	{
		FillShapeEllipseFloats(brush, (float)x, (float)y, (float)width, (float)height);
	}
	
	public void FillShapePie(IRenderTarget brush, System.Drawing.Rectangle pos, float arcStartAngle, float sweepAngle)
	{
		FillShapePieFloats(brush, pos.X, pos.Y, pos.Width, pos.Height, arcStartAngle, sweepAngle);
	}

	public void FillShapePieInts(IRenderTarget brush, int x, int y, int width, int height, int arcStartAngle, int sweepAngle)
	{
		FillShapePieFloats(brush, (float)x, (float)y, (float)width, (float)height, (float)arcStartAngle, (float)sweepAngle);
	}

	public void FillShapePieFloats(IRenderTarget brush, float x, float y, float width, float height, float arcStartAngle, float sweepAngle)
	{
		lock(this)
		{
			// Angles get the same handling as in DrawArcFloats.
			_surface.PixelSource(brush.GetBrush());

			bool clockWise = sweepAngle >= 0;
			float arcEndAngle = arcStartAngle + sweepAngle;
			arcStartAngle = (float)Converter.NormalizeAngle(arcStartAngle, width, height);
			sweepAngle = (float)Converter.NormalizeAngle(arcEndAngle, width, height) - arcStartAngle;

			if(clockWise && sweepAngle < 0)
			{
				sweepAngle += 360;
			}
			else if(!clockWise && sweepAngle >= 0)
			{
				sweepAngle -= 360;
			}

			_surface.Transform(_matrix == null ? null : _matrix.matrix);

			_surface.FillPie(Fixed16.FloatToFixed(x), Fixed16.FloatToFixed(y), Fixed16.FloatToFixed(x + width), Fixed16.FloatToFixed(y + height), MathUtil.ToAngle(Fixed16.FloatToFixed(arcStartAngle)), MathUtil.ToAngle(Fixed16.FloatToFixed(sweepAngle)));
		}
	}

	public void FillShapePolygon(IRenderTarget brush, System.Drawing.Point[] points)
	{
		lock(this)
		{
			_surface.PixelSource(brush.GetBrush());

			_surface.Transform(_matrix == null ? null : _matrix.matrix);

			_surface.FillPolygon(Converter.ToFixedPoints(points));
		}
	}

	public void FillShapeRoundedRectF(IRenderTarget brush, System.Drawing.RectangleF rect, float radiusX, float radiusY)
	{
		FillShapeRoundedRect(brush, rect.Left, rect.Top, rect.Width, rect.Height, radiusX, radiusY);
	}

	public void FillShapeRoundedRect(IRenderTarget brush, float x, float y, float width, float height, float radiusX, float radiusY)
	{
		lock(this)
		{
			_surface.PixelSource(brush.GetBrush());

			_surface.Transform(_matrix == null ? null : _matrix.matrix);

			_surface.FillRoundedRectangle(Fixed16.FloatToFixed(x), Fixed16.FloatToFixed(y), Fixed16.FloatToFixed(x + width), Fixed16.FloatToFixed(y + height), Fixed16.FloatToFixed(radiusX), Fixed16.FloatToFixed(radiusY));
		}
	}

	public void FillShapeRectF(IRenderTarget brush, System.Drawing.RectangleF rect)
	{
		FillShapeFloats(brush, rect.Left, rect.Top, rect.Width, rect.Height);
	}

	public void FillShapeRect(IRenderTarget brush, System.Drawing.Rectangle rect)
	{
		FillShapeInts(brush, rect.Left, rect.Top, rect.Width, rect.Height);
	}

	public void FillShapeInts(IRenderTarget brush, int x, int y, int width, int height)
	{
		FillShapeFloats(brush, (float)x, (float)y, (float)width, (float)height);
	}

	public void FillShapeFloats(IRenderTarget brush, float x, float y, float width, float height)
	{
		lock(this)
		{
			_surface.PixelSource(brush.GetBrush());

			_surface.Transform(_matrix == null ? null : _matrix.matrix);

			// As with the draws, the controller gets corners: (x, y) and (x + width, y + height).
			_surface.FillRectangle(Fixed16.FloatToFixed(x), Fixed16.FloatToFixed(y), Fixed16.FloatToFixed(x + width), Fixed16.FloatToFixed(y + height));
		}
	}

	public void FillShapePath(IRenderTarget brush, PathData path)
	{
		lock(this)
		{
			_surface.PixelSource(brush.GetBrush());

			_surface.Transform(_matrix == null ? null : _matrix.matrix);
			
			_surface.FillPath(path.Geometry);
		}
	}

	public void ClipShapeRegion(IRenderTarget brush, System.Drawing.Region region)
	{
	}

	public void PaintTo(System.Drawing.Graphics graphics, int x, int y)
	{
		lock(this)
		{
			// Each paint converts the whole device into a new System.Drawing.Bitmap under the lock
			// and disposes it once drawn, so no draw can change the buffer during the copy.
			System.Drawing.Bitmap img = _surface.Device().ToBitmap();
			graphics.DrawImage(img, x, y);
			img.Dispose();
		}
	}

	public void PaintToGraphics(System.Drawing.Graphics graphics)
	{
		lock(this)
		{
			System.Drawing.Bitmap img = _surface.Device().ToBitmap();
			// Same as PaintTo, placed at (0, 0).
			graphics.DrawImage(img, 0, 0);
			img.Dispose();
		}
	}

	public void MultiplyTransform(TransformMatrix matrix)
	{
		// Defaults to MatrixOrder.Prepend.
		MultiplyTransformWithOrder(matrix, System.Drawing.Drawing2D.MatrixOrder.Prepend);
	}

	public void MultiplyTransformWithOrder(TransformMatrix matrix, System.Drawing.Drawing2D.MatrixOrder order)
	{
		// Every transform method creates the matrix on demand, so after any of them Transform
		// receives a matrix instead of null.
		if(_matrix == null)
		    _matrix = new TransformMatrix();

		_matrix.MultiplyWith(matrix, order);
	}

	public void ResetTransform()
	{
		if(_matrix == null)
		    _matrix = new TransformMatrix();

		// Resetting also creates the matrix first, so after ResetTransform the draws pass a
		// matrix, not null.
		_matrix.Reset();
	}

	public void Rotate(float angle)
	{
		if(_matrix == null)
		    _matrix = new TransformMatrix();

		_matrix.Rotate(angle);
	}
	
	public void Translate(float offsetX, float offsetY)
	{
		if(_matrix == null)
		    _matrix = new TransformMatrix();

		_matrix.Translate(offsetX, offsetY);
	}
	
	public void Scale(float scaleX, float scaleY)
	{
		if(_matrix == null)
		    _matrix = new TransformMatrix();

		_matrix.Scale(scaleX, scaleY);
	}

	public TransformMatrix GetTransform()
	{
		// Returns the field itself, which is null before any transform call; Rotate and the others
		// change it in place, so changes made through the returned object affect later draws.
		return _matrix;
	}

	public void AssignTransform(TransformMatrix matrix)
	{
		// Stores matrix.Clone() rather than the argument; a null argument throws
		// NullReferenceException.
		_matrix = matrix.Clone();
	}

	/// <summary>
	/// Fill source for text, in which the text bitmap decides how much of the brush shows at each
	/// pixel.
	/// </summary>
	private sealed class ShadowStamp : ImageStamp
	{
		/// <summary>
		/// Supplies the colour and base alpha for each pixel of the span.
		/// </summary>
		private Brush brush;
		private int[] PreFixX;
		private int[] PreFixY;

		public ShadowStamp(Brush brush, DibBitmap raster, System.Drawing.Rectangle bounds) : base(raster, bounds)
		{
			this.brush = brush;
			PreFixX = new int[(bounds.Width + bounds.Height)];
			PreFixY = new int[(bounds.Width + bounds.Height)];
		}

		/// <summary>
		/// Each pixel takes the brush's colour, its alpha scaled by how dark the text bitmap is
		/// there: full on black text, none on the white around it.
		/// </summary>
		protected override void FillSpan(AffineMatrix map, int x, int y, int[] destination, int length)
		{
			// After this call, destination holds the text bitmap's pixels for the span, which the
			// loop below reads and then overwrites.
			base.FillSpan(map, x, y, destination, length);
			int[] colors = new int[length];
			// A new array for each span receives the brush's colours at the same positions.
			brush.FillSpan(x, y, colors, length);
			for(int i = 0; i < length; i++)
			{
				// Reads bits 8 to 15 of the ARGB pixel, so black text gives ink 255 and the white
				// background gives ink 0.
				int ink = 255 - ((destination[i] >> 8) & 255);
				// Keeps the brush's RGB and scales its alpha by ink: brush alpha 128 with ink 127
				// gives 128 × 127 / 255 = 63 after integer division.
				destination[i] = (((colors[i] >> 24) & 255) * ink / 255) << 24 | (colors[i] & 16777215);
			}
		}
	}
}
