/*
 * Lets the user pick a length threshold and marks the mesh faces whose edges pass it, or the
 * topology edges themselves in Collapse mode, with a live highlight in the viewports. The view
 * model owns the mesh, a caller-supplied index list and the highlight set. It reruns UpdateView
 * whenever PropertyChanged fires, so each change to Mode, EdgeLength or GreaterThan rebuilds the
 * list and redraws. The Eto panel binds its stepper and radio list to those properties, and its
 * checkboxes set Mode. Input comes either from Dialog, which shows the panel semi-modally, or from
 * CommandLine's option loop; both turn highlighting off before returning.
 */
#pragma warning disable 1591

using Eto.Drawing;
using Eto.Forms;
using Rhino.UI;
using Rhino.UI.Controls;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace Commands.Commands
{
  class ExtractMeshFacesByEdgeLengthViewModel : ViewModel
  {
    readonly ExtractMeshFacesByEdgeLengthDlg m_dlg;
    readonly Rhino.RhinoDoc m_doc;
    readonly Rhino.Geometry.Mesh m_mesh;
    /// <summary>
    /// Caller-owned list that is cleared and refilled on every update, so the caller reads the
    /// final selection through its own reference. It holds face indices, or topology-edge indices
    /// in Collapse mode.
    /// </summary>
    readonly List<int> m_index_array;
    double m_edge_length;
    bool m_greater_than;
    CommandMode m_mode;

    public CommandMode Mode
    {
      get
      {
        return m_mode;
      }
      set
      {
        SetProperty(value, ref m_mode);
      }
    }
    public double EdgeLength
    {
      get
      {
        return m_edge_length;
      }
      set
      {
        SetProperty(value, ref m_edge_length);
      }
    }
    /// <summary>
    /// Exposed as an int so it can bind to the radio list's SelectedIndex: 0 is the "shorter" item
    /// and 1 the "longer" item. Any nonzero value sets the flag.
    /// </summary>
    public int GreaterThan
    {
      get
      {
        return m_greater_than ? 1 : 0;
      }
      set
      {
        SetProperty(value != 0, ref m_greater_than);
      }
    }

    /// <summary>
    /// Rebuilt in UpdateView. It is disabled before each rebuild, while picking an edge, and when
    /// Dialog or CommandLine returns.
    /// </summary>
    readonly HilightMesh m_hilights = new HilightMesh();

    /// <summary>
    /// A negative edgelength, the default -1, means the threshold is derived from the mesh's own
    /// edges. Mode is assigned before the PropertyChanged handler is attached, so no UpdateView
    /// runs during construction.
    /// </summary>
    public ExtractMeshFacesByEdgeLengthViewModel(Rhino.RhinoDoc doc, Rhino.Geometry.Mesh mesh, List<int> idxArray, bool greaterThan, CommandMode mode, double edgelength = -1)
    {
      m_greater_than = greaterThan;
      m_doc = doc;
      m_index_array = idxArray;
      m_mesh = mesh;
      m_edge_length = (edgelength < 0) ? GetStartingEdgeLength() : edgelength;
      Mode = mode;
      // The stepper's starting increment is the power of ten just below the starting length.
      m_dlg = new ExtractMeshFacesByEdgeLengthDlg(Mode, GetIncrement(m_edge_length))
      {
        DataContext = this
      };
      PropertyChanged += (sender, e) => UpdateView();
    }

    /// <summary>
    /// Rounds the magnitude down to a power of ten. For example, 0.37 gives log10 of -0.43, floors
    /// to -1, and returns 0.1; 250 gives 2.39, floors to 2, and returns 100. Inputs below
    /// ZeroTolerance are treated as 10. Results that still fall below ZeroTolerance become 0.01.
    /// </summary>
    public static double GetIncrement(double input)
    {
      double increment = System.Math.Abs(input);
      if (Rhino.RhinoMath.ZeroTolerance > increment)
        increment = 10;
      increment = System.Math.Log10(increment);
      increment = System.Math.Floor(increment);
      increment = System.Math.Pow(10.0, increment);
      if (System.Math.Abs(increment) < Rhino.RhinoMath.ZeroTolerance)
        increment = .01;
      return increment;
    }

    /// <summary>
    /// Averages a strided sample of topology-edge lengths. With 95 edges the stride is 9, so edges
    /// 0, 9, …, 90 give 11 samples. Fewer than 10 edges gives a stride of 1, so every edge is used.
    /// A mesh with no edges returns 0.
    /// </summary>
    public double GetStartingEdgeLength()
    {
      double length = 0.0;
      int count = m_mesh.TopologyEdges.Count;
      // sample up to 10 edges to find a good starting point
      int skip = count / 10;
      if (1 > skip)
        skip = 1;
      int i;
      int avcount = 0;
      for (i = 0; i < count; i += skip)
      {
        length += m_mesh.TopologyEdges.EdgeLine(i).Length;
        avcount++;
      }

      // With a single sample the sum already equals the average.
      if (1 < avcount)
        length = length / (double)avcount;

      return length;
    }


    /// <summary>
    /// A face is listed once, in ascending order, if at least one of its edges passes the test.
    /// Both comparisons are inclusive, so an edge exactly at the threshold counts either way. A
    /// null mesh returns without clearing the previous list.
    /// </summary>
    void MakeEdgeLengthFaceList()
    {
      if (null == m_mesh)
        return;

      m_index_array.Clear();

      int i;
      int count = m_mesh.Faces.Count;
      bool[] face_mark = new bool[count];
      for (i = 0; i < count; i++)
      {
        if (!face_mark[i])
        {
          int[] edges = m_mesh.TopologyEdges.GetEdgesForFace(i);
          // The face_mark check stops scanning a face's remaining edges as soon as one edge
          // qualifies, which prevents duplicate entries.
          for (int j = 0; j < edges.Length && !face_mark[i]; j++)
          {
            double length = m_mesh.TopologyEdges.EdgeLine(edges[j]).Length;
            if (m_greater_than)
            {
              if (length >= m_edge_length)
              {
                m_index_array.Add(i);
                face_mark[i] = true;
              }
            }
            else
            {
              if (length <= m_edge_length)
              {
                m_index_array.Add(i);
                face_mark[i] = true;
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Same inclusive test as the face list, but it records topology-edge indices directly, for
    /// Collapse mode.
    /// </summary>
    void MakeEdgeList()
    {
      if (null == m_mesh)
        return;

      m_index_array.Clear();

      int i;
      int count = m_mesh.TopologyEdges.Count;
      for (i = 0; i < count; i++)
      {
        double length = m_mesh.TopologyEdges.EdgeLine(i).Length;
        if (m_greater_than)
        {
          if (length >= m_edge_length)
            m_index_array.Add(i);
        }
        else
        {
          if (length <= m_edge_length)
            m_index_array.Add(i);
        }
      }
    }

    /// <summary>
    /// Returns false with NaN if nothing is picked, if the pick is not a topology edge, or if it
    /// has no mesh. The length comes from the picked object's own mesh, not necessarily m_mesh.
    /// Highlighting stays off afterwards until a property change runs UpdateView again.
    /// </summary>
    public bool GetEdgeLength(out double length)
    {
      m_hilights.Enabled = false;
      m_doc.Views.Redraw();

      length = double.NaN;
      var gs = new Rhino.Input.Custom.GetObject();
      gs.SetCommandPrompt(Localization.LocalizeString("Select edge", 239));
      gs.GeometryFilter = Rhino.DocObjects.ObjectType.MeshEdge;
      gs.Get();
      if (0 >= gs.Objects().Length)
        return false;
      if (Rhino.Geometry.ComponentIndexType.MeshTopologyEdge != gs.Objects()[0].GeometryComponentIndex.ComponentIndexType)
        return false;
      Rhino.Geometry.Mesh mesh = gs.Objects()[0].Mesh();
      if (null == mesh)
        return false;

      length = mesh.TopologyEdges.EdgeLine(gs.Objects()[0].GeometryComponentIndex.Index).Length;
      return true;
    }

    public Rhino.Commands.Result AddDisplayLinesToDoc(Rhino.DocObjects.ObjectAttributes attribs)
    {
      // Delegates to the draft-angle view model and hands it this document and highlight set.
      return ExtractMeshFacesByDraftAngleViewModel.AddDisplayLinesToDoc(attribs, m_doc, m_hilights, true);
    }

    /// <summary>
    /// Clears the document selection and hides the old highlight before rebuilding. Collapse mode
    /// lists edges; every other mode lists faces and passes Mode on to the face highlighter.
    /// </summary>
    public void UpdateView()
    {
      m_doc.Objects.UnselectAll();
      m_hilights.Enabled = false;
      if (CommandMode.Collapse == Mode)
      {
        MakeEdgeList();
        Rhino.RhinoApp.SetCommandPrompt(string.Format(Localization.LocalizeString("Selected {0} edges", 293), m_index_array.Count));
        m_hilights.MakeEdgeLines(m_mesh, m_index_array, true);
      }
      else
      {
        MakeEdgeLengthFaceList();
        Rhino.RhinoApp.SetCommandPrompt(string.Format(Localization.LocalizeString("Selected {0} faces", 323), m_index_array.Count));
        m_hilights.MakeFaceLines(m_mesh, m_index_array, Mode);
      }
      m_hilights.Enabled = true;
      m_doc.Views.Redraw();
    }

    /// <summary>
    /// Extract, Border and CopyFaces all fall to the default case, so they share the "Extract"
    /// title and button. Highlighting is turned off once the dialog closes, whatever its result.
    /// </summary>
    public Rhino.Commands.Result Dialog()
    {
      string title;
      string action;

      switch (Mode)
      {
        case CommandMode.Collapse:
          title = Localization.LocalizeString("Collapse mesh faces by edge length", 292);
          action = Localization.LocalizeString("Collapse", 494);
          break;
        case CommandMode.SelectFaces:
          title = Localization.LocalizeString("Select mesh faces by edge length", 621);
          action = Localization.LocalizeString("Select", 622);
          break;
        default:
          title = Localization.LocalizeString("Extract mesh faces by edge length", 282);
          action = Localization.LocalizeString("Extract", 493);
          break;
      }
      Rhino.UI.Forms.CommandDialog dlg = new Rhino.UI.Forms.CommandDialog
      {
        Title = title,
        Content = m_dlg,
        DefaultButton = { Text = action }
      };
      var result = dlg.ShowSemiModal(m_doc, RhinoEtoApp.MainWindow);
      m_hilights.Enabled = false;
      m_doc.Views.Redraw();
      return result;
    }

    /// <summary>
    /// Loops while rc stays Success. Options are recreated on each pass so the toggles and length
    /// show the current values. A cancelled get makes CommandResult non-success, which ends the
    /// while loop.
    /// </summary>
    public Rhino.Commands.Result CommandLine()
    {
      Rhino.Commands.Result rc = Rhino.Commands.Result.Success;

      bool border_only = (CommandMode.Border == Mode);
      // SelectFaces and Collapse get no BorderOnly or MakeCopy options. In those modes both
      // indices stay -1.
      bool no_options = ((CommandMode.SelectFaces == Mode) || (CommandMode.Collapse == Mode));
      bool make_copy = (CommandMode.CopyFaces == Mode);
      Rhino.Input.Custom.GetOption go = new Rhino.Input.Custom.GetOption();
      go.AcceptNothing(true);
      // A typed number is taken as the new edge length without naming an option.
      go.AcceptNumber(true, false);
      while (rc == Rhino.Commands.Result.Success)
      {
        go.ClearCommandOptions();
        go.SetCommandPrompt(Localization.LocalizeString("Change option or press Enter to accept", 240));
        Rhino.Input.Custom.OptionToggle greater_than_option = new Rhino.Input.Custom.OptionToggle
          (m_greater_than, Localization.LocalizeCommandOptionValue("ShorterThanEdgeLength", 568), Localization.LocalizeCommandOptionValue("LongerThanEdgeLength", 661));
        if (CommandMode.Collapse == Mode)
          go.AddOptionToggle(Localization.LocalizeCommandOptionName("SelectEdges", 366), ref greater_than_option);
        else
          go.AddOptionToggle(Localization.LocalizeCommandOptionName("SelectFaces", 367), ref greater_than_option);
        // The length option has a lower limit of 0.0, matching the dialog stepper's MinValue.
        Rhino.Input.Custom.OptionDouble length_option = new Rhino.Input.Custom.OptionDouble(m_edge_length, 0.0, Rhino.RhinoMath.UnsetValue);
        go.AddOptionDouble(Localization.LocalizeCommandOptionName("EdgeLength", 368), ref length_option);
        int pick_opt_index = go.AddOption(Localization.LocalizeCommandOptionName("SelectEdge", 369));
        int extract_border_opt_index = -1;
        int extract_copy_opt_index = -1;

        Rhino.Input.Custom.OptionToggle border_only_toggle = new Rhino.Input.Custom.OptionToggle(border_only, Localization.LocalizeCommandOptionValue("No", 662), Localization.LocalizeCommandOptionValue("Yes", 663));
        Rhino.Input.Custom.OptionToggle make_copy_toggle = new Rhino.Input.Custom.OptionToggle(make_copy, Localization.LocalizeCommandOptionValue("No", 664), Localization.LocalizeCommandOptionValue("Yes", 665));
        if (false == no_options)
        {
          extract_border_opt_index = go.AddOptionToggle(Localization.LocalizeCommandOptionName("BorderOnly", 370), ref border_only_toggle);
          // MakeCopy is only offered when BorderOnly is off, so the two extraction variants are
          // never combined.
          if (!border_only)
            extract_copy_opt_index = go.AddOptionToggle(Localization.LocalizeCommandOptionName("MakeCopy", 371), ref make_copy_toggle);
        }

        Rhino.Input.GetResult res = go.Get();
        rc = go.CommandResult();
        if (rc != Rhino.Commands.Result.Success)
          continue;
        if (Rhino.Input.GetResult.Option == res)
        {
          if (pick_opt_index == go.Option().Index)
          {
            double edge_length;
            if (GetEdgeLength(out edge_length))
              length_option.CurrentValue = edge_length;
          }

          else if (extract_border_opt_index == go.Option().Index)
          {
            border_only = border_only_toggle.CurrentValue;
            // Turning either toggle off falls back to plain extraction.
            Mode = border_only ? CommandMode.Border : CommandMode.Extract;
          }
          else if (extract_copy_opt_index == go.Option().Index)
          {
            make_copy = make_copy_toggle.CurrentValue;
            Mode = make_copy ? CommandMode.CopyFaces : CommandMode.Extract;
          }

          // After any option both shared values are read back. Setting them through the properties
          // triggers UpdateView through PropertyChanged. A picked edge therefore reaches
          // EdgeLength through length_option here.
          GreaterThan = greater_than_option.CurrentValue ? 1 : 0;
          EdgeLength = length_option.CurrentValue;
          continue;
        }

        if (Rhino.Input.GetResult.Number == res)
        {
          EdgeLength = go.Number();
          continue;
        }

        // Enter ends the loop and keeps rc, which is Success.
        if (Rhino.Input.GetResult.Nothing == res || Rhino.Input.GetResult.Cancel == res)
          break;
      }
      // Reached both on Enter and when rc leaves Success.
      m_hilights.Enabled = false;
      m_doc.Views.Redraw();
      return rc;
    }
  }

  class ExtractMeshFacesByEdgeLengthDlg : Panel
  {
    readonly NumericStepper m_edge_length_edit;
    readonly CheckBox m_border_only_check;
    readonly CheckBox m_make_copy_box;

    /// <summary>
    /// The increment control only feeds the stepper's Increment. It is not bound to the view model.
    /// </summary>
    public ExtractMeshFacesByEdgeLengthDlg(CommandMode mode, double startingIncrement)
    {
      NumericUpDownByOrderOfMagnitude increment_edit = new NumericUpDownByOrderOfMagnitude();
      increment_edit.SetBaseValue(startingIncrement);
      Label increment_label = new Label
      {
        Text = Localization.LocalizeString("Increment", 283),
        TextAlignment = TextAlignment.Right,
        VerticalAlignment = VerticalAlignment.Center
      };

      m_edge_length_edit = new NumericStepper();
      // The two-way binding means stepper edits set EdgeLength and so rerun the highlight, and
      // view-model changes update the stepper.
      m_edge_length_edit.ValueBinding.BindDataContext((ExtractMeshFacesByEdgeLengthViewModel m) => m.EdgeLength, DualBindingMode.TwoWay);
      m_edge_length_edit.DecimalPlaces = 6;
      m_edge_length_edit.MinValue = 0.0;
      m_edge_length_edit.Increment = increment_edit.Value;
      increment_edit.ValueChanged += (sender, args) => { m_edge_length_edit.Increment = increment_edit.Value; };

      Label length_label = new Label
      {
        Text = Localization.LocalizeString("Edge length:", 285),
        TextAlignment = TextAlignment.Right,
        VerticalAlignment = VerticalAlignment.Center
      };

      Button pick_button = new Button { Text = Localization.LocalizeString("Select edge", 288) };
      pick_button.Click += (sender, e) =>
        {
          // Edge picking goes through PushPickButton, which calls SelectEdge.
          this.PushPickButton((s, e2) => SelectEdge());
        };

      Label select_label = new Label
      {
        Text = Localization.LocalizeString("Select edges:", 492),
        TextAlignment = TextAlignment.Right,
        VerticalAlignment = VerticalAlignment.Center
      };

      RadioButtonList select_list = new RadioButtonList();
      select_list.Items.Add(Localization.LocalizeString("Shorter than edge length", 286));
      select_list.Items.Add(Localization.LocalizeString("Longer than edge length", 287));
      select_list.Orientation = Orientation.Vertical;
      // Item order must match GreaterThan's mapping: index 0 is shorter and index 1 is longer.
      select_list.SelectedIndexBinding.BindDataContext((ExtractMeshFacesByEdgeLengthViewModel m) => m.GreaterThan, DualBindingMode.TwoWay);

      TableLayout left = new TableLayout
      {
        Padding = new Padding(10),
        Spacing = new Size(5, 5),
        Rows =
        {
          new TableRow{ Cells = { length_label, new TableCell(m_edge_length_edit, true), pick_button} },
          new TableRow{ Cells = { increment_label, increment_edit} },
          new TableRow{ Cells = { select_label, select_list} },
        }
      };

      TableLayout right = null;
      m_border_only_check = new CheckBox();
      m_make_copy_box = new CheckBox();
      // Only SelectFaces, Border and CopyFaces get the checkbox column. Extract and Collapse modes
      // show no checkboxes.
      if ((CommandMode.SelectFaces == mode) || (CommandMode.Border == mode) || (CommandMode.CopyFaces == mode))
      {
        m_border_only_check.Text = Localization.LocalizeString("Border only", 683);
        m_border_only_check.Checked = CommandMode.Border == mode;
        m_border_only_check.CheckedChanged += (sender, e) => ModeChanged();
        m_make_copy_box.Text = Localization.LocalizeString("Extract a copy", 684);
        m_make_copy_box.Checked = CommandMode.CopyFaces == mode;
        m_make_copy_box.CheckedChanged += (sender, e) => ModeChanged();
        // Border mode starts with the copy box disabled, matching the rule that ModeChanged keeps.
        if (CommandMode.Border == mode)
          m_make_copy_box.Enabled = false;
        right = new TableLayout
        {
          Spacing = new Size(10, -1),
          Padding = new Padding(10),
          Rows =
          {
            new TableRow { Cells = { new TableCell(m_border_only_check, false), null } },
            new TableRow { Cells = { new TableCell(m_make_copy_box, false), null } }
          }
        };
      }
      var rc = new StackLayout
      {
        Padding = new Padding(10),
        Spacing = 5,
        HorizontalContentAlignment = HorizontalAlignment.Stretch,
        Items = 
        {
          left
        }
      };

      if (null != right)
        rc.Items.Add(right);
      
      Content = rc;
    }

    /// <summary>
    /// Border only takes priority: checking it forces Border mode and clears and disables the copy
    /// box. Unchecking both boxes gives SelectFaces, not Extract as the command line does. Clearing
    /// the copy box fires CheckedChanged again, which reruns this method with Border still checked.
    /// </summary>
    void ModeChanged()
    {
      var m = DataContext as ExtractMeshFacesByEdgeLengthViewModel;
      if (null != m)
      {
        if (true == m_border_only_check.Checked)
        {
          m.Mode = CommandMode.Border;
          m_make_copy_box.Enabled = false;
          m_make_copy_box.Checked = false;
        }
        else
        {
          m_make_copy_box.Enabled = true;
          m.Mode = true == m_make_copy_box.Checked ? CommandMode.CopyFaces : CommandMode.SelectFaces;
        }
      }
    }

    /// <summary>
    /// Writing the stepper value passes the picked length to EdgeLength through the two-way
    /// binding. A failed pick leaves the value unchanged.
    /// </summary>
    public void SelectEdge()
    {
      var m = DataContext as ExtractMeshFacesByEdgeLengthViewModel;

      if (null != m)
      {
        double edge_length;
        if (m.GetEdgeLength(out edge_length))
          m_edge_length_edit.Value = edge_length;
      }
    }
  }
}

#pragma warning restore 1591
