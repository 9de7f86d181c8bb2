/// <summary>
/// A binary raster operation (R2_*) as SetROP2 takes it; the program names none of them.
/// </summary>
public enum DrawMode
{
}
