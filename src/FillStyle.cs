/// <summary>
/// How a GradientFill continues past its ends. Only stored and handed back; GradientRamp always
/// carries the end colours on, so no value is named yet.
/// </summary>
public enum FillStyle
{
}
