/*
 * Base for binary operations on Grasshopper quick-cast values. The constructor scans the concrete
 * subclass's static methods and records each one that takes two recognised quick-cast operand
 * types and returns a quick-cast, keyed by its operand-type pair. Perform looks up the operands'
 * pair and, for commutative operations, the reversed pair. It then invokes the method and turns a
 * missing method, a thrown exception or a null result into an error string. Static helpers
 * normalise inputs beforehand (booleans, whole numbers, 1x1 matrices and text become simpler
 * values). Other helpers build failure text and convert values to Rhino matrices or transforms.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Expressions;
using Grasshopper.Kernel.Types;
using MathComponents.ColourComponents;
using Rhino.Geometry;
using Complex = Grasshopper.Kernel.Types.Complex;

namespace MathComponents.Operations
{
    public abstract class Operation
    {
        private readonly object _lock = new object();
        /// <summary>
        /// Maps each operand-type pair to the static method that handles it. Keys are compared with
        /// OperandPair.Comparer.Instance, and the map is filled once per instance in the
        /// constructor.
        /// </summary>
        private Dictionary<OperandPair, MethodInfo> _map;

        private string _Name;
        private bool _Commutative;

        protected Operation(string name, bool commutative)
        {
            // Null, empty or whitespace-only names are rejected, since the name appears in every
            // failure message.
            if (string.IsNullOrWhiteSpace(name))
                throw new ArgumentNullException(nameof(name));

            _Name = name;
            _Commutative = commutative;

            if (_map is null)
            {
                lock (_lock)
                {
                    _map = new Dictionary<OperandPair, MethodInfo>(OperandPair.Comparer.Instance);

                    // GetType yields the runtime subclass, e.g. Addition, so that class's static
                    // methods are scanned even though this code runs in the base constructor.
                    Type t = this.GetType();
                    Type iqc = typeof(IGH_QuickCast);

                    foreach (MethodInfo mi in t.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static))
                    {
                        if (mi.IsGenericMethod)
                            continue;

                        // The return type must implement IGH_QuickCast; IGH_QuickCast itself
                        // qualifies, which lets a method return different concrete types.
                        if (!iqc.IsAssignableFrom(mi.ReturnType))
                            continue;

                        ParameterInfo[] pi = mi.GetParameters();
                        if (pi.Length != 2)
                            continue;

                        if (!iqc.IsAssignableFrom(pi[0].ParameterType))
                            continue;

                        if (!iqc.IsAssignableFrom(pi[1].ParameterType))
                            continue;

                        // Only the exact types listed in ParseQuickType register, so a parameter
                        // declared as IGH_QuickCast passes the checks above but is skipped here.
                        if (!ParseQuickType(pi[0].ParameterType, out var qtypeA))
                            continue;

                        if (!ParseQuickType(pi[1].ParameterType, out var qtypeB))
                            continue;

                        OperandPair pair = new OperandPair(qtypeA, qtypeB);
                        // Dictionary.Add throws on a duplicate key, so a subclass may declare only
                        // one method for each ordered operand-type pair.
                        _map.Add(pair, mi);
                    }
                }
            }
        }

        // NOTE: Bit hacky, but will have to do.
        private static bool ParseQuickType(Type type, out GH_QuickCastType match)
        {
            // Types are matched by exact equality with the GH_TypeLib type handles. Only these
            // nine wrapper types are recognised; anything else, including derived types, falls
            // through.
            if (type == GH_TypeLib.t_gh_bool)
                match = GH_QuickCastType.@bool;
            else if (type == GH_TypeLib.t_gh_int)
                match = GH_QuickCastType.@int;
            else if (type == GH_TypeLib.t_gh_number)
                match = GH_QuickCastType.num;
            else if (type == GH_TypeLib.t_gh_complexnumber)
                match = GH_QuickCastType.complex;
            else if (type == GH_TypeLib.t_gh_matrix)
                match = GH_QuickCastType.matrix;
            else if (type == GH_TypeLib.t_gh_interval)
                match = GH_QuickCastType.interval;
            else if (type == GH_TypeLib.t_gh_colour)
                match = GH_QuickCastType.col;
            else if (type == GH_TypeLib.t_gh_point)
                match = GH_QuickCastType.pt;
            else if (type == GH_TypeLib.t_gh_vector)
                match = GH_QuickCastType.vec;
            else
            {
                // The out value has to be assigned; returning false makes the constructor skip the
                // method.
                match = GH_QuickCastType.text;
                return false;
            }

            return true;
        }

        // NOTE: Not very optimal...
        public static List<IGH_QuickCast> GooToQuickType(IEnumerable<IGH_Goo> values)
        {
            // Null items, non-quick-cast items and values that simplify to null are dropped, so
            // the result can be shorter than the input and its indices need not match it.
            List<IGH_QuickCast> result = new List<IGH_QuickCast>();
            foreach (IGH_Goo goo in values)
            {
                if (goo is null)
                    continue;

                if (goo is IGH_QuickCast qc)
                {
                    // This xonversion is necessary to ensure matrices containing 
                    // a single value are treated as such, and textual versions of
                    // booleans, integers, numbers and complex numbers are also handled.
                    qc = SimplifyQuickType(qc);

                    if (qc != null)
                        result.Add(qc);
                }
            }
            return result;
        }

        public static IGH_QuickCast SimplifyQuickType(IGH_QuickCast type)
        {
            // The argument must be non-null, because QC_Type is read immediately.
            switch (type.QC_Type)
            {
                case GH_QuickCastType.@bool:
                    // Booleans become integers 1 or 0, so they take part in integer arithmetic.
                    if (((GH_Boolean)type).Value)
                        return new GH_Integer(1);
                    else
                        return new GH_Integer(0);

                case GH_QuickCastType.num:
                    double _double = ((GH_Number)type).Value;
                    // NaN, infinities, values outside the int range and fractional values stay
                    // numbers; only whole numbers in range become integers, e.g. 3.0 becomes
                    // integer 3 while 3.5 stays a number.
                    if (double.IsNaN(_double))
                        return type;
                    if (double.IsInfinity(_double))
                        return type;
                    if (_double < int.MinValue)
                        return type;
                    if (_double > int.MaxValue)
                        return type;
                    double _rounded = Math.Round(_double);
                    if (!_rounded.Equals(_double))
                        return type;
                    return new GH_Integer(Convert.ToInt32(_rounded));

                case GH_QuickCastType.matrix:
                    Rhino.Geometry.Matrix _matrix = ((GH_Matrix)type).Value;
                    // Null or empty matrices simplify to null, which GooToQuickType then drops.
                    if (_matrix is null)
                        return null;

                    if (_matrix.RowCount == 0)
                        return null;

                    if (_matrix.ColumnCount == 0)
                        return null;

                    // Matrices with more than one cell are kept. A 1x1 matrix becomes a number,
                    // which is simplified again, e.g. [[4]] becomes integer 4 and [[0.25]] becomes
                    // number 0.25.
                    if (_matrix.RowCount > 1)
                        return type;

                    if (_matrix.ColumnCount > 1)
                        return type;

                    // Convert matrices to single values if they are to be.
                    return SimplifyQuickType(new GH_Number(_matrix[0, 0]));

                case GH_QuickCastType.text:
                    // Text is evaluated as an expression, so "2+3" becomes integer 5. The parsed
                    // value is returned without further simplification, so "true" stays a boolean,
                    // whereas a boolean input becomes an integer.
                    return StringToQuickType(type.QC_Text());

                default:
                    return type;
            }
        }

        public static IGH_QuickCast StringToQuickType(string text)
        {
            GH_ExpressionParser _parser = new GH_ExpressionParser(false);

            text = GH_ExpressionSyntaxWriter.RewriteAll(text);
            GH_Variant _variant = _parser.Evaluate(text);

            if (_variant is null)
                return null;

            // A string result is parsed again recursively, a plane is reduced to its origin point,
            // and invalid or any other variant types yield null.
            switch (_variant.Type)
            {
                case GH_VariantType.invalid: return null;
                case GH_VariantType.@bool: return new GH_Boolean(_variant._Bool);
                case GH_VariantType.@int: return new GH_Integer(_variant._Int);
                case GH_VariantType.@double: return new GH_Number(_variant._Double);
                case GH_VariantType.complex: return new GH_ComplexNumber(_variant._Complex);
                case GH_VariantType.@string: return StringToQuickType(_variant._String);
                case GH_VariantType.point: return new GH_Point(_variant._Point);
                case GH_VariantType.plane: return new GH_Point(_variant._Plane.Origin);
                default: return null;
            }
        }

        protected string FailureMessage(IGH_QuickCast type1, IGH_QuickCast type2)
        {
            return FailureMessage(type1.QC_Type, type2.QC_Type);
        }

        protected string FailureMessage(GH_QuickCastType type1, GH_QuickCastType type2)
        {
            // Produces a message such as "Addition undefined between colours and integers."
            return $"{Name} undefined between {TypeName(type1)} and {TypeName(type2)}.";
        }

        internal static string TypeName(GH_QuickCastType type)
        {
            switch (type)
            {
                case GH_QuickCastType.@bool: return "booleans";
                case GH_QuickCastType.col: return "colours";
                case GH_QuickCastType.complex: return "complex numbers";
                case GH_QuickCastType.@int: return "integers";
                case GH_QuickCastType.interval: return "domains";
                case GH_QuickCastType.matrix: return "matrices";
                case GH_QuickCastType.num: return "numbers";
                case GH_QuickCastType.pt: return "points";
                case GH_QuickCastType.vec: return "vectors";
                case GH_QuickCastType.text: return "text";
                default: return "unknowns";
            }
        }

        /// <summary>
        /// Utility function to speed-up matrix-related calculations.
        /// </summary>
        protected static Transform MatrixToTransform(Rhino.Geometry.Matrix matrix)
        {
            // Exactly the top-left 4x4 block is copied, so the matrix needs at least four rows and
            // four columns; any further cells are ignored.
            Transform result = Transform.Identity;
            result.M00 = matrix[0, 0];
            result.M01 = matrix[0, 1];
            result.M02 = matrix[0, 2];
            result.M03 = matrix[0, 3];
            result.M10 = matrix[1, 0];
            result.M11 = matrix[1, 1];
            result.M12 = matrix[1, 2];
            result.M13 = matrix[1, 3];
            result.M20 = matrix[2, 0];
            result.M21 = matrix[2, 1];
            result.M22 = matrix[2, 2];
            result.M23 = matrix[2, 3];
            result.M30 = matrix[3, 0];
            result.M31 = matrix[3, 1];
            result.M32 = matrix[3, 2];
            result.M33 = matrix[3, 3];

            return result;
        }

        /// <summary>
        /// Lays out [real, imaginary] as one row, matching the 1x2 layout that complex-matrix
        /// arithmetic uses.
        /// </summary>
        protected static Rhino.Geometry.Matrix ToRowMatrix(Complex complex)
        {
            Rhino.Geometry.Matrix result = new Rhino.Geometry.Matrix(1, 2);

            result[0, 0] = complex.Real;
            result[0, 1] = complex.Imaginary;

            return result;
        }

        /// <summary>
        /// Produces a 1x3 row [X, Y, Z]; ToColumnMatrix gives the 3x1 transpose.
        /// </summary>
        protected static Rhino.Geometry.Matrix ToRowMatrix(Point3d point)
        {
            Rhino.Geometry.Matrix result = new Rhino.Geometry.Matrix(1, 3);

            result[0, 0] = point.X;
            result[0, 1] = point.Y;
            result[0, 2] = point.Z;

            return result;
        }

        protected static Rhino.Geometry.Matrix ToRowMatrix(Vector3d vector)
        {
            Rhino.Geometry.Matrix result = new Rhino.Geometry.Matrix(1, 3);

            result[0, 0] = vector.X;
            result[0, 1] = vector.Y;
            result[0, 2] = vector.Z;

            return result;
        }

        /// <summary>
        /// Produces a 2x1 column, with the real part in row 0 and the imaginary part in row 1.
        /// </summary>
        protected static Rhino.Geometry.Matrix ToColumnMatrix(Complex complex)
        {
            Rhino.Geometry.Matrix result = new Rhino.Geometry.Matrix(2, 1);

            result[0, 0] = complex.Real;
            result[1, 0] = complex.Imaginary;

            return result;
        }

        protected static Rhino.Geometry.Matrix ToColumnMatrix(Point3d point)
        {
            Rhino.Geometry.Matrix result = new Rhino.Geometry.Matrix(3, 1);

            result[0, 0] = point.X;
            result[1, 0] = point.Y;
            result[2, 0] = point.Z;

            return result;
        }

        protected static Rhino.Geometry.Matrix ToColumnMatrix(Vector3d vector)
        {
            Rhino.Geometry.Matrix result = new Rhino.Geometry.Matrix(3, 1);

            result[0, 0] = vector.X;
            result[1, 0] = vector.Y;
            result[2, 0] = vector.Z;

            return result;
        }

        public string Name
        {
            get { return _Name; }
        }

        /// <summary>
        /// Perform consults this only when no method is registered for the operands in their given
        /// order.
        /// </summary>
        public bool Commutative
        {
            get { return _Commutative; }
        }

        /// <summary>
        /// Executes the operation
        /// </summary>
        /// 
        /// <param name="operandA">The first operand.</param>
        /// <param name="operandB">The second operand.</param>
        /// <param name="result">The result of the operation if successful.</param>
        /// 
        /// <returns>
        /// Returns null if the operation succeeded, returns a string with an error message otherwise.
        /// </returns>
        public string Perform(IGH_QuickCast operandA, IGH_QuickCast operandB, out IGH_QuickCast result)
        {
            MethodInfo method = null;
            // Both operands must be non-null, since their types are read before any lookup.
            var type1 = operandA.QC_Type;
            var type2 = operandB.QC_Type;

            OperandPair pair = new OperandPair(type1, type2);
            _map.TryGetValue(pair, out method);

            // The reversed pair is tried only for differing types, because swapping two equal
            // types gives the same key. The operands are swapped even if this lookup also fails,
            // so the failure message then names the types in reversed order. Example: Integer +
            // Matrix finds (matrix, integer) and calls MatrixInteger with the matrix first.
            if (method is null && Commutative && type1 != type2)
            {
                pair = new OperandPair(type2, type1);
                _map.TryGetValue(pair, out method);

                IGH_QuickCast temp = operandA;
                operandA = operandB;
                operandB = temp;
            }

            if (method is null)
            {
                result = null;
                return FailureMessage(operandA, operandB);
            }

            // Execute the operation
            try
            {
                // The methods are static, so the target is null. MethodInfo.Invoke wraps
                // exceptions thrown inside the method, such as the matrix size check, in a
                // TargetInvocationException before they reach the catch.
                object obj = method.Invoke(null, new object[] { operandA, operandB });
                // The constructor registers only methods whose return type implements
                // IGH_QuickCast, so this cast holds for any non-null result.
                result = (IGH_QuickCast)obj;
            }
            catch (Exception e)
            {
                result = null;
                return e.Message;
            }

            // A method can return null without throwing, e.g. MatrixFloat with a null matrix; that
            // case gets its own message.
            if (result is null)
                return "Operation did not yield a valid result.";
            else
                return null;
        }
    }
}
