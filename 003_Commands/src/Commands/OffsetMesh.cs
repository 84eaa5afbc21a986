/*
 * Defines the OffsetMesh command and the Eto panel that edits its options. The command asks for
 * one or more meshes, builds an OffsetMeshViewModel from its saved settings, shows a preview and
 * runs the view model's command-line loop. On success it writes the options back, adds the
 * positive and any negative offset meshes with each input's attributes, and deletes the inputs if
 * asked. The panel binds its checkboxes and distance stepper to the view model through DataContext
 * and maps the radio pair to DirectionMethod 0 (vertex normals) or 1 (user direction).
 */
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;
using Rhino.UI.Controls;
using System;
using System.Collections.Generic;
using static Rhino.UI.Localization;


namespace Commands.Commands
{
  class OffsetMeshDlg : Panel
  {
    public OffsetMeshDlg(double startingIncrement, int startingDirectionMethod)
    {
      var increment_edit = new NumericUpDownByOrderOfMagnitude();
      increment_edit.SetBaseValue(startingIncrement);

      m_use_vertex_normals_radio = new RadioButton
      {
        Text = LocalizeString("Use vertex normals", 1930)
      };
      m_use_vertex_normals_radio.CheckedChanged += (sender, e) => { DirectionMethodChanged(); };

      // Passing the first radio as controller puts both in one exclusive group.
      m_user_selected_direction_radio = new RadioButton(m_use_vertex_normals_radio)
      {
        Text = LocalizeString("User defined direction", 1931)
      };
      m_user_selected_direction_radio.CheckedChanged += (sender, e) => { DirectionMethodChanged(); };

      m_average_normals_check = new CheckBox
      {
        Text = LocalizeString("Average normals", 1932),
      };
      // Binds by property name against whatever OffsetMeshViewModel is later set as DataContext.
      m_average_normals_check.CheckedBinding.BindDataContext((OffsetMeshViewModel m) => m.AverageNormals);

      // Setting Checked fires CheckedChanged, but DirectionMethodChanged does nothing while
      // DataContext is not an OffsetMeshViewModel.
      if (1 == startingDirectionMethod)
        m_user_selected_direction_radio.Checked = true;
      else
        m_use_vertex_normals_radio.Checked = true;

      m_select_direction_button = new Button
      {
        Text = LocalizeString("Set direction", 1933)
      };
      m_select_direction_button.Click += (sender, e) =>
      {
        // SetDirection runs inside PushPickButton, the Rhino.UI helper for buttons that pick in
        // the viewports.
        this.PushPickButton((s, e2) => { SetDirection(); });
      };
      // Matches the rule DirectionMethodChanged applies later: the button is usable only for a
      // user-defined direction.
      m_select_direction_button.Enabled = (1 == startingDirectionMethod);

      var direction_panel = new TableLayout
      {
        Rows =
        {
          // Direction method radios
          new TableLayout
          {
            Spacing = new Eto.Drawing.Size(0, 10),
            Rows =
            {
              // Group 1
              new TableLayout
              {
                Spacing = new Eto.Drawing.Size(0, 5),
                Rows =
                {
                  new TableRow(m_use_vertex_normals_radio),
                  new TableRow(new TableLayout
                  {
                    Rows = { m_average_normals_check },
                    Padding = new Eto.Drawing.Padding(15, 0, 0, 0)
                  })
                }
              },

              // Group 2
              m_user_selected_direction_radio
            }
          }
        }
      };

      var offset_label = new Label
      {
        Text = LocalizeString("Offset distance:", 377),
        TextAlignment = TextAlignment.Right,
        VerticalAlignment = VerticalAlignment.Center
      };

      var offset_edit = new Eto.Forms.NumericStepper();
      offset_edit.ValueBinding.BindDataContext((OffsetMeshViewModel m) => m.OffsetDistance);
      // The stepper's step follows the order-of-magnitude control, both now and on each later
      // change of it.
      offset_edit.Increment = increment_edit.Value;
      // Shows two decimals but keeps up to ten when a finer value is entered.
      offset_edit.DecimalPlaces = 2;
      offset_edit.MaximumDecimalPlaces = 10;
      increment_edit.ValueChanged += (sender, args) => { offset_edit.Increment = increment_edit.Value; };

      var increment_label = new Label
      {
        Text = LocalizeString("Increment:", 378),
        TextAlignment = TextAlignment.Right,
        VerticalAlignment = VerticalAlignment.Center
      };

      var direction_table = new TableLayout()
      {
        Spacing = new Eto.Drawing.Size(7, 5),
        Padding = new Eto.Drawing.Padding(0, 0, 0, 7),
        Rows =
        {
                      new TableRow(new TableLayout { Rows = { direction_panel }, Padding = new Eto.Drawing.Padding(0, 0, 0, 7) }, new TableLayout{Rows={null, m_select_direction_button}, Padding = new Eto.Drawing.Padding(0, 0, 0, 7)}),
                      new TableRow(offset_label, offset_edit),
                      new TableRow(increment_label, increment_edit)
                   }
      };

      m_distance_check = new CheckBox
      {
        Text = LocalizeString("Use direction vector to set distance", 1934),
      };
      m_distance_check.CheckedBinding.BindDataContext((OffsetMeshViewModel m) => m.UseVectorLength);

      var solid_check = new CheckBox
      {
        Text = LocalizeString("Solid", 379),
      };
      solid_check.CheckedBinding.BindDataContext((OffsetMeshViewModel m) => m.Solid);

      var allow_disjoint_check = new CheckBox
      {
        Text = LocalizeString("Allow disjoint output", 1935),
      };
      allow_disjoint_check.CheckedBinding.BindDataContext((OffsetMeshViewModel m) => m.AllowDisjoint);

      var offset_both_sides_check = new CheckBox
      {
        Text = LocalizeString("Both sides", 380),
      };
      offset_both_sides_check.CheckedBinding.BindDataContext((OffsetMeshViewModel m) => m.BothSides);

      var delete_input_check = new CheckBox
      {
        Text = LocalizeString("Delete input meshes", 381),
      };
      delete_input_check.CheckedBinding.BindDataContext((OffsetMeshViewModel m) => m.DeleteInput);

      var flip_btn = new Button
      {
        Text = LocalizeString("Flip all", 382),
      };
      flip_btn.Click += (sender, e) => { Flip(); };

      var dir_and_length_table = new TableLayout
      {
        Padding = new Eto.Drawing.Padding(0, 0, 0, 7),
        Rows =
      {
        new TableRow(new TableCell(m_distance_check, false)),
        new TableRow(new TableCell(solid_check, false)),
        new TableRow(new TableCell(allow_disjoint_check, false)),
        new TableRow(new TableCell(offset_both_sides_check, false)),
        new TableRow(new TableCell(delete_input_check, false))
      }
      };


      var layout = new TableLayout
      {
        Spacing = new Eto.Drawing.Size(7, 5),
        Padding = new Eto.Drawing.Padding(10),
        Rows =
        {
          new TableRow(direction_table),
          new TableRow(dir_and_length_table),
          new TableRow(new TableLayout{Spacing = new Eto.Drawing.Size(-1, 7), Rows = { new TableRow(null, flip_btn)}})
        }
      };
      this.Content = layout;
    }

    void SetDirection()
    {
      if (DataContext is OffsetMeshViewModel dataContext)
      {
        dataContext.SetDirection();
        // With UseVectorLength on, the picked vector's length becomes the distance: a direction of
        // (3,4,0) sets an offset of 5.
        if (dataContext.UseVectorLength)
          dataContext.OffsetDistance = dataContext.Direction.Length;
      }
    }

    public void DirectionMethodChanged()
    {
      if (DataContext is OffsetMeshViewModel dataContext)
      {
        // Vertex normals map to 0 and the user direction to 1, the same encoding the constructor
        // reads.
        dataContext.DirectionMethod = m_use_vertex_normals_radio.Checked ? 0 : 1;

        // Set direction and the vector-length checkbox apply only to method 1, Average normals
        // only to method 0.
        m_select_direction_button.Enabled = m_distance_check.Enabled = (1 == dataContext.DirectionMethod);
        m_average_normals_check.Enabled = dataContext.DirectionMethod == 0;
      }
    }

    void Flip()
    {
      var dataContext = DataContext as OffsetMeshViewModel;
    }

    readonly Button m_select_direction_button;
    readonly RadioButton m_use_vertex_normals_radio;
    readonly RadioButton m_user_selected_direction_radio;
    readonly CheckBox m_distance_check;
    readonly CheckBox m_average_normals_check;
  }

  public class OffsetMeshCommand : Rhino.Commands.Command
  {
    public OffsetMeshCommand()
    {
    }

    public override string EnglishName => LOC.COMMANDNAME("OffsetMesh");

    #region Persistent settings
    /// <summary>
    /// Defaults to 1.0 when no saved value exists; saved per command through Settings.
    /// </summary>
    double Offset
    {
      get { return Settings.GetDouble("Offset", 1.0); }
      set { Settings.SetDouble("Offset", value); }
    }

    bool Solid
    {
      get { return Settings.GetBool("Solid", false); }
      set { Settings.SetBool("Solid", value); }
    }

    bool BothSides
    {
      get { return Settings.GetBool("BothSides", false); }
      set { Settings.SetBool("BothSides", value); }
    }

    bool DeleteInput
    {
      get { return Settings.GetBool("DeleteInput", false); }
      set { Settings.SetBool("DeleteInput", value); }
    }

    /// <summary>
    /// Unlike the Settings-backed options, direction method, average normals and realtime preview
    /// live in instance fields and are not written to Settings.
    /// </summary>
    int m_direction_method = 0;

    Vector3d Direction
    {
      get
      {
        var pt = new Point3d(0, 0, 1);
        // The direction is stored as a point because Settings offers a point accessor; it defaults
        // to world Z.
        var p = Settings.GetPoint3d("Direction", pt);
        return new Vector3d(p.X, p.Y, p.Z);
      }
      set
      {
        var pt = new Point3d(value.X, value.Y, value.Z);
        Settings.SetPoint3d("Direction", pt);
      }
    }

    bool UseVectorLength
    {
      get { return Settings.GetBool("UseVectorLength", false); }
      set { Settings.SetBool("UseVectorLength", value); }
    }

    bool m_average_normals = false;

    bool AllowDisjoint
    {
      get { return Settings.GetBool("AllowDisjoint", false); }
      set { Settings.SetBool("AllowDisjoint", value); }
    }

    bool m_bRealtimePreview = true;
    bool RealtimePreview
    {
      get { return m_bRealtimePreview; }
      set { m_bRealtimePreview = value; }
    }
    #endregion

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var go = new GetObject();
      go.SetCommandPrompt(LocalizeString("Select meshes", 386));
      go.GeometryFilter = Rhino.DocObjects.ObjectType.Mesh;
      // Requires at least one mesh with no upper limit.
      var rc = go.GetMultiple(1, 0);
      var original_meshes = new Dictionary<Guid, meshset>();
      Rhino.DocObjects.ObjRef[] obj_refs;

      if (rc == GetResult.Object)
      {
        obj_refs = go.Objects();
        if (obj_refs == null)
          return Result.Failure;

        int i, count = obj_refs.Length;
        for (i = 0; i < count; i++)
        {
          // A null reference or one without a mesh fails the whole command rather than skipping
          // that object.
          if (null == obj_refs[i])
            return Result.Failure;
          if (null == obj_refs[i].Mesh())
            return Result.Failure;

          // Each input is keyed by its object id for the view model.
          meshset original = new meshset(obj_refs[i].ObjectId, obj_refs[i].Mesh());
          original_meshes.Add(original.m_id, original);
        }

        doc.Objects.UnselectAll();
        doc.Views.Redraw();
      }
      else
        return Result.Cancel;

      // Clears the selection prompt before the option loop writes its own.
      RhinoApp.SetCommandPrompt("");

      // Setup offset mesh dialog
      var viewModel = new OffsetMeshViewModel(doc, original_meshes, Offset, BothSides, Solid, DeleteInput, m_direction_method, Direction, UseVectorLength, m_average_normals, AllowDisjoint, RealtimePreview);

      // Builds the first preview so results are visible before any option is changed.
      viewModel.UpdateView();

      var res = viewModel.CommandLine(true);
      // On cancel or failure nothing is added and no option is saved.
      if (res != Result.Success)
        return res;

      // Options are saved only after a successful loop, so the next run starts from these values.
      Offset = viewModel.OffsetDistance;
      BothSides = viewModel.BothSides;
      Solid = viewModel.Solid;
      DeleteInput = viewModel.DeleteInput;
      m_direction_method = viewModel.DirectionMethod;
      Direction = viewModel.Direction;
      UseVectorLength = viewModel.UseVectorLength;
      m_average_normals = viewModel.AverageNormals;
      AllowDisjoint = viewModel.AllowDisjoint;
      RealtimePreview = viewModel.RealtimePreview;

      var positive_offset_meshes = viewModel.GetPositiveMeshes();
      // Results are paired with inputs by index, so one positive mesh per input is required.
      if (obj_refs.Length != positive_offset_meshes.Count)
        return Result.Failure;

      var negative_offset_meshes = viewModel.GetNegativeMeshes();
      // Negative meshes may be absent; when present they must also match the input count.
      if(negative_offset_meshes.Count != 0 && obj_refs.Length != negative_offset_meshes.Count)
        return Result.Failure;


      int i2, count2 = obj_refs.Length;
      for (i2 = 0; i2 < count2; i2++)
        doc.Objects.Add(positive_offset_meshes[i2], obj_refs[i2].Object().Attributes);

      if(negative_offset_meshes.Count != 0)
      {
        for (i2 = 0; i2 < count2; i2++)
          doc.Objects.Add(negative_offset_meshes[i2], obj_refs[i2].Object().Attributes);
      }

      // Reads the setting just saved from the view model, so the user's last choice decides
      // deletion.
      if(DeleteInput)
      {
        for (i2 = 0; i2 < count2; i2++)
          doc.Objects.Delete(obj_refs[i2].ObjectId, true);
      }

      doc.Views.Redraw();

      return res;
    }
  }
}
