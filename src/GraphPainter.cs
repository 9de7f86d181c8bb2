using System;
using System.Drawing;

/// <summary>
/// Draws the night on the program's own DrawingSurface: the logged minutes run across, each
/// minute's movement score (capped at 5000) runs up, the area under the curve is filled with a
/// gradient and the curve is stroked on top. An empty log gives an empty graph.
/// </summary>
public static class GraphPainter {
    const int MaxScore = 5000;

    public static void Draw(Graphics graphics, Rectangle rect, SleepLog sleepLog) {
        if(rect.Width <= 0 || rect.Height <= 0) return;
        DrawingSurface surface = new DrawingSurface(rect.Width, rect.Height);
        surface.Clear(Color.Black);
        int count = sleepLog.Count;
        if(count > 0) {
            int bottom = rect.Height - 1;
            // A single minute is drawn as a flat line across the whole graph.
            int points = Math.Max(count, 2);
            Point[] curve = new Point[points];
            for(int i = 0; i < points; i++) {
                int score = Math.Min(sleepLog[Math.Min(i, count - 1)].Second, MaxScore);
                curve[i] = new Point(i * (rect.Width - 1) / (points - 1), bottom - score * bottom / MaxScore);
            }
            Point[] area = new Point[points + 2];
            Array.Copy(curve, area, points);
            area[points] = new Point(rect.Width - 1, bottom);
            area[points + 1] = new Point(0, bottom);
            surface.FillShapePolygon(new LinearGradient(new Rectangle(0, 0, rect.Width, rect.Height), Color.Orange, Color.DarkBlue, 90f), area);
            surface.DrawCurve(new StrokeStyle(Color.White, 2f), curve);
        }
        surface.PaintTo(graphics, rect.X, rect.Y);
    }
}
