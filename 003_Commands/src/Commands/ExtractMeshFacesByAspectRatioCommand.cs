/*
 * Runs a Rhino command that picks a mesh and previews the faces whose aspect ratio is at or above
 * a threshold. It then collapses, extracts, copies, outlines or selects those faces. The command
 * creates a face index list and hands it to the view model. The view model refills that list on
 * every property change and draws highlight lines for it, and the command reads the same list
 * after the dialog or option loop ends. The threshold is edited either in the Eto panel, whose
 * stepper is bound to the view model, or in a scripted option loop. The chosen ratio and mode are
 * stored back on the command only when that step succeeds.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.UI;
using System;
using System.Collections.Generic;
using Rhino.Input.Custom;
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI.Forms;
using Rhino.UI.Controls;
using System.Globalization;
using Command = Rhino.Commands.Command;

namespace Commands.Commands
{
  /// <summary>
  /// Holds the threshold and mode for one run and keeps the preview in step with them: a change to
  /// either property rebuilds the face list and the highlight lines.
  /// </summary>
  internal class ExtractMeshFacesByAspectRatioViewModel : ViewModel
  {
    readonly ExtractMeshFacesByAspectRatioDlg m_dlg;
    readonly HilightMesh m_hilights = new HilightMesh();
    readonly RhinoDoc m_doc;
    readonly Mesh m_mesh;
    /// <summary>
    /// Owned by the caller, which reads this same list after the dialog closes, so it is cleared
    /// and filled in place rather than replaced.
    /// </summary>
    readonly List<int> m_index_array;
    CommandMode m_mode;
    public CommandMode Mode
    {
      get => m_mode;
      set => SetProperty(value, ref m_mode);
    }

    double m_aspect_ratio;
    public double AspectRatio
    {
      get => m_aspect_ratio;
      set => SetProperty(value, ref m_aspect_ratio);
    }

    public ExtractMeshFacesByAspectRatioViewModel(RhinoDoc doc, Mesh mesh, List<int> idxArray, CommandMode mode, double aspectRatio = -1.0)
    {
      Mode = mode;
      m_doc = doc;
      m_index_array = idxArray;
      m_mesh = mesh;
      // A zero or negative value, such as the stored setting's default of -1, means there is no
      // usable ratio, so an average is taken from the mesh instead.
      if (0.0 >= aspectRatio)
        GetStartingAspectRatio();
      else
        m_aspect_ratio = aspectRatio;

      m_dlg = new ExtractMeshFacesByAspectRatioDlg(mode, ExtractMeshFacesByEdgeLengthViewModel.GetIncrement(AspectRatio))
      {
        DataContext = this
      };

      // Subscribed last, so the values set above do not build a preview; the caller runs
      // UpdateView once after construction.
      PropertyChanged += (sender, e) =>
      {
        UpdateView();
      };
    }

    /// <summary>
    /// Averages the aspect ratio of a sample of faces, stepping by a tenth of the face count with a
    /// minimum step of 1. For 25 faces the step is 2, so faces 0, 2, … 24 give 13 samples; for 100
    /// faces the step is 10 and 10 faces are sampled. For a mesh with no faces the loop never runs
    /// and the ratio becomes 0.
    /// </summary>
    public void GetStartingAspectRatio()
    {
      double ratio = 0.0;
      int count = 0;
      int num_faces = m_mesh.Faces.Count;
      int num_faces_to_test = num_faces / 10;
      if (1 > num_faces_to_test)
        num_faces_to_test = 1;
      for (int i = 0; i < num_faces; i += num_faces_to_test)
      {
        ratio += m_mesh.Faces.GetFaceAspectRatio(i);
        count++;
      }
      // With a single sample the sum already is the average, so only larger counts are divided.
      if (1 < count)
        ratio /= count;
      AspectRatio = ratio;
    }
    /// <summary>
    /// Refills the shared list with every face whose ratio is at least the threshold, so a face
    /// exactly at the threshold is included. A null mesh returns before the list is cleared.
    /// </summary>
    private void MakeAspectRatioFaceList()
    {
      if (null==m_mesh)
        return;
      m_index_array.Clear();
      int i;
      var face_count = m_mesh.Faces.Count;
      var aspect_ratio = AspectRatio;
      for (i = 0; i < face_count; i++)
      {
        var ratio = m_mesh.Faces.GetFaceAspectRatio(i);
        if (aspect_ratio <= ratio)
          m_index_array.Add(i);
      }
    }
    /// <summary>
    /// Takes the threshold from a picked mesh face, or from a typed number when bAcceptNumber is
    /// set. Setting AspectRatio then rebuilds the preview through PropertyChanged. Returns false
    /// when the pick yields no mesh face.
    /// </summary>
    public bool GetFaceAspectRatio(bool bAcceptNumber)
    {
      // Within this class the preview is switched back on only by UpdateView, which runs when the
      // threshold is set.
      m_hilights.Enabled = false;
      m_doc.Views.Redraw();
      Double ratio;
      var go = new GetObject();
      if (bAcceptNumber)
      {
        // The second argument lets zero be typed here, unlike the number input of the command-line
        // loop.
        go.AcceptNumber(true, true);
        go.SetDefaultNumber(AspectRatio);
      }
      go.SetCommandPrompt(Localization.LocalizeString("Select mesh face", 327));
      go.GeometryFilter = Rhino.DocObjects.ObjectType.MeshFace;
      var rc = go.Get();
      if (GetResult.Number == rc)
        ratio = go.Number();
      else
      {
        // Rejects an empty pick, or a pick that is not a mesh face component, before its component
        // index is used.
        if (1 > go.Objects().Length || ComponentIndexType.MeshFace != go.Objects()[0].GeometryComponentIndex.ComponentIndexType)
          return false;
        Mesh? mesh = go.Objects()[0].Mesh();
        if (null == mesh)
          return false;
        ratio = mesh.Faces.GetFaceAspectRatio(go.Objects()[0].GeometryComponentIndex.Index);
      }

      AspectRatio = ratio;
      return true;
    }

    public Result AddDisplayLinesToDoc(ObjectAttributes attribs)
    {
      return ExtractMeshFacesByDraftAngleViewModel.AddDisplayLinesToDoc(attribs, m_doc, m_hilights, true);
    }

    /// <summary>
    /// Clears the document selection, rebuilds the face list, shows its size on the prompt and
    /// rebuilds the highlight lines for the current mode. The highlight stays disabled while its
    /// lines are rebuilt and is enabled again just before the redraw.
    /// </summary>
    public void UpdateView()
    {
      m_doc.Objects.UnselectAll();
      m_hilights.Enabled = false;
      MakeAspectRatioFaceList();
      RhinoApp.SetCommandPrompt(string.Format(Localization.LocalizeString("Selected {0} faces", 328), m_index_array.Count));
      m_hilights.MakeFaceLines(m_mesh, m_index_array, Mode);
      m_hilights.Enabled = true;
      m_doc.Views.Redraw();
    }

    public Result Dialog()
    {
      string title;
      string buttonText;
      // Extract, Border and CopyFaces all fall to the default title and button wording.
      switch (Mode)
      {
        case CommandMode.Collapse:
          title = Localization.LocalizeString("Collapse mesh faces by aspect ratio", 326);
          buttonText = Localization.LocalizeString("Collapse", 307);
          break;
        case CommandMode.SelectFaces:
          title = Localization.LocalizeString("Select mesh faces by aspect ratio", 617);
          buttonText = Localization.LocalizeString("Select", 618);
          break;
        default:
          title = Localization.LocalizeString("Extract mesh faces by aspect ratio", 325);
          buttonText = Localization.LocalizeString("Extract", 289);
          break;
      }
      var dialog = new CommandDialog
      {
        Title = title,
        Content = m_dlg,
        DefaultButton = { Text = buttonText }
      };
      var rc = dialog.ShowSemiModal(m_doc, RhinoEtoApp.MainWindow);

      // Whatever the dialog returns, the preview is switched off and the views redrawn so no
      // highlight lines remain.
      m_hilights.Enabled = false;
      m_doc.Views.Redraw();
      return rc;
    }

    /// <summary>
    /// Command-line counterpart of Dialog: it loops over the options until Enter, a cancel or a
    /// non-success command result. Pressing Enter ends the loop with Success.
    /// </summary>
    public Result CommandLine()
    {
      Result return_result = Result.Success;
      bool current_border_only_mode = (CommandMode.Border == Mode);
      // SelectFaces and Collapse share this flag, which hides both toggles and leaves only
      // AspectRatio on offer.
      bool current_collapse_mode = (CommandMode.SelectFaces == Mode || CommandMode.Collapse == Mode);
      bool current_copy_faces_mode = (CommandMode.CopyFaces == Mode);

      var go = new GetOption();
      go.SetCommandPrompt(Localization.LocalizeString("Change option or press Enter to accept", 329));
      go.AcceptNothing(true);
      // A typed number becomes the threshold directly; zero is not accepted here.
      go.AcceptNumber(true, false);
      while (return_result == Result.Success)
      {
        // An index of -1 stays for an option that was not added on this pass, so it matches no
        // picked option.
        int border_only_option_index = -1;
        int make_copy_face_option_index = -1;
        // Options are rebuilt on every pass because a mode change alters which toggles are
        // offered; in Border mode MakeCopy is hidden.
        go.ClearCommandOptions();
        int aspect_ratio_option_index = go.AddOption(Localization.LocalizeCommandOptionName("AspectRatio", 342), AspectRatio.ToString(CultureInfo.InvariantCulture));
        var border_only_option_toggle = new OptionToggle(current_border_only_mode, Localization.LocalizeCommandOptionValue("No", 456), Localization.LocalizeCommandOptionValue("Yes", 457));
        var make_copy_option_toggle = new OptionToggle(current_copy_faces_mode, Localization.LocalizeCommandOptionValue("No", 458), Localization.LocalizeCommandOptionValue("Yes", 459));
        if (!current_collapse_mode)
        {
          border_only_option_index = go.AddOptionToggle(Localization.LocalizeCommandOptionName("BorderOnly", 343), ref border_only_option_toggle);
          if (!current_border_only_mode)
            make_copy_face_option_index = go.AddOptionToggle(Localization.LocalizeCommandOptionName("MakeCopy", 344), ref make_copy_option_toggle);
        }
        var res = go.Get();
        return_result = go.CommandResult();
        if (Result.Success != return_result)
          break;
        if (GetResult.Option == res && null != go.Option())
        {
          // Choosing AspectRatio starts a face pick, where a number may also be typed instead.
          if (aspect_ratio_option_index == go.Option().Index)
            GetFaceAspectRatio(true);
          else if (border_only_option_index == go.Option().Index)
          {
            current_border_only_mode = border_only_option_toggle.CurrentValue;
            // Each Mode assignment raises PropertyChanged, so the preview is redrawn at once for
            // the new mode.
            Mode = current_border_only_mode ? CommandMode.Border : CommandMode.Extract;
          }
          else if (make_copy_face_option_index == go.Option().Index)
          {
            current_copy_faces_mode = make_copy_option_toggle.CurrentValue;
            Mode = current_copy_faces_mode ? CommandMode.CopyFaces : CommandMode.Extract;
          }
        }
        else if (GetResult.Number == res)
        {
          AspectRatio = go.Number();
        }
        else if (GetResult.Cancel == res || GetResult.Nothing == res)
          break;
      }
      // Reached on every exit from the loop, so the preview is cleared whether the user accepted
      // or not.
      m_hilights.Enabled = false;
      m_doc.Views.Redraw();
      return return_result;
    }
  }

  /// <summary>
  /// Eto panel shown inside the command dialog. Its aspect ratio stepper is bound to the view model
  /// set as DataContext, and its checkbox handlers write Mode back to that view model.
  /// </summary>
  internal class ExtractMeshFacesByAspectRatioDlg : Panel
  {
    private readonly CheckBox m_border_only_check;
    private readonly CheckBox m_make_copy_box;

    public ExtractMeshFacesByAspectRatioDlg(CommandMode mode, double startingIncrement)
    {
      MinimumSize = new Size(390, 100);

      // Sets the step size of the aspect ratio stepper, seeded from the starting increment; the
      // handler below copies each change into the stepper's Increment.
      var increment_edit = new NumericUpDownByOrderOfMagnitude();
      increment_edit.SetBaseValue(startingIncrement);

      var aspectratio_label = new Label { Text = Localization.LocalizeString("Aspect ratio:", 331), TextAlignment = TextAlignment.Right, VerticalAlignment = VerticalAlignment.Center };
      var aspectratio_edit = new NumericStepper
      {
        DecimalPlaces = 6,
        MinValue = 0.0,
        Increment = increment_edit.Value
      };
      increment_edit.ValueChanged += (object sender, EventArgs args) =>
      {
        aspectratio_edit.Increment = increment_edit.Value;
      };

      var increment_label = new Label { Text = Localization.LocalizeString("Increment:", 332), TextAlignment = TextAlignment.Right, VerticalAlignment = VerticalAlignment.Center };

      // Binds in both directions: an edit here sets AspectRatio and rebuilds the preview, and a
      // ratio picked from a face shows up here.
      aspectratio_edit.ValueBinding.BindDataContext<ExtractMeshFacesByAspectRatioViewModel>(m => m.AspectRatio);

      var pick_aspectratio_from_vertex_button = new Button { Text = Localization.LocalizeString("Select aspect ratio from face", 333) };
      pick_aspectratio_from_vertex_button.Click += (object sender, EventArgs e) =>
      {
        this.PushPickButton((s, e2) => SelectFaceAspectRatio());
      };

      var top = new TableLayout
      {
        Spacing = new Size(7, 5),
        Padding = new Padding(0, 0, 0, 5),
        Rows =
        {
          new TableRow(
	            new TableCell(aspectratio_label), new TableCell(aspectratio_edit), new Label { Text = Localization.LocalizeString("to 1", 284), TextAlignment = TextAlignment.Left, VerticalAlignment = VerticalAlignment.Center}),
          new TableRow(
	          new TableCell(increment_label), new TableCell(increment_edit), null)
        }
      };

      var middle = new TableLayout
      {
        Spacing = new Size(10, -1),
        Padding = new Padding(0, 0, 0, 5),
        Rows = { new TableRow(new TableRow(pick_aspectratio_from_vertex_button, null)) }
      };

      TableLayout? bottom = null;
      m_border_only_check = new CheckBox();
      m_make_copy_box = new CheckBox();

      // Border and copy options apply only to the extracting modes. For Collapse and SelectFaces
      // the checkboxes are created but not shown, and the bottom row stays null.
      if (CommandMode.Extract == mode || CommandMode.Border == mode || CommandMode.CopyFaces == mode)
      {
        m_border_only_check.Text = Localization.LocalizeString("Border only", 667);
        m_border_only_check.Checked = CommandMode.Border == mode;
        m_border_only_check.CheckedChanged += (sender, e) => { ModeChanged(); };

        m_make_copy_box.Text = Localization.LocalizeString("Extract a copy", 668);
        m_make_copy_box.Checked = CommandMode.CopyFaces == mode;
        m_make_copy_box.CheckedChanged += (sender, e) => { ModeChanged(); };

        // Matches ModeChanged, where the copy box is unavailable while Border is on.
        if (CommandMode.Border == mode)
          m_make_copy_box.Enabled = false;

        bottom = new TableLayout
        {
          Spacing = new Size(8, 8),
          Padding = new Padding(0, 5, 0, 5),
          Rows =
          {
            new TableRow(new TableCell(m_border_only_check), null) ,
            new TableRow(new TableCell(m_make_copy_box), null)
          }
        };
      }

      var outer = new TableLayout
      {
        Padding = new Padding(10),
        Rows =
        {
          new TableRow(top),
          new TableRow(middle),
          bottom
        }
      };

      Content = outer;
    }

    public void SelectFaceAspectRatio()
    {
      if (DataContext is ExtractMeshFacesByAspectRatioViewModel model)
        model.GetFaceAspectRatio(true);
    }

    /// <summary>
    /// Maps the two checkboxes to one mode. When Border is checked it wins, and the copy box is
    /// cleared and disabled; otherwise the copy box chooses CopyFaces or Extract. Clearing the copy
    /// box raises this handler again, which sets Border once more.
    /// </summary>
    private void ModeChanged()
    {
      if (DataContext is ExtractMeshFacesByAspectRatioViewModel model)
      {
        if (true == m_border_only_check.Checked)
        {
          model.Mode = CommandMode.Border;
          m_make_copy_box.Enabled = false;
          m_make_copy_box.Checked = false;
        }
        else
        {
          m_make_copy_box.Enabled = true;
          model.Mode = (true == m_make_copy_box.Checked) ? CommandMode.CopyFaces : CommandMode.Extract;
        }
      }
    }
  }

  public class ExtractMeshFacesByAspectRatioCommand : Command
  {
    public override string EnglishName => LOC.COMMANDNAME("ExtractMeshFacesByAspectRatio");

    /// <summary>
    /// Stored in the command settings between runs; the -1 default makes the view model compute a
    /// starting ratio from the mesh.
    /// </summary>
    public double AspectRatio
    {
      get => Settings.GetDouble("AspectRatio", -1.0);
      set => Settings.SetDouble("AspectRatio", value);
    }

    /// <summary>
    /// Assigned from the view model after a successful run, so a later run of the same command
    /// object starts in that mode.
    /// </summary>
    protected CommandMode Mode;

    /// <summary>
    /// Collapses faces of the referenced mesh by aspect ratio and replaces the document object with
    /// the result. Returns Failure without touching the document when there is no mesh, the result
    /// is invalid or no face was collapsed.
    /// </summary>
    Result CollapseFacesByAspectRatio(RhinoDoc doc, ObjRef obj, double aspectRatio)
    {
      if (!(doc is RhinoDoc) || !(obj is ObjRef))
        return Result.Failure;
      Mesh? mesh = obj.Mesh();
      if (null==mesh)
        return Result.Failure;

      int face_count = mesh.CollapseFacesByByAspectRatio(aspectRatio);
      if (mesh.IsValid && 0 < face_count)
      {
        ExtractMeshFacesByEdgeLengthCommand.ReportDetailsToUser(face_count, CommandMode.Collapse);
        doc.Objects.Replace(obj.ObjectId, mesh);
        doc.Views.Redraw();
        return Result.Success;
      }

      return Result.Failure;
    }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      Mesh? mesh;
      ObjRef? mesh_ref;
      var go = new GetObject();
      go.SetCommandPrompt(Localization.LocalizeString("Select mesh", 336));
      go.GeometryFilter = Rhino.DocObjects.ObjectType.Mesh;
      var rc = go.Get();
      if (rc == GetResult.Object && go.Objects().Length!=0)
      {
        mesh_ref = go.Object(0);
        if (null == mesh_ref)
          return Result.Failure;
        mesh = mesh_ref.Mesh();
        if (null == mesh)
          return Result.Failure;

        doc.Objects.UnselectAll();
        doc.Views.Redraw();
      }
      else
      {
        return Result.Cancel;
      }

      // Filled by the view model while the threshold is adjusted, then read by the extract and
      // select steps below.
      var faceIndexList = new List<int>(mesh.Faces.Count);

      RhinoApp.SetCommandPrompt("");

      var viewmodel = new ExtractMeshFacesByAspectRatioViewModel(doc, mesh, faceIndexList, Mode, AspectRatio);
      // The constructor does not build a preview, so the first one is built here.
      viewmodel.UpdateView();
      var result = (mode == RunMode.Scripted) ? viewmodel.CommandLine() : viewmodel.Dialog();

      if (result == Result.Success)
      {
        // The ratio and mode are saved before the chosen action runs, so they persist even if that
        // action fails.
        AspectRatio = viewmodel.AspectRatio;
        Mode = viewmodel.Mode;
        switch (Mode)
        {
          case CommandMode.Collapse:
            // Collapse works from the threshold alone and does not use the previewed face list.
            result = CollapseFacesByAspectRatio(doc, mesh_ref, AspectRatio);
            break;
          case CommandMode.Border:
            result = viewmodel.AddDisplayLinesToDoc(mesh_ref.Object().Attributes);
            break;
          case CommandMode.Extract:
          case CommandMode.CopyFaces:
            result = ExtractMeshFacesByEdgeLengthCommand.ExtractMeshFaces(doc, mesh_ref, faceIndexList, Mode, false);
            break;
          case CommandMode.SelectFaces:
            result = ExtractMeshFacesByEdgeLengthCommand.SelectMeshFaces(doc, mesh_ref, faceIndexList);
            break;
          default:
            result = Result.Failure;
            break;
        }
      }

      return result;
    }
  }
}
