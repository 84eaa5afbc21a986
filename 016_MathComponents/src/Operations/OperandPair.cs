using System.Collections.Generic;
using Grasshopper.Kernel.Types;

namespace MathComponents.Operations
{
    /// <summary>
    /// An ordered pair of operand quick-cast types: the key of an operation's handler map.
    /// </summary>
    public struct OperandPair
    {
        public OperandPair(GH_QuickCastType typeA, GH_QuickCastType typeB)
        {
            TypeA = typeA;
            TypeB = typeB;
        }

        public GH_QuickCastType TypeA { get; }
        public GH_QuickCastType TypeB { get; }

        /// <summary>
        /// Compares pairs by both types in order, so (A, B) and (B, A) are different keys.
        /// </summary>
        public sealed class Comparer : IEqualityComparer<OperandPair>
        {
            public static readonly Comparer Instance = new Comparer();

            private Comparer() { }

            public bool Equals(OperandPair x, OperandPair y)
            {
                return x.TypeA == y.TypeA && x.TypeB == y.TypeB;
            }

            public int GetHashCode(OperandPair pair)
            {
                return ((int)pair.TypeA * 397) ^ (int)pair.TypeB;
            }
        }
    }
}
