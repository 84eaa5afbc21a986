/*
 * Each test feeds one or more Solve lines to HostSession.Run and searches the single returned text
 * for a printed output block, "Name (Nick) {path}: n item(s)" followed by one indented value per
 * line, or for a Warning or Error line. When several Solve lines share one Run, any assertion may
 * match the output of any of them, so each expected fragment has to be specific to one case.
 */
using Xunit;

namespace Tests.MathComponents
{
  /// <summary>Part 016: one job per group of the math components, solved from the host's Solve line, with one mistake its code checks.</summary>
  public class MathComponentsTests
  {
    [Fact]
    public void ListItemPicksByIndexAndWarnsPastTheEndWithoutWrap()
    {
      // Index 1 is zero-based, so it picks b. With W=false, index 5 on three items does not wrap,
      // so the output stays empty and the warning is printed.
      var output = HostSession.Run("Solve \"List Item\" L=a;b;c i=1", "Solve \"List Item\" L=a;b;c i=5 W=false");
      Assert.Contains("Item (i) {0}: 1 item(s)\n  b\n", output);
      Assert.Contains("Item (i): no data\nWarning: Supplied index too high.", output);
    }

    [Fact]
    public void SeriesCountsUpAndIgnoresANegativeCount()
    {
      // Start 0, step 1 and count 5 give 0 to 4. A count of -1 gives the warning instead of an
      // empty list.
      var output = HostSession.Run("Solve Series S=0 N=1 C=5", "Solve Series S=0 N=1 C=-1");
      Assert.Contains("Series (S) {0}: 5 item(s)\n  0\n  1\n  2\n  3\n  4\n", output);
      Assert.Contains("Warning: Series with negative count ignored.", output);
    }

    [Fact]
    public void FibonacciGivesTheNumberOfValuesAsked()
    {
      // No inputs are typed, so this relies on the component's defaults, which print ten values
      // starting 0, 1.
      Assert.Contains("Series (S) {0}: 10 item(s)\n  0\n  1\n  1\n  2\n  3\n  5\n  8\n  13\n  21\n  34\n", HostSession.Run("Solve Fibonacci"));
    }

    [Fact]
    public void SeriesAdditionSumsFromTheStartUpToTheGoal()
    {
      // Worked from start 20 towards goal 100: 20+30=50, +30=80, and another 30 would overshoot,
      // so 7 is used: 87, then 94. Another 7 would give 101, so it stops with remainder 100-94=6.
      var output = HostSession.Run("Solve \"Series Addition\" N=30;7 G=100 S=20");
      Assert.Contains("Series (S) {0}: 4 item(s)\n  30\n  30\n  7\n  7\nRemainder (R) {0}: 1 item(s)\n  6\n", output);
    }

    [Fact]
    public void SetUnionKeepsEachMemberOnceAndKeyValueSearchNeedsEqualCounts()
    {
      // 3 is in both A and B but appears once in the union. Two keys against three values is the
      // error case.
      var output = HostSession.Run("Solve \"Set Union\" A=1;2;3 B=3;4", "Solve \"Key/Value Search\" K=a;b V=1;2;3 S=a");
      Assert.Contains("Union (U) {0}: 4 item(s)\n  1\n  2\n  3\n  4\n", output);
      Assert.Contains("Error: You must supply equal numbers of keys and values", output);
    }

    [Fact]
    public void SetMajorityTakesMembersOfTwoSetsNotTwoCopiesInOne()
    {
      // 1 is in A and C, so it is a majority member. 2 appears twice but only in B, so it is not.
      var output = HostSession.Run("Solve \"Set Majority\" A=1 B=2;2 C=1;3");
      Assert.Contains("Result (R) {0}: 1 item(s)\n  1\n", output);
    }

    [Fact]
    public void TextFragmentCutsTextAndWarnsBeyondItsEnd()
    {
      // Start 1 is zero-based, so three characters from "hello" give "ell". Start 10 is past the
      // five characters and warns.
      var output = HostSession.Run("Solve \"Text Fragment\" T=hello i=1 N=3", "Solve \"Text Fragment\" T=hello i=10");
      Assert.Contains("Fragment (F) {0}: 1 item(s)\n  ell\n", output);
      Assert.Contains("Warning: Start index beyond end of text", output);
    }

    [Fact]
    public void MatchTextIgnoringCaseKeepsTheRegexClassEscapes()
    {
      // \d and \w stay digit and word classes when the case is ignored.
      var output = HostSession.Run("Solve \"Match Text\" T=123 R=^\\d+$ C=false", "Solve \"Match Text\" T=abc R=^\\w+$ C=false");
      Assert.Contains("Match (M) {0}: 1 item(s)\n  True\n", output);
      // Both patterns must match. No False may appear in either result.
      Assert.DoesNotContain("False", output);
    }

    [Fact]
    public void TreeBranchTakesABranchByPathAndRejectsAMissingPath()
    {
      // "|" separates branches {0} and {1}, so {1} holds c and d. {5} is not a path of the tree.
      var output = HostSession.Run("Solve \"Tree Branch\" T=a;b|c;d P={1}", "Solve \"Tree Branch\" T=a;b|c;d P={5}");
      Assert.Contains("Branch (B) {1}: 2 item(s)\n  c\n  d\n", output);
      Assert.Contains("Error: Path {5} does not exist within this tree", output);
    }

    [Fact]
    public void RemapNumbersMapsBetweenDomainsAndDivideDomainSkipsAZeroCount()
    {
      // 5 is halfway along 0 to 10, so it maps to 0.5 in 0 to 1. A count of 0 leaves Segments
      // empty.
      var output = HostSession.Run("Solve \"Remap Numbers\" V=5 S=interval(0,10) T=interval(0,1)", "Solve \"Divide Domain\" I=interval(0,1) C=0");
      Assert.Contains("Mapped (R) {0}: 1 item(s)\n  0.5\n", output);
      Assert.Contains("Segments (S): no data", output);
    }

    [Fact]
    public void InvertMatrixInvertsAndReportsASingularMatrix()
    {
      // The determinant 4·6−7·2=10, so the inverse is [6,−7;−2,4]/10. For [1,2;2,4] it is 4−4=0:
      // the matrix is printed unchanged and Success is False.
      var output = HostSession.Run("Solve \"Invert Matrix\" M=matrix(4,7;2,6)", "Solve \"Invert Matrix\" M=matrix(1,2;2,4)");
      Assert.Contains("Matrix (2×2) [0.6,-0.7; -0.2,0.4]\nSuccess (S) {0}: 1 item(s)\n  True", output);
      Assert.Contains("Matrix (2×2) [1,2; 2,4]\nSuccess (S) {0}: 1 item(s)\n  False", output);
    }

    [Fact]
    public void TransposeMatrixTurnsRowsIntoColumns()
    {
      // The 2×3 input becomes 3×2, with each input row as a column.
      Assert.Contains("Matrix (3×2) [1,4; 2,5; 3,6]", HostSession.Run("Solve \"Transpose Matrix\" M=matrix(1,2,3;4,5,6)"));
    }

    [Fact]
    public void AdditionAddsAndDivisionByZeroIsAnError()
    {
      var output = HostSession.Run("Solve Addition A=2 B=3", "Solve Division A=1 B=0");
      Assert.Contains("Result (R) {0}: 1 item(s)\n  5\n", output);
      // Division by zero still yields one item, a null, alongside the error.
      Assert.Contains("Result (R) {0}: 1 item(s)\n  <null>\nError: Division by zero", output);
    }

    [Fact]
    public void LogNTakesTheBaseLogarithmAndOneOverZeroWarns()
    {
      // The logarithm of 8 in base 2 is 3. One Over X at zero warns rather than errors.
      var output = HostSession.Run("Solve \"Log N\" V=8 B=2", "Solve \"One Over X\" x=0");
      Assert.Contains("Result (R) {0}: 1 item(s)\n  3\n", output);
      Assert.Contains("Warning: Division by zero", output);
    }

    [Fact]
    public void SineWorksOnNumbersAndRefusesText()
    {
      var output = HostSession.Run("Solve Sine x=0", "Solve Sine x=abc");
      Assert.Contains("Result (y) {0}: 1 item(s)\n  0\n", output);
      Assert.Contains("Error: Sine is not defined for Text", output);
    }

    [Fact]
    public void AverageAveragesAndRefusesMixedTypes()
    {
      // (1+2+3+4)/4 = 2.5. A number next to a colour is the mixed-type case.
      var output = HostSession.Run("Solve Average I=1;2;3;4", "Solve Average I=1;rgb(255,0,0)");
      Assert.Contains("Arithmetic mean (AM) {0}: 1 item(s)\n  2.5\n", output);
      Assert.Contains("Error: Averaging requires lists of identical data types", output);
    }

    [Fact]
    public void ComplexNumbersAreMadeAndMeasuredAndTextIsNoComplex()
    {
      // The modulus of 3+4i is √(9+16) = 5.
      var output = HostSession.Run("Solve \"Create Complex\" R=3 i=4", "Solve \"Complex Modulus\" C=complex(3,4)", "Solve \"Complex Modulus\" C=abc");
      Assert.Contains("Complex (C) {0}: 1 item(s)\n  3+4i\n", output);
      Assert.Contains("Modulus (M) {0}: 1 item(s)\n  5\n", output);
      Assert.Contains("Error: Data conversion failed from String to Complex", output);
    }

    [Fact]
    public void ExpressionsComputeAndReportDivisionByZero()
    {
      // Both x²+1 forms give 10 at x=3. Evaluate's output nickname is r and Expression's is R,
      // which is how the two assertions tell them apart.
      var output = HostSession.Run("Solve Evaluate F=x^2+1 x=3", "Solve Expression \"init:f(x)=x^2+1\" x=3", "Solve Evaluate F=1/x x=0");
      Assert.Contains("Result (r) {0}: 1 item(s)\n  10\n", output);
      Assert.Contains("Result (R) {0}: 1 item(s)\n  10\n", output);
      Assert.Contains("Error: Expression generated an error for (x, y): Division by zero", output);
    }

    [Fact]
    public void ConstructDateBuildsADateAndRefusesFebruary29thOfACommonYear()
    {
      // The same leap day with a time is accepted in a leap year. In a common year it is refused.
      var output = HostSession.Run("Solve \"Construct Date\" Y=2024 M=2 D=29 h=1 m=2 s=3", "Solve \"Construct Date\" Y=2023 M=2 D=29");
      Assert.Contains("Date (D) {0}: 1 item(s)\n  2024-02-29 01:02:03\n", output);
      Assert.Contains("Error: 2023 is not a leap year.", output);
    }

    [Fact]
    public void DateRangeStepsBetweenTwoDatesAndRefusesADateWithATime()
    {
      Assert.Contains("Range (R) {0}: 3 item(s)\n  2020-01-01 00:00:00\n  2020-01-03 00:00:00\n  2020-01-05 00:00:00\n",
        HostSession.Run("Solve \"Date Range\" A=2020-01-01 B=2020-01-05 N=3"));
      Assert.Contains("Error: Interpolation requires both A and B to represent pure times", HostSession.Run("Solve \"Date Range\" A=2020-01-01 B=10:00"));
    }

    [Fact]
    public void ColourRgbMakesRedAndClampsAChannelAbove255()
    {
      // HSL with hue one third, full saturation and half lightness is pure green. R=300 is clamped
      // to 255.
      var output = HostSession.Run("Solve \"Colour RGB\" R=255 G=0 B=0", "Solve \"Colour HSL\" H=0.3333333 S=1 L=0.5", "Solve \"Colour RGB\" R=300 G=0 B=0");
      Assert.Contains("Colour (C) {0}: 1 item(s)\n  0,255,0\n", output);
      // Splitting on the red block yields pieces numbering occurrences plus one. Red must appear
      // twice: from the first and third Solve lines.
      Assert.Equal(2, output.Split(new[] { "Colour (C) {0}: 1 item(s)\n  255,0,0\n" }, System.StringSplitOptions.None).Length - 1);
    }
  }
}
