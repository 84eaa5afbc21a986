/*
 * Names four results of comparing A with B, including not comparable.
 */
namespace MathComponents.OperatorComponents
{
	public enum NumberComparison
	{
		NotComparable,
		AEqualToB,
		ALargerThanB,
		ASmallerThanB
	}
}
