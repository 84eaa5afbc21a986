/*
 * Holds the area range and mode for the by-area face commands and turns them into a filtered list
 * of face indices plus on-screen highlights. Any property change triggers UpdateView. UpdateView
 * refills the shared index list with faces whose area lies between the two bounds, inclusive, and
 * redraws the highlight lines. The same object drives either the Eto panel or a command-line
 * option loop. Each ends by hiding the highlights.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Rhino;
using Rhino.DocObjects;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;
using Rhino.Geometry;
using Rhino.Display;
using Rhino.Commands;
using System.Globalization;
using Eto.Forms;

namespace Commands.Commands
{
  /// <summary>
  /// Bounds and mode live here while the user edits them; the command copies them out only after a
  /// successful run.
  /// </summary>
  internal class ExtractMeshFacesByAreaViewModel : Rhino.UI.ViewModel
  {
    private readonly ExtractMeshFacesByAreaDlg m_dlg;
    private readonly RhinoDoc m_doc;
    private readonly Rhino.Geometry.Mesh m_mesh;
    /// <summary>
    /// Owned by the command and refilled in place, so the command sees the final selection without
    /// a return value.
    /// </summary>
    private readonly List<int> m_index_array;
    private double m_greater_than_face_area;
    private double m_less_than_face_area;

    CommandMode m_mode;
    public CommandMode Mode
    {
      get { return m_mode; }
      set { SetProperty(value, ref m_mode); }
    }

    public double GreaterThanFaceArea
    {
      get { return m_greater_than_face_area; }
      set { SetProperty(value, ref m_greater_than_face_area); }
    }

    public double LessThanFaceArea
    {
      get { return m_less_than_face_area; }
      set { SetProperty(value, ref m_less_than_face_area); }
    }

    /// <summary>
    /// Draws the lines for the current face list; disabled during picks and after the UI closes.
    /// </summary>
    private readonly HilightMesh m_hilights = new HilightMesh();

    /// <summary>
    /// Negative bounds mean no saved range, so both are estimated from the mesh. Otherwise the
    /// fields are written directly. PropertyChanged is wired last, so nothing here triggers
    /// UpdateView.
    /// </summary>
    public ExtractMeshFacesByAreaViewModel(RhinoDoc doc, Rhino.Geometry.Mesh mesh, List<int> idxArray, CommandMode mode, double greaterThanFaceArea = -1, double lessThanFaceArea = -1)
    {
      Mode = mode;
      m_doc = doc;
      m_index_array = idxArray;
      m_mesh = mesh;

      if (greaterThanFaceArea < 0 || lessThanFaceArea < 0)
        GetStartingAreas();
      else
      {
        m_greater_than_face_area = greaterThanFaceArea;
        m_less_than_face_area = lessThanFaceArea;
      }

      // The midpoint of the range sets the panel's starting increment, so the step suits the
      // mesh's face sizes.
      var incrementFactor = ExtractMeshFacesByEdgeLengthViewModel.GetIncrement((GreaterThanFaceArea + LessThanFaceArea) / 2);
      m_dlg = new ExtractMeshFacesByAreaDlg(mode, incrementFactor) { DataContext = this };

      PropertyChanged += (sender, e) => { UpdateView(); };
    }

    public Rhino.Commands.Result AddDisplayLinesToDoc(ObjectAttributes attribs)
    {
      return ExtractMeshFacesByDraftAngleViewModel.AddDisplayLinesToDoc(attribs, m_doc, m_hilights, true);
    }

    /// <summary>
    /// Averages the area of about ten evenly spaced faces and sets the bounds ten percent either
    /// side. With 100 faces, step is 10, so faces 0 to 90 are sampled (count 10); an average of 2.0
    /// gives bounds 1.8 and 2.2. With 5 faces, step becomes 1 and all five are sampled. An empty
    /// mesh samples nothing and both bounds become 0.
    /// </summary>
    public void GetStartingAreas()
    {
      double total_face_area = 0.0;
      int count, i;
      int mesh_face_count = m_mesh.Faces.Count;
      int step = mesh_face_count / 10; // only check 10 faces or so.
      if (1 > step)
        step = 1;

      for (i = 0, count = 0; i < mesh_face_count; i += step, ++count)
      {
        total_face_area += GetFaceArea(m_mesh, i);
      }

      // With one sample the sum already is the average, and with none it stays zero, so no
      // division is needed.
      if (1 < count)
        total_face_area /= count;

      LessThanFaceArea = total_face_area + total_face_area / 10;
      GreaterThanFaceArea = total_face_area - total_face_area / 10;
    }

    /// <summary>
    /// Rebuilds the shared list from scratch. A face is kept when its area is inside the closed
    /// range, so if the lower bound exceeds the upper one the list ends up empty.
    /// </summary>
    void MakeAreaFaceList()
    {
      if (null == m_mesh)
        return;

      m_index_array.Clear();

      int i, count = m_mesh.Faces.Count;

      double lower_bound = GreaterThanFaceArea;
      double upper_bound = LessThanFaceArea;

      for (i = 0; i < count; i++)
      {
        double current_area = GetFaceArea(m_mesh, i);

        if (current_area <= upper_bound && current_area >= lower_bound)
          m_index_array.Add(i);
      }
    }

    /// <summary>
    /// Heron's formula from the three side lengths: sides 3, 4, 5 give s = 6 and t = 6·3·2·1 = 36,
    /// so the area is 6. Rounding on a near-flat triangle can make t slightly negative, which is
    /// returned as zero instead of a NaN square root.
    /// </summary>
    private double CalcTriangleArea(Point3d a, Point3d b, Point3d c)
    {
      var distA = a.DistanceTo(b);
      var distB = b.DistanceTo(c);
      var distC = c.DistanceTo(a);

      var s = (distA + distB + distC) / 2;
      var t = s * (s - distA) * (s - distB) * (s - distC);

      if (t < 0)
        return 0;

      return Math.Sqrt(t);
    }

    public double GetFaceArea(Rhino.Geometry.Mesh mesh, int faceIndex)
    {
      double dArea;
      var meshFace = mesh.Faces.GetFace(faceIndex);

      var vA = mesh.Vertices.Point3dAt(meshFace.A);
      var vB = mesh.Vertices.Point3dAt(meshFace.B);
      var vC = mesh.Vertices.Point3dAt(meshFace.C);
      var vD = mesh.Vertices.Point3dAt(meshFace.D);

      // Quads are split along the A–C diagonal into two triangles whose areas are summed; D is
      // read but unused for triangles.
      if (meshFace.IsTriangle)
        dArea = CalcTriangleArea(vA, vB, vC);
      else
        dArea = CalcTriangleArea(vA, vB, vC) + CalcTriangleArea(vA, vC, vD);

      return dArea;
    }

    /// <summary>
    /// Interactive pick that sets one or both bounds by type: 0 lower, 1 upper, 2 both as the area
    /// ±10%. A typed number is allowed only when bAcceptNumber is set and type is 0 or 1,
    /// defaulting to the current bound. Returns false when nothing usable was picked or the type is
    /// unknown.
    /// </summary>
    public bool GetFaceArea(bool bAcceptNumber, int type)
    {
      // Highlights are hidden while the user picks so they do not hide the faces being clicked.
      m_hilights.Enabled = false;
      m_doc.Views.Redraw();

      var go = new GetObject();

      if (bAcceptNumber && type < 2)
      {
        go.AcceptNumber(true, true);
        switch (type)
        {
          case 0:
            go.SetDefaultNumber(GreaterThanFaceArea);
            break;
          case 1:
            go.SetDefaultNumber(LessThanFaceArea);
            break;
          default:
            return false;
        }
      }

      go.SetCommandPrompt(Localization.LocalizeString("Select mesh face", 297));
      go.GeometryFilter = ObjectType.MeshFace;
      GetResult rc = go.Get();
      double current_area;

      if (rc == GetResult.Number)
        current_area = go.Number();
      else
      {
        if (go.Objects().Length < 1)
          return false;

        // Only a sub-object face pick carries a face index to measure; a whole-object pick is
        // rejected.
        if (go.Objects()[0].GeometryComponentIndex.ComponentIndexType != ComponentIndexType.MeshFace)
          return false;

        var mesh = go.Objects()[0].Mesh();
        if (null == mesh)
          return false;

        current_area = GetFaceArea(mesh, go.Objects()[0].GeometryComponentIndex.Index);
      }

      // Each assignment goes through a property setter, so the list and highlights refresh right
      // away.
      switch (type)
      {
        case 0:
          GreaterThanFaceArea = current_area;
          break;
        case 1:
          LessThanFaceArea = current_area;
          break;
        case 2:
          LessThanFaceArea = current_area + current_area / 10;
          GreaterThanFaceArea = current_area - current_area / 10;
          break;
        default:
          return false;
      }

      return true;
    }

    /// <summary>
    /// Clears the document selection before highlighting so only the filtered faces stand out. It
    /// also reports the match count on the command prompt.
    /// </summary>
    public void UpdateView()
    {
      m_doc.Objects.UnselectAll();
      m_hilights.Enabled = false;

      MakeAreaFaceList();
      RhinoApp.SetCommandPrompt(string.Format(Localization.LocalizeString("Selected {0} faces", 338), m_index_array.Count));
      m_hilights.MakeFaceLines(m_mesh, m_index_array, Mode);
      m_hilights.Enabled = true;
      m_doc.Views.Redraw();
    }

    /// <summary>
    /// The caption and button text follow the mode; Extract, Border and CopyFaces share the extract
    /// wording.
    /// </summary>
    public Rhino.Commands.Result Dialog()
    {
      string caption;
      string button;

      switch (Mode)
      {
        case CommandMode.Collapse:
          caption = Localization.LocalizeString("Collapse mesh faces by area", 296);
          button = Localization.LocalizeString("Collapse", 340);
          break;
        case CommandMode.SelectFaces:
          caption = Localization.LocalizeString("Select mesh faces by area", 619);
          button = Localization.LocalizeString("Select", 620);
          break;
        default:
          caption = Localization.LocalizeString("Extract mesh faces by area", 295);
          button = Localization.LocalizeString("Extract", 334);
          break;
      }

      var dlg = new Rhino.UI.Forms.CommandDialog { Title = caption, Content = m_dlg, DefaultButton = { Text = button } };

      // Semi-modal, so viewport picks from the panel's buttons work while it is open. The
      // highlights are hidden however it closes.
      var rc = dlg.ShowSemiModal(m_doc, RhinoEtoApp.MainWindow);
      m_hilights.Enabled = false;
      m_doc.Views.Redraw();
      return rc;
    }

    /// <summary>
    /// Option loop for scripted runs. Enter or Cancel ends it, and any other result from the getter
    /// that is not Success also stops it.
    /// </summary>
    public Rhino.Commands.Result CommandLine()
    {
      var rc = Rhino.Commands.Result.Success;

      bool border_only = (CommandMode.Border == Mode);
      bool no_options = ((CommandMode.SelectFaces == Mode) || (CommandMode.Collapse == Mode));
      bool make_copy = (CommandMode.CopyFaces == Mode);

      var go = new GetOption();
      go.SetCommandPrompt(Localization.LocalizeString("Change option or press Enter to accept", 339));
      go.AcceptNothing(true);

      while (Result.Success == rc)
      {
        // Options are rebuilt on every pass so the displayed bound values and toggles reflect the
        // latest changes.
        go.ClearCommandOptions();

        // larger_than_index drives the "larger than" option and therefore the lower bound,
        // GreaterThanFaceArea.
        int larger_than_index = go.AddOption(Localization.LocalizeCommandOptionName("SelectFacesLargerThan", 348), GreaterThanFaceArea.ToString(CultureInfo.InvariantCulture));
        int smaller_than_index = go.AddOption(Localization.LocalizeCommandOptionName("SelectFacesSmallerThan", 349), LessThanFaceArea.ToString(CultureInfo.InvariantCulture));
        int from_face_index = go.AddOption(Localization.LocalizeCommandOptionName("SetRangeFromFace", 350));
        int border_only_index = -1;
        int make_copy_index = -1;

        var border_only_toggle = new OptionToggle(border_only, Localization.LocalizeCommandOptionValue("No", 548), Localization.LocalizeCommandOptionValue("Yes", 555));
        var make_copy_toggle = new OptionToggle(make_copy, Localization.LocalizeCommandOptionName("No", 351), Localization.LocalizeCommandOptionName("Yes", 352));

        // Collapse and select modes have no border or copy choice. In border mode the copy toggle
        // is hidden, matching the panel's rule.
        if (!no_options)
        {
          border_only_index = go.AddOptionToggle(Localization.LocalizeCommandOptionName("BorderOnly", 359), ref border_only_toggle);
          if (!border_only)
            make_copy_index = go.AddOptionToggle(Localization.LocalizeCommandOptionName("MakeCopy", 360), ref make_copy_toggle);
        }

        var get_rc = go.Get();
        rc = go.CommandResult();
        if (Result.Success == rc)
        {
          if (GetResult.Option == get_rc && null != go.Option())
          {
            if (larger_than_index == go.Option().Index)
              GetFaceArea(true, 0);
            else if (smaller_than_index == go.Option().Index)
              GetFaceArea(true, 1);
            else if (from_face_index == go.Option().Index)
              GetFaceArea(false, 2);
            else if (border_only_index == go.Option().Index)
            {
              border_only = border_only_toggle.CurrentValue;
              Mode = border_only ? CommandMode.Border : CommandMode.Extract;
            }
            else if (make_copy_index == go.Option().Index)
            {
              make_copy = make_copy_toggle.CurrentValue;
              Mode = make_copy ? CommandMode.CopyFaces : CommandMode.Extract;
            }
          }
          else
          {
            // Enter with no option accepts the current range and leaves the loop with Success.
            if ((GetResult.Cancel == get_rc) || (GetResult.Nothing == get_rc))
              break;
          }
        }
      }

      m_hilights.Enabled = false;
      m_doc.Views.Redraw();
      return rc;
    }
  }
}
