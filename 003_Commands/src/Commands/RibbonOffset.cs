/*
 * Lets the user pick a closed curve and a side, then builds a ribbon offset through
 * RibbonOffsetViewModel and adds its curves and surfaces to the document. A GetPoint that draws a
 * tracking line to the curve supplies the side point, and the curve's plane, or the construction
 * plane when the curve isn't planar, supplies the normal. Interactive runs show the dialog, and
 * scripted runs loop over command-line options. Both paths load the view model from Settings first
 * and write it back after the output is added. m_offset_ncurve is the state shared with
 * Gp_DynamicDraw and is disposed at the end.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Policy;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input.Custom;
using Rhino.UI;
using Commands.UI;
using Rhino.Display;

#pragma warning disable IDE1006 // Naming Styles

namespace Commands.Commands
{
    public class RibbonOffset : Command
  { 
    /// <summary>
    /// NURBS copy of the picked curve, read by Gp_DynamicDraw while the side point is picked; while
    /// it is null the tracking line isn't drawn.
    /// </summary>
    NurbsCurve m_offset_ncurve = null;
    public RibbonOffset()
    {
      // The static Instance always refers to the most recently constructed command object.
      Instance = this;
    }

    public static RibbonOffset Instance { get; private set; }

    public override string EnglishName => LOC.COMMANDNAME(nameof(RibbonOffset));

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      //Select Curves to offset and make sure it's closed
      IEnumerable<RhinoObject> preselected = doc.Objects.GetSelectedObjects(true, true);
      // Any preselected object that is not a closed curve clears the whole selection and stops the
      // scan, so the prompt below starts empty. A selection made only of closed curves is left in
      // place for the GetObject.
      foreach (RhinoObject preselected_object in preselected)
      {
        //Closed curves only
        if (preselected_object.Geometry is Curve selected_curve)
        {
          if(!selected_curve.IsClosed)
          {
            doc.Objects.UnselectAll();
            doc.Views.Redraw();
            break;
          }
        }
        else
        {
          doc.Objects.UnselectAll(true);
          doc.Views.Redraw();
          break;
        }
      }

      var go = new GetObject();
      go.SetCommandPrompt(Localization.LocalizeString("Select closed curve to offset", 1954));
      go.GeometryFilter = Rhino.DocObjects.ObjectType.Curve;
      go.GeometryAttributeFilter = GeometryAttributeFilter.ClosedCurve;
      go.Get();

      //Escape if there's no user input
      if (go.Result() != Rhino.Input.GetResult.Object)
      {
        return Result.Cancel;
      }

      // Get() is called without a count, so only the first object reference is used.
      var objref = go.Objects().FirstOrDefault();
      var curve = (objref?.Geometry()) as Curve;

      //Redudancy
      if(curve is null)
      { 
        return Result.Cancel;
      }


      //Get offset direction
      m_offset_ncurve = curve.ToNurbsCurve();
      // Tells the two constraint paths below apart and, for a planar curve, yields the plane whose
      // normal goes to the dialog.
      bool isplaner = m_offset_ncurve.TryGetPlane(out Plane plane);
      var gp = new GetPoint();

      gp.SetCommandPrompt(Localization.LocalizeString("Side to offset", 1955));
      if (isplaner)
      {
        gp.Constrain(plane, false);
      }
      else
      {
        // Use the construction plane Z axis as default start normal when not a planner curve
        Plane cplane = new(m_offset_ncurve.PointAtStart, gp.View().ActiveViewport.ConstructionPlane().Normal);
        gp.Constrain(cplane, false);
      }
      gp.DynamicDraw += Gp_DynamicDraw;
      gp.Get();

      if (gp.Result() != Rhino.Input.GetResult.Point)
      {
        // Cancel or exit
        return Result.Cancel;
      }

      // user has picked the offset direction
      Point3d dynamicPoint = gp.Point();
      RhinoView view = gp.View();
      
      gp.SetCommandPrompt(string.Empty);
      gp.SetCommandPrompt(Localization.LocalizeString("Calculating offset...", 1956));

      if (!isplaner)
      { // Fix up plane to work with arbitrary curves
        // The construction plane replaces the plane that TryGetPlane couldn't produce, so
        // plane.Normal is valid for the dialog.
        plane = view.ActiveViewport.ConstructionPlane();
      }

      doc.Views.Redraw();

      // The dialog receives the curve, the picked side point and the normal, and the view model is
      // taken from its DataContext.
      var dialog = new RibbonOffsetCommandDialog(doc, curve, dynamicPoint, plane.Normal);
      var vm = dialog.DataContext as RibbonOffsetViewModel;
      if (vm is null)
      {
        return Result.Cancel;
      }
      // Set dialog to last settings
      vm.OffsetDistance = Settings.GetDouble("offsetDistance", 1.0);
      vm.BlendRadius = Settings.GetDouble("blendRadius", 1.0);
      vm.DoNotRebuild = Settings.GetBool("donotrebuild", true);
      vm.RebuildCurve = Settings.GetBool("rebuild", false);
      vm.ControlPointCount = Settings.GetDouble("controlpointcount", 5.0);
      vm.RefitValue = Settings.GetDouble("refitvalue", 0.01);
      vm.RefitCurve = Settings.GetBool("refit", false);
      vm.RibbonGenerationIndex = Settings.GetInteger("ribbonindex", 0);
      vm.ExportCrossSections = Settings.GetBool("exportcs", false);
      vm.ExportSegments = Settings.GetBool("segments", false);
      vm.ShowPreview = Settings.GetBool("preview", false);
      vm.SystemSetup = false;

      // Call offset explicitly for CommanMode Scripting
      // or launch options for CommanMode Normal
      if (mode == RunMode.Interactive)
      {
        // The offset is computed before the dialog opens, so the dialog starts with a result.
        vm.CreateRibbonOffset();
        // Result = 0 if user clicks on "OK"
        Result modal_result = dialog.ShowSemiModal(doc, RhinoEtoApp.MainWindow);
        if (modal_result != Result.Success)
        { // User canceled the command
          // On cancel, an existing preview conduit is switched off and the views redrawn, so no
          // preview geometry stays on screen.
          if(vm.DrawOffsetPreviewConduit is null)
          {
            return Result.Cancel;
          }
          vm.ShowPreview = false;
          vm.DrawOffsetPreviewConduit.Enabled = false;
          doc.Views.Redraw();
          return Result.Cancel;
        }
      }
      else if (RunMode.Scripted == mode)
      {
        // For scripting, preset show preview, export segments and cross sections to false, only create offset once
        vm.ShowPreview = false;
        vm.ExportSegments = false;
        vm.ExportCrossSections = false;
        vm.RibbonGenerationIndex = 0;
        vm.CreateRibbonOffset();
        string on = Localization.LocalizeString("On", 1957);
        string off = Localization.LocalizeString("Off", 1958);
        // Offset distance and blend radius may not go below the model's absolute tolerance, the
        // point count not below 3, and the fit tolerance not below 0.
        var offsetDistance_option = new OptionDouble(vm.OffsetDistance, vm.Document.ModelAbsoluteTolerance, double.MaxValue);
        var blendRadius_option = new OptionDouble(vm.BlendRadius, vm.Document.ModelAbsoluteTolerance, double.MaxValue);
        var pointCount_option = new OptionDouble(vm.ControlPointCount, 3.0, double.MaxValue);
        var refitValue_option = new OptionDouble(vm.RefitValue, 0.0, double.MaxValue);
        bool initialRebuldValue = vm.RebuildCurve;
        bool initialRefitValue = vm.RefitCurve;
        bool initialExportCross = vm.ExportCrossSections;
        bool initialExportSegments = vm.ExportSegments;
        bool initialPreviewValue = Convert.ToBoolean(vm.ShowPreview);
        bool initialCreateSurfaceValue = false;
        var rebuildResult_Toggle = new OptionToggle(initialRebuldValue, off, on);
        var reFitResult_Toggle = new OptionToggle(initialRefitValue, off, on);
        var keepCrossSections_Toggle = new OptionToggle(initialExportCross, off, on);
        var keepSegments_Toggle = new OptionToggle(initialExportSegments, off, on);
        var preview_Toggle = new OptionToggle(initialPreviewValue, off, on);
        var createSurface_Toggle = new OptionToggle(initialCreateSurfaceValue, off, on);
        // Index 1 means the Sweep2 branch and 2 the mixed one, as in the dialog's method list and
        // the mapping from the toggle after each option pick.
        bool initialSweepValue = vm.RibbonGenerationIndex > 1;
        // The toggle's false label is Sweep2 and its true label is MixedNetwork; the mapping after
        // each pick turns false into index 1 and true into index 2.
        var sweepMethod = new OptionToggle(initialSweepValue, Localization.LocalizeString("Sweep2", 1959), Localization.LocalizeString("MixedNetwork", 1960));
        var simpleCrossSections_Toggle = new OptionToggle(Convert.ToBoolean(vm.SimpleCrossSections), off, on);
        var go_options = new GetOption();
        go_options.AcceptNothing(true);
        go_options.SetCommandPrompt(Localization.LocalizeString("RibbonOffset options", 1961));
        while (true)
        {
          // The option list is rebuilt on every pass because which options appear depends on the
          // current toggle values.
          go_options.ClearCommandOptions();

          go_options.AddOptionDouble(Localization.LocalizeString("OffsetDistance", 1962), ref offsetDistance_option);
          go_options.AddOptionDouble(Localization.LocalizeString("BlendRadius", 1963), ref blendRadius_option);

          // Rebuild and refit exclude each other: each toggle is offered only while the other is
          // off, and its numeric value appears only while it is on.
          if (!reFitResult_Toggle.CurrentValue)
          {
            go_options.AddOptionToggle(Localization.LocalizeString("RebuildResult", 1964), ref rebuildResult_Toggle);
          }
          if (!rebuildResult_Toggle.CurrentValue)
          {
            go_options.AddOptionToggle(Localization.LocalizeString("RefitResult", 1965), ref reFitResult_Toggle);
          }

          if (rebuildResult_Toggle.CurrentValue)
          {
            go_options.AddOptionDouble(Localization.LocalizeString("PointCount", 1966), ref pointCount_option);
          }
          if (reFitResult_Toggle.CurrentValue)
          {
            go_options.AddOptionDouble(Localization.LocalizeString("FitTolerance", 1967), ref refitValue_option);
          }

          //Create ribbon surface?
          go_options.AddOptionToggle(Localization.LocalizeString("CreateSurface", 1968), ref createSurface_Toggle);
          if (createSurface_Toggle.CurrentValue)
          {
            go_options.AddOptionToggle(Localization.LocalizeString("SurfaceMethod", 1969), ref sweepMethod);
            if (!sweepMethod.CurrentValue) // false - flat
            {
              // The bare AddSlash option has no value of its own, and a click on it is handled
              // after the values are copied back.
              go_options.AddOption(Localization.LocalizeString("AddSlash", 1970));
            }
            else
            {
              go_options.AddOptionToggle(Localization.LocalizeString("AlignCSec", 1971), ref simpleCrossSections_Toggle);
            }
            go_options.AddOptionToggle(Localization.LocalizeString("KeepSegments", 1972), ref keepSegments_Toggle);
            go_options.AddOptionToggle(Localization.LocalizeString("KeepCrossSections", 1973), ref keepCrossSections_Toggle);
            go_options.AddOptionToggle(Localization.LocalizeString("Preview", 1974), ref preview_Toggle);
          }

          // Any result other than an option pick, such as Enter or Escape, ends the loop; only
          // Cancel is turned into a cancelled command below.
          go_options.Get();
          if (go_options.Result() != Rhino.Input.GetResult.Option)
          {
            break;
          }

          // Every option value is copied into the view model after each pick, whichever option
          // changed.
          vm.ShowPreview = preview_Toggle.CurrentValue;
          vm.SimpleCrossSections = simpleCrossSections_Toggle.CurrentValue;

          vm.OffsetDistance = offsetDistance_option.CurrentValue;
          vm.BlendRadius = blendRadius_option.CurrentValue;
          vm.RebuildCurve = rebuildResult_Toggle.CurrentValue;
          vm.ControlPointCount = pointCount_option.CurrentValue;
          vm.RefitCurve = reFitResult_Toggle.CurrentValue;
          vm.RefitValue = refitValue_option.CurrentValue;
          vm.ExportSegments = keepSegments_Toggle.CurrentValue;
          vm.ExportCrossSections = keepCrossSections_Toggle.CurrentValue;

          if (createSurface_Toggle.CurrentValue)
          {
            vm.RibbonGenerationIndex = sweepMethod.CurrentValue ? 2 : 1;
          }
          else
          {
            vm.RibbonGenerationIndex = 0; // Off, using preview param
          }

          // Run sliding flat ribbon for slash option clicked
          if(vm.RibbonGenerationIndex == 1)
          {
            // With RebuildResult or RefitResult on, either choice shows three options ahead of
            // CreateSurface, so in the Sweep2 layout AddSlash is always the seventh option. For
            // example, with rebuild on the order is OffsetDistance, BlendRadius, RebuildResult,
            // PointCount, CreateSurface, SurfaceMethod, AddSlash.
            if (go_options.OptionIndex() == 7)
            {
              // Preview is switched on in the toggle before the slash is added, so later passes
              // keep preview on.
              preview_Toggle.CurrentValue = true;
              vm.AddSlashClick();
            }
          }

        }
        if (go_options.Result() == Rhino.Input.GetResult.Cancel)
        {
          vm.ShowPreview = false;
          if (vm.DrawOffsetPreviewConduit != null)
          {
            // A cancel from the options loop resets the conduit as well as disabling it, and it
            // restores redraw before returning.
            vm.DrawOffsetPreviewConduit.Reset();
            vm.DrawOffsetPreviewConduit.Enabled = false;
          }
          doc.Views.RedrawEnabled = true;
          doc.Views.Redraw();
          return Result.Cancel;
        }
      }

      // Add output to the document
      doc.Views.RedrawEnabled = false;
      // When a ribbon method is chosen but preview is off, ShowPreview is set to true before any
      // result collection is read.
      if (vm.ShowPreview == false && vm.RibbonGenerationIndex > 0)
      {
        RhinoApp.CommandPrompt = Localization.LocalizeString("Creating ribbon offset..", 1975);
        vm.ShowPreview = true;
      }
      if (vm.OffsetCurve is not null)
      {
        doc.Objects.AddCurve(vm.OffsetCurve);
      }

      if (vm.ExportCrossSections)
      {
        // An empty or missing cross-section array sets ShowPreview to true, and the array is read
        // again just after.
        if(vm.CrossSectionCurves == null || vm.CrossSectionCurves.Length == 0)
        {
          vm.ShowPreview = true;
        }
        if (vm.CrossSectionCurves != null)
        {
          foreach (Curve crvCross in vm.CrossSectionCurves)
          {
            doc.Objects.AddCurve(crvCross);
          }
        }
      }

      if (vm.SweepBreps != null && vm.SweepBreps.Any())
      {
        // The sweep pieces are joined within model tolerance, and each resulting Brep is added as
        // its own object.
        Brep[] joinedbrep = Brep.JoinBreps(vm.SweepBreps, doc.ModelAbsoluteTolerance);
        foreach (Brep brep in joinedbrep)
        {
          doc.Objects.AddBrep(brep);
        }
      }

      if (vm.ExportSegments)
      {
        // No segments turns ShowPreview on before the segment list is iterated.
        if(vm.CurveSegments.Count == 0)
        {
          vm.ShowPreview = true;
        }
        foreach (var curveSegment in vm.CurveSegments)
        {
          doc.Objects.AddCurve(curveSegment);
        }
      }

      //Commit user setting
      Settings.SetDouble("offsetDistance", vm.OffsetDistance);
      Settings.SetDouble("blendRadius", vm.BlendRadius);
      Settings.SetBool("donotrebuild", vm.DoNotRebuild);
      Settings.SetBool("rebuild", vm.RebuildCurve);
      Settings.SetDouble("controlpointcount", vm.ControlPointCount);
      Settings.SetDouble("refitvalue", vm.RefitValue);
      Settings.SetBool("refit", vm.RefitCurve);
      Settings.SetInteger("ribbonindex", vm.RibbonGenerationIndex);
      Settings.SetBool("exportcs", vm.ExportCrossSections);
      Settings.SetBool("segments", vm.ExportSegments);
      // The preview flag is saved as it stands at this point, including any change made while
      // adding output.
      Settings.SetBool("preview", Convert.ToBoolean(vm.ShowPreview));

      //Disable preview
      vm.ShowPreview = false;

      if (vm.DrawOffsetPreviewConduit != null)
      {
        // The conduit's preview objects and the sweep cross sections are cleared before the
        // conduit is disabled, so the next run doesn't draw stale geometry.
        vm.DrawOffsetPreviewConduit.DisposePreviewObjects();
        vm.SweepCrossSections.Clear();
        vm.DrawOffsetPreviewConduit.Enabled = false;
      }
      
      //Finalize
      doc.Views.RedrawEnabled = true;
      doc.Views.Redraw();

      // The handler is detached before the getters are disposed, and then the NURBS copy is
      // released.
      gp.DynamicDraw -= new EventHandler<GetPointDrawEventArgs>(Gp_DynamicDraw);
      gp.Dispose();
      go.Dispose();

      m_offset_ncurve.Dispose();
      GC.Collect();
      return Result.Success;
    }
    
    /// <summary>
    /// Draws a line from the cursor to the closest point on m_offset_ncurve, which shows the side
    /// the offset will take. ClosestPoint's return value is ignored, and a zero-length line, when
    /// the cursor sits on the curve, is not drawn.
    /// </summary>
    void Gp_DynamicDraw(object sender, GetPointDrawEventArgs e)
    {
      if (m_offset_ncurve is null)
        return;
      double t;
      m_offset_ncurve.ClosestPoint(e.CurrentPoint, out t);
      Point3d pt = m_offset_ncurve.PointAt(t);
      var line = new Line(e.CurrentPoint, pt);
      if (line.Length > 0.0)
        e.Display.DrawLine(line, ApplicationSettings.AppearanceSettings.TrackingColor);
    }
  }
}
