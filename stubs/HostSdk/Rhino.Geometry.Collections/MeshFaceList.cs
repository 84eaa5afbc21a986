// Stand-in for the host SDK's mesh face list: the faces, their counts, shapes and neighbours (through the
// mesh's topology), and the plain edits of the list (deleting, culling, splitting quads, pairing triangles).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry.Collections
{
  public class MeshFaceList : List<MeshFace>
  {
    internal Mesh Owner;

    public int AddFace(int a, int b, int c) => AddFace(new MeshFace(a, b, c));

    public int AddFace(int a, int b, int c, int d) => AddFace(new MeshFace(a, b, c, d));

    public int AddFace(MeshFace face)
    {
      Add(face);
      return Count - 1;
    }

    /// <summary>Sets the triangle at index; an index one past the end appends.</summary>
    public bool SetFace(int index, int a, int b, int c)
    {
      if (index == Count)
        Add(new MeshFace(a, b, c));
      else
        this[index] = new MeshFace(a, b, c);
      return true;
    }

    public MeshFace GetFace(int index) => this[index];

    public int QuadCount => this.Count(f => f.IsQuad);

    public int TriangleCount => this.Count(f => f.IsTriangle);

    /// <summary>The topology vertices of the face's corners A, B, C, D (a triangle repeats C).</summary>
    public int[] GetTopologicalVertices(int faceIndex) => GetTopologicalVertices(faceIndex, Owner.TopologyVertices);

    internal int[] GetTopologicalVertices(int faceIndex, MeshTopologyVertexList topology)
    {
      var f = this[faceIndex];
      return new[] { f.A, f.B, f.C, f.D }.Select(topology.TopologyVertexIndex).ToArray();
    }

    /// <summary>The face's longest side over its shortest; 0 for a face with a side of no length.</summary>
    public double GetFaceAspectRatio(int index)
    {
      var sides = Sides(this[index]).Select(s => s.Length).ToList();
      return sides.Min() > 0 ? sides.Max() / sides.Min() : 0;
    }

    IEnumerable<Line> Sides(MeshFace f)
    {
      var c = Corners(f);
      return c.Select((v, i) => new Line(Owner.Vertices[v], Owner.Vertices[c[(i + 1) % c.Length]]));
    }

    static int[] Corners(MeshFace f) => f.IsQuad ? new[] { f.A, f.B, f.C, f.D } : new[] { f.A, f.B, f.C };

    /// <summary>
    /// Removes the faces, then the vertices no face uses any more (with their normals and colours);
    /// the number of faces removed.
    /// </summary>
    public int DeleteFaces(IEnumerable<int> faceIndexes)
    {
      var doomed = new HashSet<int>(faceIndexes.Where(i => i >= 0 && i < Count));
      var faceNormals = Owner.FaceNormals.Count == Count;
      for (int i = Count - 1; i >= 0; i--)
        if (doomed.Contains(i))
        {
          RemoveAt(i);
          if (faceNormals)
            Owner.FaceNormals.RemoveAt(i);
        }
      Owner.Compact();
      return doomed.Count;
    }

    /// <summary>Takes out each face on the same vertices as an earlier one; a mesh of those taken out (null for none).</summary>
    public Mesh ExtractDuplicateFaces()
    {
      var seen = new HashSet<string>();
      var doomed = Enumerable.Range(0, Count).Where(i => !seen.Add(string.Join(",", Corners(this[i]).Select(v => (Point3d)Owner.Vertices[v]).Select(p => p.ToString()).OrderBy(p => p)))).ToList();
      return Owner.Extract(doomed);
    }

    /// <summary>Removes the faces with fewer than three different corners (a quad with three becomes a triangle); the number removed.</summary>
    public int CullDegenerateFaces()
    {
      var removed = 0;
      for (int i = Count - 1; i >= 0; i--)
      {
        var all = Corners(this[i]);
        var c = all.Where((v, k) => v != all[(k + all.Length - 1) % all.Length]).ToArray();
        if (c.Length < 3 || c.Distinct().Count() < c.Length)
        {
          RemoveAt(i);
          removed++;
        }
        else if (c.Length == 3 && this[i].IsQuad)
          this[i] = new MeshFace(c[0], c[1], c[2]);
      }
      if (removed > 0)
        Owner.FaceNormals.Clear();
      return removed;
    }

    /// <summary>Splits every quad along its shorter diagonal.</summary>
    public bool ConvertQuadsToTriangles()
    {
      for (int i = Count - 1; i >= 0; i--)
        if (this[i].IsQuad)
          Split(i, Diagonals(this[i]).OrderBy(d => d.Length).First());
      Owner.FaceNormals.Clear();
      return true;
    }

    /// <summary>The quad's two splits: along A-C and along B-D, each with its two triangles.</summary>
    (double Length, MeshFace First, MeshFace Second)[] Diagonals(MeshFace f)
    {
      var v = Owner.Vertices;
      return new[]
      {
        (new Point3d(v[f.A]).DistanceTo(v[f.C]), new MeshFace(f.A, f.B, f.C), new MeshFace(f.A, f.C, f.D)),
        (new Point3d(v[f.B]).DistanceTo(v[f.D]), new MeshFace(f.A, f.B, f.D), new MeshFace(f.B, f.C, f.D)),
      };
    }

    /// <summary>The first triangle takes the quad's place; the second goes to the end of the list.</summary>
    void Split(int index, (double Length, MeshFace First, MeshFace Second) diagonal)
    {
      this[index] = diagonal.First;
      Add(diagonal.Second);
    }

    /// <summary>
    /// Splits each quad whose corners leave the plane across its diagonals by more than the distance, or whose
    /// opposite corners' normals part by more than the angle (a limit left unset is not tested). The split
    /// method picks the diagonal: 1 the shortest, 2 the longest, 3 the smaller and 4 the larger area of the
    /// two triangles, 5 the smaller and 6 the larger angle between their normals. The number of quads split.
    /// </summary>
    public int ConvertNonPlanarQuadsToTriangles(double planarTolerance, double angleToleranceRadians, int splittingMethod)
    {
      var split = 0;
      var v = Owner.Vertices;
      for (int i = 0, count = Count; i < count; i++)
      {
        var f = this[i];
        if (!f.IsQuad)
          continue;
        var p = Corners(f).Select(k => new Point3d(v[k])).ToArray();
        var plane = new Plane(p[0], Vector3d.CrossProduct(p[2] - p[0], p[3] - p[1]));
        var distances = p.Select(q => plane.DistanceTo(q)).ToList();
        var deviation = Math.Max(0, distances.Max()) - Math.Min(0, distances.Min());
        Vector3d CornerNormal(int k)
        {
          var n = Vector3d.CrossProduct(p[(k + 3) % 4] - p[k], p[(k + 1) % 4] - p[k]);
          n.Unitize();
          return n;
        }
        var angle = Math.Max(Vector3d.VectorAngle(CornerNormal(0), CornerNormal(2)), Vector3d.VectorAngle(CornerNormal(1), CornerNormal(3)));
        if (!(planarTolerance != RhinoMath.UnsetValue && deviation > planarTolerance) && !(angleToleranceRadians != RhinoMath.UnsetValue && angle > angleToleranceRadians))
          continue;
        var diagonals = Diagonals(f);
        double Area(MeshFace t) => Vector3d.CrossProduct(v[t.B] - (Point3d)v[t.A], v[t.C] - (Point3d)v[t.A]).Length / 2;
        double Fold((double, MeshFace First, MeshFace Second) d) => Vector3d.VectorAngle(Owner.FaceNormal(d.First), Owner.FaceNormal(d.Second));
        Func<(double Length, MeshFace First, MeshFace Second), double> measure;
        switch (splittingMethod)
        {
          case 2: measure = d => -d.Length; break;
          case 3: measure = d => Area(d.First) + Area(d.Second); break;
          case 4: measure = d => -(Area(d.First) + Area(d.Second)); break;
          case 5: measure = d => Fold(d); break;
          case 6: measure = d => -Fold(d); break;
          default: measure = d => d.Length; break;
        }
        Split(i, diagonals.OrderBy(measure).First());
        split++;
      }
      if (split > 0)
        Owner.FaceNormals.Clear();
      return split;
    }

    /// <summary>
    /// Joins pairs of triangles that share a side (the same two vertices) into quads, where their normals part by
    /// no more than the angle and the quad's longer diagonal is at most the ratio times its shorter one; each
    /// triangle goes with the neighbour whose normal is nearest its own. The quad takes the first triangle's place.
    /// </summary>
    public bool ConvertTrianglesToQuads(double angleToleranceRadians, double minimumDiagonalLengthRatio)
    {
      var v = Owner.Vertices;
      var paired = new bool[Count];
      var bySide = new Dictionary<(int, int), List<int>>();
      for (int i = 0; i < Count; i++)
        if (this[i].IsTriangle)
          foreach (var side in TriangleSides(this[i]))
          {
            var key = side.Item1 < side.Item2 ? side : (side.Item2, side.Item1);
            if (!bySide.TryGetValue(key, out var list))
              bySide[key] = list = new List<int>();
            list.Add(i);
          }
      for (int i = 0; i < Count; i++)
      {
        if (paired[i] || !this[i].IsTriangle)
          continue;
        MeshFace best = default;
        int partner = -1;
        var bestAngle = double.MaxValue;
        foreach (var (a, b) in TriangleSides(this[i]))
        {
          if (!bySide.TryGetValue(a < b ? (a, b) : (b, a), out var list) || list.Count != 2)
            continue;
          var j = list[0] == i ? list[1] : list[0];
          var other = Corners(this[j]);
          var k = Array.IndexOf(other, a);
          // The neighbour must run along the side the other way round, or the two disagree about which side is up.
          if (paired[j] || other[(k + 2) % 3] != b)
            continue;
          var opposite = other[(k + 1) % 3];
          // Side a-b of this triangle becomes a-opposite-b.
          var mine = Corners(this[i]);
          var quad = new MeshFace(a, opposite, b, mine[(Array.IndexOf(mine, a) + 2) % 3]);
          var angle = Vector3d.VectorAngle(Owner.FaceNormal(this[i]), Owner.FaceNormal(this[j]));
          double d0 = new Point3d(v[quad.A]).DistanceTo(v[quad.C]), d1 = new Point3d(v[quad.B]).DistanceTo(v[quad.D]);
          if (angle <= angleToleranceRadians && Math.Max(d0, d1) <= minimumDiagonalLengthRatio * Math.Min(d0, d1) && angle < bestAngle)
          {
            bestAngle = angle;
            best = quad;
            partner = j;
          }
        }
        if (partner < 0)
          continue;
        this[i] = best;
        paired[i] = paired[partner] = true;
        this[partner] = new MeshFace(-1, -1, -1);
      }
      RemoveAll(f => f.A < 0);
      Owner.FaceNormals.Clear();
      return true;
    }

    static IEnumerable<(int, int)> TriangleSides(MeshFace f) => new[] { (f.A, f.B), (f.B, f.C), (f.C, f.A) };

    /// <summary>The faces reached from the face through the sides they share (the face itself first).</summary>
    public int[] GetConnectedFaces(int faceIndex) => Reach(faceIndex, (from, to) => true);

    /// <summary>
    /// The faces reached from the face across sides where the two faces' normals part by less than the angle,
    /// or by more than it when greaterThanAngle is set.
    /// </summary>
    public int[] GetConnectedFaces(int faceIndex, double angleRadians, bool greaterThanAngle) =>
      Reach(faceIndex, (from, to) =>
      {
        var angle = Vector3d.VectorAngle(Owner.FaceNormal(this[from]), Owner.FaceNormal(this[to]));
        return greaterThanAngle ? angle > angleRadians : angle < angleRadians;
      });

    /// <summary>
    /// The faces reached from the face across welded sides (the two faces use the same vertices there); with
    /// treatNonmanifoldLikeUnwelded, sides of more than two faces stop the search too.
    /// </summary>
    public int[] GetConnectedFacesToEdges(int startFaceIndex, bool treatNonmanifoldLikeUnwelded)
    {
      var edges = Owner.TopologyEdges;
      return Reach(startFaceIndex, (from, to) => edges.GetEdgesForFace(from).Any(e =>
      {
        var faces = edges.GetConnectedFaces(e);
        return faces.Contains(to) && !(treatNonmanifoldLikeUnwelded && faces.Length > 2)
          && Corners(this[from]).Intersect(Corners(this[to])).Count() >= 2;
      }));
    }

    int[] Reach(int start, Func<int, int, bool> crosses)
    {
      var edges = Owner.TopologyEdges;
      var reached = new List<int> { start };
      var seen = new HashSet<int> { start };
      for (int i = 0; i < reached.Count; i++)
        foreach (var next in edges.FacesAcross(reached[i]))
          if (!seen.Contains(next) && crosses(reached[i], next))
          {
            seen.Add(next);
            reached.Add(next);
          }
      return reached.ToArray();
    }
  }
}
