/// <summary>
/// Receives a PathGeometry's figures from Accept: BeginAt starts each figure, ClosePath closes one,
/// and Finish follows the last.
/// </summary>
public interface PathVisitor
{
	void BeginAt(IntPoint point);

	void LineTo(IntPoint point);

	void CubicCurveTo(IntPoint control1, IntPoint control2, IntPoint end);

	void ClosePath();

	void Finish();
}
