/*
 * Runs a demonstration in three stages. It draws a gradient, strokes, a rotated rectangle, a label
 * and a checkerboard image onto a DrawingSurface, then saves the result as a PNG. It opens the
 * orientation and light sensors, prints readings and waits up to eight seconds for a change from
 * each. Finally it prints the results of ModeFinder and the two fixed-point parsers.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// A short tour of SleepSense's public classes: drawing, sensors and numbers.
/// </summary>
static class Program
{
	static void Main(string[] args)
	{
		// The first argument names the output file; without one, example.png is written to the
		// working directory.
		string png = args.Length > 0 ? args[0] : "example.png";

		// Drawing: pen strokes, a gradient fill, a rotated shape, a label and an image.
		DrawingSurface surface = new DrawingSurface(320, 200);
		surface.Clear(Color.White);
		surface.FillShapeRect(new LinearGradient(new Rectangle(10, 10, 140, 80), Color.Orange, Color.DarkBlue), new Rectangle(10, 10, 140, 80));
		StrokeStyle pen = new StrokeStyle(Color.Black, 3f);
		surface.DrawLineInts(pen, 10, 110, 150, 190);
		surface.DrawArcInts(pen, 170, 10, 80, 80, 0, 270);
		surface.DrawBezierPoints(pen, new Point(10, 190), new Point(60, 100), new Point(100, 200), new Point(150, 110));
		// The rectangle drawn below is centred on the origin, so these two calls alone decide
		// where it lands and how it is turned.
		surface.Translate(240f, 140f);
		surface.Rotate(30f);
		surface.FillShapeRect(new SolidColorSource(Color.SeaGreen.ToArgb()), new Rectangle(-30, -20, 60, 40));
		// Without the reset, the translation and rotation would also move the label and the image.
		surface.ResetTransform();
		FontDescriptor font = new FontDescriptor();
		font.Height = 12;
		surface.DrawLabel("SleepSense", new FontHandle(font), new SolidColorSource(Color.Crimson.ToArgb()), new Point(170, 100));
		DibBitmap image = new DibBitmap(16, 16);
		// Squares alternate every 4 pixels: at (5, 2), 5 / 4 + 2 / 4 is 1, which is odd, so that
		// pixel is yellow.
		for (int x = 0; x < 16; x++)
			for (int y = 0; y < 16; y++)
				image.SetPixel(x, y, (x / 4 + y / 4) % 2 == 0 ? Color.Purple : Color.Yellow);
		surface.DrawImage(image, new Point(290, 10));
		// The bitmap matches the surface's 320 by 200 size, so PaintTo at (0, 0) fills it exactly.
		using (Bitmap bitmap = new Bitmap(320, 200))
		{
			using (Graphics graphics = Graphics.FromImage(bitmap))
				surface.PaintTo(graphics, 0, 0);
			bitmap.Save(png, System.Drawing.Imaging.ImageFormat.Png);
		}
		Console.WriteLine("drawing saved to " + png);

		// Sensors: a few readings, then wait for a change of each (the handlers run on this thread).
		IOrientationSource orientation = OrientationSourceFactory.CreateOrientationSource();
		ILoadMonitor load = SensorFactory.CreateSensor();
		// A missing sensor counts as already changed, so the wait below depends only on the
		// sensors that opened.
		bool turned = orientation == null, levelChanged = load == null;
		if (orientation != null)
		{
			for (int i = 0; i < 3; i++)
				Console.WriteLine("acceleration " + orientation.GetAcceleration());
			orientation.AddOrientationChangedHandler(source => { Console.WriteLine("orientation changed to " + source.GetOrientation()); turned = true; });
		}
		else Console.WriteLine("no orientation sensor");
		if (load != null)
		{
			Console.WriteLine("light level " + load.GetLevel());
			load.AddLoadChangedHandler(monitor => { Console.WriteLine("light level changed to " + monitor.GetLevel()); levelChanged = true; });
		}
		else Console.WriteLine("no light sensor");
		Stopwatch watch = Stopwatch.StartNew();
		// Stops as soon as both flags are set, or after 8000 ms if a sensor never reports a
		// change.
		while (!(turned && levelChanged) && watch.ElapsedMilliseconds < 8000)
		{
			// The handlers are delivered on this thread, so messages must be pumped here for them
			// to run; Sleep keeps the loop from spinning.
			Application.DoEvents();
			System.Threading.Thread.Sleep(50);
		}
		if (orientation != null) orientation.Dispose();
		if (load != null) load.Dispose();

		// Numbers.
		Console.WriteLine("modes of 1 2 2 3: " + string.Join(" ", ModeFinder.FindModes(new[] { 1, 2, 2, 3 }).ToArray()));
		Console.WriteLine("modes of 1 1 2 2: " + string.Join(" ", ModeFinder.FindModes(new[] { 1, 1, 2, 2 }).ToArray()));
		Console.WriteLine("Fixed16.Parse(\"1.5\") = " + Fixed16.Parse("1.5").rawValue);
		Console.WriteLine("FixedPoint.Parse(\"-0.25\") = " + FixedPoint.Parse("-0.25").Value);
	}
}
