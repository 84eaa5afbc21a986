using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.UI.Forms;
using System;
using System.Collections.Generic;
using static Rhino.UI.Localization;

#pragma warning disable 1591

#if RHINO_SDK

namespace Commands.Commands
{
  class QuadrangulateMeshViewModel : ViewModel
  {
    double m_planarity;
    double m_rectangularity;
    readonly RhinoDoc m_doc;
    readonly List<ObjRef> m_objref_list;
    List<Mesh> m_preview_mesh_list;
    readonly PreviewMesh m_preview = new PreviewMesh();
    readonly QuadrangulateMeshsDlg m_dlg;

    public double Planarity
    {
      get { return m_planarity; }
      set { SetProperty(value, ref m_planarity); }
    }
    public double Rectangularity
    {
      get { return m_rectangularity; }
      set { SetProperty(value, ref m_rectangularity); }
    }
    public PreviewMesh GetPreview
    {
      get { return m_preview; }
    }

    public QuadrangulateMeshViewModel(RhinoDoc doc, ObjRef[] objRefs, double planarity, double rectangularity)
    {
      m_planarity = planarity;
      m_rectangularity = rectangularity;
      m_doc = doc;
      foreach (var objref in objRefs)
      {
        if (m_preview.HilightColor == doc.Objects.Find(objref.ObjectId).Attributes.DrawColor(doc))
        {
          m_preview.HilightColor = System.Drawing.Color.Salmon;
          break;
        }
      }
      m_objref_list = new List<ObjRef>(objRefs.Length);
      m_objref_list.AddRange(objRefs);
      m_dlg = new QuadrangulateMeshsDlg{ DataContext = this };
      PropertyChanged += (sender, e) => UpdateView();
    }

    public void UpdateView()
    {
      m_doc.Objects.UnselectAll();
      m_preview.Enabled = false;
      m_preview_mesh_list = new List<Mesh>(m_objref_list.Count);
      foreach (var objref in m_objref_list)
      {
        var dup = objref.Mesh()?.DuplicateMesh();
        if (dup != null)
        {
          dup.Faces.ConvertTrianglesToQuads(RhinoMath.ToRadians(m_planarity), m_rectangularity);
          m_preview_mesh_list.Add(dup);
        }
      }
      m_preview.SetPreviewMesh(m_preview_mesh_list);
      m_preview.Enabled = true;
      m_doc.Views.Redraw();
    }

    public void UpdateDoc()
    {
      if (m_objref_list.Count == m_preview_mesh_list.Count)
        for (int i = 0, end = m_objref_list.Count; i < end; i++)
          m_doc.Objects.Replace(m_objref_list[i].ObjectId, m_preview_mesh_list[i]);
      m_doc.Views.Redraw();
    }

    public Result Dialog()
    {
      var dlg = new CommandDialog { Title = LocalizeString("QuadrangulateMesh", 596), Content = m_dlg };
      var result = dlg.ShowSemiModal(m_doc, RhinoEtoApp.MainWindow);
      m_preview.Enabled = false;
      m_doc.Views.Redraw();
      return result;
    }

    public Result CommandLine()
    {
      var rc = Result.Success;
      var go = new GetOption();
      go.SetCommandPrompt(LocalizeString("Change option or press Enter to accept", 597));
      go.AcceptNothing(true);
      UpdateView();
      while (rc == Result.Success)
      {
        go.ClearCommandOptions();

        var opt_planarity = new OptionDouble(Planarity, 0, 180);
        var opt_rectangularity = new OptionDouble(Rectangularity, 0, 180);
        var opt_planarity_index = go.AddOptionDouble(LocalizeString("Planarity", 598), ref opt_planarity);
        var opt_rectangularity_index = go.AddOptionDouble(LocalizeString("Rectangularity", 599), ref opt_rectangularity);
        var get_result = go.Get();
        rc = go.CommandResult();
        if (rc != Result.Success)
          break;

        if (get_result == GetResult.Option && go.Option()!=null)
        {
          if (opt_planarity_index == go.Option().Index)
            Planarity = opt_planarity.CurrentValue;
          else if (opt_rectangularity_index == go.Option().Index)
            Rectangularity = opt_rectangularity.CurrentValue;
          continue;
        }
        else if (get_result == GetResult.Nothing || get_result == GetResult.Cancel)
          break;
      }

      m_preview.Enabled = false;
      m_doc.Views.Redraw();
      return rc;
    }
  }

  class QuadrangulateMeshsDlg : Panel
  {
    readonly NumericUpDownByOrderOfMagnitude m_increment_edit;
    readonly NumericStepper m_planarity_edit;
    public QuadrangulateMeshsDlg()
    {
      m_increment_edit = new NumericUpDownByOrderOfMagnitude();
      m_increment_edit.SetBaseValue(1.0);
      m_planarity_edit = new NumericStepper();
      m_planarity_edit.ValueBinding.BindDataContext<QuadrangulateMeshViewModel>(m => m.Planarity);
      m_planarity_edit.DecimalPlaces = 5;
      m_planarity_edit.MinValue = 0.0;
      m_planarity_edit.MaxValue = 180.0;
      m_planarity_edit.Increment = m_increment_edit.Value;
      var rectangularity_edit = new NumericStepper();
      rectangularity_edit.ValueBinding.BindDataContext<QuadrangulateMeshViewModel>(m => m.Rectangularity);
      rectangularity_edit.DecimalPlaces = 5;
      rectangularity_edit.MinValue = 0;
      rectangularity_edit.MaxValue = 180;
      rectangularity_edit.Increment = m_increment_edit.Value;
      m_increment_edit.ValueChanged += (sender, args) => m_planarity_edit.Increment = m_increment_edit.Value;
      m_increment_edit.ValueChanged += (sender, args) => rectangularity_edit.Increment = m_increment_edit.Value;
      Content = new TableLayout
      {
        Padding = 7,
        Spacing = new Size(5, 5),
        Rows =
        {
          new TableRow(new TableLayout
          {
            Spacing = new Size(5, 5),
            Rows =
            {
              new TableRow(new TableCell(new Label { Text = LocalizeString("Planarity:", 600) }), m_planarity_edit),
              new TableRow(new TableCell(new Label { Text = LocalizeString("Rectangularity:", 601) }), rectangularity_edit),
              new TableRow(new TableCell(new Label { Text = LocalizeString("Increment:", 602) }), m_increment_edit)
            }
          })
        }
      };
    }
    public NumericStepper Planarity_edit
    {
      get { return m_planarity_edit; }
    }
    internal NumericUpDownByOrderOfMagnitude IncrementEdit
    {
      get { return m_increment_edit; }
    }
  }

  public class QuadrangulateMeshCommand : Rhino.Commands.Command
  {
    public override string EnglishName
    {
      get { return LOC.COMMANDNAME("QuadrangulateMesh"); }
    }

    public double Planarity
    {
      get
      {
        return Settings.GetDouble("Planarity", 5.0); 
      }
      set
      {
        Settings.SetDouble("Planarity", value);
      }
    }

    public double Rectangularity
    {
      get
      {
        return Settings.GetDouble("Rectangularity", 2.0);
      }
      set
      {
        Settings.SetDouble("Rectangularity", value);
      }
    }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var go = new GetObject();
      go.SetCommandPrompt(LocalizeString("Select meshes", 605));
      go.GeometryFilter = ObjectType.Mesh;
      var res = go.GetMultiple(1, 0);
      if (res == GetResult.Object && go.Objects().Length > 0)
      {
        doc.Objects.UnselectAll();
        doc.Views.Redraw();
      }
      else
        return Result.Cancel;

      var vm = new QuadrangulateMeshViewModel(doc, go.Objects(), Planarity, Rectangularity);
      vm.UpdateView();
      var rc = mode == RunMode.Interactive
        ? vm.Dialog()
        : vm.CommandLine();
      if (rc != Result.Success)
        return rc;

      Planarity = vm.Planarity;
      Rectangularity = vm.Rectangularity;

      vm.UpdateDoc();
      return rc;
    }
  }
}
#endif
