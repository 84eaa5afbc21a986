/*
 * Holds the multiplication rules for pairs of Grasshopper value types, exposed through a single
 * shared Multiplication instance. Each static method takes two goo values and returns a new goo
 * product. Some methods pick the result type at run time, so they return IGH_QuickCast. Matrix
 * mixes choose their method from the matrix shape, and shapes that fit no rule throw an Exception.
 * Colour products rebuild the colour through ColourFromARGB, which comes from ColourUtil.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino.Runtime;
using static MathComponents.ColourComponents.ColourUtil;

namespace MathComponents.Operations
{
    public class Multiplication : Operation
    {
        /// <summary>
        /// The one shared instance; the private constructor keeps other code from creating more.
        /// </summary>
        private static Multiplication _Instance = new Multiplication();

        public static Multiplication Instance
        {
            get
            {
                return _Instance;
            }
        }

        private Multiplication() : base("Multiplication", true)
        {
        }

        // special
        public static IGH_QuickCast IntegerInteger(GH_Integer a, GH_Integer b)
        {
            // The product is computed in 64 bits so it cannot overflow: 50000 * 50000 =
            // 2,500,000,000 exceeds int.MaxValue (2,147,483,647), so it comes back as a GH_Number,
            // while 1000 * 1000 stays a GH_Integer.
            long product = Convert.ToInt64(a.Value) * b.Value;

            if (product > int.MaxValue || product < int.MinValue)
            {
                return new GH_Number(Convert.ToDouble(product));
            }
            else
            {
                return new GH_Integer(Convert.ToInt32(product));
            }
        }

        // float

        public static GH_Number FloatFloat(GH_Number a, GH_Number b)
        {
            return new GH_Number(a.Value * b.Value);
        }

        public static GH_ComplexNumber ComplexComplex(GH_ComplexNumber a, GH_ComplexNumber b)
        {
            return new GH_ComplexNumber(a.Value * b.Value);
        }

        /// <summary>
        /// The method name lists the integer first, but the parameters take the number first and
        /// the integer second.
        /// </summary>
        public static GH_Number IntegerFloat(GH_Number a, GH_Integer b)
        {
            return new GH_Number(a.Value * b.Value);
        }

        /// <summary>
        /// The integer is made into a complex number with a zero imaginary part before the complex
        /// product is taken.
        /// </summary>
        public static GH_ComplexNumber IntegerComplex(GH_ComplexNumber a, GH_Integer b)
        {
            return new GH_ComplexNumber(a.Value * new Complex(b.Value, 0.0));
        }

        public static GH_ComplexNumber ComplexFloat(GH_ComplexNumber a, GH_Number b)
        {
            return new GH_ComplexNumber(a.Value * new Complex(b.Value, 0.0));
        }

        public static GH_Matrix MatrixMatrix(GH_Matrix a, GH_Matrix b)
        {
            Matrix matrix1 = a.Value;
            Matrix matrix2 = b.Value;

            // The rule is columns of A equal rows of B: a 2x3 times a 3x4 gives a 2x4, while a 2x3
            // times a 2x3 throws.
            if (matrix1.ColumnCount != matrix2.RowCount)
            {
                throw new Exception("Matrix multiplication is only defined if the number of columns in A matches the number of rows in B.");
            }

            Matrix newmatrix = matrix1 * matrix2;

            return new GH_Matrix(newmatrix);
        }

        public static GH_Matrix MatrixInteger(GH_Matrix a, GH_Integer b)
        {
            // A factor of 1 returns the input wrapper itself rather than a new matrix, so the
            // caller gets back the same object.
            if (b.Value == 1) return a;

            return MatrixFloat(a, new GH_Number((double)b.Value));
        }

        public static GH_Matrix MatrixFloat(GH_Matrix a, GH_Number b)
        {
            // The factor is compared exactly with 1.0, so a value such as 0.9999999 still goes
            // through the full copy and scale.
            if (b.Value.Equals(1.0)) return a;

            // The matrix is duplicated before scaling so the input matrix is left unchanged.
            Matrix newmatrix = a.Value.Duplicate();

            for (int row = 0; row <= newmatrix.RowCount - 1; row++)
            {
                for (int col = 0; col <= newmatrix.ColumnCount - 1; col++)
                {
                    newmatrix[row, col] *= b.Value;
                }
            }

            return new GH_Matrix(newmatrix);
        }

        public static GH_Matrix MatrixComplex(GH_Matrix a, GH_ComplexNumber b)
        {
            Matrix matrixA = a.Value;

            // The shape picks how the complex number is laid out: an Nx1 matrix is multiplied by
            // its row form, an Nx2 matrix by its column form, and any other column count throws.
            if (matrixA.ColumnCount == 1)
            {
                Matrix matrixB = ToRowMatrix(b.Value);

                return new GH_Matrix(matrixA * matrixB);
            }
            else if (matrixA.ColumnCount == 2)
            {
                Matrix matrixB = ToColumnMatrix(b.Value);

                return new GH_Matrix(matrixA * matrixB);
            }
            else
            {
                throw new Exception("Only matrices with one or two columns can be multiplied by complex numbers.");
            }
        }

        public static GH_Matrix ComplexMatrix(GH_ComplexNumber a, GH_Matrix b)
        {
            Matrix matrixB = b.Value;

            // This mirrors MatrixComplex with the complex number on the left: a 1xN matrix takes
            // the column form, a 2xN matrix takes the row form.
            if (matrixB.RowCount == 1)
            {
                Matrix matrixA = ToColumnMatrix(a.Value);

                return new GH_Matrix(matrixA * matrixB);
            }
            else if (matrixB.RowCount == 2)
            {
                Matrix matrixA = ToRowMatrix(a.Value);

                return new GH_Matrix(matrixA * matrixB);
            }
            else
            {
                throw new Exception("Complex numbers can only be multiplied by matrices with one or two rows.");
            }
        }

        // Special Kommandos

        public static IGH_QuickCast MatrixVector(GH_Matrix a, GH_Vector b)
        {
            Matrix matrixA = a.Value;

            // The branches are tested in order, so a 1x1 matrix takes this branch and a 3x3 matrix
            // takes the next one, giving a matrix rather than a transformed vector.
            if (matrixA.ColumnCount == 1)
            {
                Matrix matrixB = ToRowMatrix(b.Value);

                return new GH_Matrix(matrixA * matrixB);
            }
            else if (matrixA.ColumnCount == 3)
            {
                Matrix matrixB = ToColumnMatrix(b.Value);

                return new GH_Matrix(matrixA * matrixB);
            }
            else if (matrixA.RowCount == 4 && matrixA.ColumnCount == 4)
            {
                Transform t = MatrixToTransform(matrixA);
                Vector3d v = b.Value;

                v.Transform(t);

                return new GH_Vector(v);
            }
            else
            {
                throw new Exception("Matrix vector multiplication is only defined for 1xN, 3xN and 4x4 matrices.");
            }
        }

        /// <summary>
        /// This mirrors MatrixVector with the vector on the left, testing the row count of the
        /// matrix instead of the column count.
        /// </summary>
        public static IGH_QuickCast VectorMatrix(GH_Vector a, GH_Matrix b)
        {
            Matrix matrixB = b.Value;

            if (matrixB.RowCount == 1)
            {
                Matrix matrixA = ToColumnMatrix(a.Value);

                return new GH_Matrix(matrixA * matrixB);
            }
            else if (matrixB.RowCount == 3)
            {
                Matrix matrixA = ToRowMatrix(a.Value);

                return new GH_Matrix(matrixA * matrixB);
            }
            else if (matrixB.RowCount == 4 && matrixB.ColumnCount == 4)
            {
                Transform t = MatrixToTransform(matrixB);
                Vector3d v = a.Value;

                v.Transform(t);

                return new GH_Vector(v);
            }
            else
            {
                throw new Exception("Vector matrix multiplication is only defined for Nx1, Nx3 and 4x4 matrices.");
            }
        }

        /// <summary>
        /// This follows the same shape rules as MatrixVector, but the 4x4 case transforms a copy of
        /// the point and returns a GH_Point.
        /// </summary>
        public static IGH_QuickCast MatrixPoint(GH_Matrix a, GH_Point b)
        {
            Matrix matrixA = a.Value;

            if (matrixA.ColumnCount == 1)
            {
                Matrix matrixB = ToRowMatrix(b.Value);

                return new GH_Matrix(matrixA * matrixB);
            }
            else if (matrixA.ColumnCount == 3)
            {
                Matrix matrixB = ToColumnMatrix(b.Value);

                return new GH_Matrix(matrixA * matrixB);
            }
            else if (matrixA.RowCount == 4 && matrixA.ColumnCount == 4)
            {
                Transform t = MatrixToTransform(matrixA);
                Point3d v = b.Value;

                v.Transform(t);

                return new GH_Point(v);
            }
            else
            {
                throw new Exception("Matrix point multiplication is only defined for 1xN, 3xN and 4x4 matrices.");
            }
        }

        /// <summary>
        /// This mirrors MatrixPoint with the point on the left, testing the matrix row count.
        /// </summary>
        public static IGH_QuickCast PointMatrix(GH_Point a, GH_Matrix b)
        {
            Matrix matrixB = b.Value;

            if (matrixB.RowCount == 1)
            {
                Matrix matrixA = ToColumnMatrix(a.Value);

                return new GH_Matrix(matrixA * matrixB);
            }
            else if (matrixB.RowCount == 3)
            {
                Matrix matrixA = ToRowMatrix(a.Value);

                return new GH_Matrix(matrixA * matrixB);
            }
            else if (matrixB.RowCount == 4 && matrixB.ColumnCount == 4)
            {
                Transform t = MatrixToTransform(matrixB);
                Point3d p = a.Value;

                p.Transform(t);

                return new GH_Point(p);
            }
            else
            {
                throw new Exception("Point matrix multiplication is only defined for Nx1, Nx3 and 4x4 matrices.");
            }
        }

        /// <summary>
        /// Multiplying two RhinoCommon Vector3d values gives their dot product, so the result is a
        /// number: (1,2,3)·(4,5,6) = 32.
        /// </summary>
        public static GH_Number VectorVector(GH_Vector a, GH_Vector b)
        {
            return new GH_Number(a.Value * b.Value);
        }

        public static GH_Point PointPoint(GH_Point a, GH_Point b)
        {
            // Points multiply component by component: (1,2,3) and (4,5,6) give (4,10,18).
            return new GH_Point(new Point3d(a.Value.X * b.Value.X, a.Value.Y * b.Value.Y, a.Value.Z * b.Value.Z));
        }

        public static GH_Point PointVector(GH_Point a, GH_Vector b)
        {
            return new GH_Point(new Point3d(a.Value.X * b.Value.X, a.Value.Y * b.Value.Y, a.Value.Z * b.Value.Z));
        }

        public static GH_Vector VectorNumber(GH_Vector a, GH_Number b)
        {
            return new GH_Vector(a.Value * b.Value);
        }

        public static GH_Vector VectorInteger(GH_Vector a, GH_Integer b)
        {
            return new GH_Vector(a.Value * (double)b.Value);
        }

        public static GH_Point PointNumber(GH_Point a, GH_Number b)
        {
            return new GH_Point(a.Value * b.Value);
        }

        public static GH_Point PointInteger(GH_Point a, GH_Integer b)
        {
            return new GH_Point(a.Value * (double)b.Value);
        }

        public static GH_Colour ColourColour(GH_Colour a, GH_Colour b)
        {
            // Each channel is scaled to 0..1 so the product stays in range. The channel value 128
            // combined with 128 gives 0.502 * 0.502 * 255 ≈ 64.25, which becomes 64, and any
            // channel combined with 255 is unchanged.
            var Ar = a.Value.R / 255.0;
            var Ab = a.Value.B / 255.0;
            var Ag = a.Value.G / 255.0;
            var Aa = a.Value.A / 255.0;

            var Br = b.Value.R / 255.0;
            var Bb = b.Value.B / 255.0;
            var Bg = b.Value.G / 255.0;
            var Ba = b.Value.A / 255.0;

            // Convert.ToInt32 rounds to the nearest integer, with exact halves going to the even
            // neighbour.
            var Cr = Convert.ToInt32(255.0 * (Ar * Br));
            var Cb = Convert.ToInt32(255.0 * (Ab * Bb));
            var Cg = Convert.ToInt32(255.0 * (Ag * Bg));
            var Ca = Convert.ToInt32(255.0 * (Aa * Ba));

            return ColourFromARGB(Ca, Cr, Cg, Cb);
        }

        public static GH_Colour ColourNumber(GH_Colour a, GH_Number b)
        {
            // Only red, green and blue are scaled and alpha is kept. The results are passed to
            // ColourFromARGB unclamped here, so a red of 200 times 2 arrives as 400.
            double Cr = a.Value.R * b.Value;
            double Cb = a.Value.B * b.Value;
            double Cg = a.Value.G * b.Value;

            int vr = Convert.ToInt32(Cr);
            int vb = Convert.ToInt32(Cb);
            int vg = Convert.ToInt32(Cg);

            return ColourFromARGB(a.Value.A, vr, vg, vb);
        }

        public static GH_Colour ColourInteger(GH_Colour a, GH_Integer b)
        {
            // The checked context throws OverflowException if a channel product leaves the int
            // range. A channel of 255 times 2 is passed on as 510 with no clamping here, and alpha
            // is kept.
            int Cr = checked(a.Value.R * b.Value);
            int Cb = checked(a.Value.B * b.Value);
            int Cg = checked(a.Value.G * b.Value);

            return ColourFromARGB(a.Value.A, Cr, Cg, Cb);
        }
    }
}
