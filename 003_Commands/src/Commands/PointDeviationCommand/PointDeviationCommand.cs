/*
 * Runs a point deviation test: the user first picks points, or objects from which points are
 * extracted, then picks curves, surfaces, polysurfaces or meshes to test them against, and the
 * results are shown in a dockable panel. RunCommand resets the document's view model, fills its
 * InputPoints through GetPoints and ConvertSelectedGeometry, and fills its Objects through
 * GetCurvesAndSurfaces. It opens the panel if needed, then calls TestPoints and Apply on the
 * model. In scripted mode it then offers command-line options, writes each accepted value back to
 * the model and recomputes before Finish. The constructor registers the panel for the first
 * instance and keeps the latest instance in Instance.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;
using Rhino.DocObjects;
using Rhino.Collections;
using Rhino.Resources;
using static Rhino.Resources.Assets;

namespace Commands.Commands.PointDeviationCommand
{
  public class PointDeviationCommand : Command
  {
    /// <summary>
    /// Appends points from one selected object to data.InputPoints, chosen by object type; types
    /// not listed add nothing. Points come from the point itself, every point of a point cloud,
    /// every mesh vertex, sampled curve points, or the vertices of a brep's or extrusion's analysis
    /// meshes.
    /// </summary>
    private void ConvertSelectedGeometry(PointDeviationViewModel data, ObjRef obj)
    {
      ObjectType type = obj.Object().ObjectType;
      switch (type)
      {
        case ObjectType.Point:
          if (null != obj.Point())
            data.InputPoints.Add(obj.Point().Location);
          return;
        case ObjectType.PointSet:
          PointCloud cloud = obj.PointCloud();
          if (null != cloud)
          {
            int pcount = cloud.Count;
            for (int i = 0; i < pcount; i++)
              data.InputPoints.Add(cloud[i].Location);
          }
          return;
        case ObjectType.Mesh:
          Mesh mesh = obj.Mesh();
          if (null != mesh)
          {
            int count = mesh.Vertices.Count;
            for (int i = 0; i < count; i++)
              data.InputPoints.Add(mesh.Vertices.Point3dAt(i));
          }
          return;
        case ObjectType.Curve:
          {
            Rhino.Geometry.Curve crv = obj.Curve();
            if (null != crv)
            {
              // Samples divisions+1 evenly spaced parameters including both domain ends; with the
              // default 20 and domain [0,10], dt is 0.5 and points are taken at 0, 0.5, …, 10. The
              // count is the persisted CurveDivisions setting that GetPoints lets the user change.
              int divisions = Settings.GetInteger("CurveDivisions", 20);
              Interval t = crv.Domain;
              double dt = (t.Max - t.Min) / divisions;
              for (int i = 0; i <= divisions; i++)
                data.InputPoints.Add(crv.PointAt(t.Min + i * dt));
              // When the curve can be read as a polyline, its vertices are added as well, so
              // corners are tested in addition to the sampled points.
              Polyline poly = null;
              if (crv.TryGetPolyline(out poly) || poly != null)
                for (int i = 0; i < poly.Count; i++)
                  data.InputPoints.Add(poly[i]);
            }
          }
          return;
        case ObjectType.Brep:
        case ObjectType.Extrusion:
          RhinoObject rhinoObject = obj.Object();
          if (null != rhinoObject)
          {
            // Analysis meshes may not exist yet; if none are found they are built with the
            // document's analysis meshing parameters and fetched again.
            Mesh[] meshes = rhinoObject.GetMeshes(MeshType.Analysis);
            if (meshes == null || meshes.Length == 0)
            {
              rhinoObject.CreateMeshes(MeshType.Analysis, data.Document.GetAnalysisMeshingParameters(), false);
              meshes = rhinoObject.GetMeshes(MeshType.Analysis);
            }

            if (meshes != null && meshes.Length > 0)
            {
              int meshCount = meshes.Length;
              for (int j = 0; meshCount > j; j++)
              {
                int m = meshes[j].Vertices.Count;
                for (int i = 0; m > i; i++)
                  data.InputPoints.Add(meshes[j].Vertices.Point3dAt(i));
              }
            }
          }
          return;
      }
    }

    /// <summary>
    /// Prompts for one or more test targets and records their ids in data.Objects, returning true
    /// only when that list is non-empty afterwards. Preselection is disabled, so objects still
    /// selected from the point pick are not taken automatically, and each picked object is
    /// unselected after its id is stored.
    /// </summary>
    private bool GetCurvesAndSurfaces(PointDeviationViewModel data)
    {
      if (null == data)
        return false;

      GetObject go = new GetObject();
      go.SetCommandPrompt(Localization.LocalizeString("Select curves, surfaces, polysurfaces, or meshes to test", 86));
      go.AcceptNothing(false);
      go.SubObjectSelect = false;
      go.GroupSelect = true;
      go.EnablePreSelect(false, true);
      go.DeselectAllBeforePostSelect = false;
      go.GeometryFilter = ObjectType.Surface | ObjectType.Brep | ObjectType.Curve | ObjectType.Mesh;
      // At least one object is required and there is no upper limit.
      GetResult rc = go.GetMultiple(1, 0);
      if (GetResult.Object == rc)
      {
        int count = go.ObjectCount;
        for (int i = 0; i < count; i++)
        {
          data.Objects.Add(go.Object(i).Object().Id);
          if (null != go.Object(i).Object())
            go.Object(i).Object().Select(false);
        }
      }
      if (null != data.Document)
        data.Document.Views.Redraw();
      return (data.Objects.Count > 0);
    }

    /// <summary>
    /// Asks Yes, No or Toggle for the panel's visibility, showing the current state in the prompt,
    /// and opens or closes the panel accordingly. It returns false when the prompt does not end
    /// with one of these options. Toggle treats bVisible as the current state, so passing true
    /// closes the panel.
    /// </summary>
    private bool RunVisibilityCommandLine(bool bVisible)
    {
      string value = string.Format(Localization.LocalizeString("Visible<{0}>", 438), bVisible ? Localization.LocalizeString("Yes", 439) : Localization.LocalizeString("No", 440));
      GetOption toggle = new GetOption();
      toggle.SetCommandPrompt(value);
      int optionYes = toggle.AddOption(Localization.LocalizeCommandOptionName("Yes", 671));
      int optionNo = toggle.AddOption(Localization.LocalizeCommandOptionName("No", 672));
      int optionToggle = toggle.AddOption(Localization.LocalizeCommandOptionName("Toggle", 673));
      toggle.Get();
      if (toggle.CommandResult() != Rhino.Commands.Result.Success)
        return false;
      CommandLineOption result = toggle.Option();
      if (result.Index == optionYes)
      {
        Panels.OpenPanel(PointDeviationPanel.PanelId);
      }
      else if (result.Index == optionNo)
      {
        Panels.ClosePanel(PointDeviationPanel.PanelId);
      }
      else if (result.Index == optionToggle)
      {
        if (bVisible)
          Panels.ClosePanel(PointDeviationPanel.PanelId);
        else
          Panels.OpenPanel(PointDeviationPanel.PanelId);
      }
      else
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Prompts for points, point clouds, grips or objects to sample, with Visible and
    /// CurveDivisions options, and passes each pick to ConvertSelectedGeometry.
    /// </summary>
    private bool GetPoints(PointDeviationViewModel data)
    {
      if (null == data)
        return false;

      GetObject go = new GetObject();
      go.SetCommandPrompt(Localization.LocalizeString("Select points or objects from which to extract points to test", 253));
      go.AcceptNothing(false);
      go.SubObjectSelect = false;
      go.GroupSelect = true;
      go.GeometryFilter = ObjectType.Point | ObjectType.PointSet | ObjectType.Brep | ObjectType.Mesh | ObjectType.Curve | ObjectType.Grip;
      ObjectType pcloud_filter = ObjectType.PointSet | ObjectType.Point | ObjectType.Grip;

      GetResult rc = GetResult.Option;
      // The options are rebuilt on every pass so they show the current panel state and the current
      // setting. The loop ends on any result other than an option.
      while (GetResult.Option == rc)
      {
        go.ClearCommandOptions();
        int optOn = go.AddOption(Localization.LocalizeCommandOptionName("Visible", 444), Panels.IsPanelVisible(PointDeviationPanel.PanelId, true) ? Localization.LocalizeCommandOptionValue("Yes", 445) : Localization.LocalizeCommandOptionValue("No", 446));
        OptionInteger divisionsValue = new OptionInteger(Settings.GetInteger("CurveDivisions", 20));
        int optDivs = go.AddOptionInteger(Localization.LocalizeCommandOptionName("CurveDivisions", 2111), ref divisionsValue);

        rc = go.GetMultiple(1, 0);
        if (GetResult.Option == rc)
        {
          if (optOn == go.OptionIndex())
          {
            // A failed or cancelled visibility prompt ends point selection with false.
            bool rs = RunVisibilityCommandLine(Panels.IsPanelVisible(PointDeviationPanel.PanelId, true));
            if (!rs)
              return false;
          }
          else if (optDivs == go.OptionIndex())
          {
            // Storing the value here makes the curve sampling in ConvertSelectedGeometry use it.
            Settings.SetInteger("CurveDivisions", divisionsValue.CurrentValue);
          }
        }
      }
      if (GetResult.Object != rc)
        return false;

      int count = go.ObjectCount;
      for (int i = 0; i < count; i++)
      {
        if (null != go.Object(i))
        {
          ConvertSelectedGeometry(data, go.Object(i));
          if (null != go.Object(i).Object())
          {
            if (pcloud_filter == go.Object(i).Object().ObjectType)
              go.Object(i).Object().Select(false);
          }
        }
      }

      if (null != data.Document)
        data.Document.Views.Redraw();

      // Returns true only when at least one point was collected; RunCommand treats false as a
      // cancel.
      return (data.InputPoints.Count > 0);
    }

    public override string EnglishName
    {
      get { return LOC.COMMANDNAME("PointDeviation"); }
    }

    internal static PointDeviationCommand Instance { get; private set; }

    /// <summary>
    /// The panel is registered only while Instance is still null, that is, on the first
    /// construction; later constructions only replace Instance.
    /// </summary>
    public PointDeviationCommand()
    {
      if (Instance == null)
      {
        Panels.RegisterPanel(this.PlugIn, typeof(PointDeviationPanel), Localization.LocalizeString("Point Deviation", 1262), Assets.Rhino.SystemDrawing.Icons.TryGet(ResourceIds.PointDeviationIco));
      }
      Instance = this;
    }

    /// <summary>
    /// Loops on the deviation threshold prompt. While options are being set, the good, bad and
    /// ignore distances are copied into the model and UpdateValues is called. Any other result,
    /// such as Enter (Nothing), ends the loop. That result is returned so the caller can tell a
    /// cancel apart.
    /// </summary>
    static GetResult PointDeviationCommandLine2(PointDeviationViewModel model)
    {
      GetOption getDeviations = new GetOption();
      getDeviations.SetCommandPrompt(Localization.LocalizeString("Deviations", 220));
      getDeviations.AcceptNothing(true);
      OptionDouble goodDistance = new OptionDouble(model.GoodDistance);
      getDeviations.AddOptionDouble(Localization.LocalizeCommandOptionName("GoodPoint", 674), ref goodDistance, Localization.LocalizeString("Good point", 221));
      OptionDouble badDistance = new OptionDouble(model.BadDistance);
      getDeviations.AddOptionDouble(Localization.LocalizeCommandOptionName("BadPoint", 677), ref badDistance, Localization.LocalizeString("Bad point", 222));
      OptionDouble ignoreDistance = new OptionDouble(model.IgnoreDistance);
      getDeviations.AddOptionDouble(Localization.LocalizeCommandOptionName("Ignore", 678), ref ignoreDistance, Localization.LocalizeString("Ignore", 223));

      GetResult rc = GetResult.Option;
      while (GetResult.Option == rc)
      {
        rc = getDeviations.Get();
        if (rc != GetResult.Cancel)
        {
          model.GoodDistance = goodDistance.CurrentValue;
          model.BadDistance = badDistance.CurrentValue;
          model.IgnoreDistance = ignoreDistance.CurrentValue;
          model.UpdateValues();
        }
      }
      return rc;
    }

    /// <summary>
    /// The prompt is rebuilt on every pass so the HairScale and MakeHairPermanent options appear
    /// only while ShowHair is on.
    /// </summary>
    static GetResult PointDeviationCommandLine(ref bool bShowDeviationOptions, PointDeviationViewModel model)
    {
      GetResult rc = GetResult.Option;
      
      while (GetResult.Option == rc)
      {
        GetOption go = new GetOption();
        go.SetCommandPrompt(Localization.LocalizeString("PointDeviation Options", 224));
        go.AcceptNothing(true);

        OptionDouble proximityAngle = new OptionDouble(model.ProximityAngle);
        go.AddOptionDouble(Localization.LocalizeCommandOptionName("ProximityAngle", 679), ref proximityAngle, Localization.LocalizeString("Proximity angle", 225));
        OptionToggle displayHair = new OptionToggle(model.ShowHair, Localization.LocalizeCommandOptionValue("No", 870), Localization.LocalizeCommandOptionValue("Yes", 871));
        go.AddOptionToggle(Localization.LocalizeCommandOptionName("DisplayHair", 680), ref displayHair);
        OptionDouble hairScale = new OptionDouble(model.HairScale);
        OptionToggle makeHairPermanent = new OptionToggle(model.CreateLines, Localization.LocalizeCommandOptionValue("No", 872), Localization.LocalizeCommandOptionValue("Yes", 874));
        if (model.ShowHair)
        {
          go.AddOptionDouble(Localization.LocalizeCommandOptionName("HairScale", 681), ref hairScale, Localization.LocalizeString("Hair scale", 226));
          go.AddOptionToggle(Localization.LocalizeCommandOptionName("MakeHairPermanent", 682), ref makeHairPermanent);
        }

        int index = go.AddOption(Localization.LocalizeCommandOptionName("Deviations", 685));

        rc = go.Get();
        // Choosing Deviations sets bShowDeviationOptions and runs the nested prompt; a cancel
        // there also cancels this loop.
        if (rc==GetResult.Option && go.Option().Index==index)
        {
          bShowDeviationOptions = true;
          if (PointDeviationCommandLine2(model) == GetResult.Cancel)
            rc = GetResult.Cancel;
        }

        // Option values are written back to the model only when the prompt was not cancelled.
        if (rc != GetResult.Cancel)
        {
          model.ProximityAngle = proximityAngle.CurrentValue;
          // When the hair options were hidden, hairScale and makeHairPermanent still hold the
          // model's values, so writing them back leaves those values unchanged.
          model.HairScale = hairScale.CurrentValue;
          model.ShowHair = displayHair.CurrentValue;
          model.CreateLines = makeHairPermanent.CurrentValue;
          model.UpdateValues();
        }
      }

      return rc;
    }

    /// <summary>
    /// Runs point picking, target picking, panel setup and the test in that order. Each picking
    /// step that returns false unselects everything, redraws and returns Cancel.
    /// </summary>
    protected override Rhino.Commands.Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
    {
      try
      {
        PointDeviationViewModel model = PointDeviationViewModel.FromDocument(doc);
        if (model == null) { return Rhino.Commands.Result.Failure; }

        // The model is reset before any picks are added to it.
        model.Reset();

        if (!GetPoints(model))
        {
          doc.Objects.UnselectAll();
          doc.Views.Redraw();
          return Rhino.Commands.Result.Cancel;
        }
        if (null != model.InputPoints && model.InputPoints.Count == 0) { return Rhino.Commands.Result.Success; }

        if (!GetCurvesAndSurfaces(model))
        {
          doc.Objects.UnselectAll();
          doc.Views.Redraw();
          return Rhino.Commands.Result.Cancel;
        }

        PointDeviationPanel panel = PointDeviationPanel.FromDocument(doc.RuntimeSerialNumber);
        // The panel is opened when it is hidden, or when an interactive run finds no panel object
        // for this document. If no panel object can be found after opening, the command fails.
        if ((mode == RunMode.Interactive && panel == null) || (!Rhino.UI.Panels.IsPanelVisible(PointDeviationPanel.PanelId, true)))
        {
          Rhino.UI.Panels.OpenPanel(PointDeviationPanel.PanelId);
          if (null == panel)
            panel = PointDeviationPanel.FromDocument(doc.RuntimeSerialNumber);
          if (panel == null)
            return Rhino.Commands.Result.Failure;
        }
        

	      // Computes results with the current model values before any command-line options, so the
	      // panel has results at once.
	      model.TestPoints();
        model.Apply();
        if (null != panel)
          panel.SetMode(false, true);

        Rhino.Commands.Result rc_main = Rhino.Commands.Result.Cancel;
        // Only scripted runs show the command-line options; interactive runs return Success right
        // away.
        if (RunMode.Scripted == mode)
        {
          bool bShowDeviationOptions = false;
          GetResult idx = PointDeviationCommandLine(ref bShowDeviationOptions, model);
          if (GetResult.Cancel != idx)
          {
            model.TestPoints();
            model.Apply();
            model.Finish(false, "RunCommand");
          }
          if (null != panel)
            panel.SetMode(true, true);

          // The result is Success only when the options prompt ended with Enter; any other ending
          // keeps Cancel.
          if (GetResult.Nothing == idx)
            rc_main = Rhino.Commands.Result.Success;

        }
        else
        {
          rc_main = Rhino.Commands.Result.Success;
        }
	
        return rc_main;
      }
      catch (System.Exception ex)
      {
        System.Exception inner = ex;
        while (inner != null)
        {
          inner = inner.InnerException;
        }
      }
      // Reached only when an exception was thrown inside the try block.
      return Result.Failure;
    }
  }
}
