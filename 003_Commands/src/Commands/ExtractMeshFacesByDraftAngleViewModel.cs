/*
 * Selects the faces of a mesh whose normals lie within a range of angles from the active view's
 * camera direction, highlights them, and lets the user tune that range in a semi-modal dialog or a
 * command-line option loop. Every property change, including each option the loop sets, fires
 * PropertyChanged, which reruns UpdateView, so the face list and highlight lines are rebuilt after
 * each edit. The face list is the caller's own list, cleared and refilled in place, so the caller
 * and SelectResultsInDoc see the same indices. Once a loop ends, its highlights are switched off
 * and the view redrawn.
 */
using System;
using System.Collections.Generic;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using System.Diagnostics;
using Rhino.UI;
using Rhino.UI.Forms;
using Rhino.Collections;
using static Rhino.UI.Localization;

namespace Commands.Commands
{
  class ExtractMeshFacesByDraftAngleViewModel : ViewModel
  {
    /// <summary>
    /// The index list is kept by reference rather than copied, and dialog mode starts off so that
    /// command-line updates do not overwrite the prompt with a face count.
    /// </summary>
    public ExtractMeshFacesByDraftAngleViewModel(RhinoDoc doc, ObjRef objref, Mesh mesh, List<int> idxArray, double startDraftAngleDegrees, double endDraftAngleDegrees, CommandMode mode)
    {
      m_start_draft_angle_in_degrees = startDraftAngleDegrees;
      m_end_draft_angle_in_degrees = endDraftAngleDegrees;
      m_mode = mode;
      m_doc = doc;
      m_index_array = idxArray;
      m_mesh = mesh;
      m_objref = objref;
      m_in_dialog_mode = false;

      // The dialog panel binds to this view model through its DataContext.
      m_dlg = new ExtractMeshFacesByDraftAngleDlg(mode) { DataContext = this };

      this.PropertyChanged += (object sender, System.ComponentModel.PropertyChangedEventArgs e) =>
      {
        UpdateView();
      };

      // Lets the highlighter trigger a full rebuild of the face list and lines.
      m_hilights.UpdateFunction = UpdateView;
    }

    public double StartDraftAngleInDegrees
    {
      get { return m_start_draft_angle_in_degrees; }
      set
      {
        SetProperty(value, ref m_start_draft_angle_in_degrees);
      }
    }

    public double EndDraftAngleInDegrees
    {
      get { return m_end_draft_angle_in_degrees; }
      set
      {
        SetProperty(value, ref m_end_draft_angle_in_degrees);
      }
    }

    public CommandMode Mode
    {
      get { return m_mode; }
      set
      {
        SetProperty(value, ref m_mode);
      }
    }

    public Vector3d ViewNormal
    {
      set
      {
        SetProperty(value, ref m_view_normal);
      }
    }

    public HilightMesh HiLights
    {
      get { return m_hilights; }
    }

    /// <summary>
    /// Times one full UpdateView and passes the elapsed milliseconds to the highlighter.
    /// </summary>
    public void SetRefresh()
    {
      var stopwatch = new Stopwatch();
      stopwatch.Start();
      UpdateView();
      stopwatch.Stop();
      m_hilights.SetRefresh(stopwatch.ElapsedMilliseconds);
    }

    private void MakeViewFaceList(Vector3d viewNormal)
    {
      if (null == m_mesh)
      {
        return;
      }
      ViewNormal = viewNormal;
      // Normals are computed only when their count does not match the face count; if that fails,
      // the method returns before clearing, so the previous list stays.
      if (m_mesh.Faces.Count != m_mesh.FaceNormals.Count)
      {
        if (!m_mesh.FaceNormals.ComputeFaceNormals())
          return;
      }
      Vector3f cam_up = new Vector3f((float)viewNormal.X, (float)viewNormal.Y, (float)viewNormal.Z);
      double start_draft_angle_in_radians = StartDraftAngleInDegrees * (Math.PI / 180.0);
      double end_draft_angle_in_radians = EndDraftAngleInDegrees * (Math.PI / 180.0);
      m_index_array.Clear();

      int i, count = m_mesh.FaceNormals.Count;
      for (i = 0; i < count; i++)
      {
        Vector3f normal = m_mesh.FaceNormals[i];
        // The angle between face normal and camera direction comes from the normalized dot
        // product: with camera (0,0,1), a normal of (0,0,1) gives 0 degrees and (1,0,0) gives 90.
        double cos_angle = normal * cam_up / (normal.Length * cam_up.Length);
        double angle = Math.Acos(cos_angle);

        // Both bounds are inclusive: with start 0 and end 45 degrees, a face at 30 is kept and one
        // at 90 is skipped.
        if (end_draft_angle_in_radians < angle)
          continue;
        if (start_draft_angle_in_radians > angle)
          continue;

        m_index_array.Add(i);
      }
    }

    public Result SelectResultsInDoc()
    {
      if (null == m_mesh)
        return Result.Failure;
      return ExtractMeshFacesByEdgeLengthCommand.SelectMeshFaces(m_doc, m_objref, m_index_array);
    }

    public Result AddDisplayLinesToDoc(ObjectAttributes attribs)
    {
      return AddDisplayLinesToDoc(attribs, m_doc, m_hilights, true);
    }

    public static Result AddDisplayLinesToDoc(ObjectAttributes attribs, RhinoDoc doc, HilightMesh hilight, bool joinOutput)
    {
      // With joinOutput off, each highlight line becomes its own selected line object; with it on,
      // all lines are joined within the model tolerance first.
      int i, count = hilight.Lines.Count;
      var curves = new CurveList(count);
      for (i=0; i<count; i++)
      {
        if (!joinOutput)
        {
          var id = doc.Objects.AddLine(hilight.Lines[i], attribs);
          doc.Objects.Select(id);
        }
        else
        {
          curves.Add(new LineCurve(hilight.Lines[i]));
        }
      }
      if (joinOutput)
      {
        var joined = Curve.JoinCurves(curves, doc.ModelAbsoluteTolerance);
        // Count is reassigned to the number of joined curves, so the success check below reflects
        // objects actually added.
        count = joined.Length;
        for (i = 0; i < count; i++)
        {
          var id = doc.Objects.AddCurve(joined[i], attribs);
          doc.Objects.Select(id);
        }
      }
      doc.Views.Redraw();
      return (count > 0) ? Result.Success : Result.Failure;
    }

    public void UpdateView()
    {
      // Highlights are disabled while the face list and lines are rebuilt, then enabled again
      // before the redraw.
      m_doc.Objects.UnselectAll();
      m_hilights.Enabled = false;
      // Uses the active viewport's camera Z axis, so switching views changes which faces qualify.
      MakeViewFaceList(m_doc.Views.ActiveView.ActiveViewport.CameraZ);
      if( m_in_dialog_mode )
        RhinoApp.SetCommandPrompt(string.Format(LocalizeString("Selected {0} faces", 346), m_index_array.Count));
      m_hilights.MakeFaceLines(m_mesh, m_index_array, Mode);
      m_hilights.Enabled = true;
      m_doc.Views.Redraw();
    }

    public Result Dialog()
    {
      // Turns on the face-count prompt for every UpdateView while the dialog is open.
      m_in_dialog_mode = true;

      var dlg = new CommandDialog
      {
        Title = (CommandMode.SelectFaces == Mode) ? LocalizeString("Select mesh faces by draft angle", 615) : LocalizeString("Extract mesh faces by draft angle", 345),
        Content = m_dlg,
        DefaultButton = { Text = (CommandMode.SelectFaces == Mode) ? LocalizeString("Select", 616) : LocalizeString("Extract", 356) },
      };
      // Semi-modal, so the viewports stay usable while the dialog is shown.
      var rc = dlg.ShowSemiModal(m_doc, RhinoEtoApp.MainWindow);

      m_hilights.Enabled = false;
      m_doc.Views.Redraw();

      return rc;
    }

    public Result CommandLine()
    {
      Result rc = Result.Success;
      var go = new GetOption();
      // Enter is accepted as nothing, which ends the loop and keeps the current settings.
      go.SetCommandPrompt(LocalizeString("Change option or press Enter to accept", 347));
      go.AcceptNothing(true);

      bool bBorder = (CommandMode.Border == Mode);
      bool bSelectFaces = (CommandMode.SelectFaces == Mode);
      bool bMakeCopy = (CommandMode.CopyFaces == Mode);

      // Options are rebuilt on every pass because which toggles appear depends on the mode chosen
      // in the previous pass.
      while (Result.Success == rc)
      {
        // A value of -1 marks an option not added this pass, so it cannot match a chosen option
        // index.
        int make_border_option = -1;
        int make_copy_option = -1;
        go.ClearCommandOptions();
        // Both angles are limited to 0 through 180 degrees, the full range Acos can return.
        var start_draft_angle_double = new OptionDouble(StartDraftAngleInDegrees, 0.0, 180.0);
        int start_draft_angle_option = go.AddOptionDouble(LocalizeCommandOptionName("StartAngleFromCameraDir", 322), ref start_draft_angle_double);

        var end_draft_angle_double = new OptionDouble(EndDraftAngleInDegrees, 0.0, 180.0);
        int end_draft_angle_option = go.AddOptionDouble(LocalizeCommandOptionName("EndAngleFromCameraDir", 324), ref end_draft_angle_double);

        var border_toggle = new OptionToggle(bBorder, LocalizeCommandOptionValue("No", 451), LocalizeCommandOptionValue("Yes", 452));
        var copy_toggle = new OptionToggle(bMakeCopy, LocalizeCommandOptionValue("No", 454), LocalizeCommandOptionValue("Yes", 455));

        // SelectFaces mode shows no toggles; BorderOnly hides MakeCopy while it is on.
        if (!bSelectFaces)
        {
          make_border_option = go.AddOptionToggle(LocalizeCommandOptionName("BorderOnly", 330), ref border_toggle);
          if (!bBorder)
            make_copy_option = go.AddOptionToggle(LocalizeCommandOptionName("MakeCopy", 341), ref copy_toggle);
        }

        var get_rc = go.Get();

        // A cancel or other non-success result ends the loop and is returned to the caller.
        rc = go.CommandResult();
        if (rc != Result.Success)
          break;

        if (GetResult.Option == get_rc && null != go.Option())
        {
          if (start_draft_angle_option == go.Option().Index)
            StartDraftAngleInDegrees = start_draft_angle_double.CurrentValue;
          else if (end_draft_angle_option == go.Option().Index)
            EndDraftAngleInDegrees = end_draft_angle_double.CurrentValue;
          else if (make_border_option == go.Option().Index)
          {
            bBorder = border_toggle.CurrentValue;
            // Turning a toggle off falls back to Extract, which keeps both toggles on the
            // next pass.
            Mode = bBorder ? CommandMode.Border : CommandMode.Extract;
          }
          else if (make_copy_option == go.Option().Index)
          {
            bMakeCopy = copy_toggle.CurrentValue;
            Mode = bMakeCopy ? CommandMode.CopyFaces : CommandMode.Extract;
          }
        }
        else if (GetResult.Nothing == get_rc || GetResult.Cancel == get_rc)
        {
          break;
        }
      }

      m_hilights.Enabled = false;
      m_doc.Views.Redraw();

      return rc;
    }

    readonly ExtractMeshFacesByDraftAngleDlg m_dlg;
    readonly RhinoDoc m_doc;
    readonly Mesh m_mesh;
    readonly ObjRef m_objref;
    readonly HilightMesh m_hilights = new HilightMesh();
    double m_start_draft_angle_in_degrees;
    double m_end_draft_angle_in_degrees;
    readonly List<int> m_index_array;
    Vector3d m_view_normal;
    bool m_in_dialog_mode;
    CommandMode m_mode;
  }
}
