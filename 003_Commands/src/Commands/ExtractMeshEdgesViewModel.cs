/*
 * Holds the state behind the extract or select mesh edges dialog and command-line options, works
 * out which topology edges of one mesh qualify, and shows them as highlight lines. The constructor
 * builds the ExtractMeshEdgesDlg with itself as DataContext and subscribes to its own
 * PropertyChanged, so a change raised by SetProperty reruns UpdateView. That change can come from
 * the panel's bindings, the command-line options or an edge pick. UpdateView refills m_index_array
 * with one of two edge tests and hands it to the HilightMesh. SelectEdgesInModel and
 * AddDisplayLinesToDoc then act on that list and those lines.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input.Custom;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.UI.Forms;

namespace Commands.Commands
{
  internal class ExtractMeshEdgesViewModel : ViewModel
  {
    #region members
    private double m_less_than_angle_degrees;
    private double m_greater_than_angle_degrees;
    private int m_extract_by;
    private bool m_b_join_results;
    private readonly HilightMesh m_hilights = new HilightMesh();
    private readonly ExtractMeshEdgesDlg m_dlg;
    private readonly RhinoDoc m_doc;
    private readonly Mesh m_mesh;
    private readonly ObjRef m_objref;
    private readonly bool m_b_select_only;
    /// <summary>
    /// Topology edge indices of the current result; each Make*EdgeList call clears and refills it.
    /// </summary>
    private readonly List<int> m_index_array;
    #endregion

    public double LessThanAngleDegrees
    {
      get => m_less_than_angle_degrees;
      set => SetProperty(value, ref m_less_than_angle_degrees);
    }

    public double GreaterThanAngleDegrees
    {
      get => m_greater_than_angle_degrees;
      set => SetProperty(value, ref m_greater_than_angle_degrees);
    }

    public int ExtractBy
    {
      get => m_extract_by;
      set => SetProperty(value, ref m_extract_by);
    }

    public bool JoinResults
    {
      get => m_b_join_results;
      set => SetProperty(value, ref m_b_join_results);
    }

    public HilightMesh GetHilights => m_hilights;

    #region methods

    public ExtractMeshEdgesViewModel(RhinoDoc doc, ObjRef objref, Mesh mesh, double lessThanAngleDegrees,
      double greaterThanAngleDegrees, int extractBy, bool joinResults, bool bSelectOnly)
    {
      m_less_than_angle_degrees = lessThanAngleDegrees;
      m_greater_than_angle_degrees = greaterThanAngleDegrees;
      m_extract_by = extractBy;
      m_b_join_results = joinResults;
      m_doc = doc;
      m_mesh = mesh;
      m_objref = objref;
      m_b_select_only = bSelectOnly;
      m_index_array = new List<int>();

      // Fields are assigned before the panel exists because its bindings read them once
      // DataContext is set; the stepper increment is derived from the starting less-than angle.
      // ExtractByChanged is then called directly so the angle rows start in the state that matches
      // ExtractBy.
      m_dlg = new ExtractMeshEdgesDlg(ExtractMeshFacesByEdgeLengthViewModel.GetIncrement(m_less_than_angle_degrees), bSelectOnly) { DataContext = this };
      m_dlg.ExtractByChanged();

      // The fields above were set directly, not through the properties, so construction itself
      // never triggers UpdateView.
      PropertyChanged += (sender, e) =>
      {
        UpdateView();
      };
    }

    /// <summary>
    /// Keeps edges whose first two connected faces have normals at an angle within the inclusive
    /// range GreaterThanAngleDegrees to LessThanAngleDegrees. Example: normals (0,0,1) and (1,0,0)
    /// have cosine 0, so the angle is 90 degrees, which is kept for 30..180 but not for 0..45. A
    /// greater-than bound above the less-than bound yields an empty list.
    /// </summary>
    private void MakeBreakAngleEdgeList()
    {
      m_index_array.Clear();
      if (null == m_mesh)
        return;

      // Missing face normals are computed here; if that fails or the counts still differ, the list
      // stays empty, because indexing FaceNormals by face index would be out of step.
      if (m_mesh.Faces.Count != m_mesh.FaceNormals.Count)
      {
        if (!m_mesh.FaceNormals.ComputeFaceNormals())
          return;

        if (m_mesh.Faces.Count != m_mesh.FaceNormals.Count)
          return;
      }

      for (int ei = 0, count = m_mesh.TopologyEdges.Count; ei < count; ei++)
      {
        int[] fi = m_mesh.TopologyEdges.GetConnectedFaces(ei);
        if (fi.Length >= 2)
        {
          Vector3f v0 = m_mesh.FaceNormals[fi[0]];
          Vector3f v1 = m_mesh.FaceNormals[fi[1]];
          if (Math.Abs(v0.Length) < RhinoMath.ZeroTolerance || Math.Abs(v1.Length) < RhinoMath.ZeroTolerance)
            continue;
          double d = (v0 * v1) / (v0.Length * v1.Length);
          // Rounding can push the normalized dot product just past ±1, where Math.Acos returns
          // NaN, so it is clamped first.
          if (d > 1e0)
            d = 1e0;
          else if (d < -1e0)
            d = -1e0;
          double r = Math.Acos(d);
          double dr = RhinoMath.ToDegrees(r);
          if (dr >= GreaterThanAngleDegrees && dr <= LessThanAngleDegrees)
          { //Keep it
            m_index_array.Add(ei);
          }
        }
      }
    }

    /// <summary>
    /// Collects naked edges (one connected face or none) plus edges whose two faces use different
    /// mesh vertices at both ends.
    /// </summary>
    private void MakeUnweldedEdgeList()
    {
      m_index_array.Clear();
      if (null == m_mesh)
        return;

      int ntc = m_mesh.TopologyEdges.Count;
      int face2_vertex_j, face2_vertex_i;
      int face1_vertex_j, face1_vertex_i;
      face2_vertex_j = face2_vertex_i = face1_vertex_j = face1_vertex_i = -1;
      for (int ei = 0; ei < ntc; ei++)
      {
        int[] fi = m_mesh.TopologyEdges.GetConnectedFaces(ei);
        if (1 >= fi.Length)
        {
          m_index_array.Add(ei);
          continue;
        }

        Rhino.IndexPair ip = m_mesh.TopologyEdges.GetTopologyVertices(ei);
        int[] ip1 = m_mesh.TopologyVertices.MeshVertexIndices(ip.I);
        int[] ip2 = m_mesh.TopologyVertices.MeshVertexIndices(ip.J);
        // When each end topology vertex maps to a single mesh vertex, both faces must share those
        // vertices, so the edge is welded.
        if (2 > ip1.Length && 2 > ip2.Length)
          continue;

        MeshFace fc1 = m_mesh.Faces[fi[0]];
        MeshFace fc2 = m_mesh.Faces[fi[1]];
        // Four corners cover quads and triangles alike; this records which mesh vertex of the
        // first face sits on each end of the edge.
        for (int i = 0; 4 > i; i++)
        {
          if (ip.I == m_mesh.TopologyVertices.TopologyVertexIndex(fc1[i]))
            face1_vertex_i = fc1[i];
          else if (ip.J == m_mesh.TopologyVertices.TopologyVertexIndex(fc1[i]))
            face1_vertex_j = fc1[i];
        }

        for (int i = 0; i < 4; i++)
        {
          if (ip.I == m_mesh.TopologyVertices.TopologyVertexIndex(fc2[i]))
            face2_vertex_i = fc2[i];
          else if (ip.J == m_mesh.TopologyVertices.TopologyVertexIndex(fc2[i]))
            face2_vertex_j = fc2[i];
        }

        // The edge counts as unwelded only when no vertex found on face one equals one found on
        // face two, in either pairing.
        if ((face1_vertex_i != face2_vertex_i) && (face1_vertex_j != face2_vertex_j) && (face1_vertex_j != face2_vertex_i) && (face1_vertex_i != face2_vertex_j))
        {
          m_index_array.Add(ei);
        }
      }
    }

    /// <summary>
    /// Clears the model selection and rebuilds m_index_array for the current mode; an ExtractBy
    /// other than 0 or 1 leaves the previous list in place. It then shows the count on the prompt
    /// and regenerates and re-enables the highlight lines.
    /// </summary>
    public void UpdateView()
    {
      m_doc.Objects.UnselectAll();
      m_hilights.Enabled = false;
      switch (m_extract_by)
      {
        case 0: //Extract unwelded edges
          MakeUnweldedEdgeList();
          break;
        case 1: //Extract break angle edges
          MakeBreakAngleEdgeList();
          break;
      }

      var edges = string.Format(Localization.LocalizeString("Selected {0} edges", 475), m_index_array.Count);
      RhinoApp.SetCommandPrompt(edges);

      m_hilights.MakeEdgeLines(m_mesh, m_index_array, true);
      m_hilights.Enabled = true;

      m_doc.Views.Redraw();
    }

    /// <summary>
    /// Selects each listed edge as a MeshTopologyEdge sub-object. The loop stops at the first
    /// SelectSubObject call that returns anything other than 2, and that value makes the result
    /// Failure, as do a missing object or an empty list.
    /// </summary>
    public Result SelectEdgesInModel()
    {
      var ri = (null == m_objref) ? null : m_objref.Object();
      if (null == ri)
        return Result.Failure;

      int i, count = m_index_array.Count;
      if (0 == count)
        return Result.Failure;

      int rc = 2;
      for (i = 0; i < count && 2 == rc; i++)
      {
        var ci = new ComponentIndex(ComponentIndexType.MeshTopologyEdge, m_index_array[i]);
        rc = ri.SelectSubObject(ci, true, true, true);
      }

      m_doc.Views.Redraw();

      if (2 != rc)
        return Result.Failure;

      return Result.Success;
    }

    public Result AddDisplayLinesToDoc()
    {
      if (null == m_objref || null == m_objref.Object())
        return Result.Failure;

      if (null == m_objref.Object().Attributes)
        return Result.Failure;

      var atts = m_objref.Object().Attributes;
      // Reference objects get fresh default attributes instead of their own before the lines are
      // added.
      if (m_objref.Object().IsReference)
        atts = m_doc.CreateDefaultAttributes();

      // Add edge lines to document
      return ExtractMeshFacesByDraftAngleViewModel.AddDisplayLinesToDoc(atts, m_doc, GetHilights, JoinResults);
    }

    public Result Dialog()
    {
      CommandDialog dlg = new CommandDialog
      {
        Title = m_b_select_only ? Localization.LocalizeString("Select Edges", 310) : Localization.LocalizeString("Extract edges", 413),
        Content = m_dlg,
        DefaultButton = {Text = m_b_select_only ? Localization.LocalizeString("Select", 337) : Localization.LocalizeString("Extract", 434)}
      };

      // Whatever the dialog returns, the preview is hidden so no highlight lingers after it
      // closes.
      var rc = dlg.ShowSemiModal(m_doc, RhinoEtoApp.MainWindow);
      m_hilights.Enabled = false;
      m_doc.Views.Redraw();

      return rc;
    }

    /// <summary>
    /// Sets one angle bound, chosen by bGreaterThan, from either a typed number or the angle
    /// between the first two face normals of a picked mesh edge. The preview is hidden during the
    /// pick and rebuilt by UpdateView at the end.
    /// </summary>
    public Result GetAngleBetweenFaceNormalsForEdge(bool bGreaterThan)
    {
      m_hilights.Enabled = false;
      m_doc.Views.Redraw();

      GetObject go = new GetObject();
      go.SetCommandPrompt(Localization.LocalizeString("Select mesh edge", 415));
      go.GeometryFilter = Rhino.DocObjects.ObjectType.MeshEdge;
      go.AcceptNumber(true, true);
      go.AcceptNothing(true);

      if (bGreaterThan)
      {
        go.SetCommandPromptDefault(String.Format(Localization.LocalizeString("GreaterThanAngleDegrees: {0}", 476),
          GreaterThanAngleDegrees));
        go.SetDefaultNumber(GreaterThanAngleDegrees);
      }
      else
      {
        go.SetCommandPromptDefault(String.Format(Localization.LocalizeString("LessThanAngleDegrees: {0}", 477),
          LessThanAngleDegrees));
        go.SetDefaultNumber(LessThanAngleDegrees);
      }

      GetResult res = GetResult.Object;
      Result rc = Result.Cancel;
      // The loop repeats only after a pick that set nothing, such as a non-edge component or an
      // edge with fewer than two faces; a number, Enter or cancel ends it.
      while (res == GetResult.Object)
      {
        m_doc.Objects.UnselectAll();
        m_doc.Views.Redraw();

        res = go.Get();
        rc = go.CommandResult();

        if (GetResult.Number == res)
        {
          double newValue = go.Number();
          // Typed values are clamped to 0..180, so 200 becomes 180; setting the property then
          // fires PropertyChanged and UpdateView.
          if (newValue < 0.0)
            newValue = 0.0;
          else if (newValue > 180.0)
            newValue = 180.0;

          if (bGreaterThan)
            GreaterThanAngleDegrees = newValue;
          else
            LessThanAngleDegrees = newValue;

          break;
        }

        if (GetResult.Object == res)
        {
          Mesh mesh = go.Object(0).Mesh();
          if (null != mesh)
          {
            if (mesh.Faces.Count != mesh.FaceNormals.Count)
            {
              if (!mesh.FaceNormals.ComputeFaceNormals())
                return Result.Failure;

              if (mesh.Faces.Count != mesh.FaceNormals.Count)
                return Result.Failure;
            }

            var ci = go.Object(0).GeometryComponentIndex;
            if (ComponentIndexType.MeshTopologyEdge == ci.ComponentIndexType)
            {
              var fi = mesh.TopologyEdges.GetConnectedFaces(ci.Index);
              if (2 > fi.Length)
              {
                RhinoApp.WriteLine(Localization.LocalizeString("Edge must have at least 2 faces associated with it.", 416));
                continue;
              }

              Vector3f nA = mesh.FaceNormals[fi[0]];
              Vector3f nB = mesh.FaceNormals[fi[1]];
              if (Vector3f.Unset == nA || Vector3f.Unset == nB)
                break;

              // Zero-length normals also end the pick with no change; the cosine is clamped to ±1.
              if (nA.Length < RhinoMath.ZeroTolerance || nB.Length < RhinoMath.ZeroTolerance)
                break;
              // Example: normals (0,0,1) and (0,1,1) give a cosine of 1/√2, so r ≈ 0.785 rad and
              // the stored angle is 45 degrees.
              double r = Math.Acos(Math.Max(-1.0, Math.Min(1.0, (nA * nB) / (nA.Length * nB.Length))));
              if (bGreaterThan)
                GreaterThanAngleDegrees = (180 / Math.PI) * r;
              else
                LessThanAngleDegrees = (180 / Math.PI) * r;

              break;
            }
          }
        }
      }

      RhinoApp.SetCommandPrompt("");
      UpdateView();
      return rc;
    }

    /// <summary>
    /// Options are cleared and rebuilt on every pass so that the toggle states and angle values
    /// shown match the current properties. The loop ends on Enter, on cancel or on any
    /// CommandResult other than Success, and the preview is hidden before returning.
    /// </summary>
    public Result CommandLine()
    {
      Result rc = Result.Success;
      GetOption go = new GetOption();
      go.SetCommandPrompt(Localization.LocalizeString("Change option or press Enter to accept", 417));
      go.AcceptNothing(true);

      while (Result.Success == rc)
      {
        // -1 marks an option not added on this pass: the angle options outside break-angle mode
        // and JoinResults in select-only mode.
        int uOptGreaterThanAngleIndex = -1;
        int uOptLessThanAngleIndex = -1;
        int uOptJoinResultsIndex = -1;
        // The toggle is on for Unwelded (ExtractBy 0), so a CurrentValue of true maps back to 0
        // and false maps to 1.
        OptionToggle extractByOption = new OptionToggle(ExtractBy == 0,
          Localization.LocalizeCommandOptionValue("BreakAngle", 390),
          Localization.LocalizeCommandOptionValue("Unwelded", 391));
        OptionToggle joinOption = new OptionToggle(JoinResults,
          Localization.LocalizeCommandOptionValue("No", 392), Localization.LocalizeCommandOptionValue("Yes", 404));

        go.ClearCommandOptions();
        int opExtractBy = m_b_select_only
          ? go.AddOptionToggle(Localization.LocalizeCommandOptionName("SelectBy", 232), ref extractByOption)
          : go.AddOptionToggle(Localization.LocalizeCommandOptionName("ExtractBy", 231), ref extractByOption);
        if (ExtractBy != 0)
        {
          uOptGreaterThanAngleIndex = go.AddOption(Localization.LocalizeCommandOptionName("GreaterThanAngle", 233),
            GreaterThanAngleDegrees.ToString(CultureInfo.InvariantCulture));
          uOptLessThanAngleIndex = go.AddOption(Localization.LocalizeCommandOptionName("LessThanAngle", 234),
            LessThanAngleDegrees.ToString(CultureInfo.InvariantCulture));
        }

        if (!m_b_select_only)
          uOptJoinResultsIndex = go.AddOptionToggle(Localization.LocalizeCommandOptionName("JoinResults", 235),
            ref joinOption);

        GetResult res = go.Get();
        rc = go.CommandResult();

        if (Result.Success == rc)
        {
          if (GetResult.Option == res && null != go.Option())
          {
            if (uOptGreaterThanAngleIndex == go.Option().Index)
            {
              GetAngleBetweenFaceNormalsForEdge(true);
            }
            else if (uOptLessThanAngleIndex == go.Option().Index)
            {
              GetAngleBetweenFaceNormalsForEdge(false);
            }
            else if (opExtractBy == go.Option().Index)
            {
              ExtractBy = (extractByOption.CurrentValue) ? 0 : 1;
            }
            else if (uOptJoinResultsIndex == go.Option().Index)
            {
              JoinResults = joinOption.CurrentValue;
            }
          }
          else if (GetResult.Cancel == res || GetResult.Nothing == res)
            break;
        }
      }

      m_hilights.Enabled = false;
      m_doc.Views.Redraw();

      return rc;
    }

    #endregion methods
  }
}
