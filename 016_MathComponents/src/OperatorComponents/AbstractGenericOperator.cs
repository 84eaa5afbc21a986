/*
 * Provides a base Grasshopper component for two-operand operators that take generic inputs A and B
 * and produce one Result. SolveInstance reads both inputs and turns any text input into a value by
 * evaluating it as an expression through StringToQC. It then switches on the quick-cast type of A,
 * then on the type of B, and calls one typed hook such as IntInt, NumNum or PtVec. Each hook is
 * virtual and, unless a subclass overrides it, reports an error naming the operator and returns
 * null. Subclasses register the two inputs at indices 0 and 1 and override only the pairs they
 * support, while the single output is registered here.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Expressions;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace MathComponents.OperatorComponents
{
    /// <summary>
    /// IGH_InitCodeAware lets Grasshopper hand the component an init code string through
    /// SetInitCode.
    /// </summary>
    public abstract class AbstractGenericOperator : Grasshopper.Kernel.GH_Component, Grasshopper.Kernel.IGH_InitCodeAware
    {
        #region Component Constructors
        /// <summary>
        /// Places the component under the Maths category and Operators subcategory; the name given
        /// here is also what Name inserts into every error message below.
        /// </summary>
        protected AbstractGenericOperator(string name, string abbreviation, string description) :
            base(name, abbreviation, description, "Maths", "Operators")
        {
        }

        /// <summary>
        /// Overload for subclasses that need a different category or subcategory.
        /// </summary>
        protected AbstractGenericOperator(string name, string abbreviation, string description, string category, string subcategory) :
            base(name, abbreviation, description, category, subcategory)
        {
        }
        #endregion


        /// <summary>
        /// Receives the init code through IGH_InitCodeAware and gives it to input index 1, which in
        /// the subclasses shown is operand B.
        /// </summary>
        public void SetInitCode(string code)
        {
            AssignInitCodeToInputParameter(1, code);
        }


        #region Input, Output setting of abstract
        /// <summary>
        /// Registers nothing; each subclass supplies the operands, and SolveInstance reads them at
        /// indices 0 and 1, so both must be registered in that order.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
        }

        /// <summary>
        /// The only output sits at index 0, the index every DA.SetData call in SolveInstance
        /// writes; its description embeds Name, giving "The result of the Addition", for example.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Result", "R", "The result of the " + Name, GH_ParamAccess.item);
        }
        #endregion


        #region Solve Instance
        /// <summary>
        /// Runs for each matched pair of A and B items: text is first resolved to a value, then the
        /// outer switch picks a branch by A's type and the inner switch by B's, and the hook's
        /// return value is written to Result.
        /// </summary>
        protected override void SolveInstance(Grasshopper.Kernel.IGH_DataAccess DA)
        {
            // Declared as IGH_QuickCast so one variable can hold any basic type and be converted
            // on demand with QC_Int, QC_Num, QC_Complex, QC_Pt, QC_Vec or QC_Col.
            IGH_QuickCast A = null;
            IGH_QuickCast B = null;

            // If either input has no usable item, GetData returns false and the method ends with
            // no output and no message; because of the &&, B is not read when A fails.
            if (DA.GetData(0, ref A) && DA.GetData(1, ref B))
            {
                // Text is resolved before dispatch so the switch only sees the evaluated type; a
                // text such as "2*3" is replaced by its numeric result.
                if (A.QC_Type == GH_QuickCastType.text)
                {
                    // StringToQC gives null for text that fails to evaluate or yields an
                    // unsupported kind, which ends this solve with an error.
                    A = StringToQC(A.QC_Text());
                    if (A is null)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Text could not be evaluated as an expression");
                        return;
                    }
                }

                // B gets the same treatment after A, so when A's text fails, B's text is never
                // evaluated and only one error is shown.
                if (B.QC_Type == GH_QuickCastType.text)
                {
                    B = StringToQC(B.QC_Text());
                    if (B is null)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Text could not be evaluated as an expression");
                        return;
                    }
                }

                // In the branches below, int and bool are handled alike, with a bool read through
                // QC_Int; mixing with a num widens both to double, and mixing with complex
                // converts both through QC_Complex.
                switch (A.QC_Type)
                {
                    case GH_QuickCastType.@int:
                        {
                            switch (B.QC_Type)
                            {
                                case GH_QuickCastType.@int:
                                    {
                                        DA.SetData(0, IntInt(A.QC_Int(), B.QC_Int()));
                                        break;
                                    }

                                // A bool B is read as an integer through QC_Int, so int with bool
                                // still goes to IntInt.
                                case GH_QuickCastType.@bool:
                                    {
                                        DA.SetData(0, IntInt(A.QC_Int(), B.QC_Int()));
                                        break;
                                    }

                                // Both sides are read with QC_Num, so the integer is widened; A =
                                // 2 and B = 0.5 call NumNum(2.0, 0.5).
                                case GH_QuickCastType.num:
                                    {
                                        DA.SetData(0, NumNum(A.QC_Num(), B.QC_Num()));
                                        break;
                                    }

                                // Both operands are converted with QC_Complex, so the integer
                                // reaches CpxCpx as a complex value.
                                case GH_QuickCastType.complex:
                                    {
                                        DA.SetData(0, CpxCpx(A.QC_Complex(), B.QC_Complex()));
                                        break;
                                    }

                                case GH_QuickCastType.pt:
                                    {
                                        DA.SetData(0, NumPt(A.QC_Int(), B.QC_Pt()));
                                        break;
                                    }

                                case GH_QuickCastType.vec:
                                    {
                                        DA.SetData(0, NumVec(A.QC_Int(), B.QC_Vec()));
                                        break;
                                    }

                                case GH_QuickCastType.col:
                                    {
                                        DA.SetData(0, NumCol(A.QC_Int(), B.QC_Col()));
                                        break;
                                    }
                            }

                            break;
                        }

                    // The bool row mirrors the int row case for case.
                    case GH_QuickCastType.@bool:
                        {
                            switch (B.QC_Type)
                            {
                                case GH_QuickCastType.@int:
                                    {
                                        DA.SetData(0, IntInt(A.QC_Int(), B.QC_Int()));
                                        break;
                                    }

                                case GH_QuickCastType.@bool:
                                    {
                                        DA.SetData(0, IntInt(A.QC_Int(), B.QC_Int()));
                                        break;
                                    }

                                case GH_QuickCastType.num:
                                    {
                                        DA.SetData(0, NumNum(A.QC_Num(), B.QC_Num()));
                                        break;
                                    }

                                case GH_QuickCastType.complex:
                                    {
                                        DA.SetData(0, CpxCpx(A.QC_Complex(), B.QC_Complex()));
                                        break;
                                    }

                                case GH_QuickCastType.pt:
                                    {
                                        DA.SetData(0, NumPt(A.QC_Int(), B.QC_Pt()));
                                        break;
                                    }

                                case GH_QuickCastType.vec:
                                    {
                                        DA.SetData(0, NumVec(A.QC_Int(), B.QC_Vec()));
                                        break;
                                    }

                                case GH_QuickCastType.col:
                                    {
                                        DA.SetData(0, NumCol(A.QC_Int(), B.QC_Col()));
                                        break;
                                    }
                            }

                            break;
                        }

                    case GH_QuickCastType.num:
                        {
                            switch (B.QC_Type)
                            {
                                case GH_QuickCastType.@int:
                                    {
                                        // B is read through QC_Int and implicitly widened to
                                        // NumNum's double parameter; A = 1.5 and B = 2 call
                                        // NumNum(1.5, 2.0).
                                        DA.SetData(0, NumNum(A.QC_Num(), B.QC_Int()));
                                        break;
                                    }

                                case GH_QuickCastType.@bool:
                                    {
                                        DA.SetData(0, NumNum(A.QC_Num(), B.QC_Int()));
                                        break;
                                    }

                                case GH_QuickCastType.num:
                                    {
                                        DA.SetData(0, NumNum(A.QC_Num(), B.QC_Num()));
                                        break;
                                    }

                                case GH_QuickCastType.complex:
                                    {
                                        DA.SetData(0, CpxCpx(A.QC_Complex(), B.QC_Complex()));
                                        break;
                                    }

                                // A number with a point or a vector keeps the number on the left,
                                // as in NumPt(A, point) and NumVec(A, vector), so operand order
                                // reaches the hook unchanged.
                                case GH_QuickCastType.pt:
                                    {
                                        DA.SetData(0, NumPt(A.QC_Num(), B.QC_Pt()));
                                        break;
                                    }

                                case GH_QuickCastType.vec:
                                    {
                                        DA.SetData(0, NumVec(A.QC_Num(), B.QC_Vec()));
                                        break;
                                    }

                                case GH_QuickCastType.col:
                                    {
                                        DA.SetData(0, NumCol(A.QC_Num(), B.QC_Col()));
                                        break;
                                    }
                            }

                            break;
                        }

                    // Any scalar partner lifts both operands to complex; complex with a point,
                    // vector or colour reports an error naming both types and writes no output.
                    case GH_QuickCastType.complex:
                        {
                            switch (B.QC_Type)
                            {
                                case GH_QuickCastType.@int:
                                    {
                                        DA.SetData(0, CpxCpx(A.QC_Complex(), B.QC_Complex()));
                                        break;
                                    }

                                case GH_QuickCastType.@bool:
                                    {
                                        DA.SetData(0, CpxCpx(A.QC_Complex(), B.QC_Complex()));
                                        break;
                                    }

                                case GH_QuickCastType.num:
                                    {
                                        DA.SetData(0, CpxCpx(A.QC_Complex(), B.QC_Complex()));
                                        break;
                                    }

                                case GH_QuickCastType.complex:
                                    {
                                        DA.SetData(0, CpxCpx(A.QC_Complex(), B.QC_Complex()));
                                        break;
                                    }

                                case GH_QuickCastType.pt:
                                    {
                                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, Name + " is not defined for [Complex] and [Point]");
                                        break;
                                    }

                                case GH_QuickCastType.vec:
                                    {
                                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, Name + " is not defined for [Complex] and [Vector]");
                                        break;
                                    }

                                case GH_QuickCastType.col:
                                    {
                                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, Name + " is not defined for [Complex] and [Colour]");
                                        break;
                                    }
                            }

                            break;
                        }

                    // A point with a scalar calls PtNum with the number second; with another point
                    // it calls PtPt, and with a vector PtVec.
                    case GH_QuickCastType.pt:
                        {
                            switch (B.QC_Type)
                            {
                                case GH_QuickCastType.@int:
                                    {
                                        DA.SetData(0, PtNum(A.QC_Pt(), B.QC_Int()));
                                        break;
                                    }

                                case GH_QuickCastType.@bool:
                                    {
                                        DA.SetData(0, PtNum(A.QC_Pt(), B.QC_Int()));
                                        break;
                                    }

                                case GH_QuickCastType.num:
                                    {
                                        DA.SetData(0, PtNum(A.QC_Pt(), B.QC_Num()));
                                        break;
                                    }

                                case GH_QuickCastType.complex:
                                    {
                                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, Name + " is not defined for [Point] and [Complex]");
                                        break;
                                    }

                                case GH_QuickCastType.pt:
                                    {
                                        DA.SetData(0, PtPt(A.QC_Pt(), B.QC_Pt()));
                                        break;
                                    }

                                case GH_QuickCastType.vec:
                                    {
                                        DA.SetData(0, PtVec(A.QC_Pt(), B.QC_Vec()));
                                        break;
                                    }

                                case GH_QuickCastType.col:
                                    {
                                        DA.SetData(0, ColCol(A.QC_Col(), B.QC_Col()));
                                        break;
                                    }
                            }

                            break;
                        }

                    // The vector row follows the point row: scalars go to VecNum, a point to
                    // VecPt, and another vector to VecVec.
                    case GH_QuickCastType.vec:
                        {
                            switch (B.QC_Type)
                            {
                                case GH_QuickCastType.@int:
                                    {
                                        DA.SetData(0, VecNum(A.QC_Vec(), B.QC_Int()));
                                        break;
                                    }

                                case GH_QuickCastType.@bool:
                                    {
                                        DA.SetData(0, VecNum(A.QC_Vec(), B.QC_Int()));
                                        break;
                                    }

                                case GH_QuickCastType.num:
                                    {
                                        DA.SetData(0, VecNum(A.QC_Vec(), B.QC_Num()));
                                        break;
                                    }

                                case GH_QuickCastType.complex:
                                    {
                                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, Name + " is not defined for [Vector] and [Complex]");
                                        break;
                                    }

                                case GH_QuickCastType.pt:
                                    {
                                        DA.SetData(0, VecPt(A.QC_Vec(), B.QC_Pt()));
                                        break;
                                    }

                                case GH_QuickCastType.vec:
                                    {
                                        DA.SetData(0, VecVec(A.QC_Vec(), B.QC_Vec()));
                                        break;
                                    }

                                case GH_QuickCastType.col:
                                    {
                                        DA.SetData(0, ColCol(A.QC_Col(), B.QC_Col()));
                                        break;
                                    }
                            }

                            break;
                        }

                    // A colour with a scalar calls ColNum, keeping the colour as the first
                    // argument.
                    case GH_QuickCastType.col:
                        {
                            switch (B.QC_Type)
                            {
                                case GH_QuickCastType.@int:
                                    {
                                        DA.SetData(0, ColNum(A.QC_Col(), B.QC_Int()));
                                        break;
                                    }

                                case GH_QuickCastType.@bool:
                                    {
                                        DA.SetData(0, ColNum(A.QC_Col(), B.QC_Int()));
                                        break;
                                    }

                                case GH_QuickCastType.num:
                                    {
                                        DA.SetData(0, ColNum(A.QC_Col(), B.QC_Num()));
                                        break;
                                    }

                                case GH_QuickCastType.complex:
                                    {
                                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, Name + " is not defined for [Color] and [Complex]");
                                        break;
                                    }

                                case GH_QuickCastType.pt:
                                    {
                                        DA.SetData(0, ColCol(A.QC_Col(), B.QC_Col()));
                                        break;
                                    }

                                case GH_QuickCastType.vec:
                                    {
                                        DA.SetData(0, ColCol(A.QC_Col(), B.QC_Col()));
                                        break;
                                    }

                                case GH_QuickCastType.col:
                                    {
                                        DA.SetData(0, ColCol(A.QC_Col(), B.QC_Col()));
                                        break;
                                    }
                            }

                            break;
                        }
                }
            }
        }
        #endregion

        /// <summary>
        /// Evaluates text as a Grasshopper expression and wraps the result in a matching goo type,
        /// or returns null; being internal static, other classes in the assembly can call it
        /// without a component instance.
        /// </summary>
        internal static IGH_QuickCast StringToQC(string s)
        {
            var ghEp = new GH_ExpressionParser(false);
            s = GH_ExpressionSyntaxWriter.RewriteAll(s);
            var variant = ghEp.Evaluate(s);
            // A null variant means evaluation produced no value; SolveInstance turns the returned
            // null into its error message.
            if (variant is null)
            {
                return null;
            }

            // Only the kinds listed map to a goo type; any other kind falls to default and returns
            // null, just as text that fails to evaluate does.
            switch (variant.Type)
            {
                case GH_VariantType.@bool:
                    return new GH_Boolean(variant._Bool);
                case GH_VariantType.@int:
                    return new GH_Integer(variant._Int);
                case GH_VariantType.@double:
                    return new GH_Number(variant._Double);
                case GH_VariantType.complex:
                    return new GH_ComplexNumber(variant._Complex);
                // A string result is evaluated again, so an expression whose value is itself
                // expression text is resolved further, down to a non-string value.
                case GH_VariantType.@string:
                    return StringToQC(variant._String);
                case GH_VariantType.point:
                    return new GH_Point(variant._Point);
                // A plane collapses to its origin as a GH_Point, so planes take the point branches
                // of SolveInstance.
                case GH_VariantType.plane:
                    return new GH_Point(variant._Plane.Origin);
                default:
                    return null;
            }
        }

        #region Virtual Operations
        /// <summary>
        /// Default hooks: each reports an error naming this operator and the operand kinds, then
        /// returns null as the value handed to DA.SetData; subclasses override only the pairs they
        /// support and the rest keep this behaviour.
        /// </summary>
        protected virtual System.Object CpxCpx(Complex A, Complex B)
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, Name + " isn't defined for two Complex Numbers");
            return null;
        }

        /// <summary>
        /// NumNum also receives every int/num and bool/num mix, so overriding it covers those pairs
        /// too.
        /// </summary>
        protected virtual System.Object NumNum(double A, double B)
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, Name + " isn't defined for two Numbers");
            return null;
        }

        /// <summary>
        /// IntInt receives every int and bool combination.
        /// </summary>
        protected virtual System.Object IntInt(int A, int B)
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, Name + " isn't defined for two Integers");
            return null;
        }

        protected virtual System.Object PtPt(Point3d A, Point3d B)
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, Name + " isn't defined for two Points");
            return null;
        }

        protected virtual System.Object VecVec(Vector3d A, Vector3d B)
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, Name + " isn't defined for two Vectors");
            return null;
        }

        protected virtual System.Object PtVec(Point3d A, Vector3d B)
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, Name + " isn't defined for a Point and a Vector");
            return null;
        }

        protected virtual System.Object VecPt(Vector3d A, Point3d B)
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, Name + " isn't defined for a Vector and a Point");
            return null;
        }

        protected virtual System.Object VecNum(Vector3d A, double B)
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, Name + " isn't defined for a Vector and a Number");
            return null;
        }

        protected virtual System.Object NumVec(double A, Vector3d B)
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, Name + " isn't defined for a Number and a Vector");
            return null;
        }

        protected virtual System.Object PtNum(Point3d A, double B)
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, Name + " isn't defined for a Point and a Number");
            return null;
        }

        protected virtual System.Object NumPt(double A, Point3d B)
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, Name + " isn't defined for a Number and a Point");
            return null;
        }

        protected virtual System.Object ColCol(Color A, Color B)
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, Name + " isn't defined for two Colours");
            return null;
        }

        /// <summary>
        /// ColNum takes the colour first and NumCol the number first, so an operation meant to work
        /// in either order needs both overridden, or one order reports an error.
        /// </summary>
        protected virtual System.Object ColNum(Color A, double B)
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, Name + " isn't defined for a Colour and a Number");
            return null;
        }

        protected virtual System.Object NumCol(double A, Color B)
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, Name + " isn't defined for a Number and a Colour");
            return null;
        }
        #endregion
    }
}
