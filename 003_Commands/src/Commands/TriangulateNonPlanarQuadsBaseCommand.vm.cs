/*
 * Drives an interactive triangulation of non-planar quads in one mesh object, from either a
 * semi-modal dialog or a command-line option loop. The view model keeps the source mesh and a
 * working copy. Each property change reruns MakeFaceList, which triangulates the copy and compares
 * its remaining quads against the source to find the faces that were split, then highlights those
 * faces and their new diagonals. SetValueByFace lets the user pick a quad and use its own measured
 * deviation as the threshold. UpdateDoc writes back whatever the working copy holds from the last
 * MakeFaceList run.
 */
using System;
using Rhino;
using Rhino.Commands;
using System.Collections.Generic;
using System.Globalization;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.DocObjects;
using Rhino.UI;
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI.Controls;
using Rhino.UI.Forms;

namespace Commands.Commands
{
  class TriangulateNonPlanarQuadsViewModel : ViewModel
  {
    readonly TriangulateNonPlanarQuadsDlg m_dlg;
    readonly RhinoDoc m_doc;
    readonly ObjRef m_objref;
    readonly Mesh m_mesh;
    /// <summary>
    /// Working copy, rebuilt from m_mesh on every MakeFaceList call; it stays empty until the first
    /// call.
    /// </summary>
    readonly Mesh m_modified_mesh;
    double m_angle_in_degrees;
    double m_distance;
    int m_selection_method;
    int m_split_method;
    /// <summary>
    /// Source-mesh face indices of the quads the current settings would triangulate, in FaceComp
    /// order of their vertex keys.
    /// </summary>
    readonly List<int> m_face_index_array;
    /// <summary>
    /// Edge indices in m_modified_mesh of the diagonal added to each of those quads.
    /// </summary>
    readonly List<int> m_edge_index_array;
    readonly HilightMesh m_hilights = new HilightMesh();

    public double AngleInDegrees
    {
      get => m_angle_in_degrees;
      set => SetProperty(value, ref m_angle_in_degrees);
    }

    public double Distance
    {
      get => m_distance;
      set => SetProperty(value, ref m_distance);
    }

    public int SelectionMethod
    {
      get => m_selection_method;
      set => SetProperty(value, ref m_selection_method);
    }

    public int SplitMethod
    {
      get => m_split_method;
      set => SetProperty(value, ref m_split_method);
    }

    public HilightMesh GetHilights => m_hilights;

    public TriangulateNonPlanarQuadsViewModel(RhinoDoc doc, ObjRef objRef, double angleInDegrees, double distance, int selectionMethod, int splitMethod)
    {
      m_angle_in_degrees = angleInDegrees;
      m_distance = distance;
      m_selection_method = selectionMethod;
      m_split_method = splitMethod;

      m_doc = doc;
      m_objref = objRef;
      m_mesh = m_objref.Mesh();
      m_modified_mesh = new Mesh();

      m_face_index_array = new List<int>();
      m_edge_index_array = new List<int>();

      // The stepper increment is a hundredth of what GetIncrement derives from the starting
      // threshold of the chosen method; methods 1 and 2 both use the angle.
      double increment;
      if (selectionMethod == 0)
        increment = ExtractMeshFacesByEdgeLengthViewModel.GetIncrement(m_distance) / 100.0;
      else
        increment = ExtractMeshFacesByEdgeLengthViewModel.GetIncrement(m_angle_in_degrees) / 100.0;
      // The dialog's radio handlers do nothing until DataContext is set, so
      // SelectionCriteriaChanged is called here to sync the steppers and SelectionMethod. The
      // PropertyChanged handler is attached afterwards, so this sync does not start a preview.
      m_dlg = new TriangulateNonPlanarQuadsDlg(increment, m_selection_method){DataContext = this};
      m_dlg.SelectionCriteriaChanged();

      // Every property change, whether from the dialog bindings or the command line, rebuilds the
      // preview.
      PropertyChanged += (sender, e) => { UpdateView(); };
    }

    public void UpdateView()
    {
      m_doc.Objects.UnselectAll();
      m_hilights.Enabled = false;
      // With no mesh, the highlights stay off and the prompt is left unchanged.
      if (m_mesh == null)
        return;
      MakeFaceList();

      RhinoApp.SetCommandPrompt(string.Format(Localization.LocalizeString("Selected {0} faces", 119), m_face_index_array.Count));
      m_hilights.Enabled = true;
      m_doc.Views.Redraw();
    }

    public void UpdateDoc()
    {
      // Depends on MakeFaceList having run, because m_modified_mesh is only filled there.
      m_doc.Objects.Replace(m_objref.ObjectId, m_modified_mesh);
      m_doc.Views.Redraw();
    }

    public Result Dialog()
    {
      CommandDialog dlg = new CommandDialog
      {
        Title = Localization.LocalizeString("Triangulate Nonplanar Quads", 118),
        Content = m_dlg,
        DefaultButton = {Text = Localization.LocalizeString("Triangulate", 473)}
      };
      Result rc = dlg.ShowSemiModal(m_doc, RhinoEtoApp.MainWindow);
      // Highlights are turned off whatever the dialog result, so none stay on screen afterwards.
      m_hilights.Enabled = false;
      m_doc.Views.Redraw();
      return rc;
    }

    /// <summary>
    /// Measures how far the quad pts[0..3] is from planar. Distance is the spread of signed
    /// distances to a plane through pts[0], whose normal is the cross product of the diagonals; for
    /// signed distances -0.1, 0, 0.2 and 0 it is 0.2 - (-0.1) = 0.3. The angle is the larger of the
    /// angles between the normals at opposite corners (0 with 2, 1 with 3). A planar quad gives 0
    /// for both before the adjustment.
    /// </summary>
    void CalcPlanarValue(Point3d[] pts, out double distance, out double angleInDegrees)
    {
      double max, min;

      Vector3d vec1 = new Vector3d(pts[2] - pts[0]);
      Vector3d vec2 = new Vector3d(pts[3] - pts[1]);

      Plane plane = new Plane( pts[0], Vector3d.CrossProduct( vec1, vec2 ) );
      // Starting both at 0 is valid because pts[0] lies on the plane, so the range always includes
      // 0.
      min = max = 0.0;
      for (int i = 0; i < 4; i++)
      {
        double d = plane.DistanceTo(pts[i]);
        if (d < min)
          min = d;
        else if (d > max)
          max = d;
      }

      distance = max - min;
      // Both results are lowered by a thousandth of GetIncrement of the value. This leaves the
      // picked quad's own deviation slightly above the returned threshold rather than exactly on
      // it.
      distance -= ExtractMeshFacesByEdgeLengthViewModel.GetIncrement(distance) / 1000.0;

      Vector3d a1, b1, c1, d1;
      // Each corner normal is the cross product of that corner's two edges, taken in the same
      // turning order at every corner, so opposite normals agree when the quad is flat.
      a1 = Vector3d.CrossProduct(new Vector3d(pts[3] - pts[0]), new Vector3d(pts[1] - pts[0]));
      a1.Unitize();
      b1 = Vector3d.CrossProduct(new Vector3d(pts[0] - pts[1]), new Vector3d(pts[2] - pts[1]));
      b1.Unitize();
      c1 = Vector3d.CrossProduct(new Vector3d(pts[1] - pts[2]), new Vector3d(pts[3] - pts[2]));
      c1.Unitize();
      d1 = Vector3d.CrossProduct(new Vector3d(pts[2] - pts[3]), new Vector3d(pts[0] - pts[3]));
      d1.Unitize();
      min = Math.Acos(a1 * c1);
      max = Math.Acos(b1 * d1);

      if (max > min)
        min = max;

      angleInDegrees = min * 180.0 / Math.PI;
      angleInDegrees -= ExtractMeshFacesByEdgeLengthViewModel.GetIncrement(angleInDegrees) / 1000.0;
    }

    void MakeFaceList()
    {
      // The criterion that is not in use stays RhinoMath.UnsetValue; method 2 sets both. Degrees
      // are divided by 180/π, so 30 becomes about 0.5236 radians.
      double distance = RhinoMath.UnsetValue;
      double angleInRadians = RhinoMath.UnsetValue;
      switch (SelectionMethod)
      {
        case 0:  //distance
          distance = Distance;
          break;
        case 1: //angle
          angleInRadians = AngleInDegrees / (1.0 * 180.0 / Math.PI);
          break;
        default:
          distance = Distance;
          angleInRadians = AngleInDegrees / (1.0 * 180.0 / Math.PI);
          break;
      }

      // Each quad becomes a key of its four topological vertex indices, with its face index kept
      // in slot 4; triangles are skipped.
      List<int[]> face_list = new List<int[]>(m_mesh.Faces.QuadCount);
      List<bool> selection_list = new List<bool>(m_mesh.Faces.QuadCount);

      int i, count;
      count = m_mesh.Faces.Count;
      for (i = 0; i < count; i++ )
      {
        if( m_mesh.Faces[i].IsQuad )
        {
          int[] entry = new int[5];
          entry[0] = m_mesh.Faces.GetTopologicalVertices(i)[0];
          entry[1] = m_mesh.Faces.GetTopologicalVertices(i)[1];
          entry[2] = m_mesh.Faces.GetTopologicalVertices(i)[2];
          entry[3] = m_mesh.Faces.GetTopologicalVertices(i)[3];
          entry[4] = i;
          face_list.Add(entry);
          selection_list.Add(true);
        }
      }

      FaceComp fc = new FaceComp();
      // Sorting with FaceComp orders the keys by their four vertices only, and the BinarySearch
      // below needs that order.
      face_list.Sort(fc);

      m_modified_mesh.CopyFrom(m_mesh);
      // The split method is passed one higher than the 0-based dropdown or option-list index.
      m_modified_mesh.Faces.ConvertNonPlanarQuadsToTriangles(distance, angleInRadians, SplitMethod + 1);
      m_face_index_array.Clear();

      count = m_modified_mesh.Faces.Count;
      for (i = 0; i < count; i++ )
      {
        if (m_modified_mesh.Faces[i].IsQuad)
        {
          // A quad in the copy whose vertex sequence matches a key was left intact, so that key is
          // deselected. Keys still marked true are the source quads with no matching quad in the
          // copy.
          int[] topverts = m_modified_mesh.Faces.GetTopologicalVertices(i);
          int index = face_list.BinarySearch(topverts, fc);
          if (0 <= index )
            selection_list[index] = false;
        }
      }

      m_face_index_array.Clear();
      count = face_list.Count;
      for (i = 0; i < count; i++)
      {
        if (selection_list[i])
          m_face_index_array.Add(face_list[i][4]);
      }

      // For each selected quad, the added diagonal is looked up in the copy's topology using
      // topology vertex indices taken from the source mesh, trying v0–v2 first and then v1–v3. A
      // quad with neither edge adds nothing, so the edge list can be shorter than the face list.
      m_edge_index_array.Clear();
      int c = m_face_index_array.Count;
      for (i = 0; i < c; i++)
      {
        MeshFace mf = m_mesh.Faces[m_face_index_array[i]];
        int v0 = m_mesh.TopologyVertices.TopologyVertexIndex(mf.A);
        int v1 = m_mesh.TopologyVertices.TopologyVertexIndex(mf.B);
        int v2 = m_mesh.TopologyVertices.TopologyVertexIndex(mf.C);
        int v3 = m_mesh.TopologyVertices.TopologyVertexIndex(mf.D);
        int iEdge = m_modified_mesh.TopologyEdges.GetEdgeIndex(v0, v2);
        if (-1 == iEdge)
        {
          iEdge = m_modified_mesh.TopologyEdges.GetEdgeIndex(v1, v3);
          if (-1 == iEdge)
            continue;
        }
        m_edge_index_array.Add(iEdge);
      }

      // Face outlines come from the source mesh, and the diagonal lines come from the copy.
      m_hilights.MakeFaceLines(m_mesh, m_face_index_array, CommandMode.SelectFaces);
      m_hilights.MakeEdgeLines(m_modified_mesh, m_edge_index_array, false);
    }

    /// <summary>
    /// Lets the user either type a threshold or pick a quad face to measure with CalcPlanarValue,
    /// then stores the result for selectionMethod (0 distance, 1 angle, 2 both) and refreshes the
    /// preview. Picking a triangle or anything that is not a mesh face keeps the loop going. Enter
    /// or cancel ends the loop without changing the thresholds.
    /// </summary>
    public Result SetValueByFace(int selectionMethod)
    {
      m_doc.Objects.UnselectAll();
      m_hilights.Enabled = false;
      m_doc.Views.Redraw();

      GetObject gp = new GetObject();
      gp.SetCommandPrompt(Localization.LocalizeString("Select mesh face", 204));
      gp.GeometryFilter = ObjectType.MeshFace;
      gp.AcceptNumber(true, true);
      gp.AcceptNothing(true);

      GetResult getRc = GetResult.Object;
      Result rc = Result.Cancel;

      while (GetResult.Object == getRc)
      {
        switch (selectionMethod)
        {
          case 0: //distance
            gp.SetCommandPromptDefault(string.Format(Localization.LocalizeString("Distance: {0}", 205), Distance));
            gp.SetDefaultNumber(Distance);
            break;
          case 1: //angle
            gp.SetCommandPromptDefault(string.Format(Localization.LocalizeString("Angle: {0}", 206), AngleInDegrees));
            gp.SetDefaultNumber(AngleInDegrees);
            break;
          case 2: //both
            // Both mode shows and defaults to the Distance value.
            gp.SetCommandPromptDefault(string.Format(Localization.LocalizeString("Both: {0}", 207), Distance));
            gp.SetDefaultNumber(Distance);
            break;
        }

        getRc = gp.Get();
        rc = gp.CommandResult();

        if (GetResult.Number == getRc)
        {
          double number = gp.Number();
          // Negative numbers are clamped to 0, and in method 2 the same number goes to both
          // thresholds. Each setter also triggers UpdateView through PropertyChanged.
          if (0 > number)
            number = 0.0;

          switch (selectionMethod)
          {
            case 0: //distance
              Distance = number;
              break;
            case 1: //angle
              AngleInDegrees = number;
              break;
            case 2: //both
              Distance = number;
              AngleInDegrees = number;
              break;
          }
          break;
        }

        if (GetResult.Object == getRc)
        {
          Mesh myMesh = gp.Object(0).Mesh();
          if (myMesh is Mesh)
          {
            ComponentIndex componentIndex = gp.Object(0).GeometryComponentIndex;
            if (componentIndex.ComponentIndexType == ComponentIndexType.MeshFace)
            {
              MeshFace meshFace = myMesh.Faces[componentIndex.Index];
              if (meshFace.IsTriangle)
              {
                RhinoApp.WriteLine(Localization.LocalizeString("Face must be a quad in order to determine appropriate distance or angle.", 208));
                m_doc.Objects.UnselectAll();
                m_doc.Views.Redraw();
              }
              else
              {
                Point3d[] pts = new Point3d[]
                {
                  myMesh.Vertices.Point3dAt(meshFace.A),
                  myMesh.Vertices.Point3dAt(meshFace.B),
                  myMesh.Vertices.Point3dAt(meshFace.C),
                  myMesh.Vertices.Point3dAt(meshFace.D)
                };

                double distance;
                double angle;
                CalcPlanarValue(pts, out distance, out angle);

                switch (selectionMethod)
                {
                  case 0: //distance
                    Distance = distance;
                    break;
                  case 1: //angle
                    AngleInDegrees = angle;
                    break;
                  case 2: //both
                    Distance = distance;
                    AngleInDegrees = angle;
                    break;
                }
                break;
              }
            }
          }
        }
      }

      RhinoApp.SetCommandPrompt(string.Empty);
      UpdateView();

      return rc;
    }

    /// <summary>
    /// Offers the same settings as a command-line option loop until Enter, cancel or a non-success
    /// result. Only one of the Distance and Angle options is shown, depending on SelectionMethod,
    /// and picking it calls SetValueByFace rather than reading a number. In mode 2 the Angle option
    /// is shown, and toggling SelectBy switches back to mode 0 or 1.
    /// </summary>
    public Result CommandLine()
    {
      Result rc = Result.Success;
      var optionsList = new List<LocalizeStringPair>
      {
        Localization.LocalizeCommandOptionValue("ShortestDiagonal", 372),
        Localization.LocalizeCommandOptionValue("LongestDiagonal", 373),
        Localization.LocalizeCommandOptionValue("MinimumArea", 374),
        Localization.LocalizeCommandOptionValue("MaximumArea", 375),
        Localization.LocalizeCommandOptionValue("MinimumAngle", 376),
        Localization.LocalizeCommandOptionValue("MaximumAngle", 387),
      };
      GetOption go = new GetOption();
      go.SetCommandPrompt(Localization.LocalizeString("Change option or press Enter to accept", 453));

      go.AcceptNothing(true);
      while (Result.Success == rc)
      {
        go.ClearCommandOptions();

        // The toggle is on for Distance, so on maps to method 0 and off maps to method 1.
        OptionToggle selectMethod = new OptionToggle(0 == SelectionMethod, Localization.LocalizeCommandOptionValue("Angle", 388), Localization.LocalizeCommandOptionValue("Distance", 389));
        int selectMethodIndex = go.AddOptionToggle(Localization.LocalizeCommandOptionName("SelectBy", 227), ref selectMethod);

        // An index of -1 marks the option that was not added in this pass.
        int distanceIndex = -1;
        int angleIndex = -1;
        if (0 == SelectionMethod)
          distanceIndex = go.AddOption((string)Localization.LocalizeCommandOptionName("Distance", 228), Distance.ToString(CultureInfo.InvariantCulture));
        else
          angleIndex = go.AddOption((string)Localization.LocalizeCommandOptionName("Angle", 229), AngleInDegrees.ToString(CultureInfo.InvariantCulture));
        int splitIndex = go.AddOptionList(Localization.LocalizeCommandOptionName("SplitMethod", 230), optionsList, SplitMethod);

        GetResult getResult = go.Get();
        rc = go.CommandResult();
        // A non-success result also ends the loop through the while condition.
        if (rc != Result.Success)
          continue;

        if (GetResult.Option == getResult && null != go.Option())
        {
          if (selectMethodIndex == go.Option().Index)
            SelectionMethod = selectMethod.CurrentValue ? 0 : 1;
          else if (splitIndex == go.Option().Index)
            SplitMethod = go.Option().CurrentListOptionIndex;
          else if (distanceIndex == go.Option().Index)
          {
            SetValueByFace(0);
          }
          else if (angleIndex == go.Option().Index)
          {
            SetValueByFace(1);
          }
        }
        else if( GetResult.Cancel == getResult || GetResult.Nothing == getResult )
          break;
      }

      m_hilights.Enabled = false;
      m_doc.Views.Redraw();
      return rc;
    }

    /// <summary>
    /// Orders quad keys lexicographically by their first four entries and ignores the face index in
    /// slot 4. This lets a 4-element vertex array from the copy be searched against the 5-element
    /// keys. For example, (2,5,7,9) sorts before (2,5,8,1) because 7 &lt; 8 at slot 2. If either
    /// argument is null, the two count as equal.
    /// </summary>
    public class FaceComp : IComparer<int[]>
    {
      public int Compare(int[] a, int[] b)
      {
        if (a == null || b == null)
          return 0;
        if (a[0] > b[0])
          return 1;
        if (a[0] < b[0])
          return -1;
        if (a[1] > b[1])
          return 1;
        if (a[1] < b[1])
          return -1;
        if (a[2] > b[2])
          return 1;
        if (a[2] < b[2])
          return -1;
        if (a[3] > b[3])
          return 1;
        if (a[3] < b[3])
          return -1;
        return 0;
      }
    }
  }
}
