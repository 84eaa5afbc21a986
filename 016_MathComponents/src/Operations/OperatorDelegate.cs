/*
 * Defines a binary operation that takes two quick-cast values and returns one.
 */
using Grasshopper.Kernel.Types;

namespace MathComponents.Operations
{
	internal delegate IGH_QuickCast OperatorDelegate(IGH_QuickCast a, IGH_QuickCast b);
}
