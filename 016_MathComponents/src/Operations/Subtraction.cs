/*
 * Implements subtraction between pairs of Grasshopper value types as one shared operation object,
 * with one static method per operand pairing, named left type then right type, each returning a
 * minus b as a new wrapped value. Mixed numeric pairs widen the narrower side: integers become
 * floats, and real values become complex numbers with a zero imaginary part. Scalar-matrix pairs
 * subtract element by element on a Duplicate of the matrix. Complex, vector and point operands are
 * paired with two- or three-element row or column matrices entry by entry, and the vector and
 * point cases go through MatrixMatrix.
 */
using Grasshopper.Kernel.Types;
using MathComponents.ColourComponents;
using Rhino.Geometry;
using System;

namespace MathComponents.Operations
{
    public class Subtraction : Operation
    {
        /// <summary>
        /// The only instance, created when the class is first used; the private constructor stops
        /// any other instance being made.
        /// </summary>
        static Subtraction _Instance = new Subtraction();
        public static Subtraction Instance { get { return _Instance; } }

        private Subtraction()
            : base("Subtraction", false)
        { }

        public static GH_Integer IntegerInteger(GH_Integer a, GH_Integer b)
        {
            // checked makes an overflowing difference throw OverflowException instead of wrapping,
            // e.g. int.MinValue minus 1.
            return new GH_Integer(checked(a.Value - b.Value));
        }

        public static GH_Number FloatFloat(GH_Number a, GH_Number b)
        {
            return new GH_Number(a.Value - b.Value);
        }

        public static GH_ComplexNumber ComplexComplex(GH_ComplexNumber a, GH_ComplexNumber b)
        {
            return new GH_ComplexNumber(a.Value - b.Value);
        }

        public static GH_Matrix MatrixMatrix(GH_Matrix a, GH_Matrix b)
        {
            // When either side has no matrix value, the other operand is returned as is, without a
            // copy or negation.
            if (a.Value == null) return b;
            if (b.Value == null) return a;
            if (a.Value.RowCount != b.Value.RowCount || a.Value.ColumnCount != b.Value.ColumnCount)
            {
                throw new InvalidOperationException("Only matrices of the same size can be subtracted.");
            }

            // Subtraction is done as a plus the negation of a copy of b, e.g. [5, 3] minus [2, 1]:
            // bv becomes [-2, -1], and the sum is [3, 2].
            var bv = b.Value.Duplicate();
            for (int i = 0; i < bv.RowCount; i++)
            {
                for (int j = 0; j < bv.ColumnCount; j++)
                {
                    bv[i, j] = -bv[i, j];
                }
            }
            return new GH_Matrix(a.Value + bv);
        }

        public static GH_Number IntegerFloat(GH_Integer a, GH_Number b)
        {
            return new GH_Number(a.Value - b.Value);
        }

        public static GH_Number FloatInteger(GH_Number a, GH_Integer b)
        {
            return new GH_Number(a.Value - b.Value);
        }

        public static GH_ComplexNumber IntegerComplex(GH_Integer a, GH_ComplexNumber b)
        {
            return new GH_ComplexNumber(new Complex(a.Value, 0) - b.Value);
        }

        public static GH_ComplexNumber ComplexInteger(GH_ComplexNumber a, GH_Integer b)
        {
            return new GH_ComplexNumber(a.Value - new Complex(b.Value, 0));
        }

        public static GH_ComplexNumber FloatComplex(GH_Number a, GH_ComplexNumber b)
        {
            return new GH_ComplexNumber(new Complex(a.Value, 0) - b.Value);
        }

        public static GH_ComplexNumber ComplexFloat(GH_ComplexNumber a, GH_Number b)
        {
            return new GH_ComplexNumber(a.Value - new Complex(b.Value, 0));
        }


        public static GH_Matrix MatrixInteger(GH_Matrix a, GH_Integer b)
        {
            // The integer is turned into a GH_Number and passed to MatrixFloat, so the result
            // holds floating-point entries.
            return MatrixFloat(a, new GH_Number(b.Value));
        }

        public static GH_Matrix IntegerMatrix(GH_Integer a, GH_Matrix b)
        {
            return FloatMatrix(new GH_Number(a.Value), b);
        }

        public static GH_Matrix MatrixFloat(GH_Matrix a, GH_Number b)
        {
            // A matrix with no value yields null rather than an empty GH_Matrix.
            if (a.Value == null) return null;
            var matrix = a.Value.Duplicate();
            for (int i = 0; i < matrix.RowCount; i++)
            {
                for (int j = 0; j < matrix.ColumnCount; j++)
                {
                    matrix[i, j] = matrix[i, j] - b.Value;
                }
            }
            return new GH_Matrix(matrix);
        }

        public static GH_Matrix FloatMatrix(GH_Number a, GH_Matrix b)
        {
            var matrix = b.Value.Duplicate();
            for (int i = 0; i < matrix.RowCount; i++)
            {
                for (int j = 0; j < matrix.ColumnCount; j++)
                {
                    // The scalar is on the left, so each entry becomes a minus that entry, e.g. 10
                    // minus [1, 4] gives [9, 6].
                    matrix[i, j] = a.Value - matrix[i, j];
                }
            }
            return new GH_Matrix(matrix);
        }

        public static IGH_QuickCast MatrixComplex(GH_Matrix a, GH_ComplexNumber b)
        {
            var matrix = a.Value;
            // With no matrix value, the complex operand b is returned, which is why the return
            // type is IGH_QuickCast rather than GH_Matrix.
            if (matrix == null) return b;
            // The first entry is paired with the real part and the second with the imaginary part,
            // and the matrix keeps its shape, e.g. [3, 5] minus (1 + 2i) gives [2, 3]. Any other
            // shape falls through to the exception.
            if (matrix.RowCount == 1 && matrix.ColumnCount == 2)
            {
                matrix = matrix.Duplicate();
                matrix[0, 0] = matrix[0, 0] - b.Value.Real;
                matrix[0, 1] = matrix[0, 1] - b.Value.Imaginary;
                return new GH_Matrix(matrix);
            }
            if (matrix.RowCount == 2 && matrix.ColumnCount == 1)
            {
                matrix = matrix.Duplicate();
                matrix[0, 0] = matrix[0, 0] - b.Value.Real;
                matrix[1, 0] = matrix[1, 0] - b.Value.Imaginary;
                return new GH_Matrix(matrix);
            }
            throw new Exception("Matrix and Complex subtraction is only possible if the matrix contains two values");
        }

        public static IGH_QuickCast ComplexMatrix(GH_ComplexNumber a, GH_Matrix b)
        {
            var matrix = b.Value;
            // With no matrix value, the matrix operand b itself is returned.
            if (matrix == null) return b;
            if (matrix.RowCount == 1 && matrix.ColumnCount == 2)
            {
                matrix = matrix.Duplicate();
                // The complex value is on the left, e.g. (4 + 1i) minus the row [1, 3] gives [3,
                // -2].
                matrix[0, 0] = a.Value.Real - matrix[0, 0];
                matrix[0, 1] = a.Value.Imaginary - matrix[0, 1];
                return new GH_Matrix(matrix);
            }
            if (matrix.RowCount == 2 && matrix.ColumnCount == 1)
            {
                matrix = matrix.Duplicate();
                matrix[0, 0] = a.Value.Real - matrix[0, 0];
                matrix[1, 0] = a.Value.Imaginary - matrix[1, 0];
                return new GH_Matrix(matrix);
            }
            throw new Exception("Complex and Matrix subtraction is only possible if the matrix contains two values");
        }

        public static GH_Matrix MatrixVector(GH_Matrix a, GH_Vector b)
        {
            var matrix = a.Value;
            // The vector is built in the same orientation as the matrix, a row for 1×3 and a
            // column for 3×1, so it passes the same-size check in MatrixMatrix.
            if (matrix.RowCount == 1 && matrix.ColumnCount == 3)
            {
                var d = ToRowMatrix(b.Value);
                return MatrixMatrix(a, new GH_Matrix(d));
            }
            if (matrix.RowCount == 3 && matrix.ColumnCount == 1)
            {
                var d = ToColumnMatrix(b.Value);
                return MatrixMatrix(a, new GH_Matrix(d));
            }
            throw new Exception("Matrix and Vector subtraction is only possible if the matrix contains three values");
        }

        public static GH_Matrix VectorMatrix(GH_Vector a, GH_Matrix b)
        {
            var matrix = b.Value;
            if (matrix.RowCount == 1 && matrix.ColumnCount == 3)
            {
                // The vector becomes the left operand here, so the result is vector entries minus
                // matrix entries.
                return MatrixMatrix(new GH_Matrix(ToRowMatrix(a.Value)), b);
            }
            if (matrix.RowCount == 3 && matrix.ColumnCount == 1)
            {
                return MatrixMatrix(new GH_Matrix(ToColumnMatrix(a.Value)), b);
            }
            throw new Exception("Vector and Matrix subtraction is only possible if the matrix contains three values");
        }

        public static IGH_QuickCast MatrixPoint(GH_Matrix a, GH_Point b)
        {
            // Only the point's X, Y and Z are copied into a vector, so a point is handled exactly
            // like a vector.
            return MatrixVector(a, new GH_Vector(new Vector3d(b.Value.X, b.Value.Y, b.Value.Z)));
        }

        public static IGH_QuickCast PointMatrix(GH_Point a, GH_Matrix b)
        {
            return VectorMatrix(new GH_Vector(new Vector3d(a.Value.X, a.Value.Y, a.Value.Z)), b);
        }

        public static GH_Vector PointPoint(GH_Point a, GH_Point b)
        {
            // Two points give the displacement vector from b to a, e.g. (4, 4, 0) minus (1, 1, 0)
            // gives (3, 3, 0).
            return new GH_Vector(a.Value - b.Value);
        }

        public static GH_Vector VectorVector(GH_Vector a, GH_Vector b)
        {
            return new GH_Vector(a.Value - b.Value);
        }

        public static GH_Point VectorPoint(GH_Vector a, GH_Point b)
        {
            // Vector minus point is taken component by component and returned as a point, e.g. (5,
            // 5, 5) minus (1, 2, 3) gives (4, 3, 2).
            var x = a.Value.X - b.Value.X;
            var y = a.Value.Y - b.Value.Y;
            var z = a.Value.Z - b.Value.Z;
            return new GH_Point(new Point3d(x, y, z));
        }

        public static GH_Point PointVector(GH_Point a, GH_Vector b)
        {
            return new GH_Point(a.Value - b.Value);
        }

        public static GH_Colour ColourColour(GH_Colour a, GH_Colour b)
        {
            // The channels are widened to int, so a difference below zero stays negative, e.g. R
            // 10 minus 30 gives -20 before it reaches ColourFromARGB. Alpha comes from a alone and
            // is not subtracted.
            var R = Convert.ToInt32(a.Value.R) - b.Value.R;
            var B = Convert.ToInt32(a.Value.B) - b.Value.B;
            var G = Convert.ToInt32(a.Value.G) - b.Value.G;
            return ColourUtil.ColourFromARGB(a.Value.A, R, G, B);
        }
    }
}
