using System.Linq;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Xunit;

namespace Tests.LinearXForms
{
  /// <summary>Part 028's twisted-box surface-morph and point-deform nodes: a box target is cast to a twisted box and points are mapped into it trilinearly; surface nodes stop where no surface comes in.</summary>
  public class TwistedBoxTests
  {
    [Fact]
    public void BoxMorphMapsAPointIntoTheTargetBoxAndRefusesAFlatReference()
    {
      // (1,1,1) is the middle of the 2×2×2 reference: it lands in the middle of the 4×2×6 target.
      Assert.Contains("Geometry (G) {0}: 1 item(s)\n  2,1,3\n", HostSession.Run("Solve \"Box Morph\" G=1,1,1 R=box(0,0,0;2,2,2) T=box(0,0,0;4,2,6)"));
      Assert.Contains("Error: Cannot morph from a degenerate box", HostSession.Run("Solve \"Box Morph\" G=1,1,1 R=box(0,0,0;2,2,0) T=box(0,0,0;4,2,6)"));
    }

    [Fact]
    public void TwistedBoxWiredIntoAMeshGivesSixFlatSidesFacingOut()
    {
      HostSession.Run();
      var twisted = Instances.ComponentServer.FindObjectsByName("Twisted Box").Select(p => p.CreateInstance()).OfType<IGH_Component>().First().Params.Output[0];
      twisted.AddVolatileData(new GH_Path(0), -1, new GH_Box(new Box(new BoundingBox(0, 0, 0, 1, 1, 1))));
      var mesh = new Param_Mesh();
      mesh.Sources.Add(twisted);
      mesh.CollectData();
      var m = mesh.VolatileData.get_Branch(0).Cast<GH_Mesh>().Single().Value;
      Assert.Equal(6, m.Faces.Count);
      foreach (var f in m.Faces)
      {
        // A side's diagonals cross: their cross product is twice its outward normal (a crossed quad's are parallel).
        Point3d a = m.Vertices[f.A], b = m.Vertices[f.B], c = m.Vertices[f.C], d = m.Vertices[f.D];
        Assert.Equal(1.0, Vector3d.CrossProduct(c - a, d - b) * (0.5 * (a + c) - new Point3d(0.5, 0.5, 0.5)));
      }
    }

    [Fact]
    public void SurfaceBoxesAndMorphsGetNoSurfaceFromAPoint()
    {
      // No typed value makes a surface here (surfaces are kernel work): the nodes stop at their inputs.
      var blend = HostSession.Run("Solve \"Blend Box\" Sa=0,0,0 Da=interval(0,1) Sb=0,0,1 Db=interval(0,1)");
      Assert.Contains("Twisted Box (B): no data\nError: Data conversion failed from Point3d to Surface (Surface A)", blend);
      Assert.Contains("Geometry (G): no data\nError: Data conversion failed from Point3d to Surface (Surface)", HostSession.Run("Solve Splop G=1,1,1 S=0,0,0"));
    }

    [Fact]
    public void PointDeformMovesTheMatchingMeshVertexAndRefusesUnpairedPoints()
    {
      Assert.Contains("Geometry (G) {0}: 1 item(s)\n  Mesh (4 vertices, 1 faces) v 0,0,0; 1,0,0; 1,1,2; 0,1,0 f 0,1,2,3\n",
        HostSession.Run("Solve \"Point Deform\" \"G=mesh(0,0,0;1,0,0;1,1,0;0,1,0;f 0,1,2,3)\" P=1,1,0 M=0,0,2"));
      Assert.Contains("Error: You must supply equal numbers of points and motion vectors", HostSession.Run("Solve \"Point Deform\" G=1,0,0 \"P=1,0,0;2,0,0\" M=0,0,2"));
    }
  }
}
