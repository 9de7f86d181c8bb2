/// <summary>
/// CreateFile's creation disposition.
/// </summary>
internal enum AccessMode
{
    OpenExisting = 3
}
