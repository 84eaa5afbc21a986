using System.Linq;
using GH_IO.Serialization;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Rhino.Geometry;
using Xunit;

namespace Tests.ScriptComponents
{
  /// <summary>Part 024's hidden legacy script components (they open old files), solved from the host's Solve line: the
  /// user's code goes into the legacy templates and compiles through the framework's CodeDom providers.</summary>
  public class LegacyScriptComponentsTests
  {
    [Fact]
    public void LegacyCSharpScriptCompilesThroughCodeDomAndRuns()
    {
      var output = HostSession.Run("Solve \"DotNET C# Script (LEGACY)\" \"init:A = (int)x + (int)y;\" x=2 y=3");
      Assert.Contains("A (A) {0}: 1 item(s)\n  5\n", output);
      Assert.Contains("Output (out): no data", output);
    }

    [Fact]
    public void LegacyCSharpOutputsOfTheOldWrapperTypesAreTurnedBack()
    {
      // The old wrapper types go out as the values they stand for (list items too); a number or a text stays itself.
      var output = HostSession.Run("Solve \"DotNET C# Script (LEGACY)\" \"init:A = new object[] { new On3dPoint((int)x, 2, 3), 4.5, y };\" x=1 y=text");
      Assert.Contains("A (A) {0}: 3 item(s)\n  1,2,3\n  4.5\n  text\n", output);

      // A point parameter wired to the output reads it as a point.
      var script = (GH_Component)Instances.ComponentServer.FindObjectByName("DotNET C# Script (LEGACY)").CreateInstance();
      var chunk = new GH_LooseChunk("Component");
      script.Write(chunk);
      chunk.SetString("ScriptSource", "A = new On3dPoint(1, 2, 3);");
      script.Read(chunk);
      script.ComputeData();
      var point = new Param_Point();
      point.AddSource(script.Params.Output[1]);
      point.CollectData();
      Assert.Equal(new Point3d(1, 2, 3), point.VolatileData.get_FirstItem(true).Value);
    }

    [Fact]
    public void LegacyCSharpScriptWithAllInputsRemovedStillSolves()
    {
      HostSession.Run();
      var script = (GH_Component)Instances.ComponentServer.FindObjectByName("DotNET C# Script (LEGACY)").CreateInstance();
      foreach (var input in script.Params.Input.ToArray())
        script.Params.UnregisterInputParameter(input);
      var chunk = new GH_LooseChunk("Component");
      script.Write(chunk);
      chunk.SetString("ScriptSource", "A = 7;");
      script.Read(chunk);
      script.ComputeData();
      Assert.Empty(script.RuntimeMessages(GH_RuntimeMessageLevel.Error));
      Assert.Equal("7", script.Params.Output[1].VolatileData.AllData(true).Single().ToString());
    }

    [Fact]
    public void LegacyCSharpCompileErrorGoesToOutAndToTheComponent()
    {
      // Inputs without a type hint are objects, which C# does not add.
      var output = HostSession.Run("Solve \"DotNET C# Script (LEGACY)\" \"init:A = x + y;\" x=2 y=3");
      Assert.Contains("Output (out) {0}: 1 item(s)\n  Error: Operator `+' cannot be applied to operands of type `object' and `object' (line ", output);
      Assert.Contains("Error: Error: Operator `+'", output);
      Assert.Contains("A (A): no data", output);
    }

    [Fact]
    public void LegacyVBScriptCompilesWhereMonoHasAVBCompiler()
    {
      // Mono's VB compiler (vbnc) is not in Debian: without it the CodeDom provider throws from the compile.
      var output = HostSession.Run("Solve \"DotNET VB Script (LEGACY)\" \"init:A = x + y\" x=2 y=3");
      Assert.True(output.Contains("A (A) {0}: 1 item(s)\n  5\n") || output.Contains("Error: Solution exception:Error running vbnc"), output);
    }
  }
}
