/// <summary>
/// Declares an empty sealed class with no members and no behaviour of its own.
/// </summary>
public sealed class PlaceholderType
{
}
