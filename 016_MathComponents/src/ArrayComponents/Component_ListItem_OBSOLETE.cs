/*
 * Implements a hidden Grasshopper component that returns the element at one index of an input
 * list. SolveInstance reads the index before the list, so a negative index is reported without the
 * list being read. An empty list ends the solve with no output and no message, and an index at or
 * past the end produces an error instead of an element. The component has no icon.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Geometry;
using Rhino.DocObjects;

namespace MathComponents.ArrayComponents
{
    public class Component_ListItem_OBSOLETE : GH_Component
    {
        public Component_ListItem_OBSOLETE()
            : base("List item [OBSOLETE]", "Item", "This component is obsolete. It has been replaced with a new ITEM component", "Sets", "List")
        {
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.hidden;
            }
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("List", "L", "The input list", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Index", "i", "The index to retrieve", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Element", "E", "The element at L(i)", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // The int.MinValue start value is never used: if GetData fails, the whole solve is
            // skipped and nothing is output.
            int i = int.MinValue;

            if (DA.GetData(1, ref i))
            {
                // The sign is checked before the list is fetched, so a negative index gives this
                // error even when the list is empty.
                if (i < 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Negative index supplied, no possible solution");
                    return;
                }

                List<object> l = new List<object>();

                if (DA.GetDataList(0, l))
                {
                    // An empty list is not an error here: the solve ends with no output and no
                    // runtime message.
                    if (l.Count == 0) return;

                    // Valid indices run from 0 to Count-1, so for a list of 3 items an index of 3
                    // reaches this error.
                    if (i >= l.Count)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Supplied index too high, no possible solution");
                        return;
                    }

                    DA.SetData(0, l[i]);
                }
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return null;
            }
        }

        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("{6E2BA21A-2252-42f4-8D3F-F5E0F49CC4EF}");
            }
        }
    }
}
