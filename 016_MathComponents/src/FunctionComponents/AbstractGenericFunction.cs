/*
 * Base for single-input math components that take one generic value, work out what kind it is and
 * pass it to a matching virtual overload. BeforeSolveInstance copies the first input's degrees
 * flag into m_degrees before SolveInstance runs. SolveInstance then parses text through
 * AbstractGenericOperator.StringToQC and, when the flag is set, converts every numeric part to
 * radians. It calls Func_Int, Func_Num, Func_Cpx, Func_Dom, Func_Pt or Func_Vec and writes
 * whatever comes back to the single output. Subclasses override only the overloads their function
 * supports; the others add an error and yield null.
 */
using System;


using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Geometry;

using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Parameters;
using Rhino;
using MathComponents.OperatorComponents;

namespace MathComponents.FunctionComponents
{
    public abstract class AbstractGenericFunction : GH_Component, IGH_InitCodeAware
    {
       
        /// <summary>
        /// Copy of the first input's UseDegrees setting, refreshed in BeforeSolveInstance. When
        /// true, each numeric part of the input is treated as degrees and turned into radians
        /// before dispatch, for every kind of input, not just angles.
        /// </summary>
        private bool m_degrees;

        /// <summary>
        /// Each concrete component supplies its own icon.
        /// </summary>
        protected abstract override Bitmap Icon
        {
            get;
        }

        /// <summary>
        /// Must stay constant for each subclass, because Grasshopper uses this Guid to find the
        /// component type when a saved definition is loaded.
        /// </summary>
        public abstract override Guid ComponentGuid
        {
            get;
        }

        /// <summary>
        /// Passes name, nickname, description, category and subcategory straight to GH_Component;
        /// parameters are registered by the overrides below, not here.
        /// </summary>
        public AbstractGenericFunction(string name, string abb, string desc, string cat, string subcat)
            : base(name, abb, desc, cat, subcat)
        {
            
        }

        /// <summary>
        /// Implements IGH_InitCodeAware by handing the code to the input parameter at index 0.
        /// </summary>
        public void SetInitCode(string code)
        {
            AssignInitCodeToInputParameter(0, code);
        }
       /// <summary>
       /// Registers the single generic item input; the trig subclasses call this first and then
       /// mark the same parameter as an angle.
       /// </summary>
       protected override void RegisterInputParams(Grasshopper.Kernel.GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Value", "x", "Input value", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(Grasshopper.Kernel.GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Result", "y", "Output value", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Reading the input as IGH_QuickCast lets the switch below test its kind without
            // knowing the concrete goo type.
            IGH_QuickCast x1 = null;
            // When no data arrives or the item is null, nothing is written to the output and no
            // message is added.
            if (DA.GetData(0, ref x1))
            {
                if (x1 != null)
                {
                    object result = null;

                    // Text is handed to the shared operator helper and x1 is replaced by its
                    // result; a null result ends the solve with an error, otherwise the new value
                    // is dispatched like any other.
                    if (x1.QC_Type == GH_QuickCastType.text)
                    {
                        x1 = AbstractGenericOperator.StringToQC(x1.QC_Text());
                        if (x1 == null)
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, Name + " is not defined for Text");
                            return;
                        }
                    }
                    switch (x1.QC_Type)
                    {
                        case GH_QuickCastType.@bool:
                        // Booleans fall through to the integer path and are read with QC_Int. In
                        // degree mode the value goes to Func_Num instead of Func_Int, because its
                        // radian value is fractional: 180 becomes about 3.14159.
                        case GH_QuickCastType.@int:
                            {
                                if (m_degrees)
                                    result = Func_Num(RhinoMath.ToRadians((double)x1.QC_Int()));
                                else
                                    result = Func_Int(x1.QC_Int());
                                break;
                            }
                        case GH_QuickCastType.num:
                            {
                                if (m_degrees)
                                    result = Func_Num(RhinoMath.ToRadians(x1.QC_Num()));
                                else
                                    result = Func_Num(x1.QC_Num());
                                break;
                            }
                        case GH_QuickCastType.complex:
                            {
                                Complex cpx = x1.QC_Complex();
                                // Both the real and imaginary parts are converted, so 90+180i
                                // becomes about 1.5708+3.1416i.
                                if (m_degrees)
                                {
                                    cpx.Real = RhinoMath.ToRadians(cpx.Real);
                                    cpx.Imaginary = RhinoMath.ToRadians(cpx.Imaginary);
                                }
                                result = Func_Cpx(cpx);
                                break;
                            }
                        case GH_QuickCastType.interval:
                            {
                                Interval i = x1.QC_Interval();
                                if (m_degrees)
                                {
                                    // Both ends of the domain are converted separately, so [0, 90]
                                    // becomes [0, about 1.5708].
                                    i.T0 = RhinoMath.ToRadians(i.T0);
                                    i.T1 = RhinoMath.ToRadians(i.T1);
                                }
                                result = Func_Dom(i);
                                break;

                            }
                        case GH_QuickCastType.pt:
                            {
                                Point3d pt = x1.QC_Pt();
                                // Each coordinate is converted on its own: (90, 0, 180) becomes
                                // about (1.5708, 0, 3.1416).
                                if (m_degrees)
                                {
                                    pt.X = RhinoMath.ToRadians(pt.X);
                                    pt.Y = RhinoMath.ToRadians(pt.Y);
                                    pt.Z = RhinoMath.ToRadians(pt.Z);
                                }
                                result = Func_Pt(pt);
                                break;

                            }
                        case GH_QuickCastType.vec:
                            {
                                Vector3d pt = x1.QC_Vec();
                                if (m_degrees)
                                {
                                    pt.X = RhinoMath.ToRadians(pt.X);
                                    pt.Y = RhinoMath.ToRadians(pt.Y);
                                    pt.Z = RhinoMath.ToRadians(pt.Z);
                                }
                                result = Func_Vec(pt);
                                break;
                            }
                        // Any other kind ends the solve with an error naming the pluralised type
                        // name, and the output is left unset.
                        default:
                            {
                                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, Name + " is not defined for " + GH_Convert.ToPlural(((IGH_Goo)x1).TypeName));
                                return;
                            }
                    }

                    // result is null here when the called overload is one of the defaults below,
                    // which have already added an error.
                    DA.SetData(0, result);
                }
            }
        }

        /// <summary>
        /// Default overloads: each adds an error naming the unsupported kind and returns null, so a
        /// subclass without that overload still finishes the solve, with an empty output.
        /// </summary>
        protected virtual object Func_Int(int x)
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, Name + " is not defined for Integers");
            return null;
        }

        protected virtual object Func_Num(double x)
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, Name + " is not defined for Numbers");
            return null;
        }

        protected virtual object Func_Cpx(Complex x)
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, Name + " is not defined for Complex Numbers");
            return null;
        }

        protected virtual object Func_Pt(Point3d x)
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, Name + " is not defined for Points");
            return null;
        }

        protected virtual object Func_Vec(Vector3d x)
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, Name + " is not defined for Vectors");
            return null;
        }

        protected virtual object Func_Dom(Interval x)
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, Name + " is not defined for Domains");
            return null;
        }

        /// <summary>
        /// Runs before the solve iterations, so the degrees flag is read once per solution and
        /// shared by every SolveInstance call. The cast holds because RegisterInputParams adds a
        /// generic object parameter at index 0.
        /// </summary>
        protected override void BeforeSolveInstance()
        {
            base.BeforeSolveInstance();
            m_degrees = ((Param_GenericObject)Params.Input[0]).UseDegrees;
        }


       
    }
}
