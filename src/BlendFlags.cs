/// <summary>
/// Order in which a matrix operation is combined with an existing transform: Prepend applies the
/// new operation first, Append after it.
/// </summary>
public enum BlendFlags
{
    Prepend,
    Append
}
