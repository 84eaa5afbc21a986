/*
 * Solves each field component from the host's Solve line and checks the printed result. Each
 * component also gets one rejected input: a bad size or style, a non-positive count, a missing
 * field, or a curve that yields no text. Field supplies the charge and rectangle shared by the
 * three field displays.
 */
using System.Linq;
using Xunit;

namespace Tests.FieldComponents
{
  /// <summary>Part 009's components, each solved from the host's Solve line on values made here, with one mistake each checks for.</summary>
  public class FieldComponentsTests
  {
    /// <summary>A unit point charge at the origin, and a 2x1 section beside it in the XY plane.</summary>
    const string Field = "\"F=field(0,0,0,1)\" \"S=rectangle(1,1,0;3,2,0)\"";

    [Fact]
    public void EveryObjectLoadsFromTheLibrary()
    {
      var list = HostSession.Run("Components");
      Assert.Equal(8, list.Split('\n').Count(l => l.EndsWith("from FieldComponents")));
      Assert.Contains("Direction Display (FDir) Vector/Field [quarternary, obscure] from FieldComponents", list);
    }

    [Fact]
    public void SimpleSymbolMakesADisplayWithAHalfToneEdge()
    {
      // The edge colour is the fill halved per channel: 200, 100 and 50 give C8 64 32, and halving
      // gives 64 32 19.
      Assert.Contains("Symbol Display (D) {0}: 1 item(s)\n  Style:Cross, Size:10, Hole:0, Stroke:1, Fill:#C86432, Edge:#643219\n",
        HostSession.Run("Solve \"Symbol (Simple)\" X=3 S=10 C=rgb(200,100,50)"));
      // A negative size gives no display at all.
      Assert.Contains("Symbol Display (D): no data", HostSession.Run("Solve \"Symbol (Simple)\" S=-1"));
    }

    [Fact]
    public void AdvancedSymbolKeepsItsHole()
    {
      Assert.Contains("  Style:Square (open), Size:8, Hole:4, Stroke:2, Fill:YellowGreen, Edge:DarkGreen\n",
        HostSession.Run("Solve \"Symbol (Advanced)\" X=0 S1=8 S2=4"));
      Assert.Contains("Symbol Display (D): no data", HostSession.Run("Solve \"Symbol (Advanced)\" S1=0"));
    }

    [Fact]
    public void SymbolDisplayPreviewsItsPointsFromADisplayText()
    {
      Assert.Contains("Preview: 1,2,3 to 4,5,6", HostSession.Run("Solve \"Symbol Display\" \"P=1,2,3;4,5,6\" \"D=Style:Cross, Size:10, Fill:#C86432\""));
      Assert.Contains("Error: Data conversion failed from String to Symbol Display (Display)",
        HostSession.Run("Solve \"Symbol Display\" P=1,2,3 \"D=Style:Blob, Size:10\""));
    }

    /// <summary>
    /// The 2 by 1 rectangle splits into unit cells centred at 1.5,1.5 and 2.5,1.5, and each arrow
    /// reaches 0.45 either side of its centre along the direction from the origin. The first arrow
    /// runs from 1.5 - 0.45/√2 ≈ 1.1818 to 1.8182, the second ends at x = 2.5 + 0.45 × 2.5/√8.5 ≈
    /// 2.8859, and the preview is the box around both.
    /// </summary>
    [Fact]
    public void TensorDisplayDrawsOneArrowPerCellAlongTheField()
    {
      // Two cells; each arrow points away from the charge, 0.9 of the cell side long, centred on the cell.
      Assert.Contains("Preview: 1.181801948,1.181801948,0 to 2.885871817,1.818198052,0",
        HostSession.Rounded(HostSession.Run($"Solve \"Tensor Display\" {Field} N=2")));
      Assert.Contains("Error: A positive count is required", HostSession.Run($"Solve \"Tensor Display\" {Field} N=0"));
    }

    [Fact]
    public void DirectionDisplayPreviewsTheSectionMesh()
    {
      // The preview is the bounding box of the section rectangle.
      Assert.Contains("Preview: 1,1,0 to 3,2,0", HostSession.Run($"Solve \"Direction Display\" {Field} N=2"));
      Assert.Contains("Error: A positive count is required", HostSession.Run($"Solve \"Direction Display\" {Field} N=-5"));
    }

    [Fact]
    public void PerpendicularDisplayPreviewsTheSectionMesh()
    {
      Assert.Contains("Preview: 1,1,0 to 3,2,0", HostSession.Run($"Solve \"Perpendicular Display\" {Field} N=8"));
      // A value that does not parse as a field leaves F empty, so the component warns instead of
      // solving.
      Assert.Contains("Warning: Input parameter F failed to collect data", HostSession.Run("Solve \"Perpendicular Display\" F=nothing \"S=rectangle(1,1,0;3,2,0)\""));
    }

    [Fact]
    public void TextOnSurfaceNeedsTheHostsTextEngine()
    {
      Assert.Contains("Error: Solution exception:Could not create any valid text shapes.",
        HostSession.Run("Solve \"Text On Surface\" \"B=line(0,0,0;10,0,0)\""));
    }
  }
}
