/// <summary>
/// Blend settings a GradientFill only stores and hands back; nothing reads any of it.
/// </summary>
public sealed class Border
{
}
