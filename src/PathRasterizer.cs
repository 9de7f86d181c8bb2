/// <summary>
/// Scan-converts paths into the ARGB int array of a PixelImage with anti-aliasing. LineTo turns
/// each segment into one packed record per quarter-pixel row, and RadixSort orders the records by
/// row, column and direction. PaintEdges then walks them once, turning accumulated winding and
/// sub-pixel positions into coverage that scales the brush alpha before a source-over blend.
/// Rasterize runs the whole sequence for one path. edgeCount, fillRule, matrix and brush are
/// instance state set per call, so calls must not overlap. FlattenOnto afterwards composites the
/// result onto a solid background.
/// </summary>
public sealed class PathRasterizer : PathBuilder
{
    /// <summary>
    /// Scratch row of brush colours, one per surface column; a span can therefore be at most the
    /// surface width.
    /// </summary>
    private int[] rgb;

    private int solidColor;

    private bool isSolid;

    /// <summary>
    /// Non-null only during RasterizeWithMap or RasterizeMapped; while set, it maps the geometry,
    /// and in Rasterize the brush too.
    /// </summary>
    private AffineMatrix matrix;

    private Brush brush;

    /// <summary>
    /// Packed records: pixel row &lt;&lt; 17 | column in 1/16 pixel &lt;&lt; 1 | direction bit.
    /// Example: row 5, column 37, direction 1 packs to (5 &lt;&lt; 17) | 74 | 1.
    /// </summary>
    private int[] edges;

    private int[] sortBuffer;

    private ImageSource surface;

    private int[,] pixels;
    private int fillRule;
    private int edgeCount;
    /// <summary>
    /// Sentinels that the first segment replaces; LineTo only widens these bounds, across every
    /// path drawn by this instance.
    /// </summary>
    private int minX = 2147483646;
    private int maxX = -2147483646;
    private int minY = 2147483646;
    private int maxY = -2147483646;

    public PathRasterizer(ImageSource surface)
    {
        // 1 selects the even-odd fold in PaintEdges; any other value uses the saturating non-zero
        // rule.
        fillRule = 1;
        this.surface = surface;
        this.rgb = new int[surface.GetWidth()];
        // The surface must be a PixelImage, or this cast throws InvalidCastException.
        this.pixels = ((PixelImage)surface).Pixels;
        // Fixed edge capacity; AddEdges stops adding edges once 65535 are stored, so very
        // large paths are cut off.
        this.edges = new int[65535];
        this.sortBuffer = new int[65535];
    }

    private static int[] histogram = new int[256];
    private static int[] histogramIndexes = new int[256];

    /// <summary>
    /// LSD radix sort on four 8-bit digits. Each pass counts digit frequencies, turns them into
    /// start offsets and scatters stably into the other array. Four passes swap the arrays an even
    /// number of times, so the sorted result ends up in source0. Keys must be non-negative, as
    /// packed edges are.
    /// </summary>
    public static void RadixSort(int[] source0, int[] source1, int total)
    {
        for (int q = 0; q <= 24; q += 8)
        {
            for (int i = 0; i < 256; i++)
            {
                histogram[i] = 0;
            }

            for (int j = 0; j < total; j++)
            {
                histogram[(source0[j] >> q) & 255]++;
            }

            int count = 0;

            for (int k = 0; k < 256; k++)
            {
                histogramIndexes[k] = count;
                count += histogram[k];
            }

            for (int j = 0; j < total; j++)
            {
                // The post-increment hands out the next free slot for that digit, keeping equal
                // digits in input order, which the later passes rely on.
                source1[histogramIndexes[(source0[j] >> q) & 255]++] = source0[j];
            }

            int[] temp = source0;
            source0 = source1;
            source1 = temp;
        }
    }

    public ImageSource GetSurface()
    {
        return surface;
    }

    public int GetWidth()
    {
        return surface.GetWidth();
    }

    public int GetHeight()
    {
        return surface.GetHeight();
    }

    public void Rasterize(PathGeometry geometry, Brush brush, int fillRule)
    {
        edgeCount = 0;
        this.fillRule = fillRule;

        if (matrix != null)
        {
            geometry = new PathGeometry(geometry, matrix);
        }

        // Visiting this builder sends every segment through the overridden LineTo, which fills
        // edges.
        geometry.Accept(this);
        // Sorting groups each row's records together, left to right, which PaintEdges depends on.
        RadixSort(edges, sortBuffer, edgeCount);
        this.brush = brush;
        AffineMatrix brushTransform = brush.GetTransform();

        if (matrix != null)
        {
            // The brush is transformed in place for this fill and gets its own transform back
            // below, so a brush used again is not transformed twice.
            this.brush.Transform(matrix);
        }

        PaintEdges();
        this.brush.SetTransform(brushTransform);
        this.brush = null;
    }

    public void RasterizeMapped(PathGeometry geometry, AffineMatrix matrix, int fillRule)
    {
        edgeCount = 0;
        this.fillRule = fillRule;
        this.matrix = matrix;
        (matrix == null ? geometry : new PathGeometry(geometry, matrix)).Accept(this);
        this.matrix = null;
        RadixSort(edges, sortBuffer, edgeCount);
    }

    public void RasterizeWithMap(PathGeometry geometry, AffineMatrix matrix, Brush brush, int fillRule)
    {
        this.matrix = matrix;
        Rasterize(geometry, brush, fillRule);
        this.matrix = null;
    }

    /// <summary>
    /// Replaces fully transparent pixels with the background and leaves opaque ones unchanged.
    /// Partly transparent pixels are mixed with the background by alpha and come out opaque,
    /// because FromArgb(r, g, b) sets alpha to 255.
    /// </summary>
    public void FlattenOnto(int background)
    {
        System.Drawing.Color backColor = System.Drawing.Color.FromArgb(background);

        for (int y = 0; y < GetHeight(); y++)
        {
            for (int x = 0; x < GetWidth(); x++)
            {
                System.Drawing.Color pixel = System.Drawing.Color.FromArgb(pixels[x, y]);

                if (pixel.A != 0)
                {
                    if (pixel.A != 255)
                    {
                        pixels[x, y] = System.Drawing.Color.FromArgb(
                            pixel.R * pixel.A + (255 - pixel.A) * backColor.R >> 8,
                            pixel.G * pixel.A + (255 - pixel.A) * backColor.G >> 8,
                            pixel.B * pixel.A + (255 - pixel.A) * backColor.B >> 8).ToArgb();
                    }
                }
                else
                {
                    pixels[x, y] = background;
                }
            }
        }
    }

    public override void LineTo(IntPoint point)
    {
        minX = MathUtil.Min(minX, GetCurrentPoint().X);
        maxX = MathUtil.Max(maxX, point.X);
        minY = MathUtil.Min(minY, GetCurrentPoint().Y);
        maxY = MathUtil.Max(maxY, point.Y);

        // Must run before base.LineTo, which moves the current point that serves as this segment's
        // start.
        AddEdges(GetCurrentPoint().X, GetCurrentPoint().Y, point.X, point.Y);
        base.LineTo(point);
    }

    private void AddEdges(int v0, int v1, int v2, int v3)
    {
        // x is shifted to 1/16-pixel columns and y to quarter-pixel rows, so each pixel is sampled
        // on four rows at 16 horizontal positions.
        int rasterPosX = v0 >> 12;
        int rasterLengthX = v2 >> 12;
        int rasterPosY = v1 << 2 >> 16;
        int rasterLengthY = v3 << 2 >> 16;

        int rasterPos1 = System.Math.Min(rasterPosX, rasterLengthX);
        int rasterLength1 = System.Math.Max(rasterPosX, rasterLengthX);
        int rasterPos2 = System.Math.Min(rasterPosY, rasterLengthY);
        int rasterLength2 = System.Math.Max(rasterPosY, rasterLengthY);

        // +1 when x and y increase together, so column steps right as rows advance; otherwise it
        // steps left.
        int xStep = ((v0 < v2 && v1 < v3) || (v0 >= v2 && v1 >= v3)) ? 1 : -1;
        int column = xStep == 1 ? rasterPos1 : rasterLength1;
        // 1 for segments going down (increasing y), which PaintEdges counts as +1 winding; 0 for
        // all others, counted as -1.
        int direction = (v1 < v3) ? 1 : 0;

        // Segments entirely above the surface or entirely below its last quarter-row add nothing.
        if ((rasterPos2 < 0 && rasterLength2 < 0) || (rasterPos2 >= GetHeight() * 4 && rasterLength2 >= GetHeight() * 4))
        {
            return;
        }

        int xSpan = System.Math.Abs(rasterLength1 - rasterPos1);
        int ySpan = System.Math.Abs(rasterLength2 - rasterPos2);
        int dy = ySpan;

        rasterLength2 = System.Math.Min(rasterLength2, GetHeight() * 4);

        // One record per quarter-row crossed. A segment inside a single quarter-row yields none,
        // so ySpan is at least 1 whenever the division below runs. Rows above 0 are skipped but
        // still advance column.
        for (int j = rasterPos2; j < rasterLength2; j++)
        {
            if (j >= 0)
            {
                // A full edge array takes no more edges, from this segment or any later one.
                if (edgeCount >= 65535)
                {
                    return;
                }

                // The column is clamped into the surface, so parts of a segment beyond the sides
                // still add winding at the border column.
                edges[edgeCount++] = ((j / 4) << 17) | (System.Math.Max(0, System.Math.Min(GetWidth() * 16 - 1, column)) << 1) | direction;
            }

            // Bresenham-style step: accumulate the x span and move column by whole columns each time
            // dy passes ySpan.
            dy += xSpan;

            if (dy > ySpan)
            {
                // Example: with xSpan 10 and ySpan 4, dy goes 4 to 14, giving n = 3 and dy = 2;
                // then 12 gives n = 2 and dy = 4. The 3, 2, 3, 2 pattern moves column by 10 over
                // four rows.
                int n = (dy - 1) / ySpan;
                column += xStep * n;
                dy -= ySpan * n;
            }
        }
    }

    public void PaintEdges()
    {
        // A solid brush is sampled once; other brushes are sampled per pixel or per span.
        isSolid = brush.IsSolid();

        if (isSolid)
        {
            brush.FillSpan(0, 0, rgb, 1);
            solidColor = rgb[0];
        }

        int imagePaletteRgb;
        int y0;
        int alpha;
        int winding = 0;
        int previousWinding = 0;
        int downCoverage = 0;
        int upCoverage = 0;
        int currentY = 0;
        int currentX = 0;
        int x0 = 0;

        // One extra pass with a zero record flushes the last cell.
        for (int count = edgeCount, i = 0; i <= count; i++)
        {
            x0 = i == count ? 0 : edges[i];

            // Unpacks the pixel row and pixel column (the 1/16 column >> 4); the low four column
            // bits are the sub-pixel offset used below.
            int row = (x0 >> 17) & 2047;
            int column = (x0 >> 5) & 4095;

            if (column != currentX || row != currentY)
            {
                // Coverage in 1/256 units: the winding entering the cell, at 64 per quarter-row,
                // plus 4 × the partial coverage of the cell's own edges. Example: a pixel with a
                // downward edge to its left on all four quarter-rows has winding 4, giving 256.
                int color = 64 * previousWinding + 4 * (upCoverage + downCoverage);

                if (color != 0)
                {
                    if (fillRule == 1)
                    {
                        // Even-odd fold: 0 to 255 rises and 256 to 511 falls, so 256 gives 255 and
                        // 512 gives 0, leaving a hole where two outlines overlap.
                        color = (color & 256) != 0 ? (255 - (color & 255)) : (color & 255);
                    }
                    else
                    {
                        // Non-zero rule: any winding magnitude saturates at 255.
                        color = System.Math.Min(255, System.Math.Abs(color));
                    }

                    if (color != 0)
                    {
                        if (isSolid)
                        {
                            imagePaletteRgb = solidColor;
                        }
                        else
                        {
                            brush.FillSpan(currentX, currentY, rgb, 1);
                            imagePaletteRgb = rgb[0];
                        }

                        // Scales the brush alpha by coverage and keeps its RGB; the blend below is
                        // the same source-over as BlendColors, written inline.
                        alpha = (((imagePaletteRgb >> 24) & 255) * color >> 8) << 24 | imagePaletteRgb & 16777215;
                        y0 = pixels[currentX, currentY];
                        int alpha1 = (alpha >> 24) & 255;
                        int alpha0 = 255 - ((y0 >> 24) & 255);
                        int alphaInverted = 255 - alpha1;
                        int b0 = (y0 >> 0) & 255;
                        int g0 = (y0 >> 8) & 255;
                        int r0 = (y0 >> 16) & 255;
                        int b1 = (alpha >> 0) & 255;
                        int g1 = (alpha >> 8) & 255;
                        int r1 = (alpha >> 16) & 255;
                        int a0 = 65025 - alpha0 * alphaInverted >> 8;
                        // Example: source red 255 with alpha 128 over destination red 0 gives (0 ×
                        // 127 + 255 × 128) >> 8 = 127.
                        int r = (r0 * alphaInverted + r1 * alpha1) >> 8;
                        int g = (g0 * alphaInverted + g1 * alpha1) >> 8;
                        int b = (b0 * alphaInverted + b1 * alpha1) >> 8;

                        pixels[currentX, currentY] = a0 << 24 | r << 16 | g << 8 | b;
                    }
                }

                // The winding after this cell's edges is what the pixels to its right start with.
                previousWinding = winding;

                // Pixels between two edge cells on the same row are fully covered by the winding,
                // so they are filled as one span; a new row starts from zero winding.
                if (row == currentY)
                {
                    if (winding != 0)
                    {
                        color = 64 * winding;

                        if (color != 0)
                        {
                            if (fillRule == 1)
                            {
                                color = (color & 256) != 0 ? 255 - (color & 255) : color & 255;
                            }
                            else
                            {
                                color = System.Math.Min(255, System.Math.Abs(color));
                            }

                            if (color != 0 && column - currentX > 1)
                            {
                                FillSpan(currentX + 1, currentY, column - currentX - 1, color);
                            }
                        }
                    }
                }
                else
                {
                    currentY = row;
                    winding = previousWinding = 0;
                }

                currentX = column;
                downCoverage = upCoverage = 0;
            }

            if ((x0 & 1) != 0)
            {
                winding++;
                // ~(x0 >> 1) & 15 is 15 minus the sub-pixel offset, the part of the pixel right of
                // the edge. Example: column 37 (pixel 2, offset 5) adds 10.
                upCoverage += ~(x0 >> 1) & 15;
            }
            else
            {
                winding--;
                downCoverage -= ~(x0 >> 1) & 15;
            }
        }
    }

    private void FillSpan(int lastId, int v0, int v1, int v3)
    {
        int paletteColor = 0;

        if (isSolid)
        {
            paletteColor = solidColor;
            paletteColor = (((paletteColor >> 24) & 255) * v3 >> 8) << 24 | paletteColor & 16777215;

            // Caches the last destination value and its blend, so a run of equal pixels is blended
            // only once; starts as if the previous pixel were 0.
            int stop = 0;
            int colorPixels = BlendColors(0, paletteColor);

            for (int v0i = 0; v0i < v1; v0i++)
            {
                int current = pixels[lastId + v0i, v0];

                if (stop == current)
                {
                    pixels[lastId + v0i, v0] = colorPixels;
                }
                else
                {
                    stop = current;
                    colorPixels = BlendColors(current, paletteColor);
                    pixels[lastId + v0i, v0] = colorPixels;
                }
            }

            return;
        }

        // Non-solid brushes write one colour per span pixel into rgb, and each pixel is blended on
        // its own.
        brush.FillSpan(lastId, v0, rgb, v1);

        for (int s = 0; s < v1; s++)
        {
            pixels[lastId + s, v0] = BlendColors(pixels[lastId + s, v0], rgb[s]);
        }
    }

    /// <summary>
    /// Source-over blend of first onto value in 8-bit integers. Colour channels are weighted by the
    /// source alpha and by 255 minus it. The result alpha is 255² minus the product of both
    /// transparencies, shifted right by 8.
    /// </summary>
    public static int BlendColors(int value, int first)
    {
        int alpha1 = first >> 24 & 255;
        int alpha0 = 255 - (value >> 24 & 255);
        int alphaInverted = 255 - alpha1;
        int b0 = value & 255;
        int g0 = value >> 8 & 255;
        int r0 = value >> 16 & 255;
        int b1 = first & 255;
        int g1 = first >> 8 & 255;
        int r1 = first >> 16 & 255;
        int a0 = 65025 - alpha0 * alphaInverted >> 8;
        int r = (r0 * alphaInverted) + r1 * alpha1 >> 8;
        int g = (g0 * alphaInverted) + g1 * alpha1 >> 8;
        int b = (b0 * alphaInverted) + b1 * alpha1 >> 8;

        return a0 << 24 | r << 16 | g << 8 | b;
    }
}
