/*
 * Runs a mesh command that picks one mesh and hands it to TriangulateNonPlanarQuadsViewModel along
 * with the angle, distance, selection and split settings saved from the last run. The user adjusts
 * them through options in scripted mode or through a dialog otherwise. Only when that step returns
 * Success are the model's values written back to the settings and UpdateDoc called.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.DocObjects;

namespace Commands.Commands
{
  public class TriangulateNonPlanarQuadsCommand : Command
  {
    public override string EnglishName
    {
      get { return Rhino.UI.LOC.COMMANDNAME("TriangulateNonPlanarQuads"); }
    }

    /// <summary>
    /// Each setting is stored in the command's persistent Settings under its property name and
    /// reads as 0 until first saved.
    /// </summary>
    public double AngleInDegrees
    {
      get { return Settings.GetDouble("AngleInDegrees", 0.0); }
      set { Settings.SetDouble("AngleInDegrees", value); }
    }

    public double Distance
    {
      get { return Settings.GetDouble("Distance", 0.0); }
      set { Settings.SetDouble("Distance", value); }
    }

    public int SelectionMethod
    {
      get { return Settings.GetInteger("SelectionMethod", 0); }
      set { Settings.SetInteger("SelectionMethod", value); }
    }

    public int SplitMethod
    {
      get { return Settings.GetInteger("SplitMethod", 0); }
      set { Settings.SetInteger("SplitMethod", value); }
    }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      GetObject go = new GetObject();
      go.SetCommandPrompt(Rhino.UI.Localization.LocalizeString("Select mesh", 244));
      go.GeometryFilter = Rhino.DocObjects.ObjectType.Mesh;
      GetResult result = go.Get();

      if (result != GetResult.Object || go.ObjectCount == 0)
      {
        return Result.Cancel;
      }

      if (null == go.Object(0))
      {
        return Result.Failure;
      }

      var mesh = go.Object(0).Mesh();
      if (null == mesh)
      {
        return Result.Failure;
      }

      doc.Objects.UnselectAll();
      doc.Views.Redraw();

      var model = new TriangulateNonPlanarQuadsViewModel(doc, go.Object(0), AngleInDegrees,
        Distance, SelectionMethod, SplitMethod);
      // The preview is built once before the command line or dialog opens.
      model.UpdateView();

      Result rc;

      switch (mode)
      {
        case RunMode.Scripted:
          rc = model.CommandLine();
          break;
        default:
          rc = model.Dialog();
          break;
      }

      // Cancel or failure returns here, so the settings keep their earlier values and UpdateDoc is
      // not called.
      if (rc != Result.Success)
      {
        return rc;
      }

      AngleInDegrees = model.AngleInDegrees;
      Distance = model.Distance;
      SelectionMethod = model.SelectionMethod;
      SplitMethod = model.SplitMethod;
      model.UpdateDoc();

      return rc;
    }
  }
}
