/// <summary>
/// A brush that paints a pattern rather than one colour; a stroke filled with one reports
/// FillKind.Pattern.
/// </summary>
public abstract class PatternFill : Brush
{
    public override bool IsSolid()
    {
        return false;
    }
}
