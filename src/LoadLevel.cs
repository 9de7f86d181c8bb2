/// <summary>
/// The bands PowerMonitorBase sorts a level into: below 20, below 80, below 300, and above.
/// </summary>
public enum LoadLevel
{
    Low,
    Medium,
    High,
    VeryHigh
}
