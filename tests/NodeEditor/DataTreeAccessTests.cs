using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Xunit;

namespace Tests.NodeEditor
{
  /// <summary>The editor's item/list/tree access over input trees, as the Solve line drives it.</summary>
  public class DataTreeAccessTests
  {
    [Fact]
    public void ItemInputsRunOncePerItemAndListOutputsGetABranchEach()
    {
      // Two curves, one count: the count repeats, and each solution's list goes to its own branch.
      var output = HostSession.Run("Solve Divide C=line(0,0,0;10,0,0);line(0,0,0;0,4,0) N=2");
      Assert.Contains("Points (P) {0;0}: 3 item(s)\n  0,0,0\n  5,0,0\n  10,0,0\n", output);
      Assert.Contains("Points (P) {0;1}: 3 item(s)\n  0,0,0\n  0,2,0\n  0,4,0\n", output);
    }

    [Fact]
    public void BranchesPairUpAndTheShorterTreesLastBranchRepeats()
    {
      // Curves in branches {0} and {1}; two counts in {0} only: each branch of curves meets both counts.
      var output = HostSession.Run("Solve Divide C=line(0,0,0;10,0,0)|line(0,0,0;0,4,0) N=1;2");
      Assert.Contains("Points (P) {0;0}: 2 item(s)\n  0,0,0\n  10,0,0\n", output);
      Assert.Contains("Points (P) {0;1}: 3 item(s)\n  0,0,0\n  5,0,0\n  10,0,0\n", output);
      Assert.Contains("Points (P) {1;0}: 2 item(s)\n  0,0,0\n  0,4,0\n", output);
      Assert.Contains("Points (P) {1;1}: 3 item(s)\n  0,0,0\n  0,2,0\n  0,4,0\n", output);
    }

    [Fact]
    public void StructuresKeepTheirBranchesInPathOrder()
    {
      var tree = new GH_Structure<GH_Integer>();
      tree.Append(new GH_Integer(3), new GH_Path(1));
      tree.Append(new GH_Integer(1), new GH_Path(0, 2));
      tree.Append(new GH_Integer(2), new GH_Path(0, 10));
      tree.Append(new GH_Integer(0), new GH_Path(0));
      Assert.Equal("{0} {0;2} {0;10} {1}", string.Join(" ", tree.Paths));
      tree.Flatten();
      Assert.Equal("0 1 2 3", string.Join(" ", tree.AllData(true)));
    }
  }
}
