/*
 * Solves script components from Solve lines and reads the outputs and messages the host prints;
 * one test loads the plug-ins and asks Grasshopper's component server for its upgraders directly.
 * Inputs are given as name=value, and init: carries the code.
 */
using System.Linq;
using GH_IO.Serialization;
using Grasshopper;
using Grasshopper.Kernel;
using Xunit;

namespace Tests.ScriptComponents
{
  /// <summary>Part 024's script components, solved from the host's Solve line: the user's code (handed in as
  /// init:&lt;code&gt;) is compiled with Roslyn at run time, loaded and run per solve.</summary>
  public class ScriptComponentsTests
  {
    [Fact]
    public void CSharpScriptCompilesAndRunsTheUsersCode()
    {
      // With both inputs cast to int, 2 + 3 gives 5 in A's first branch.
      var output = HostSession.Run("Solve C# \"init:A = (int)x + (int)y;\" x=2 y=3");
      Assert.Contains("A (A) {0}: 1 item(s)\n  5\n", output);
      Assert.DoesNotContain("Error", output);
    }

    [Fact]
    public void CSharpCompileErrorShowsTheComponentsOwnMessage()
    {
      // Inputs without a type hint are objects, which C# does not add.
      var output = HostSession.Run("Solve C# \"init:A = x + y;\" x=2 y=3");
      // The compile error goes to the out parameter, with its line, and again to the component's
      // error message, while A stays empty.
      Assert.Contains("out (out) {0}: 1 item(s)\n  Error (CS0019): Operator '+' cannot be applied to operands of type 'object' and 'object' (line ", output);
      Assert.Contains("Error: Error (CS0019): Operator '+' cannot be applied to operands of type 'object' and 'object'", output);
      Assert.Contains("A (A): no data", output);
    }

    [Fact]
    public void CSharpRuntimeErrorIsReportedWithoutTheOutParameter()
    {
      // menu:Remove out drops the out parameter before solving, and x=0 makes the division throw.
      var output = HostSession.Run("Solve C# \"menu:Remove out\" \"init:A = 1 / (int)x;\" x=0 y=3");
      Assert.DoesNotContain("out (out)", output);
      Assert.Contains("A (A): no data\nError: Attempted to divide by zero.", output);
    }

    [Fact]
    public void VBScriptCompilesAndRunsTheUsersCodeLateBound()
    {
      // Here x + y is added without casts and still gives 5.
      Assert.Contains("A (A) {0}: 1 item(s)\n  5\n", HostSession.Run("Solve VB \"init:A = x + y\" x=2 y=3"));
    }

    [Fact]
    public void ObsoleteCSharpScriptCompilesThroughCodeDom()
    {
      // The hidden old component (opened from old files) compiles with the framework's CodeDom provider: Mono's mcs.
      var output = HostSession.Run("Solve {F5E3456B-DCFC-4faa-AC4E-7804CB75EE6D} \"init:A = (int)x + (int)y;\" x=2 y=3");
      // This component lists its output under Result A.
      Assert.Contains("Result A (A) {0}: 1 item(s)\n  5\n", output);
      Assert.DoesNotContain("Error", output);
    }

    [Fact]
    public void UpgradersSwapTheObsoleteComponentsForNewOnesKeepingTheCode()
    {
      // A run with no lines loads the plug-ins, so the component server holds their upgraders.
      HostSession.Run();
      var upgraders = Instances.ComponentServer.Upgraders.Where(u => u.GetType().Assembly.GetName().Name == "ScriptComponents").ToList();
      Assert.Equal(2, upgraders.Count);
      foreach (var upgrader in upgraders)
      {
        // A hidden component is made from the old id and given code through the same ScriptSource
        // chunk a file would carry.
        var old = (GH_DocumentObject)Instances.ComponentServer.EmitObject(upgrader.UpgradeFrom);
        var saved = new GH_LooseChunk("Component");
        saved.SetString("ScriptSource", "A = x");
        old.Read(saved);
        var upgraded = upgrader.Upgrade(old, new GH_Document());
        // The upgraded component has the new id and writes the same code back.
        Assert.Equal(upgrader.UpgradeTo, upgraded.ComponentGuid);
        var written = new GH_LooseChunk("Component");
        ((GH_DocumentObject)upgraded).Write(written);
        Assert.Equal("A = x", written.GetString("ScriptSource"));
      }
    }

    [Fact]
    public void AScriptWithoutCodeWarnsAndGivesNothing()
    {
      var output = HostSession.Run("Solve C# x=2 y=3");
      Assert.Contains("Warning: No code supplied", output);
      Assert.Contains("A (A): no data", output);
    }
  }
}
