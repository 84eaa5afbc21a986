/*
 * Formats text with .NET composite formatting. The first input is the format string, and each
 * later input supplies the value for the placeholder {0}, {1} and so on, in input order. Inputs
 * after the first can be added or removed, and VariableParameterMaintenance renames them by
 * position so that nickname "0" always feeds {0}. Each value is unwrapped with ScriptVariable
 * before formatting. An exception from string.Format becomes an error message on the component
 * instead of output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;

namespace MathComponents.StringComponents
{
    [Obsolete()]
    public class Component_FormatString_OBSOLETE : GH_Component, IGH_VariableParameterComponent
    {
        public Component_FormatString_OBSOLETE()
          : base("Format", "Format",
              "Format some text using placeholders and formatting tags",
              "Sets", "Text")
        {
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return MathComponents.My.Resources.Resources.FormatString_24x24; }
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.hidden; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{C8203C3C-6BCD-4f8c-A906-BEFD92EBF0CB}"); }
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Format", "F", "Text format", GH_ParamAccess.item);
            // The two blank generic inputs get their names and descriptions from the
            // VariableParameterMaintenance call that follows.
            pManager.AddGenericParameter("", "", "", GH_ParamAccess.item);
            pManager.AddGenericParameter("", "", "", GH_ParamAccess.item);
            VariableParameterMaintenance();
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Text", "T", "Formatted text", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string format = null;
            if (!DA.GetData(0, ref format)) return;

            List<object> values = new List<object>();
            // The loop starts at 1 because input 0 is the format, so input i becomes argument i-1.
            for (int i = 1; i < Params.Input.Count; i += 1)
            {
                IGH_Goo data = null;
                // An input with no data adds a null value, so the later values keep their tag
                // positions.
                if (DA.GetData(i, ref data))
                {
                    if (data == null)
                    {
                        values.Add(null);
                        continue;
                    }

                    // ScriptVariable turns the Grasshopper wrapper into a plain value, so format
                    // specifiers act on the underlying value rather than the wrapper.
                    object val = data.ScriptVariable();
                    if (val != null)
                        values.Add(val);
                    else
                        values.Add(val);
                }
                else
                    values.Add(null);
            }

            try
            {
                // With format "{0}-{1}" and values 3 and null, the result is "3-". A placeholder
                // with no matching value, such as {2} with two data inputs, throws and is caught
                // below.
                string text = string.Format(format, values.ToArray());
                DA.SetData(0, text);
            }
            catch (Exception ex)
            {
                // The error message replaces any output for this iteration.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, ex.Message);
            }
        }

        #region Variable Parameters
        public bool CanInsertParameter(GH_ParameterSide side, int index)
        {
            if (side == GH_ParameterSide.Output) return false;
            // Blocking index 0 keeps the format input in first place.
            if (index == 0) return false;
            return true;
        }

        public bool CanRemoveParameter(GH_ParameterSide side, int index)
        {
            if (side == GH_ParameterSide.Output) return false;
            // The format input can never be removed.
            if (index == 0) return false;
            return true;
        }

        public IGH_Param CreateParameter(GH_ParameterSide side, int index)
        {
            return new Param_GenericObject();
        }

        public bool DestroyParameter(GH_ParameterSide side, int index)
        {
            return true;
        }

        public void VariableParameterMaintenance()
        {
            for (int i = 1; i < Params.Input.Count; i += 1)
            {
                IGH_Param p = Params.Input[i];
                // Input 1 gets nickname "0", input 2 gets "1", and so on. Making the nicknames
                // immutable keeps them matching the placeholder numbers.
                p.NickName = string.Format("{0}", i - 1);
                p.Name = string.Format("Data {0}", i - 1);
                p.Description = string.Format("Data to insert at {{{0}}} tags", i - 1);
                p.Optional = true;
                p.MutableNickName = false;
            }
        }
        #endregion
    }
}
