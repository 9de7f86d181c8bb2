/// <summary>
/// What a stroke is filled with: one colour, or a PatternFill.
/// </summary>
public enum FillKind
{
    Solid,
    Pattern
}
