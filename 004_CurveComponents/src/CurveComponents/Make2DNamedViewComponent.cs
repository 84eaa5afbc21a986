/*
 * Gives a Make2D view taken from the active Rhino document, looked up by name. A named view with
 * that name is used first. If none exists, an open view whose viewport has that name is used. In
 * either case the viewport is copied into a new ViewportInfo. If neither is found, a warning is
 * raised and no output is set.
 */
using System;

using Grasshopper.Kernel;
using Rhino.DocObjects;
using System.Drawing;
using Rhino;
using Rhino.Display;
using Grasshopper;

namespace CurveComponents
{
  public class Make2DNamedViewComponent : GH_Component
  {
    public Make2DNamedViewComponent()
      : base("Make2D Rhino View", "M2D Rhino", "Import a Rhino view for a Make2D solution", "Display", "Dimensions")
    { }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddTextParameter("Name", "N", "Named view or viewport name.", GH_ParamAccess.item);
      pManager.AddBooleanParameter("Clip", "C", "If true, the view will be clipped to the frustum.", GH_ParamAccess.item, true);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddParameter(new Make2DViewParameter("View", "V", "Parallel view", "Display", "Dimensions", GH_ParamAccess.item));
    }

    public override Guid ComponentGuid
    {
      get { return new Guid("{4AC24770-E38B-4363-BE38-551A3B134707}"); }
    }

    public override GH_Exposure Exposure
    {
      get { return GH_Exposure.quinary; }
    }

    protected override Bitmap Internal_Icon_24x24
    {
      get { return Properties.Resources.Make2DNamedProjection_24x24; }
    }

    protected override void SolveInstance(IGH_DataAccess access)
    {
      var name = default(string);
      // The clip flag starts as true, which matches the input's default value.
      var clip = true;

      if (!access.GetData(0, ref name))
        return;
      if (!access.GetData(1, ref clip))
        return;

      var doc = Instances.ActiveRhinoDoc;
      // Running without an active document is reported as an error rather than returning silently.
      if (doc is null)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "No Rhino document available");
        return;
      }

      // A negative index means no named view matched, so the open views are searched next.
      var index = doc.NamedViews.FindByName(name);
      if (index >= 0)
      {
        var port = new ViewportInfo(doc.NamedViews[index].Viewport);
        access.SetData(0, port);
      }
      else
      {
        var view = doc.Views.Find(name, false);
        if (view != null)
        {
          var port = new ViewportInfo(view.MainViewport);
          access.SetData(0, port);
        }
        else
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"A view with the name '{name}' could not be found.");
        }
      }
    }
  }
}
