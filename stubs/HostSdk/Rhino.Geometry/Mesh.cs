// Stand-in for the host SDK's mesh: vertex, face, normal and colour lists.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Rhino.Geometry.Collections;

namespace Rhino.Geometry
{
  public class Mesh : GeometryBase
  {
    public Mesh()
    {
      Vertices = new MeshVertexList { Owner = this };
      Faces = new MeshFaceList { Owner = this };
      Normals = new MeshVertexNormalList(this);
      FaceNormals = new MeshFaceNormalList(this);
      VertexColors = new MeshVertexColorList();
    }

    public MeshVertexList Vertices { get; }

    public MeshFaceList Faces { get; }

    public MeshVertexNormalList Normals { get; }

    public MeshVertexColorList VertexColors { get; }

    public MeshFaceNormalList FaceNormals { get; }

    /// <summary>A texture coordinate per vertex once a mapping set them; empty before.</summary>
    internal List<Point2d> TextureCoordinates { get; } = new List<Point2d>();

    (Render.TextureMapping, Transform) m_textureCoordinatesFrom;

    /// <summary>Principal curvatures at the vertices are computed by the kernel: this host's meshes have none.</summary>
    public bool HasPrincipalCurvatures => false;

    /// <summary>This host's meshes keep no n-gons: the list is always empty.</summary>
    public MeshNgonList Ngons { get; } = new MeshNgonList();

    Point3f[] m_topologyVertices;
    MeshFace[] m_topologyFaces;
    MeshTopologyVertexList m_topologyVertexList;
    MeshTopologyEdgeList m_topologyEdgeList;

    /// <summary>The topology of the vertices and faces as they are now; made again after they change.</summary>
    void UpdateTopology()
    {
      if (m_topologyVertexList != null && Vertices.SequenceEqual(m_topologyVertices) && Faces.SequenceEqual(m_topologyFaces))
        return;
      m_topologyVertices = Vertices.ToArray();
      m_topologyFaces = Faces.ToArray();
      m_topologyVertexList = new MeshTopologyVertexList(this);
      m_topologyEdgeList = new MeshTopologyEdgeList(this, m_topologyVertexList);
    }

    public MeshTopologyVertexList TopologyVertices
    {
      get
      {
        UpdateTopology();
        return m_topologyVertexList;
      }
    }

    public MeshTopologyEdgeList TopologyEdges
    {
      get
      {
        UpdateTopology();
        return m_topologyEdgeList;
      }
    }

    public bool IsValid => IsValidWithLog(out _);

    /// <summary>Makes this mesh a copy of the other.</summary>
    public void CopyFrom(Mesh other)
    {
      Vertices.Clear();
      Faces.Clear();
      Normals.Clear();
      VertexColors.Clear();
      FaceNormals.Clear();
      TextureCoordinates.Clear();
      Append(other);
      FaceNormals.AddRange(other.FaceNormals);
    }

    /// <summary>As Flip of three: the mesh has no n-gons here whose boundaries would turn too.</summary>
    public void Flip(bool vertexNormals, bool faceNormals, bool faceOrientation, bool ngonsBoundaryDirection) => Flip(vertexNormals, faceNormals, faceOrientation);

    /// <summary>Turns the faces round (their corners the other way) and the normals asked for to the other side.</summary>
    public void Flip(bool vertexNormals, bool faceNormals, bool faceOrientation)
    {
      if (faceOrientation)
        for (int i = 0; i < Faces.Count; i++)
        {
          var f = Faces[i];
          Faces[i] = f.IsQuad ? new MeshFace(f.A, f.D, f.C, f.B) : new MeshFace(f.A, f.C, f.B);
        }
      if (vertexNormals)
        for (int i = 0; i < Normals.Count; i++)
          Normals[i] = new Vector3f(-Normals[i].X, -Normals[i].Y, -Normals[i].Z);
      if (faceNormals)
        for (int i = 0; i < FaceNormals.Count; i++)
          FaceNormals[i] = new Vector3f(-FaceNormals[i].X, -FaceNormals[i].Y, -FaceNormals[i].Z);
    }

    /// <summary>One mesh for each set of faces joined through shared sides; the mesh itself when it is one piece.</summary>
    public Mesh[] SplitDisjointPieces()
    {
      var pieces = new List<Mesh>();
      var taken = new bool[Faces.Count];
      for (int f = 0; f < Faces.Count; f++)
      {
        if (taken[f])
          continue;
        var faces = Faces.GetConnectedFaces(f);
        foreach (var i in faces)
          taken[i] = true;
        var piece = DuplicateMesh();
        piece.Faces.DeleteFaces(Enumerable.Range(0, Faces.Count).Except(faces));
        pieces.Add(piece);
      }
      return pieces.ToArray();
    }

    /// <summary>Moves the faces into a mesh of their own (null for none); they leave this one.</summary>
    internal Mesh Extract(List<int> faces)
    {
      if (faces.Count == 0)
        return null;
      var extracted = DuplicateMesh();
      extracted.Faces.DeleteFaces(Enumerable.Range(0, Faces.Count).Except(faces));
      Faces.DeleteFaces(faces);
      return extracted;
    }

    /// <summary>
    /// Takes out the faces along sides of more than two faces (selective: all but the two first on each such side);
    /// a mesh of those taken out, null for none.
    /// </summary>
    public Mesh ExtractNonManifoldEdges(bool selective)
    {
      var edges = TopologyEdges;
      var faces = Enumerable.Range(0, edges.Count).Select(edges.GetConnectedFaces).Where(f => f.Length > 2)
        .SelectMany(f => selective ? f.Skip(2) : f).Distinct().ToList();
      return Extract(faces);
    }

    /// <summary>Drops the vertices no face uses, with their normals and colours, and renumbers the faces.</summary>
    internal void Compact()
    {
      var used = new bool[Vertices.Count];
      foreach (var f in Faces)
        used[f.A] = used[f.B] = used[f.C] = used[f.D] = true;
      var index = new int[Vertices.Count];
      var next = 0;
      for (int i = 0; i < Vertices.Count; i++)
        index[i] = used[i] ? next++ : -1;
      if (next == Vertices.Count)
        return;
      for (int i = 0; i < Faces.Count; i++)
      {
        var f = Faces[i];
        Faces[i] = new MeshFace(index[f.A], index[f.B], index[f.C], index[f.D]);
      }
      bool normals = Normals.Count == Vertices.Count, colors = VertexColors.Count == Vertices.Count, coordinates = TextureCoordinates.Count == Vertices.Count;
      for (int i = Vertices.Count - 1; i >= 0; i--)
        if (!used[i])
        {
          Vertices.RemoveAt(i);
          if (normals)
            Normals.RemoveAt(i);
          if (colors)
            VertexColors.RemoveAt(i);
          if (coordinates)
            TextureCoordinates.RemoveAt(i);
        }
    }

    /// <summary>
    /// Collapses the faces the test picks: the vertices of each group of picked faces that touch move together
    /// to the group's centre and are welded there; faces left with fewer than three corners go. The number of
    /// faces removed.
    /// </summary>
    int CollapseFaces(Func<int, bool> picked) => Collapse(Enumerable.Range(0, Faces.Count).Where(picked).Select(f => Corners(Faces[f])));

    /// <summary>Welds each group of vertex sets that share a location into one vertex at their centre; the faces removed.</summary>
    int Collapse(IEnumerable<int[]> sets)
    {
      var topology = TopologyVertices;
      var group = Enumerable.Range(0, topology.Count).ToArray();
      int Root(int i) => group[i] == i ? i : group[i] = Root(group[i]);
      var any = false;
      foreach (var set in sets)
        foreach (var v in set)
        {
          group[Root(topology.TopologyVertexIndex(v))] = Root(topology.TopologyVertexIndex(set[0]));
          any = true;
        }
      if (!any)
        return 0;
      var members = Enumerable.Range(0, Vertices.Count).GroupBy(v => Root(topology.TopologyVertexIndex(v))).Where(g => g.Select(topology.TopologyVertexIndex).Distinct().Count() > 1);
      var weld = Enumerable.Range(0, Vertices.Count).ToArray();
      foreach (var g in members)
      {
        var locations = g.Select(topology.TopologyVertexIndex).Distinct().Select(t => new Point3d(topology[t])).ToList();
        var center = new Point3d(locations.Average(p => p.X), locations.Average(p => p.Y), locations.Average(p => p.Z));
        foreach (var v in g)
        {
          weld[v] = g.First();
          Vertices[v] = new Point3f((float)center.X, (float)center.Y, (float)center.Z);
        }
      }
      for (int i = 0; i < Faces.Count; i++)
      {
        var f = Faces[i];
        Faces[i] = new MeshFace(weld[f.A], weld[f.B], weld[f.C], weld[f.D]);
      }
      var removed = Faces.CullDegenerateFaces();
      Compact();
      FaceNormals.Clear();
      if (Normals.Count > 0)
        Normals.ComputeNormals();
      return removed;
    }

    /// <summary>Collapses the faces whose area is above greaterThanArea and below lessThanArea.</summary>
    public int CollapseFacesByArea(double lessThanArea, double greaterThanArea) => CollapseFaces(f =>
    {
      var area = FaceArea(Faces[f]);
      return area < lessThanArea && area > greaterThanArea;
    });

    /// <summary>Collapses the faces whose aspect ratio (longest over shortest side) is above the ratio.</summary>
    public int CollapseFacesByByAspectRatio(double aspectRatio) => CollapseFaces(f => Faces.GetFaceAspectRatio(f) > aspectRatio);

    /// <summary>Collapses the sides shorter than the length (longer, with greaterThan) into their middle points.</summary>
    public int CollapseFacesByEdgeLength(bool greaterThan, double edgeLength)
    {
      var edges = TopologyEdges;
      var topology = TopologyVertices;
      return Collapse(Enumerable.Range(0, edges.Count).Where(e => greaterThan ? edges.EdgeLine(e).Length > edgeLength : edges.EdgeLine(e).Length < edgeLength)
        .Select(e => new[] { topology.MeshVertexIndices(edges.GetTopologyVertices(e).I)[0], topology.MeshVertexIndices(edges.GetTopologyVertices(e).J)[0] }).ToList());
    }

    double FaceArea(MeshFace f)
    {
      Point3d a = Vertices[f.A], b = Vertices[f.B], c = Vertices[f.C], d = Vertices[f.D];
      return (Vector3d.CrossProduct(b - a, c - a).Length + (f.IsQuad ? Vector3d.CrossProduct(c - a, d - a).Length : 0)) / 2;
    }

    /// <summary>
    /// A copy whose vertices move the distance along their normals (along the direction, when one is given);
    /// solidified, the original faces turned round and walls along the open sides join the two.
    /// </summary>
    public Mesh Offset(double distance, bool solidify) => Offset(distance, solidify, Vector3d.Zero);

    public Mesh Offset(double distance, bool solidify, Vector3d direction)
    {
      if (!IsValid)
        return null;
      var offset = DuplicateMesh();
      offset.Normals.ComputeNormals();
      for (int i = 0; i < offset.Vertices.Count; i++)
      {
        var n = direction.IsZero ? new Vector3d(offset.Normals[i].X, offset.Normals[i].Y, offset.Normals[i].Z) : direction;
        n.Unitize();
        offset.Vertices.SetVertex(i, new Point3d(Vertices[i]) + distance * n);
      }
      if (!solidify)
        return offset;
      var count = Vertices.Count;
      var back = DuplicateMesh();
      back.Flip(true, true, true);
      offset.Append(back);
      foreach (var edge in EdgeUse().Where(e => e.Value == 1).Select(e => e.Key))
      {
        // The wall runs along the open side the way the face that has it does.
        var face = Faces.First(f => Sides(f).Contains(edge) || Sides(f).Contains((edge.Item2, edge.Item1)));
        var (a, b) = Sides(face).Contains(edge) ? edge : (edge.Item2, edge.Item1);
        offset.Faces.AddFace(b, a, a + count, b + count);
      }
      offset.Normals.ComputeNormals();
      return offset;
    }

    static IEnumerable<(int, int)> Sides(MeshFace f)
    {
      var c = Corners(f);
      return c.Select((v, i) => (v, c[(i + 1) % c.Length]));
    }

    /// <summary>
    /// Counts the problems the parameters ask for: faces with under three corners apart, sides under a millionth of
    /// the mesh's size, open sides (one face) and sides of more than two faces, faces on the corners of an earlier
    /// one, pieces (when more than one), vertices no face uses, faces turned against the first of their piece
    /// (the fewer of the two ways), and vertex normals of no or other than unit length. Self-intersection is the
    /// kernel's (none found). True when any problem is found; a line for each goes to the log.
    /// </summary>
    public bool Check(FileIO.TextLog textLog, ref MeshCheckParameters parameters)
    {
      var topology = TopologyVertices;
      var edges = TopologyEdges;
      var size = GetBoundingBox(true).Diagonal.Length;
      var corners = Enumerable.Range(0, Faces.Count).Select(f => Faces.GetTopologicalVertices(f, topology).Take(Faces[f].IsQuad ? 4 : 3).ToArray()).ToList();
      int Count(bool check, System.Collections.Generic.IEnumerable<bool> found) => check ? found.Count(b => b) : 0;
      parameters.DegenerateFaceCount = Count(parameters.CheckForDegenerateFaces, corners.Select(c => c.Distinct().Count() < 3 || FaceArea(Faces[corners.IndexOf(c)]) == 0));
      parameters.ExtremelyShortEdgeCount = Count(parameters.CheckForExtremelyShortEdges, Enumerable.Range(0, edges.Count).Select(e => edges.EdgeLine(e).Length < 1e-6 * size));
      parameters.NakedEdgeCount = Count(parameters.CheckForNakedEdges, Enumerable.Range(0, edges.Count).Select(e => edges.GetConnectedFaces(e).Length == 1));
      parameters.NonManifoldEdgeCount = Count(parameters.CheckForNonManifoldEdges, Enumerable.Range(0, edges.Count).Select(e => edges.GetConnectedFaces(e).Length > 2));
      var seen = new HashSet<string>();
      parameters.DuplicateFaceCount = Count(parameters.CheckForDuplicateFaces, corners.Select(c => !seen.Add(string.Join(",", c.OrderBy(v => v)))));
      var pieces = SplitDisjointPieces().Length;
      parameters.DisjointMeshCount = parameters.CheckForDisjointMeshes && pieces > 1 ? pieces : 0;
      var used = new bool[Vertices.Count];
      foreach (var f in Faces)
        used[f.A] = used[f.B] = used[f.C] = used[f.D] = true;
      parameters.UnusedVertexCount = Count(parameters.CheckForUnusedVertices, used.Select(u => !u));
      parameters.RandomFaceNormalCount = parameters.CheckForRandomFaceNormals ? TurnedFaces(corners) : 0;
      parameters.ZeroLengthNormalCount = Count(parameters.CheckForBadNormals, Normals.Select(n => n.Length == 0));
      parameters.NonUnitVectorNormalCount = Count(parameters.CheckForBadNormals, Normals.Select(n => n.Length != 0 && Math.Abs(n.Length - 1) > 1e-3));
      parameters.VertexFaceNormalsDifferCount = 0;
      parameters.SelfIntersectingPairsCount = 0;
      parameters.InvalidNgonCount = 0;
      var found = parameters.DegenerateFaceCount + parameters.ExtremelyShortEdgeCount + parameters.NakedEdgeCount + parameters.NonManifoldEdgeCount
        + parameters.DuplicateFaceCount + parameters.DisjointMeshCount + parameters.UnusedVertexCount + parameters.RandomFaceNormalCount
        + parameters.ZeroLengthNormalCount + parameters.NonUnitVectorNormalCount;
      textLog?.Print(found > 0 ? $"Mesh has {found} problem(s).\n" : "Mesh has no problems.\n");
      return found > 0 || Faces.Count == 0 || Vertices.Count == 0;
    }

    /// <summary>The faces of each piece that run a shared side the same way as a neighbour reached first: the fewer way.</summary>
    int TurnedFaces(List<int[]> corners)
    {
      var sides = new Dictionary<(int, int), List<int>>();
      for (int f = 0; f < corners.Count; f++)
        for (int i = 0; i < corners[f].Length; i++)
        {
          int a = corners[f][i], b = corners[f][(i + 1) % corners[f].Length];
          var key = a < b ? (a, b) : (b, a);
          if (!sides.TryGetValue(key, out var list))
            sides[key] = list = new List<int>();
          list.Add(f);
        }
      bool SameWay(int f, int g, (int, int) side) => Array.IndexOf(corners[f], side.Item1) is int i && corners[f][(i + 1) % corners[f].Length] == side.Item2
        == (Array.IndexOf(corners[g], side.Item1) is int j && corners[g][(j + 1) % corners[g].Length] == side.Item2);
      var turned = new int[corners.Count];
      var total = 0;
      for (int start = 0; start < corners.Count; start++)
      {
        if (turned[start] != 0)
          continue;
        var piece = new List<int> { start };
        turned[start] = 1;
        for (int k = 0; k < piece.Count; k++)
          foreach (var side in sides.Where(s => s.Value.Count == 2 && s.Value.Contains(piece[k])))
          {
            var other = side.Value[0] == piece[k] ? side.Value[1] : side.Value[0];
            if (turned[other] != 0)
              continue;
            turned[other] = SameWay(piece[k], other, side.Key) ? -turned[piece[k]] : turned[piece[k]];
            piece.Add(other);
          }
        var against = piece.Count(f => turned[f] < 0);
        total += Math.Min(against, piece.Count - against);
      }
      return total;
    }

    /// <summary>Reducing the face count is the mesh kernel's work: false, as the host answers when it fails, the mesh left as it was.</summary>
    public bool Reduce(ReduceMeshParameters parameters, bool threaded) => false;

    public void Append(Mesh other)
    {
      var offset = Vertices.Count;
      foreach (var v in other.Vertices)
        Vertices.Add(v);
      foreach (var f in other.Faces)
        Faces.AddFace(f.A + offset, f.B + offset, f.C + offset, f.D + offset);
      if (Normals.Count == offset && other.Normals.Count == other.Vertices.Count)
        Normals.AddRange(other.Normals);
      if (VertexColors.Count == offset && other.VertexColors.Count == other.Vertices.Count)
        VertexColors.AddRange(other.VertexColors);
      if (TextureCoordinates.Count == offset && other.TextureCoordinates.Count == other.Vertices.Count)
        TextureCoordinates.AddRange(other.TextureCoordinates);
    }

    /// <summary>Quad remeshing is kernel work: it answers null, as the host does when it fails.</summary>
    /// <summary>Meshing a SubD's limit surface or a box is kernel work: null, as the host answers when it fails.</summary>
    public static Mesh CreateFromSubD(SubD subd, int displayDensity) => null;

    /// <summary>Meshing a brep is kernel work: null, as the host answers when it fails.</summary>
    public static Mesh[] CreateFromBrep(Brep brep, MeshingParameters meshingParameters) => null;

    /// <summary>A patch mesh through curves and points is kernel work: null, as when the kernel fails.</summary>
    public static Mesh CreatePatch(Polyline outerBoundary, double angleToleranceRadians, Surface pullbackSurface, IEnumerable<Curve> innerBoundaryCurves,
      IEnumerable<Curve> innerBothSideCurves, IEnumerable<Point3d> innerPoints, bool trimback, int divisions) => null;

    /// <summary>
    /// Turns faces so that every face of a connected piece runs its shared edges the other way round from its neighbours
    /// (vertices at one place count as one, so an unwelded mesh is seen joined); the first face of each piece keeps its
    /// direction. The number of faces turned.
    /// </summary>
    public int UnifyNormals()
    {
      var place = new Dictionary<Point3d, int>();
      int At(int vertex) => place.TryGetValue(Vertices[vertex], out var p) ? p : place[Vertices[vertex]] = place.Count;
      int[] Corners(MeshFace f) => (f.IsQuad ? new[] { f.A, f.B, f.C, f.D } : new[] { f.A, f.B, f.C }).Select(At).ToArray();
      var faces = Enumerable.Range(0, Faces.Count).Select(i => Corners(Faces[i])).ToList();
      var byEdge = new Dictionary<(int, int), List<int>>();
      for (int i = 0; i < faces.Count; i++)
        for (int k = 0; k < faces[i].Length; k++)
        {
          var a = faces[i][k];
          var b = faces[i][(k + 1) % faces[i].Length];
          var key = (Math.Min(a, b), Math.Max(a, b));
          if (!byEdge.TryGetValue(key, out var list))
            byEdge[key] = list = new List<int>();
          list.Add(i);
        }
      var flipped = new bool[faces.Count];
      var done = new bool[faces.Count];
      bool Runs(int face, int a, int b) => Enumerable.Range(0, faces[face].Length).Any(k => faces[face][k] == a && faces[face][(k + 1) % faces[face].Length] == b) != flipped[face];
      for (int start = 0; start < faces.Count; start++)
      {
        if (done[start])
          continue;
        done[start] = true;
        var queue = new Queue<int>(new[] { start });
        while (queue.Count > 0)
        {
          var f = queue.Dequeue();
          for (int k = 0; k < faces[f].Length; k++)
          {
            int a = faces[f][k], b = faces[f][(k + 1) % faces[f].Length];
            if (!Runs(f, a, b))
              (a, b) = (b, a);
            foreach (var g in byEdge[(Math.Min(a, b), Math.Max(a, b))].Where(g => !done[g]))
            {
              flipped[g] = Runs(g, a, b);
              done[g] = true;
              queue.Enqueue(g);
            }
          }
        }
      }
      var count = 0;
      for (int i = 0; i < faces.Count; i++)
        if (flipped[i])
        {
          var f = Faces[i];
          Faces[i] = f.IsQuad ? new MeshFace(f.A, f.D, f.C, f.B) : new MeshFace(f.A, f.C, f.B);
          count++;
        }
      return count;
    }

    public static Mesh CreateFromBox(Box box, int xCount, int yCount, int zCount) => null;

    /// <summary>
    /// A box of quads from its 8 corners (bottom 0-3, top 4-7, each counter-clockwise): each side split into the
    /// counts along its edges, the vertices along shared edges welded; null for fewer than 8 corners or a count below 1.
    /// </summary>
    public static Mesh CreateFromBox(IEnumerable<Point3d> corners, int xCount, int yCount, int zCount)
    {
      var c = corners?.ToArray();
      if (c == null || c.Length < 8 || xCount < 1 || yCount < 1 || zCount < 1)
        return null;
      var mesh = new Mesh();
      var index = new Dictionary<(int, int, int), int>();
      var n = new[] { xCount, yCount, zCount };
      // Trilinear point of lattice cell (i, j, k).
      Point3d At(int i, int j, int k)
      {
        double u = (double)i / xCount, v = (double)j / yCount, w = (double)k / zCount;
        var bottom = (1 - v) * ((1 - u) * c[0] + u * c[1]) + v * ((1 - u) * c[3] + u * c[2]);
        var top = (1 - v) * ((1 - u) * c[4] + u * c[5]) + v * ((1 - u) * c[7] + u * c[6]);
        return (1 - w) * bottom + w * top;
      }
      int Vertex(int[] ijk)
      {
        var key = (ijk[0], ijk[1], ijk[2]);
        if (!index.TryGetValue(key, out var vi))
          index[key] = vi = mesh.Vertices.Add(At(ijk[0], ijk[1], ijk[2]));
        return vi;
      }
      // Each pair of sides across axis a: the other two axes b, c span its grid; faces wind outwards.
      for (int a = 0; a < 3; a++)
      {
        int b = (a + 1) % 3, e = (a + 2) % 3;
        foreach (var side in new[] { 0, n[a] })
          for (int i = 0; i < n[b]; i++)
            for (int j = 0; j < n[e]; j++)
            {
              var corner = new int[4];
              var steps = new[] { (0, 0), (1, 0), (1, 1), (0, 1) };
              for (int q = 0; q < 4; q++)
              {
                var ijk = new int[3];
                ijk[a] = side;
                ijk[b] = i + steps[q].Item1;
                ijk[e] = j + steps[q].Item2;
                corner[q] = Vertex(ijk);
              }
              if (side == 0)
                mesh.Faces.AddFace(corner[0], corner[3], corner[2], corner[1]);
              else
                mesh.Faces.AddFace(corner[0], corner[1], corner[2], corner[3]);
            }
      }
      return mesh;
    }

    /// <summary>A grid of quads over the plane's x and y intervals, the counts of faces along each.</summary>
    public static Mesh CreateFromPlane(Plane plane, Interval xInterval, Interval yInterval, int xCount, int yCount)
    {
      if (!plane.IsValid || xCount < 1 || yCount < 1 || xInterval.Length == 0 || yInterval.Length == 0)
        return null;
      var mesh = new Mesh();
      for (int j = 0; j <= yCount; j++)
        for (int i = 0; i <= xCount; i++)
          mesh.Vertices.Add(plane.PointAt(xInterval.ParameterAt((double)i / xCount), yInterval.ParameterAt((double)j / yCount)));
      for (int j = 0; j < yCount; j++)
        for (int i = 0; i < xCount; i++)
        {
          var v = j * (xCount + 1) + i;
          mesh.Faces.AddFace(v, v + 1, v + xCount + 2, v + xCount + 1);
        }
      return mesh;
    }

    /// <summary>The SubD's control net as a mesh: its vertices, its triangles and quads (other faces fanned); null without a SubD.</summary>
    public static Mesh CreateFromSubDControlNet(SubD subd)
    {
      if (subd == null)
        return null;
      var mesh = new Mesh();
      var index = new Dictionary<SubDVertex, int>();
      for (var v = subd.Vertices.First; v != null; v = v.Next)
        index[v] = mesh.Vertices.Add(v.ControlNetPoint);
      foreach (var face in subd.Faces)
      {
        if (face.VertexCount == 4)
          mesh.Faces.AddFace(index[face.VertexAt(0)], index[face.VertexAt(1)], index[face.VertexAt(2)], index[face.VertexAt(3)]);
        else
          for (int i = 1; i + 1 < face.VertexCount; i++)
            mesh.Faces.AddFace(index[face.VertexAt(0)], index[face.VertexAt(i)], index[face.VertexAt(i + 1)]);
      }
      return mesh;
    }

    /// <summary>Clears the vertex normals and computes them again from the faces.</summary>
    public void RebuildNormals()
    {
      Normals.Clear();
      Normals.ComputeNormals();
    }

    public Mesh QuadRemesh(QuadRemeshParameters parameters) => null;

    public Mesh QuadRemesh(QuadRemeshParameters parameters, System.Collections.Generic.IEnumerable<Curve> guideCurves) => null;

    public override DocObjects.ObjectType ObjectType => DocObjects.ObjectType.Mesh;

    public override GeometryBase Duplicate()
    {
      var copy = new Mesh();
      copy.Append(this);
      return copy;
    }

    public override bool Transform(Transform xform)
    {
      for (int i = 0; i < Vertices.Count; i++)
      {
        var p = xform * new Point3d(Vertices[i]);
        Vertices[i] = new Point3f((float)p.X, (float)p.Y, (float)p.Z);
      }
      if (Normals.Count > 0)
        Normals.ComputeNormals();
      return true;
    }

    public void Append(IEnumerable<Mesh> meshes)
    {
      foreach (var mesh in meshes)
        Append(mesh);
    }

    public Mesh DuplicateMesh()
    {
      var copy = new Mesh();
      copy.Append(this);
      return copy;
    }

    public void Dispose() { }

    public override BoundingBox GetBoundingBox(bool accurate)
    {
      var box = BoundingBox.Empty;
      foreach (var v in Vertices)
        box.Union(v);
      return box;
    }

    public MeshUnsafeLock GetUnsafeLock(bool writable) => new MeshUnsafeLock();

    /// <summary>Every face has distinct vertex indices within the vertex list.</summary>
    public bool IsValidWithLog(out string log)
    {
      log = Vertices.Count == 0 ? "Mesh has no vertices." : Faces.Count == 0 ? "Mesh has no faces." : "";
      for (int i = 0; i < Faces.Count && log.Length == 0; i++)
      {
        var corners = Corners(Faces[i]);
        if (corners.Any(v => v < 0 || v >= Vertices.Count) || corners.Distinct().Count() < corners.Length)
          log = $"Face {i} has invalid vertex indices.";
      }
      return log.Length == 0;
    }

    static int[] Corners(MeshFace f) => f.IsQuad ? new[] { f.A, f.B, f.C, f.D } : new[] { f.A, f.B, f.C };

    internal Vector3d FaceNormal(MeshFace f)
    {
      Point3d a = Vertices[f.A], b = Vertices[f.B], c = Vertices[f.C], d = Vertices[f.D];
      var n = Vector3d.CrossProduct(c - a, f.IsQuad ? d - b : c - b);
      n.Unitize();
      return n;
    }

    /// <summary>
    /// Sets a texture coordinate at each vertex from the mapping as placed on the object by the transform (the vertex
    /// and its normal are taken into the mapping's space through its inverse). Lazy: coordinates this mesh already
    /// holds from the same mapping and transform stay. False, the coordinates left, when the mapping can't be
    /// evaluated here (a custom mesh mapping needs the kernel) or the transform has no inverse.
    /// </summary>
    public bool SetTextureCoordinates(Render.TextureMapping tm, Transform xf, bool lazy)
    {
      if (tm == null || !xf.TryGetInverse(out var inverse))
        return false;
      if (lazy && TextureCoordinates.Count == Vertices.Count && m_textureCoordinatesFrom.Equals((tm, xf)))
        return true;
      var normals = new Vector3d[Vertices.Count];
      if (Normals.Count == Vertices.Count)
        for (int i = 0; i < normals.Length; i++)
          normals[i] = new Vector3d(Normals[i].X, Normals[i].Y, Normals[i].Z);
      else
        foreach (var f in Faces)
          foreach (var v in Corners(f))
            normals[v] += FaceNormal(f);
      var coordinates = new List<Point2d>();
      for (int i = 0; i < Vertices.Count; i++)
      {
        var normal = inverse * normals[i];
        normal.Unitize();
        if (!tm.Evaluate(inverse * new Point3d(Vertices[i]), normal, out var uv))
          return false;
        coordinates.Add(uv);
      }
      TextureCoordinates.Clear();
      TextureCoordinates.AddRange(coordinates);
      m_textureCoordinatesFrom = (tm, xf);
      return true;
    }

    /// <summary>One mesh for each set of faces joined through welded edges (both faces on the same two vertices).</summary>
    public Mesh[] ExplodeAtUnweldedEdges()
    {
      var group = Enumerable.Range(0, Faces.Count).ToArray();
      int Root(int i) => group[i] == i ? i : group[i] = Root(group[i]);
      var byEdge = new Dictionary<(int, int), int>();
      for (int f = 0; f < Faces.Count; f++)
        foreach (var (a, b) in Sides(Faces[f]))
        {
          var key = (Math.Min(a, b), Math.Max(a, b));
          if (byEdge.TryGetValue(key, out var g))
            group[Root(f)] = Root(g);
          else
            byEdge[key] = f;
        }
      return Enumerable.Range(0, Faces.Count).GroupBy(Root).Select(faces =>
      {
        var piece = DuplicateMesh();
        piece.Faces.DeleteFaces(Enumerable.Range(0, Faces.Count).Except(faces));
        return piece;
      }).ToArray();
    }

    /// <summary>This host's meshes keep no surface parameters or curvatures: there is nothing to clear.</summary>
    public void ClearSurfaceData() { }

    /// <summary>Welding vertices across edges is kernel work: this host leaves the mesh as it is.</summary>
    public void Weld(double angleToleranceRadians) { }

    /// <summary>
    /// Gives each vertex one copy per fan of faces around it whose neighbours (across an edge at the
    /// vertex) meet at no more than the angle; sharper edges thus get separate vertices on each side.
    /// </summary>
    public void Unweld(double angleToleranceRadians, bool modifyNormals)
    {
      var corners = Faces.Select(Corners).ToList();
      var normals = Faces.Select(FaceNormal).ToList();
      var around = Enumerable.Range(0, Vertices.Count).Select(_ => new List<int>()).ToArray();
      for (int f = 0; f < corners.Count; f++)
        foreach (var v in corners[f].Distinct())
          around[v].Add(f);
      // The corners before and after vertex v in face f.
      IEnumerable<int> Beside(int f, int v)
      {
        var c = corners[f];
        var i = Array.IndexOf(c, v);
        return new[] { c[(i + c.Length - 1) % c.Length], c[(i + 1) % c.Length] };
      }
      var colors = VertexColors.Count == Vertices.Count;
      var coordinates = TextureCoordinates.Count == Vertices.Count;
      for (int v = 0; v < around.Length; v++)
      {
        var faces = around[v];
        var group = faces.Select((_, i) => i).ToArray();
        int Root(int i) => group[i] == i ? i : group[i] = Root(group[i]);
        for (int i = 0; i < faces.Count; i++)
          for (int j = i + 1; j < faces.Count; j++)
            if (Beside(faces[i], v).Intersect(Beside(faces[j], v)).Any()
              && Math.Acos(Math.Max(-1, Math.Min(1, normals[faces[i]] * normals[faces[j]]))) <= angleToleranceRadians)
              group[Root(i)] = Root(j);
        var copies = new Dictionary<int, int>();
        for (int i = 0; i < faces.Count; i++)
        {
          var root = Root(i);
          if (root == Root(0))
            continue;
          if (!copies.TryGetValue(root, out var copy))
          {
            copies[root] = copy = Vertices.Count;
            Vertices.Add(Vertices[v]);
            if (colors)
              VertexColors.Add(VertexColors[v]);
            if (coordinates)
              TextureCoordinates.Add(TextureCoordinates[v]);
          }
          var c = corners[faces[i]];
          for (int k = 0; k < c.Length; k++)
            if (c[k] == v)
              c[k] = copy;
        }
      }
      for (int f = 0; f < corners.Count; f++)
      {
        var c = corners[f];
        Faces[f] = c.Length == 4 ? new MeshFace(c[0], c[1], c[2], c[3]) : new MeshFace(c[0], c[1], c[2]);
      }
      if (modifyNormals || Normals.Count > 0)
        Normals.ComputeNormals();
    }

    /// <summary>
    /// The faces the lines close. The line ends are merged within the tolerance into vertices; a face is
    /// a cycle of 3 to <paramref name="maxFaceValence"/> lines that lies in a plane within the tolerance,
    /// has no line across it and no other vertex inside it. Neighbouring faces are turned to agree;
    /// faces of more than four sides are fanned into triangles. Null when no face is found.
    /// </summary>
    public static Mesh CreateFromLines(Curve[] lines, int maxFaceValence, double tolerance)
    {
      var points = new List<Point3d>();
      int VertexAt(Point3d p)
      {
        var i = points.FindIndex(q => q.DistanceTo(p) <= tolerance);
        if (i < 0)
          points.Add(p);
        return i < 0 ? points.Count - 1 : i;
      }
      var edges = new HashSet<(int, int)>();
      foreach (var line in lines.Where(l => l != null))
      {
        int a = VertexAt(line.PointAtStart), b = VertexAt(line.PointAtEnd);
        if (a != b)
          edges.Add((Math.Min(a, b), Math.Max(a, b)));
      }
      var adjacent = points.Select(_ => new HashSet<int>()).ToArray();
      foreach (var (a, b) in edges)
      {
        adjacent[a].Add(b);
        adjacent[b].Add(a);
      }
      bool IsFace(List<int> cycle)
      {
        var normal = Vector3d.Zero;
        var center = Point3d.Origin;
        for (int i = 0; i < cycle.Count; i++)
        {
          Point3d p = points[cycle[i]], q = points[cycle[(i + 1) % cycle.Count]];
          normal += new Vector3d((p.Y - q.Y) * (p.Z + q.Z), (p.Z - q.Z) * (p.X + q.X), (p.X - q.X) * (p.Y + q.Y));
          center += p / cycle.Count;
        }
        if (!normal.Unitize() || cycle.Any(i => Math.Abs((points[i] - center) * normal) > tolerance))
          return false;
        var x = points[cycle[0]] - center;
        x.Unitize();
        var y = Vector3d.CrossProduct(normal, x);
        bool Inside(Point3d p)
        {
          var inside = false;
          for (int i = 0, j = cycle.Count - 1; i < cycle.Count; j = i++)
          {
            Vector3d a = points[cycle[i]] - p, b = points[cycle[j]] - p;
            if ((a * y > 0) != (b * y > 0) && 0 < (a * x) + (b * x - a * x) * (a * y) / (a * y - b * y))
              inside = !inside;
          }
          return inside;
        }
        return !Enumerable.Range(0, points.Count).Any(i => !cycle.Contains(i) && Math.Abs((points[i] - center) * normal) <= tolerance && Inside(points[i]));
      }
      // Chordless cycles, each found once: from its lowest vertex, towards the lower of its neighbours.
      var cycles = new List<int[]>();
      var path = new List<int>();
      void Walk(int start)
      {
        foreach (var next in adjacent[path[path.Count - 1]])
        {
          if (next <= start || path.Contains(next) || path.Skip(1).Take(path.Count - 2).Any(v => adjacent[v].Contains(next)))
            continue;
          path.Add(next);
          if (path.Count >= 3 && adjacent[next].Contains(start))
          {
            if (path[1] < next && IsFace(path))
              cycles.Add(path.ToArray());
          }
          else if (path.Count < maxFaceValence)
            Walk(start);
          path.RemoveAt(path.Count - 1);
        }
      }
      for (int s = 0; s < points.Count; s++)
      {
        path.Add(s);
        Walk(s);
        path.Clear();
      }
      if (cycles.Count == 0)
        return null;
      // A face whose neighbour runs along a shared line the same way is reversed.
      var turned = new bool[cycles.Count];
      var seen = new bool[cycles.Count];
      IEnumerable<(int, int)> Sides(int f) => cycles[f].Select((v, i) => (v, cycles[f][(i + 1) % cycles[f].Length]));
      for (int first = 0; first < cycles.Count; first++)
      {
        if (seen[first])
          continue;
        seen[first] = true;
        var queue = new Queue<int>(new[] { first });
        while (queue.Count > 0)
        {
          var f = queue.Dequeue();
          if (turned[f])
            Array.Reverse(cycles[f]);
          var sides = new HashSet<(int, int)>(Sides(f));
          for (int g = 0; g < cycles.Count; g++)
          {
            if (seen[g])
              continue;
            var along = Sides(g).Count(sides.Contains);
            var against = Sides(g).Count(e => sides.Contains((e.Item2, e.Item1)));
            if (along + against == 0)
              continue;
            seen[g] = true;
            turned[g] = along > 0;
            queue.Enqueue(g);
          }
        }
      }
      var mesh = new Mesh();
      var index = new Dictionary<int, int>();
      int MeshVertex(int v)
      {
        if (!index.TryGetValue(v, out var i))
          index[v] = i = mesh.Vertices.Add(points[v]);
        return i;
      }
      foreach (var cycle in cycles)
      {
        var c = cycle.Select(MeshVertex).ToArray();
        if (c.Length == 4)
          mesh.Faces.AddFace(c[0], c[1], c[2], c[3]);
        else
          for (int i = 1; i + 1 < c.Length; i++)
            mesh.Faces.AddFace(c[0], c[i], c[i + 1]);
      }
      mesh.Normals.ComputeNormals();
      return mesh;
    }

    // The host kernel's work: intersections, splits, clean-up, pulling and extrusion answer as the kernel
    // does when it finds nothing or fails.

    public bool GetSelfIntersections(double tolerance, out Polyline[] perforations, bool overlapsPolylines, out Polyline[] overlapsPolylinesResult,
      bool overlapsMesh, out Mesh overlapsMeshResult, FileIO.TextLog textLog, CancellationToken cancel, IProgress<double> progress)
    {
      perforations = null;
      overlapsPolylinesResult = null;
      overlapsMeshResult = null;
      return false;
    }

    public Mesh[] Split(IEnumerable<Mesh> meshes, double tolerance, bool splitAtCoplanar, bool createNgons, FileIO.TextLog textLog,
      CancellationToken cancel, IProgress<double> progress) => null;

    public PolylineCurve PullCurve(Curve curve, double tolerance) => null;

    public Mesh[] SplitWithProjectedPolylines(IEnumerable<PolylineCurve> curves, double tolerance, FileIO.TextLog textLog,
      CancellationToken cancel, IProgress<double> progress) => null;

    public static bool RequireIterativeCleanup(IEnumerable<Mesh> meshes, double tolerance) => false;

    public static Mesh[] CreateFromIterativeCleanup(IEnumerable<Mesh> meshes, double tolerance) => null;

    public static Mesh CreateFromCurveExtrusion(Curve curve, Vector3d direction, MeshingParameters parameters, BoundingBox boundingBox) => null;

    /// <summary>The edges (vertex pairs, lower index first) with the number of faces that use each.</summary>
    internal Dictionary<(int, int), int> EdgeUse()
    {
      var use = new Dictionary<(int, int), int>();
      foreach (var f in Faces)
      {
        var corners = f.IsQuad ? new[] { f.A, f.B, f.C, f.D } : new[] { f.A, f.B, f.C };
        for (int i = 0; i < corners.Length; i++)
        {
          int a = corners[i], b = corners[(i + 1) % corners.Length];
          var key = a < b ? (a, b) : (b, a);
          use.TryGetValue(key, out var n);
          use[key] = n + 1;
        }
      }
      return use;
    }

    /// <summary>For each vertex, whether it lies on a naked edge (an edge of one face only).</summary>
    public bool[] GetNakedEdgePointStatus()
    {
      var naked = new bool[Vertices.Count];
      foreach (var edge in EdgeUse())
        if (edge.Value == 1)
          naked[edge.Key.Item1] = naked[edge.Key.Item2] = true;
      return naked;
    }
  
    /// <summary>The mesh point nearest a test point is not computed here: null, as the kernel answers when it finds none.</summary>
    public MeshPoint ClosestMeshPoint(Point3d testPoint, double maximumDistance) => null;

    public Vector3d NormalAt(MeshPoint meshPoint) => Vector3d.Unset;

    /// <summary>
    /// The point of the mesh nearest the test point (a quad as its two triangles A,B,C and A,C,D) and the face's normal
    /// there; answers that face's index, or -1 when there is none within the maximum distance (0: any distance).
    /// </summary>
    public int ClosestPoint(Point3d testPoint, out Point3d pointOnMesh, out Vector3d normalAtPoint, double maximumDistance)
    {
      pointOnMesh = Point3d.Unset;
      normalAtPoint = Vector3d.Unset;
      var found = -1;
      var best = maximumDistance > 0 ? maximumDistance : double.MaxValue;
      for (int i = 0; i < Faces.Count; i++)
      {
        var f = Faces[i];
        var triangles = f.IsQuad ? new[] { (f.A, f.B, f.C), (f.A, f.C, f.D) } : new[] { (f.A, f.B, f.C) };
        foreach (var (a, b, c) in triangles)
        {
          var p = ClosestPointOnTriangle(testPoint, Vertices[a], Vertices[b], Vertices[c]);
          var d = p.DistanceTo(testPoint);
          if (d > best || (found >= 0 && d == best))
            continue;
          best = d;
          found = i;
          pointOnMesh = p;
          normalAtPoint = FaceNormal(f);
        }
      }
      return found;
    }

    /// <summary>The point of triangle a,b,c nearest p: inside it, on a side or at a corner.</summary>
    static Point3d ClosestPointOnTriangle(Point3d p, Point3d a, Point3d b, Point3d c)
    {
      Vector3d ab = b - a, ac = c - a, ap = p - a;
      double d1 = ab * ap, d2 = ac * ap;
      if (d1 <= 0 && d2 <= 0)
        return a;
      var bp = p - b;
      double d3 = ab * bp, d4 = ac * bp;
      if (d3 >= 0 && d4 <= d3)
        return b;
      var vc = d1 * d4 - d3 * d2;
      if (vc <= 0 && d1 >= 0 && d3 <= 0)
        return a + ab * (d1 / (d1 - d3));
      var cp = p - c;
      double d5 = ab * cp, d6 = ac * cp;
      if (d6 >= 0 && d5 <= d6)
        return c;
      var vb = d5 * d2 - d1 * d6;
      if (vb <= 0 && d2 >= 0 && d6 <= 0)
        return a + ac * (d2 / (d2 - d6));
      var va = d3 * d6 - d5 * d4;
      if (va <= 0 && d4 - d3 >= 0 && d5 - d6 >= 0)
        return b + (c - b) * ((d4 - d3) / ((d4 - d3) + (d5 - d6)));
      var sum = va + vb + vc;
      return a + ab * (vb / sum) + ac * (vc / sum);
    }

    /// <summary>Meshing cones, tori and spheres is left to the kernel here: null, as the host answers when it fails.</summary>
    public static Mesh CreateFromCone(Cone cone, int vertical, int around, bool solid, bool quadCaps) => null;

    public static Mesh CreateFromTorus(Torus torus, int vertical, int around) => null;

    public static Mesh CreateFromSphere(Sphere sphere, int xCount, int yCount) => null;

    public static Mesh CreateIcoSphere(Sphere sphere, int subdivisions) => null;

    public static Mesh CreateQuadSphere(Sphere sphere, int subdivisions) => null;
  }
}
