/*
 * Turns a format template, a culture and a variable number of data inputs into one text by passing
 * them to string.Format. Inputs 0 and 1 are always the template and the culture. Each input from
 * index 2 on is an optional generic data slot, and its position minus two is the placeholder
 * number it fills. The IGH_VariableParameterComponent members let the user add or remove only
 * those data slots, and VariableParameterMaintenance renames the slots so their names match the
 * placeholder numbers. Formatting failures are reported as runtime errors and produce no output.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Runtime.CompilerServices;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Microsoft.VisualBasic.CompilerServices;
using ProjectData = Microsoft.VisualBasic.CompilerServices.ProjectData;

namespace MathComponents.StringComponents
{
    public class Component_FormatText : GH_Component, IGH_VariableParameterComponent
    {
        public Component_FormatText() : base("Format", "Format", "Format some data using placeholders and formatting tags", "Sets", "Text")
        {
        }

        protected override Bitmap Icon
        {
            get
            {
                return MathComponents.My.Resources.Resources.FormatString_24x24;
            }
        }

        public override GH_Exposure Exposure => GH_Exposure.secondary | GH_Exposure.obscure;

        public override Guid ComponentGuid => new Guid("{758D91A0-4AEC-47F8-9671-16739A8A2C5D}");

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Format", "F", "Text format", GH_ParamAccess.item);
            // The culture defaults to invariant, so without a wired culture a value of 1234.5
            // formatted with {0:N2} gives "1,234.50".
            pManager.AddCultureParameter("Culture", "C", "Formatting culture", GH_ParamAccess.item, CultureInfo.InvariantCulture);
            pManager.AddGenericParameter("", "", "", GH_ParamAccess.item);
            pManager.AddGenericParameter("", "", "", GH_ParamAccess.item);
            VariableParameterMaintenance();
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Text", "T", "Formatted text", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess access)
        {
            string format = null;
            if (access.GetData(0, ref format))
            {
                CultureInfo culture = null;
                if (access.GetData(1, ref culture))
                {
                    var objectList = new List<object>();
                    // Data inputs run from index 2 to the last input. With four inputs this visits
                    // 2 and 3, which become arguments {0} and {1}.
                    int lastInput = checked(this.Params.Input.Count - 1);
                    for (int index = 2; index <= lastInput; ++index)
                    {
                        IGH_Goo data = null;
                        // A missing or null item still adds a null entry so later arguments keep
                        // their positions, and string.Format writes a null as empty text. A
                        // present item is passed as its ScriptVariable value rather than as the
                        // goo wrapper.
                        if (access.GetData(index, ref data) && data != null)
                            objectList.Add(RuntimeHelpers.GetObjectValue(data.ScriptVariable()));
                        else
                            objectList.Add(null);
                    }
                    try
                    {
                        // The argument array has one entry per data input, so a template with {3}
                        // and only two data inputs throws a FormatException here.
                        string Text = string.Format((IFormatProvider)culture, format, objectList.ToArray());
                        access.SetData(0, (object)Text);
                    }
                    catch (Exception ex)
                    {
                        ProjectData.SetProjectError(ex);
                        Exception exception = ex;
                        string messageText = exception.Message;
                        // The framework's message for an out-of-range placeholder mentions the
                        // size of the argument list, so only that case is rewritten. All other
                        // messages pass through unchanged.
                        if (messageText.ToUpperInvariant().Contains("SIZE OF THE ARGUMENT LIST"))
                            messageText = "The format template specifies an '{x}' placeholder which doesn't exist.";
                        this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, messageText);
                        ProjectData.ClearProjectError();
                    }
                }
            }
        }

        /// <summary>
        /// Inserts are refused on the output side and at indices 0 and 1, which keeps the template
        /// and culture first. Any index of 2 or higher is accepted.
        /// </summary>
        public bool CanInsertParameter(GH_ParameterSide side, int index)
        {
            if (side == GH_ParameterSide.Output)
                return false;
            if (index == 0)
                return false;
            return index != 1;
        }

        /// <summary>
        /// Removal follows the same rule, so only data inputs can be removed, and all of them may
        /// be, leaving string.Format with no arguments.
        /// </summary>
        public bool CanRemoveParameter(GH_ParameterSide side, int index)
        {
            if (side == GH_ParameterSide.Output)
                return false;
            if (index == 0)
                return false;
            return index != 1;
        }

        public IGH_Param CreateParameter(GH_ParameterSide side, int index)
        {
            return (IGH_Param)new Param_GenericObject();
        }

        public bool DestroyParameter(GH_ParameterSide side, int index)
        {
            return true;
        }

        /// <summary>
        /// Renumbers the data inputs by their position. After the {0} input is removed, the former
        /// {1} input becomes {0} and templates must be edited to match. Nicknames are locked so
        /// they cannot drift from the placeholder number.
        /// </summary>
        public void VariableParameterMaintenance()
        {
            int lastInput = checked(this.Params.Input.Count - 1);
            for (int index = 2; index <= lastInput; ++index)
            {
                int placeholder = checked(index - 2);
                IGH_Param input = this.Params.Input[index];
                input.NickName = string.Format("{0}", (object)placeholder);
                input.Name = string.Format("Data {0}", (object)placeholder);
                // The tripled braces escape to literal braces around the number, giving "Data to
                // insert at {0} placeholders".
                input.Description = string.Format("Data to insert at {{{0}}} placeholders", (object)placeholder);
                input.Optional = true;
                input.MutableNickName = false;
            }
        }
    }
}
