using Xunit;

namespace Tests.LinearXForms
{
  /// <summary>Part 028's transform components, each group solved from the host's Solve line on values made here, with one mistake each checks for.</summary>
  public class LinearXFormsTests
  {
    [Fact]
    public void EuclideanMovesAndRotatesAPoint()
    {
      Assert.Contains("Geometry (G) {0}: 1 item(s)\n  1,2,8\nTransform (X) {0}: 1 item(s)\n  Translation Transform (1,0,0,0;0,1,0,0;0,0,1,5;0,0,0,1)\n",
        HostSession.Run("Solve Move G=1,2,3 T=0,0,5"));
      // 90° about world Z (angles in radians): x goes to y.
      Assert.Contains("Rotation Transform (0,-1,0,0;1,0,0,0;0,0,1,0;0,0,0,1)", HostSession.Run("Solve Rotate G=1,0,0 A=1.5707963267948966"));
      Assert.Contains("Error: Data conversion failed from String to Vector (Motion)", HostSession.Run("Solve Move G=1,2,3 T=abc"));
    }

    [Fact]
    public void AffineScalesAndProjectsAPoint()
    {
      // About a centre off the origin: (6,0,0) is 1 from (5,0,0), twice that after.
      Assert.Contains("Geometry (G) {0}: 1 item(s)\n  7,0,0\n", HostSession.Run("Solve Scale G=6,0,0 C=5,0,0 F=2"));
      Assert.Contains("Geometry (G) {0}: 1 item(s)\n  1,2,0\n", HostSession.Run("Solve Project G=1,2,3"));
      Assert.Contains("Geometry (G) {0}: 1 item(s)\n  LineCurve 0,0,0 to 5,0,0\n", HostSession.Run("Solve Project G=line(0,0,3;5,0,7)"));
      Assert.Contains("Error: Cannot scale with factor zero", HostSession.Run("Solve Scale G=1,1,1 F=0"));
    }

    [Fact]
    public void UtilCompoundsInvertsAndAppliesTransforms()
    {
      const string move = "transform(1,0,0,5;0,1,0,0;0,0,1,0;0,0,0,1)", scale = "transform(2,0,0,0;0,2,0,0;0,0,2,0;0,0,0,1)";
      // The first transform applies first: moved by 5, then doubled.
      Assert.Contains("Compound Transform (2) (2,0,0,10;0,2,0,0;0,0,2,0;0,0,0,1)", HostSession.Run($"Solve Compound T={move};{scale}"));
      Assert.Contains("(0.5,0,0,0;0,0.5,0,0;0,0,0.5,0;0,0,0,1)", HostSession.Run($"Solve Inverse T={scale}"));
      Assert.Contains("Geometry (G) {0}: 1 item(s)\n  6,2,3\n", HostSession.Run($"Solve Transform G=1,2,3 T={move}"));
    }

    [Fact]
    public void ArraysCopyAPointLinearlyRectangularlyAndPolarly()
    {
      Assert.Contains("Geometry (G) {0}: 3 item(s)\n  0,0,0\n  5,0,0\n  10,0,0\n", HostSession.Run("Solve ArrLinear G=0,0,0 D=5,0,0 N=3"));
      Assert.Contains("Geometry (G) {0}: 4 item(s)\n  0,0,0\n  10,0,0\n  0,5,0\n  10,5,0\n", HostSession.Run("Solve ArrRec G=0,0,0 X=2 Y=2"));
      var polar = HostSession.Run("Solve ArrPolar G=10,0,0 N=4");
      Assert.Contains("Geometry (G) {0}: 4 item(s)\n  10,0,0\n", polar);
      Assert.Contains("Rotation Transform (-1,0,0,0;0,-1,0,0;0,0,1,0;0,0,0,1)", polar);
      // A negative count is not checked by the component: the list capacity throws.
      Assert.Contains("Error: Solution exception:Non-negative number required.", HostSession.Run("Solve ArrLinear G=0,0,0 N=-1"));
    }

    [Fact]
    public void TriangleMappingScalesOneTriangleOntoAnother()
    {
      Assert.Contains("Geometry (G) {0}: 1 item(s)\n  2,2,0\n",
        HostSession.Run("Solve \"Triangle Mapping\" G=1,1,0 \"S=polyline(0,0,0;1,0,0;0,1,0;0,0,0)\" \"T=polyline(0,0,0;2,0,0;0,2,0;0,0,0)\""));
      Assert.Contains("Error: Source curve must be a triangular polyline",
        HostSession.Run("Solve \"Triangle Mapping\" G=1,1,0 \"S=polyline(0,0,0;1,0,0;1,1,0;0,1,0;0,0,0)\" \"T=polyline(0,0,0;2,0,0;0,2,0;0,0,0)\""));
    }

    [Fact]
    public void TrigSolvesATriangleAndCircumcentreMeetsTheBisectors()
    {
      // 30° and 90° with C = 2: the third angle is 60°, the sides 2/√3 and 4/√3.
      var trig = HostSession.Run("Solve Trig α=0.5235987755982988 β=1.5707963267948966 C=2");
      Assert.Contains("Gamma (γ) {0}: 1 item(s)\n  1.0471975511966\nA length (A) {0}: 1 item(s)\n  1.15470053837925\nB length (B) {0}: 1 item(s)\n  2.3094010767585\n", trig);
      Assert.Contains("Circumcentre (C) {0}: 1 item(s)\n  2,1,0\n", HostSession.Run("Solve Circumcentre A=0,0,0 B=4,0,0 C=1,3,0"));
      // In a right triangle a bisector runs parallel to a leg: it meets only the hypotenuse, at its middle.
      Assert.Contains("Circumcentre (C) {0}: 1 item(s)\n  1,1,0\n", HostSession.Run("Solve Circumcentre A=0,0,0 B=2,0,0 C=0,2,0"));
      // Three points on one line make no triangle: nothing comes out.
      Assert.Contains("Circumcentre (C): no data", HostSession.Run("Solve Circumcentre A=0,0,0 B=1,0,0 C=2,0,0"));
    }

    [Fact]
    public void QuadRemeshSettingsAreMadeAndTheRemeshAnswersAsTheKernelWhenItFails()
    {
      Assert.Contains("Settings (S) {0}: 1 item(s)\n  Target:500, Size:0%, Adaptive:No\n", HostSession.Run("Solve QRSettings Tc=500"));
      Assert.Contains("Warning: Target count must be positive.", HostSession.Run("Solve QRSettings Tc=-5"));
      // A whole number is taken as settings with that target count; the remesher (kernel work) gives no mesh.
      Assert.Contains("Quad result (Q) {0}: 1 item(s)\n  <null>\n", HostSession.Run("Solve \"Quad Remesh\" \"M=mesh(0,0,0;1,0,0;1,1,0;f 0,1,2)\" S=200"));
      // The clash search is kernel work too: no clashes.
      Assert.Contains("Clash Count (N) {0}: 1 item(s)\n  0\n", HostSession.Run("Solve Clash \"A=mesh(0,0,0;1,0,0;1,1,0;f 0,1,2)\" \"B=mesh(0,0,0;1,0,0;1,1,0;f 0,1,2)\""));
    }

    [Fact]
    public void MorphsBendDeformAndMirrorAPointAndHostMorphsFailAsTheKernelWould()
    {
      // A quarter arc of radius 10 about (0,10,0): a point 10 along X bends by one radian.
      Assert.Contains("Geometry (G) {0}: 1 item(s)\n  8.414709848,4.596976941,5\n",
        HostSession.Rounded(HostSession.Run("Solve Bend G=10,0,5 \"B=arc(0,0,0;7.0710678118654755,2.9289321881345245,0;10,10,0)\"")));
      Assert.Contains("Geometry (G) {0}: 1 item(s)\n  1,0,1\n", HostSession.Run("Solve \"Spatial Deform\" G=1,0,0 S=0,0,0 F=0,0,1"));
      Assert.Contains("Geometry (G) {0}: 1 item(s)\n  5,-3,0\n", HostSession.Run("Solve \"Mirror Curve\" G=5,3,0 C=line(0,0,0;10,0,0)"));
      Assert.Contains("Error: You must supply equal numbers of initial and target points.", HostSession.Run("Solve \"Spatial Deform\" G=1,0,0 \"S=0,0,0;1,1,1\" F=0,0,1"));
      // The host's twist is kernel work: no result; rigid, the unmorphed frame leaves the point where it was.
      Assert.Contains("Geometry (G) {0}: 1 item(s)\n  <null>\n", HostSession.Run("Solve Twist G=1,0,5 X=line(0,0,0;0,0,10)"));
      Assert.Contains("Geometry (G) {0}: 1 item(s)\n  1,0,5\n", HostSession.Run("Solve Twist G=1,0,5 X=line(0,0,0;0,0,10) R=true"));
    }

    [Fact]
    public void HiddenRandomExDrawsSeededIntegersBetweenTheLimits()
    {
      // The upper limit is exclusive: between 5 and 6 only 5 comes out.
      Assert.Contains("Values (V) {0}: 3 item(s)\n  5\n  5\n  5\n", HostSession.Run("Solve RandomEx L0=5 L1=6 N=3"));
      Assert.Equal(HostSession.Run("Solve RandomEx S=4"), HostSession.Run("Solve RandomEx S=4"));
    }

    [Fact]
    public void SubDNodesAnswerAsTheKernelWhenItFails()
    {
      // Making a SubD is kernel work: no SubD, so nothing downstream has one to take.
      Assert.Contains("SubD (S) {0}: 1 item(s)\n  <null>\n", HostSession.Run("Solve \"SubD from Mesh\" \"M=mesh(0,0,0;1,0,0;1,1,0;f 0,1,2)\""));
      Assert.Contains("Warning: Input parameter S failed to collect data", HostSession.Run("Solve \"Mesh from SubD\""));
    }
  }
}
