/*
 * Loads the library through HostSession.Run, then keeps only the upgraders whose types come from
 * the MathComponents assembly. Each one builds its old component and upgrades it into a fresh
 * document. The test checks the result's ComponentGuid and that the nickname carries over. One
 * upgrader then also gets a check on the parameter layout it produces.
 */
using System.Linq;
using Grasshopper;
using Grasshopper.Kernel;
using Xunit;

namespace Tests.MathComponents
{
  /// <summary>Part 016's upgraders, loaded with the library, swap each old component for its replacement.</summary>
  public class UpgraderTests
  {
    [Fact]
    public void EachUpgraderSwapsItsOldComponentForTheNewOne()
    {
      HostSession.Run();
      var upgraders = Instances.ComponentServer.Upgraders.Where(u => u.GetType().Assembly.GetName().Name == "MathComponents").ToList();
      // The count ties the test to exactly nine upgraders in that assembly.
      Assert.Equal(9, upgraders.Count);
      foreach (var upgrader in upgraders)
      {
        var old = (IGH_Component)Instances.ComponentServer.EmitObject(upgrader.UpgradeFrom);
        // A nickname set on the old component must survive the swap.
        old.NickName = "old";
        var upgraded = (IGH_Component)upgrader.Upgrade(old, new GH_Document());
        Assert.Equal(upgrader.UpgradeTo, upgraded.ComponentGuid);
        Assert.Equal("old", upgraded.NickName);
      }
      var nullItem = upgraders.Single(u => u.GetType().Name == "Upgrade_NullInvalidComponent");
      // Upgraded from a freshly emitted object, so its parameters are the defaults.
      var swapped = (IGH_Component)nullItem.Upgrade(Instances.ComponentServer.EmitObject(nullItem.UpgradeFrom), new GH_Document());
      Assert.Equal("Description", swapped.Params.Output.Last().Name);
      Assert.True(swapped.Params.Input[0].Optional);
    }
  }
}
