/*
 * An internal enum naming five modes: None, Cull, Wrap, Clip and Flip.
 */
namespace MathComponents.ArrayComponents
{
	internal enum OffsetMethod
	{
		None,
		Cull,
		Wrap,
		Clip,
		Flip
	}
}
