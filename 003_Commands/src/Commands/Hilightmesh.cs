/*
 * Draws highlight overlays for meshes in Rhino views: face outlines, face-region borders, chosen
 * topology edges and the wireframes of offset meshes. Callers fill the line lists through
 * MakeFaceLines or MakeEdgeLines and hand over offset meshes with SetHiLightMeshes, and
 * DrawOverlay draws whatever those lists hold on each redraw. Primary lines and offset wires use
 * the settable primary color, and secondary edges use a fixed coral. DrawOverlay can also run the
 * UpdateFunction callback, but only when the active camera direction has changed and enough
 * redraws have passed since the last call, as set by SetRefresh.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.Geometry;
using System.Collections.Generic;
using System.Drawing;

namespace Commands.Commands
{
  // Conduit class used to draw a mesh toppology - mesh face and mesh edge
  // hilight with predefined lincolor. m_primary_hilight_color
  // If you want to hilight a certain mesh face with some line then use
  // MakeFaceLines method to add mesh face lines into conduit. 
  // If you want to hilight a certain mesh edge of mesh then use MakeEdgeLines method.
  // If you want to draw wire of offseted mesh use 
  // SetHiLightMeshes method to add mesh with positive and negative offset. 
  class HilightMesh : DisplayConduit
  {
    public System.Action UpdateFunction { get; set; }

    /// <summary>
    /// Converts milliseconds to a redraw count at two redraws per second, truncating, so 1500 ms
    /// gives 3 and anything under 500 ms gives 0, which lets every camera change run
    /// UpdateFunction.
    /// </summary>
    public void SetRefresh(long milleSecs)
    {
      double count = (double)milleSecs / 1000.0 * 2.0;
      m_refresh_count = (int)count;
    }

    /// <summary>
    /// Keeps the caller's list by reference rather than copying it, so later changes to that list
    /// show up in the next draw, and passing null stops that set from being drawn.
    /// </summary>
    public void SetHiLightMeshes(List<Mesh> offsetMeshes, bool bPositive)
    {
      if (bPositive)
      {
        m_positive_offset_meshes = offsetMeshes;
      }
      else
      {
        m_negative_offset_meshes = offsetMeshes;
      }
    }

    public void SetHilightColor(System.Drawing.Color color)
    {
      m_primary_hilight_color = color;
    }

    /// <summary>
    /// Collects outlines for several meshes into one list by clearing once and then turning off the
    /// per-mesh clearing while the overload below appends each mesh's lines. m_clear_lines is set
    /// back afterwards so a direct single-mesh call clears again, and entries whose IsValid returns
    /// false add nothing.
    /// </summary>
    public void MakeFaceLines(List<mesh_face_status> mesharray, CommandMode mode)
    {
      m_lines.Clear();
      int mesh_count = mesharray.Count;

      m_clear_lines = false;

      for (int m = 0; m < mesh_count; m++)
      {
        Mesh mesh = mesharray[m].m_objref.Mesh();
        if (mesharray[m].IsValid())
        {
          MakeFaceLines(mesharray[m].Mesh(), mesharray[m].HighlightedFaces(), mode);
        }
      }
      m_clear_lines = true;
    }

    /// <summary>
    /// Appends either every edge of each listed face or, in Border mode, only the edges on the
    /// outline of the selected face region. Out-of-range indices are skipped, and a null mesh
    /// returns after the optional clear, which leaves the list empty.
    /// </summary>
    public void MakeFaceLines(Mesh mesh, List<int> faceIdxArray, CommandMode mode)
    {
      if (m_clear_lines)
      {
        m_lines.Clear();
      }

      if (null == mesh)
        return;

      // Sorts the caller's list in place, which BinarySearch in the Border branch needs.
      faceIdxArray.Sort();

      int array_count = faceIdxArray.Count;
      int face_count = mesh.Faces.Count;

      for (int i = 0; i < array_count; i++)
      {
        if (0 <= faceIdxArray[i] && face_count > faceIdxArray[i])
        {
          if (CommandMode.Border != mode)
          {
            MeshFace meshFace = mesh.Faces[faceIdxArray[i]];

            // A quad gives four edges and a triangle three, and the last edge wraps back to vertex
            // 0.
            for (int face_point = 0; face_point < (meshFace.IsQuad ? 4 : 3); face_point++)
            {
              Point3d from = mesh.Vertices.Point3dAt(meshFace[face_point]);
              Point3d to;
              if (3 == face_point ||
                  (2 == face_point && !(meshFace.IsQuad)))
              {
                to = mesh.Vertices.Point3dAt(meshFace[0]);
              }
              else
              {
               to = mesh.Vertices.Point3dAt(meshFace[face_point + 1]);
              }
            
              // Zero-length segments, where both corners sit at the same point, are not drawn.
              if (from == to)
              {
                continue;
              }
              m_lines.Add(new Line(from, to));
            }
          }
          else
          {
            int[] edgeArray = mesh.TopologyEdges.GetEdgesForFace(faceIdxArray[i]);
            foreach (int edgeIdx in edgeArray)
            {
              int[] connectedArray = mesh.TopologyEdges.GetConnectedFaces(edgeIdx);
              // An edge with only one face lies on the mesh's open boundary, so it is always part
              // of the outline.
              if (1 == connectedArray.Length)
              {
                m_lines.Add(mesh.TopologyEdges.EdgeLine(edgeIdx));
                continue;
              }

              // A shared edge is added once for each neighboring face outside the sorted
              // selection, so an edge between two selected faces is never drawn. For example, with
              // faces 2 and 5 selected, an edge shared by 2 and 5 is skipped while an edge shared
              // by 2 and 7 is added.
              foreach (int connectedFaceIdx in connectedArray)
              {
                if (0 > faceIdxArray.BinarySearch(connectedFaceIdx))
                {
                  m_lines.Add(mesh.TopologyEdges.EdgeLine(edgeIdx));
                }
              }
            }

          }
        }
      }

    }


    /// <summary>
    /// bPrimary picks which list is rebuilt, and the other list is left as it was, so primary and
    /// secondary edges can be highlighted independently. Indices outside the topology-edge range
    /// are ignored.
    /// </summary>
    public void MakeEdgeLines(Mesh mesh, List<int> edgeIdxArray, bool bPrimary)
    {
      if (bPrimary)
      {
        m_lines.Clear();
      }
      else
      {
        m_secondary_lines.Clear();
      }

      if (null == mesh)
        return;

      int array_count = edgeIdxArray.Count;
      int edge_count = mesh.TopologyEdges.Count;

      for (int i = 0; i < array_count; i++)
      {
        if (0 <= edgeIdxArray[i] && edge_count > edgeIdxArray[i])
        {
          if (bPrimary)
          {
            m_lines.Add(mesh.TopologyEdges.EdgeLine(edgeIdxArray[i]));
          }
          else
          {
            m_secondary_lines.Add(mesh.TopologyEdges.EdgeLine(edgeIdxArray[i]));
          }

        }
      }
    }


    readonly List<Line> m_lines = new List<Line>();
    readonly List<Line> m_secondary_lines = new List<Line>();
    /// <summary>
    /// Returns the live list, so changes made through it show up in the next draw.
    /// </summary>
    public List<Line> Lines
    {
      get
      {
        return m_lines;
      }
    }

    /// <summary>
    /// Starts as Unset so that the first draw always counts as a camera change.
    /// </summary>
    Vector3d m_last_camera_z_dir = Vector3d.Unset;
    int m_update_counter;
    int m_refresh_count;
    Color m_primary_hilight_color = Color.Yellow;
    readonly Color m_secondary_hilight_color = Color.Coral;
    bool m_clear_lines = true;
    List<Mesh> m_positive_offset_meshes;
    List<Mesh> m_negative_offset_meshes;
    /// <summary>
    /// Runs on every redraw and increments the redraw counter even when no callback is set. The
    /// camera check uses the document's active viewport, not the viewport being drawn, and the
    /// stored direction is updated even when the counter is still too low, so a skipped change does
    /// not trigger the callback later.
    /// </summary>
    protected override void DrawOverlay(DrawEventArgs e)
    {
      m_update_counter++;

      System.Action action = UpdateFunction;
      if (null != action)
      {
        if (e.RhinoDoc.Views.ActiveView.ActiveViewport.CameraZ != m_last_camera_z_dir)
        {
          m_last_camera_z_dir = e.RhinoDoc.Views.ActiveView.ActiveViewport.CameraZ;
          if (m_refresh_count <= m_update_counter)
          {
            m_update_counter = 0;
            action();
          }
        }
      }
      // Secondary lines are drawn after the primary ones, and both are drawn before the
      // offset-mesh wires.
      e.Display.DrawLines(m_lines, m_primary_hilight_color);
      e.Display.DrawLines(m_secondary_lines, m_secondary_hilight_color);

      if (null != m_positive_offset_meshes)
      {
        int array_count = m_positive_offset_meshes.Count;

        for (int i = 0; i < array_count; i++)
        {
          e.Display.DrawMeshWires(m_positive_offset_meshes[i], m_primary_hilight_color);
        }

      }
      if (null != m_negative_offset_meshes)
      {
        int array_count = m_negative_offset_meshes.Count;

        for (int i = 0; i < array_count; i++)
        {
          e.Display.DrawMeshWires(m_negative_offset_meshes[i], m_primary_hilight_color);
        }
      }

    }

  }
}
