/*
 * Grasshopper components in the Surface/SubD category that read a SubD from input 0 and expose its
 * parts. They output the control net as a mesh, per-edge lines, curves, tags and ids, per-face
 * centres, edge counts and id lists, and per-vertex points, ids and tags. One further component
 * writes edge tags onto a copy. The list components size arrays from the element count and fill
 * them by index in enumeration order, so item i of every output list describes the same element.
 * SubDEdges alone keeps state: a formatting flag that it persists through Write and Read.
 */
using Rhino.Geometry;

using System;
using System.Linq;
using System.Drawing;
using System.Collections.Generic;

using Rhino;
using GH_IO.Serialization;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using XformComponents.Properties;

namespace SubDComponents
{
  /// <summary>
  /// Outputs the SubD's control net converted to a mesh by Mesh.CreateFromSubDControlNet.
  /// </summary>
  public class SubDControlPolygonComponent : GH_Component
  {
    public SubDControlPolygonComponent()
      : base("SubD Control Polygon", "SubDPoly",
          "Extract the control polygon from a SubD.",
          "Surface", "SubD")
    { }

    public override GH_Exposure Exposure => GH_Exposure.secondary | GH_Exposure.obscure;

    public override Guid ComponentGuid => new Guid("{C1A57C2A-11C5-4F77-851E-0A7DFFEF848E}");

    protected override Bitmap Icon => Resources.SubDControlPolygon_24x24;

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddSubDParameter("SubD", "S", "SubD", GH_ParamAccess.item);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddMeshParameter("Mesh", "M", "Control mesh", GH_ParamAccess.item);
    }

    protected override void SolveInstance(IGH_DataAccess access)
    {
      SubD subd = null;

      if (!access.GetData(0, ref subd)) return;

      var mesh = Mesh.CreateFromSubDControlNet(subd);
      access.SetData(0, mesh);
    }
  }


  /// <summary>
  /// Emits four parallel lists with one entry per edge: the control-net line, a NURBS curve, tag
  /// text and id text.
  /// </summary>
  public class SubDEdges : GH_Component
  {
    /// <summary>
    /// When true, tags are written as the raw SubDEdgeTag name. When false, they are written as
    /// "smooth|crease, naked|interior|non-manifold". It starts false for newly placed components
    /// and is set by Read for loaded ones.
    /// </summary>
    bool _oldStyleTagFormatting;

    public SubDEdges()
      : base("SubD Edges", "SubDEdges",
          "Extract all edge data from a SubD.",
          "Surface", "SubD")
    { }

    public override GH_Exposure Exposure => GH_Exposure.secondary | GH_Exposure.obscure;

    public override Guid ComponentGuid => new Guid("{2183C4C6-B5B3-45D2-9261-2096C9357F92}");

    protected override Bitmap Icon => Resources.SubDEdges_24x24;

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddSubDParameter("SubD", "S", "SubD", GH_ParamAccess.item);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddLineParameter("Line", "L", "Edge line", GH_ParamAccess.list);
      pManager.AddCurveParameter("Edge", "E", "Edge curve", GH_ParamAccess.list);
      pManager.AddTextParameter("Tag", "T", "Edge tag", GH_ParamAccess.list);
      pManager.AddTextParameter("Id", "I", "Edge identifier", GH_ParamAccess.list);
    }

    protected override void SolveInstance(IGH_DataAccess access)
    {
      SubD subd = null;

      if (!access.GetData(0, ref subd)) return;

      // The four arrays share this size and one running index, which relies on enumeration
      // yielding exactly Count edges.
      int count = subd.Edges.Count;

      GH_String[] ids = new GH_String[count];
      GH_String[] tags = new GH_String[count];
      GH_Line[] lines = new GH_Line[count];
      GH_Curve[] curves = new GH_Curve[count];

      int index = 0;
      foreach (var edge in subd.Edges)
      {
        // Any tag other than Crease is reported as smooth in the new format.
        var tag = (edge.Tag == SubDEdgeTag.Crease ? "crease" : "smooth");
        // The class comes from the adjacent face count: 0 or 1 gives naked, 2 gives interior, 3 or
        // more gives non-manifold. Example: a creased edge with FaceCount 1 gives "crease, naked".
        var literal = "naked";
        if (edge.FaceCount == 2) literal = "interior";
        else if (edge.FaceCount > 2) literal = "non-manifold";

        lines[index] = new GH_Line(edge.ControlNetLine);
        curves[index] = new GH_Curve(edge.ToNurbsCurve(true));
        // Ids are output as text rather than integers; SubDEdgeTags parses them back with
        // int.TryParse.
        ids[index] = new GH_String(edge.Id.ToString());

        if (_oldStyleTagFormatting)
          tags[index] = new GH_String(edge.Tag.ToString());
        else
          tags[index] = new GH_String($"{tag}, {literal}");

        index++;
      }

      access.SetDataList(0, lines);
      access.SetDataList(1, curves);
      access.SetDataList(2, tags);
      access.SetDataList(3, ids);
    }

    /// <summary>
    /// The key is named "NewFormatting" but stores _oldStyleTagFormatting as is. Read assigns the
    /// value back to the same field, so a save and reload keeps the same mode.
    /// </summary>
    public override bool Write(GH_IWriter writer)
    {
      writer.SetBoolean("NewFormatting", _oldStyleTagFormatting);
      return base.Write(writer);
    }

    public override bool Read(GH_IReader reader)
    {
      // A file without the key loads with old-style formatting. When the key is present, the
      // stored value replaces that default.
      _oldStyleTagFormatting = true;
      if (reader.ItemExists("NewFormatting"))
        _oldStyleTagFormatting = reader.GetBoolean("NewFormatting");
      return base.Read(reader);
    }
  }

  /// <summary>
  /// Hidden component listing, per face, the limit-surface centre point, the edge count, and
  /// comma-separated edge and vertex ids.
  /// </summary>
  public class SubDFaces : GH_Component
  {
    public SubDFaces()
      : base("SubD Faces", "SubDFaces", 
          "Extract all face data from a SubD.",
          "Surface", "SubD")
    { }

    public override GH_Exposure Exposure => GH_Exposure.hidden;

    public override Guid ComponentGuid => new Guid("{83C81431-17BC-4BFF-BB85-BE0A846BD044}");

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddSubDParameter("SubD", "S", "SubD", GH_ParamAccess.item);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddPointParameter("Point", "P", "Face centre point", GH_ParamAccess.list);
      pManager.AddIntegerParameter("Count", "C", "Number of edges (and vertices) which surround this face.", GH_ParamAccess.list);
      pManager.AddTextParameter("Edges", "E", "Edge identifiers", GH_ParamAccess.list);
      pManager.AddTextParameter("Vertices", "V", "Vertex identifiers", GH_ParamAccess.list);
    }

    protected override void SolveInstance(IGH_DataAccess access)
    {
      SubD subd = null;

      if (!access.GetData(0, ref subd)) return;

      int count = subd.Faces.Count;
      var pts = new GH_Point[count];
      var evs = new GH_Integer[count];
      var ids = new GH_String[count];
      var vds = new GH_String[count];

      int index = 0;
      foreach (var face in subd.Faces)
      {
        pts[index] = new GH_Point(face.LimitSurfaceCenterPoint);
        evs[index] = new GH_Integer(face.EdgeCount);
        // Each face's ids become one string. Example: a quad whose edges have ids 3, 7, 8 and 12
        // gives "3, 7, 8, 12".
        ids[index] = new GH_String(EdgeIdList(face));
        vds[index] = new GH_String(VertexIdList(face));
        index += 1;
      }

      access.SetDataList(0, pts);
      access.SetDataList(1, evs);
      access.SetDataList(2, ids);
      access.SetDataList(3, vds);
    }

    /// <summary>
    /// Reads ids by position through EdgeAt(0..EdgeCount-1), so the order follows the face's own
    /// edge order. The ids are joined with ", ".
    /// </summary>
    static string EdgeIdList(SubDFace face)
    {
      var ids = new string[face.EdgeCount];
      for (int i = 0; i < face.EdgeCount; i++)
        ids[i] = face.EdgeAt(i).Id.ToString();
      return string.Join(", ", ids);
    }

    /// <summary>
    /// Same pattern as EdgeIdList, but over VertexAt, so the order follows the face's vertex order.
    /// </summary>
    static string VertexIdList(SubDFace face)
    {
      var ids = new string[face.VertexCount];
      for (int i = 0; i < face.VertexCount; i++)
        ids[i] = face.VertexAt(i).Id.ToString();
      return string.Join(", ", ids);
    }

  }

  /// <summary>
  /// Hidden vertex extractor that outputs points and ids only. SubDVertices below shares its names
  /// but has a different ComponentGuid and adds a tag output.
  /// </summary>
  public class SubDVertices_OBSOLETE : GH_Component
  {
    public SubDVertices_OBSOLETE()
      : base("SubD Vertices", "SubDVerts", "Extract all vertex data from a SubD.",
          "Surface", "SubD")
    { }

    public override GH_Exposure Exposure => GH_Exposure.hidden;

    public override Guid ComponentGuid => new Guid("{CD9EFA8F-0084-4D52-AB13-AD88FF22DC46}");

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddSubDParameter("SubD", "S", "SubD", GH_ParamAccess.item);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddPointParameter("Point", "P", "Vertex location on control net.", GH_ParamAccess.list);
      pManager.AddTextParameter("Id", "I", "Vertex identifier", GH_ParamAccess.list);
    }

    protected override void SolveInstance(IGH_DataAccess access)
    {
      SubD subd = null;

      if (!access.GetData(0, ref subd)) return;

      int count = subd.Vertices.Count;
      var pts = new GH_Point[count];
      var ids = new GH_String[count];

      int index = 0;
      // Walks the vertex linked list from First through Next until null, writing each vertex at
      // the running index.
      var vertex = subd.Vertices.First;
      while (vertex != null)
      {
        pts[index] = new GH_Point(vertex.ControlNetPoint);
        ids[index] = new GH_String(vertex.Id.ToString());

        vertex = vertex.Next;
        index++;
      }

      access.SetDataList(0, pts);
      access.SetDataList(1, ids);
    }
  }

  /// <summary>
  /// Lists, per vertex, the control-net point, the id as text and a tag word, in linked-list order.
  /// </summary>
  public class SubDVertices : GH_Component
  {
    public SubDVertices()
      : base("SubD Vertices", "SubDVerts", "Extract all vertex data from a SubD.",
          "Surface", "SubD")
    { }

    public override GH_Exposure Exposure => GH_Exposure.secondary | GH_Exposure.obscure;

    public override Guid ComponentGuid => new Guid("{FC8AD805-2CBF-4447-B41B-50C0BE591FCD}");

    protected override Bitmap Icon => Resources.SubDVertices_24x24;

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddSubDParameter("SubD", "S", "SubD", GH_ParamAccess.item);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddPointParameter("Point", "P", "Vertex location on control net.", GH_ParamAccess.list);
      pManager.AddTextParameter("Id", "I", "Vertex identifier.", GH_ParamAccess.list);
      pManager.AddTextParameter("Tag", "T", "Vertex tag type.", GH_ParamAccess.list);
    }

    protected override void SolveInstance(IGH_DataAccess access)
    {
      SubD subd = null;

      if (!access.GetData(0, ref subd)) return;

      int count = subd.Vertices.Count;
      var pts = new GH_Point[count];
      var ids = new GH_String[count];
      var tags = new GH_String[count];

      int index = 0;
      var vertex = subd.Vertices.First;
      while (vertex != null)
      {
        pts[index] = new GH_Point(vertex.ControlNetPoint);
        ids[index] = new GH_String(vertex.Id.ToString());

        // Maps the four known tags to lowercase words; any other value, such as Unset, becomes
        // "?".
        switch (vertex.Tag)
        {
          case SubDVertexTag.Smooth:
            tags[index] = new GH_String("smooth");
            break;
          case SubDVertexTag.Crease:
            tags[index] = new GH_String("crease");
            break;
          case SubDVertexTag.Corner:
            tags[index] = new GH_String("corner");
            break;
          case SubDVertexTag.Dart:
            tags[index] = new GH_String("dart");
            break;
          default:
            tags[index] = new GH_String("?");
            break;
        }

        vertex = vertex.Next;
        index++;
      }

      access.SetDataList(0, pts);
      access.SetDataList(1, ids);
      access.SetDataList(2, tags);
    }
  }

  /// <summary>
  /// Applies one edge tag to a list of edge ids on a duplicate of the input SubD and outputs that
  /// duplicate.
  /// </summary>
  public class SubDEdgeTags : GH_Component
  {
    public SubDEdgeTags()
      : base("SubD Edge Tags", "SubDTags",
          "Set the edge tags of a SubD shape.",
          "Surface", "SubD")
    { }

    public override GH_Exposure Exposure => GH_Exposure.tertiary | GH_Exposure.obscure;

    public override Guid ComponentGuid => new Guid("{048B219E-284A-49F2-AE40-A60465B08447}");

    protected override Bitmap Icon => Resources.SubDEdgeTags_24x24;

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddSubDParameter("SubD", "S", "SubD to modify.", GH_ParamAccess.item);
      pManager.AddTextParameter("Edge Tag", "T", "Edge tag descriptor.", GH_ParamAccess.item);
      // Declared as integers but read below as GH_String values, which are then parsed with
      // int.TryParse.
      pManager.AddIntegerParameter("Edge IDs", "E", "Edge identifiers.", GH_ParamAccess.list);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddSubDParameter("SubD", "S", "Modified SuD shape.", GH_ParamAccess.item);
    }

    protected override void SolveInstance(IGH_DataAccess access)
    {
      SubD subd = null;
      if (!access.GetData(0, ref subd)) return;
      string descriptor = null;
      List<GH_String> ids = new List<GH_String>();
      // The read result is ignored. A missing descriptor stays null, and ParseEdgeTag turns null
      // into Unset, which leads to the error path.
      access.GetData(1, ref descriptor);
      var tag = ParseEdgeTag(descriptor);
      // On a bad descriptor, the original SubD passes through alongside the error so downstream
      // data is not lost.
      if (tag == SubDEdgeTag.Unset)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Edge tags must either be 'smooth' or 'crease'.");
        access.SetData(0, subd);
        return;
      }


      access.GetDataList(2, ids);

      // With no ids there is nothing to change, so the input is passed through without
      // duplicating.
      if (ids.Count == 0)
      {
        access.SetData(0, subd);
        return;
      }

      var edge_ids = new List<int>();
      foreach (var gh_id in ids)
      {
        // Null and blank entries are skipped silently. Unparsable entries add an error but do not
        // stop the rest. Example: "4", "", "x", "9" tags edges 4 and 9 and reports one error for
        // "x".
        if (gh_id == null) continue;
        if (string.IsNullOrWhiteSpace(gh_id.Value)) continue;

        int result = 0;
        if (int.TryParse(gh_id.Value, out result))
          edge_ids.Add(result);
        else
          AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"'{gh_id}' is not a valid SubD edge identifier.");
      }

      // Duplicated before SetEdgeTags so the SubD object received from upstream is not changed in
      // place.
      subd = subd.Duplicate() as SubD;
      subd.Edges.SetEdgeTags(edge_ids, tag);
      access.SetData(0, subd);
    }

    /// <summary>
    /// Only the first non-space character is checked, ignoring case. "Smooth", "s" or "sharp" all
    /// give Smooth; "crease" or "C" give Crease. Anything else, including null or blank, gives
    /// Unset.
    /// </summary>
    static SubDEdgeTag ParseEdgeTag(string descriptor)
    {
      if (string.IsNullOrWhiteSpace(descriptor))
        return SubDEdgeTag.Unset;
      descriptor = descriptor.Trim();
      switch (descriptor[0])
      {
        case 's':
        case 'S':
          return SubDEdgeTag.Smooth;

        case 'c':
        case 'C':
          return SubDEdgeTag.Crease;

        default:
          return SubDEdgeTag.Unset;
      }
    }
  }
}
