/*
 * Runs a Rhino command that picks a mesh, lets the user set a start and end draft angle, and then
 * extracts, copies, outlines or selects the faces the view model collects. A subclass runs the
 * same command in face-selection mode. The command first records the current selection and hands a
 * face index list to the view model, which fills it while the angles are edited in the panel or on
 * the command line. On success the angles and mode are saved and the chosen action runs. The
 * panel's steppers are bound to the view model's angle properties, and its checkboxes set the view
 * model's Mode.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Input.Custom;
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI.Forms;
using Rhino.UI.Controls;
using Command = Rhino.Commands.Command;

namespace Commands.Commands
{
  /// <summary>
  /// Dialog panel with two steppers limited to 0–180 and shown to one decimal place, bound to the
  /// view model's start and end angles.
  /// </summary>
  internal class ExtractMeshFacesByDraftAngleDlg : Panel
  {
    private readonly CheckBox m_border_only_check;
    private readonly CheckBox m_make_copy_box;

    public ExtractMeshFacesByDraftAngleDlg(CommandMode mode)
    {
      MinimumSize = new Size(380, 100);

      var startAngleLabel = new Label { Text = Localization.LocalizeString("Start angle from camera direction:", 353) };
      var startAngleEdit = new NumericStepper
      {
        DecimalPlaces = 1,
        MinValue = 0.0,
        MaxValue = 180.0,
        Increment = 1.0
      };

      startAngleEdit.ValueBinding.BindDataContext<ExtractMeshFacesByDraftAngleViewModel>(m => m.StartDraftAngleInDegrees);

      var endAngleLabel = new Label { Text = Localization.LocalizeString("End angle from camera direction:", 354) };
      var endAngleEdit = new NumericStepper
      {
        DecimalPlaces = 1,
        MinValue = 0.0,
        MaxValue = 180.0,
        Increment = 1.0
      };

      endAngleEdit.ValueBinding.BindDataContext<ExtractMeshFacesByDraftAngleViewModel>(m => m.EndDraftAngleInDegrees);

      TableRow? border_only_row=null, make_copy_row=null;
      m_border_only_check = new CheckBox();
      m_make_copy_box = new CheckBox();

      // Border and copy options are offered in every mode except SelectFaces; in that mode both
      // rows stay null and add nothing to the layout.
      if (CommandMode.SelectFaces != mode)
      {
        m_border_only_check.Text = Localization.LocalizeString("Border only", 355);
        m_border_only_check.Checked = (CommandMode.Border == mode);
        m_border_only_check.CheckedChanged += (sender, e) => { ModeChanged(); };

        m_make_copy_box.Text = Localization.LocalizeString("Extract a copy", 567);
        m_make_copy_box.Checked = (CommandMode.CopyFaces == mode);
        m_make_copy_box.CheckedChanged += (sender, e) => { ModeChanged(); };

        if (CommandMode.Border == mode)
          m_make_copy_box.Enabled = false;

        border_only_row = new TableRow(new TableCell(m_border_only_check), null);
        make_copy_row = new TableRow(new TableCell(m_make_copy_box), null);
      }


      var controls = new TableLayout
      {
        Spacing = new Size(7, 5),
        Padding = new Padding(0, 0, 0, 5),
        Rows =
        {
          new TableRow(new TableCell(startAngleLabel), new TableCell(startAngleEdit)),
          new TableRow(new TableCell(endAngleLabel), new TableCell(endAngleEdit)),
          border_only_row,
          make_copy_row
        }
      };
      var layout = new TableLayout
      {
        Padding = new Padding(10),
        Rows ={new TableRow(controls)}
      };
      Content = layout;
    }

    /// <summary>
    /// Border checked forces Border and clears and disables the copy box; otherwise the copy box
    /// chooses CopyFaces or Extract.
    /// </summary>
    private void ModeChanged()
    {
      if (DataContext is ExtractMeshFacesByDraftAngleViewModel model)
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

  public class ExtractMeshFacesByDraftAngleCommand : Command
  {
    public override string EnglishName => LOC.COMMANDNAME("ExtractMeshFacesByDraftAngle");

    /// <summary>
    /// Angles persist in the command settings; the defaults are 0 and 89 degrees.
    /// </summary>
    double StartDraftAngleInDegrees
    {
      get => Settings.GetDouble("StartDraftAngleInDegrees", 0.0);
      set => Settings.SetDouble("StartDraftAngleInDegrees", value);
    }

    double EndDraftAngleInDegrees
    {
      get => Settings.GetDouble("EndDraftAngleInDegrees", 89.0);
      set => Settings.SetDouble("EndDraftAngleInDegrees", value);
    }

    protected CommandMode Mode;

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      // Records the objects selected before the command, because the UnselectAll below clears the
      // selection; SelectFaces mode selects them again at the end.
      var settings = new ObjectEnumeratorSettings
      {
        SelectedObjectsFilter = true,
        ObjectTypeFilter = ObjectType.AnyObject,
      };
      var objectList = doc.Objects.GetObjectList(settings).ToList();
      var origSelection = new List<RhinoObject>(objectList.Count);
      foreach (var objectToAdd in objectList)
      {
        origSelection.Add(objectToAdd);
      }

      Mesh? mesh;
      ObjRef mesh_ref;
      var go = new GetObject();
      go.SetCommandPrompt(Localization.LocalizeString("Select mesh", 358));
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
      // Filled in place by the view model and read afterwards by the extract step.
      var faceIndexList = new List<int>(mesh.Faces.Count);

      RhinoApp.SetCommandPrompt("");

      var viewmodel = new ExtractMeshFacesByDraftAngleViewModel(doc, mesh_ref, mesh, faceIndexList, StartDraftAngleInDegrees, EndDraftAngleInDegrees, Mode);
      viewmodel.SetRefresh();
      var result = (mode == RunMode.Scripted) ? viewmodel.CommandLine() : viewmodel.Dialog();
      // On a cancel or a failure the command returns before the angles or the mode are saved.
      if (result != Result.Success)
        return result;

      StartDraftAngleInDegrees = viewmodel.StartDraftAngleInDegrees;
      EndDraftAngleInDegrees = viewmodel.EndDraftAngleInDegrees;
      Mode = viewmodel.Mode;

      // Collapse has no case here, so it ends in Failure through the default branch.
      switch (Mode)
      {
        case CommandMode.Border:
          result = viewmodel.AddDisplayLinesToDoc(mesh_ref.Object().Attributes);
          break;
        case CommandMode.Extract:
        case CommandMode.CopyFaces:
          result = ExtractMeshFacesByEdgeLengthCommand.ExtractMeshFaces(doc, mesh_ref, faceIndexList, Mode, false);
          break;
        case CommandMode.SelectFaces:
          // The earlier selection is restored before the result faces are selected.
          foreach (var objectsToselect in origSelection)
          {
            objectsToselect.Select(true);
          }
          result = viewmodel.SelectResultsInDoc();
          break;
        default:
          return Result.Failure;
      }

      return result;
    }
  }

  /// <summary>
  /// Same command with Mode set to SelectFaces before every run.
  /// </summary>
  public class SelectMeshFacesByDraftAngleCommand : ExtractMeshFacesByDraftAngleCommand
  {
    public override string EnglishName => LOC.COMMANDNAME("SelMeshFacesByDraftAngle");

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      Mode = CommandMode.SelectFaces;
      return base.RunCommand(doc, mode);
    }
  }

}
