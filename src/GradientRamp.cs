/*
 * Fills pixel spans from a 1024-entry colour table built from stops, either along one axis
 * (gradientType 1) or by distance from the centre (any other type). Callers add stops with AddStop
 * and then call BuildLookupTable to fill the slots between them. FillSpan maps each device pixel
 * into pattern space through DeviceToPatternMap and reads the table. The constructor records the
 * box, a map that centres and unrotates it, and the gradient length the table spans.
 */
using System;

public sealed class GradientRamp : Brush
{
    private int[] stopOffsets = new int[64];
    private int stopCount;
    private int gradientLength;
    private int position;
    private int step;
    private int gradientType = 1;
    protected RectangleValues bounds = new RectangleValues();
    private int[] colorTable = new int[1024];

    public GradientRamp(int x0, int y0, int x1, int y1, int angle) : this(x0, y0, x1, y1, angle, 1)
    {
    }

    public GradientRamp(int x0, int y0, int x1, int y1, int angle, int gradientType)
    {
        // A zero-width or zero-height box is widened by one unit on that axis.
        this.bounds.SetCorners(x0, y0, ((x1 == x0) ? (x0 + 1) : x1), ((y1 == y0) ? (y0 + 1) : y1));
        this.patternMap = new AffineMatrix();
        // Moving the box centre to the origin before rotating by -angle puts the gradient axis on
        // pattern x, centred on zero.
        this.patternMap.Translate(-(x0 + x1) / 2, -(y0 + y1) / 2);
        this.patternMap.Rotate(-angle);
        this.gradientType = gradientType;
        int diagonalAngle = MathUtil.Atan(MathUtil.Divide(this.bounds.GetHeight(), ((this.bounds.GetWidth() == 0) ? 1 : this.bounds.GetWidth())));
        int diagonal = IntPoint.Hypot(this.bounds.GetHeight(), this.bounds.GetWidth());
        // The length is the diagonal times the larger of |cos(angle ± diagonal angle)|, the box's
        // extent projected onto the gradient direction. Example: angle 0 gives diagonal ·
        // cos(diagonal angle), which is the box width.
        this.gradientLength = MathUtil.Multiply(diagonal, MathUtil.Max(MathUtil.Abs(MathUtil.Cos(angle - diagonalAngle)), MathUtil.Abs(MathUtil.Cos(angle + diagonalAngle))));
    }

    public override bool IsSolid()
    {
        return false;
    }

    public void AddStop(int offset, int color)
    {
        // The offset arrives in 16.16 (65536 = 1.0) and the shift by 6 maps it onto slots 0..1023;
        // 32768 (0.5) lands on slot 512, and anything out of range clamps to an end.
        offset >>= 6;
        offset = ((offset < 0) ? 0 : ((offset > 1023) ? 1023 : offset));
        // The sorted offset list grows by 16 slots when full.
        if (this.stopCount == this.stopOffsets.Length)
        {
            int[] array = new int[this.stopCount + 16];
            Array.Copy(this.stopOffsets, 0, array, 0, this.stopCount);
            this.stopOffsets = array;
        }
        this.colorTable[offset] = color;
        int num;
        // Scans back from the end for the insertion point that keeps stopOffsets ascending.
        for (num = this.stopCount; num > 0; num--)
        {
            if (offset >= this.stopOffsets[num - 1])
            {
                break;
            }
        }
        // An offset already present only has its colour overwritten above; it is not inserted
        // twice.
        if (num <= 0 || offset != this.stopOffsets[num - 1])
        {
            if (num < this.stopCount)
            {
                Array.Copy(this.stopOffsets, num, this.stopOffsets, num + 1, this.stopCount - num);
            }
            this.stopOffsets[num] = offset;
            this.stopCount++;
        }
    }

    public void BuildLookupTable()
    {
        // With no stops the table is left as it is.
        if (this.stopCount == 0)
        {
            return;
        }
        // Slots before the first stop take the first stop's colour.
        for (int i = 0; i < this.stopOffsets[0]; i++)
        {
            this.colorTable[i] = this.colorTable[this.stopOffsets[0]];
        }
        for (int i = 1; i < this.stopCount; i++)
        {
            int num = this.stopOffsets[i - 1];
            int num2 = this.stopOffsets[i];
            for (int j = num + 1; j < num2; j++)
            {
                // Slots between two stops are blended with a weight of 0..255 from their position.
                // Example: stops at 0 and 512 give slot 256 a weight of 128, about halfway.
                this.colorTable[j] = BlendColors(this.colorTable[num], this.colorTable[num2], 256 * (j - num) / (num2 - num));
            }
        }
        // The last stop's colour fills every slot from it through 1023.
        for (int i = this.stopOffsets[this.stopCount - 1]; i <= 1023; i++)
        {
            this.colorTable[i] = this.colorTable[this.stopOffsets[this.stopCount - 1]];
        }
    }

    /// <summary>
    /// Blends each of the four 8-bit channels separately as start·(255 − w) + end·w, shifted down
    /// by 8; only the low 8 bits of index count as w.
    /// </summary>
    public static int BlendColors(int start, int end, int index)
    {
        int num = index & 255;
        int num2 = 255 - num;
        int num3 = (start >> 24 & 255) * num2 + (end >> 24 & 255) * num;
        int num4 = (start >> 16 & 255) * num2 + (end >> 16 & 255) * num;
        int num5 = (start >> 8 & 255) * num2 + (end >> 8 & 255) * num;
        int num6 = (start & 255) * num2 + (end & 255) * num;
        return num3 >> 8 << 24 | num4 >> 8 << 16 | num5 >> 8 << 8 | num6 >> 8;
    }

    public override void FillSpan(int x, int y, int[] destination, int length)
    {
        int index;
        int count = length;
        // Pixel coordinates become 16.16, and the end point lies count pixels to the right on the
        // same row.
        IntPoint start = new IntPoint(x << 16, y << 16);
        IntPoint end = null;
        if (count > 1)
        {
            end = new IntPoint(start.X + 65536 * count, start.Y);
        }
        if (this.DeviceToPatternMap != null)
        {
            start.Transform(this.DeviceToPatternMap);
            if (count > 1)
            {
                end.Transform(this.DeviceToPatternMap);
            }
        }
        if (this.gradientType == 1)
        {
            // Adding half the length maps pattern x from -length/2..length/2 onto 0..length, and
            // << 26 over the length gives 0..1024 after >> 16. Example: pattern x 0 gives position
            // 1 << 25, which is slot 512.
            int offset = start.X + this.gradientLength / 2;
            this.position = (int)(((long)offset << 26) / this.gradientLength);
            if (count > 1)
            {
                // step holds the whole span's change in the same units; with count 1 it keeps its
                // value from an earlier call, which a single pixel does not use.
                this.step = (int)(((long)(end.X - start.X) << 26) / this.gradientLength);
            }
            index = this.position >> 16;
            // Per-pixel increment in table slots; the loop adds it as a float and clamps each slot
            // to 0..1023.
            float increment = (float)this.step / (float)count / 65536f;
            float current = index;
            for (int i = 0; i < count; i++)
            {
                index = (int)current;
                destination[i] = this.colorTable[(index < 0) ? 0 : ((index > 1023) ? 1023 : index)];
                current += increment;
            }
            return;
        }
        // Any other type is radial: distance from the pattern origin over half the length, shifted
        // by 6 as in AddStop, picks the slot, so the table runs from the centre out to half the
        // length.
        this.position = MathUtil.Divide(IntPoint.Hypot(start.X, start.Y), this.gradientLength >> 1);
        index = this.position >> 6;
        destination[0] = this.colorTable[(index < 0) ? 0 : ((index > 1023) ? 1023 : index)];
        if (count > 1)
        {
            // Per-pixel steps come from integer division of the span, and the distance is
            // recomputed at every pixel.
            int stepX = (end.X - start.X) / count;
            int stepY = (end.Y - start.Y) / count;
            int currentX = start.X + stepX;
            int currentY = start.Y + stepY;
            for (int i = 1; i < count; i++)
            {
                this.position = MathUtil.Divide(IntPoint.Hypot(currentX, currentY), this.gradientLength >> 1);
                index = this.position >> 6;
                destination[i] = this.colorTable[(index < 0) ? 0 : ((index > 1023) ? 1023 : index)];
                currentX += stepX;
                currentY += stepY;
            }
        }
    }
}
