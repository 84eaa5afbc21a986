/*
 * Adds pairs of Grasshopper quick-cast values (integers, numbers, complex numbers, matrices,
 * points, vectors and colours), one public static method per operand-type pair. The base Operation
 * constructor finds these methods by reflection from their parameter types, and Perform calls the
 * one matching two operands. Because Addition is commutative, Perform also tries the reversed
 * pair, so a single Matrix + Integer method also serves Integer + Matrix. Matrix methods treat a
 * null matrix as absent, add scalars to every cell, and add complex values, vectors or points cell
 * by cell to matrices of matching shape.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using MathComponents.ColourComponents;

namespace MathComponents.Operations
{
    public class Addition : Operation
    {
        // Singleton instance
        private static Addition _Instance = new Addition();
        public static Addition Instance { get { return _Instance; } }

        /// <summary>
        /// The name appears in failure messages, and commutative = true lets Perform swap the
        /// operands when only the reversed pair is registered; the base constructor runs the
        /// reflection scan here.
        /// </summary>
        private Addition() : base("Addition", true) { }

        // -- INTEGERS ---------------------------------------------------------

        // Integer + Integer = Integer
        public static GH_Integer IntegerInteger(GH_Integer a, GH_Integer b)
        {
            // Checked arithmetic throws OverflowException instead of wrapping, e.g. int.MaxValue +
            // 1; Perform catches it and returns an error string.
            return new GH_Integer(checked(a.Value + b.Value));
        }

        // -- FLOATS -----------------------------------------------------------

        // Float + Float = Float
        public static GH_Number FloatFloat(GH_Number a, GH_Number b)
        {
            return new GH_Number(a.Value + b.Value);
        }

        // -- COMPLEX ----------------------------------------------------------

        // Complex + Complex = Complex
        public static GH_ComplexNumber ComplexComplex(GH_ComplexNumber a, GH_ComplexNumber b)
        {
            return new GH_ComplexNumber(a.Value + b.Value);
        }

        // -- MATRICES ---------------------------------------------------------

        // Matrix + Matrix = Matrix
        public static GH_Matrix MatrixMatrix(GH_Matrix a, GH_Matrix b)
        {
            Matrix A = a.Value;
            Matrix B = b.Value;

            // A null-valued matrix acts as the additive identity: the other wrapper is returned as
            // is, with no copy made.
            if (A is null)
                return b;
            if (B is null)
                return a;

            // NOTE: Custom-implemented functionality
            if (A.RowCount != B.RowCount || A.ColumnCount != B.ColumnCount)
                throw new InvalidOperationException("Only matrices of the same size can be added together.");

            // The size check above guarantees that both operands have equal dimensions before
            // Rhino's matrix addition runs.
            return new GH_Matrix(A + B);
        }

        // -- MIXED OPERATIONS -------------------------------------------------

        // Integer + Float = Float
        public static GH_Number IntegerFLoat(GH_Integer a, GH_Number b)
        {
            return new GH_Number(a.Value + b.Value);
        }

        // Integer + Complex = Complex
        public static GH_ComplexNumber IntegerComplex(GH_Integer a, GH_ComplexNumber b)
        {
            // The integer becomes a complex number with zero imaginary part, e.g. 2 + (1+3i) =
            // 3+3i.
            return new GH_ComplexNumber(new Complex(a.Value, 0) + b.Value);
        }

        // Float + Complex = Complex
        public static GH_ComplexNumber FloatComplex(GH_Number a, GH_ComplexNumber b)
        {
            return new GH_ComplexNumber(new Complex(a.Value, 0) + b.Value);
        }

        // Matrix + Integer = Matrix
        public static GH_Matrix MatrixInteger(GH_Matrix a, GH_Integer b)
        {
            // Zero returns the same wrapper untouched; any other value is widened to double and
            // handled by MatrixFloat.
            if (b.Value == 0)
                return a;
            else
                return MatrixFloat(a, new GH_Number((double)b.Value));
        }

        // Matrix + Float = Matrix
        public static GH_Matrix MatrixFloat(GH_Matrix a, GH_Number b)
        {
            // NOTE: Possible numerical error, but means we don't warp tiny matrices (i.e. matrix rotations)
            if (b.Value.Equals(0.0))
                return a;

            Matrix A = a.Value;
            // Returning null here makes Perform report "Operation did not yield a valid result."
            if (A is null)
                return null;

            // NOTE: Custom-implemented functionality
            Matrix result = A.Duplicate();
            // The scalar is added to each cell of a copy, so the caller's matrix stays unchanged,
            // e.g. [[1,2],[3,4]] + 0.5 = [[1.5,2.5],[3.5,4.5]].
            for (int x = 0; x < result.RowCount; x++)
                for (int y = 0; y < result.ColumnCount; y++)
                    result[x, y] += b.Value;

            return new GH_Matrix(result);
        }

        // Matrix + Complex = Matrix
        public static IGH_QuickCast MatrixComplex(GH_Matrix a, GH_ComplexNumber b)
        {
            Matrix A = a.Value;
            // With no matrix, the complex operand itself is the result, which is why the return
            // type is IGH_QuickCast rather than GH_Matrix.
            if (A is null)
                return b;

            // NOTE: Custom implemented
            if (A.RowCount == 1 && A.ColumnCount == 2)
            {
                // 1x2 Matrix:
                A = A.Duplicate();

                // The real part goes to the first cell and the imaginary part to the second, e.g.
                // [1,2] + (3+4i) = [4,6].
                A[0, 0] += b.Value.Real;
                A[0, 1] += b.Value.Imaginary;

                return new GH_Matrix(A);
            }
            else if (A.RowCount == 2 && A.ColumnCount == 1)
            {
                // 2x1 Matrix: 
                A = A.Duplicate();

                A[0, 0] += b.Value.Real;
                A[1, 0] += b.Value.Imaginary;

                return new GH_Matrix(A);
            }
            else
                throw new Exception("Matrix and Complex addition is only possible if the matrix contains two values");
        }

        // Matrix + Vector = Matrix
        public static IGH_QuickCast MatrixVector(GH_Matrix a, GH_Vector b)
        {
            Matrix A = a.Value;
            if (A is null)
                return b;

            // 1x3 Matrix
            if (A.RowCount == 1 && A.ColumnCount == 3)
            {
                // The vector is laid out in the same orientation as A, so MatrixMatrix's size
                // check passes, e.g. [1,2,3] + (1,1,1) = [2,3,4].
                Matrix matrix = ToRowMatrix(b.Value);
                return MatrixMatrix(a, new GH_Matrix(matrix));
            }
            // 3x1 Matrix
            else if (A.RowCount == 3 && A.ColumnCount == 1)
            {
                Matrix matrix = ToColumnMatrix(b.Value);
                return MatrixMatrix(a, new GH_Matrix(matrix));
            }
            else
                throw new Exception("Matrix and Vector addition is only possible if the matrix contains three values");
        }

        // Matrix + Point = Matrix
        public static IGH_QuickCast MatrixPoint(GH_Matrix a, GH_Point b)
        {
            // The point's coordinates are copied into a vector, so the result follows the same
            // shape rules and is a matrix, not a point.
            return MatrixVector(a, new GH_Vector(new Vector3d(b.Value.X, b.Value.Y, b.Value.Z)));
        }

        // Point + Point = Point
        public static GH_Point PointPoint(GH_Point a, GH_Point b)
        {
            return new GH_Point(a.Value + b.Value);
        }

        // Vector + Vector = Vector
        public static GH_Vector VectorVector(GH_Vector a, GH_Vector b)
        {
            return new GH_Vector(a.Value + b.Value);
        }

        // Point + Vector = Point
        public static GH_Point PointVector(GH_Point a, GH_Vector b)
        {
            return new GH_Point(a.Value + b.Value);
        }

        // Colour + Colour = Colour
        public static GH_Colour ColourColour(GH_Colour a, GH_Colour b)
        {
            // Channels are widened to int so a sum such as 200 + 100 = 300 does not wrap as a
            // byte; ColourUtil.ColourFromARGB receives the raw sums in alpha, red, green, blue
            // order.
            int red = Convert.ToInt32(a.Value.R) + b.Value.R;
            int blue = Convert.ToInt32(a.Value.B) + b.Value.B;
            int green = Convert.ToInt32(a.Value.G) + b.Value.G;

            int alpha = Convert.ToInt32(a.Value.A) + b.Value.A;

            return ColourUtil.ColourFromARGB(alpha, red, green, blue);
        }
    }
}
