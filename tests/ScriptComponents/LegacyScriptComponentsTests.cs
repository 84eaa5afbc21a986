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
