/*
 * The quick-cast, cast and parser calls are made directly on the goo types, the parameters and
 * GH_ExpressionParser. The operator test instead goes through HostSession.Run and matches the
 * output text. The direct calls pin down which conversions the arithmetic components can lean on.
 * The host run shows each type pair dispatched to its own operation, or reported when undefined.
 */
using Grasshopper.Kernel.Expressions;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Xunit;

namespace Tests.MathComponents
{
  /// <summary>The quick casts, the expression parser and the mixed-type arithmetic the math operators rest on.</summary>
  public class QuickCastTests
  {
    [Fact]
    public void PrimitivesReadAsOneAnother()
    {
      IGH_QuickCast number = new GH_Number(2.5), boolean = new GH_Boolean(true), interval = new GH_Interval(new Interval(2, 6));
      Assert.Equal(GH_QuickCastType.num, number.QC_Type);
      // 2.5 reads as the integer 3, so the halfway case goes up.
      Assert.Equal(3, number.QC_Int());
      Assert.Equal(new Complex(2.5, 0), number.QC_Complex());
      Assert.Equal(1, boolean.QC_Num());
      // The interval from 2 to 6 reads as the number 4.
      Assert.Equal(4, interval.QC_Num());
      // An integer read as a point fills all three coordinates.
      Assert.Equal(new Point3d(1, 1, 1), new GH_Integer(1).QC_Pt());
      Assert.Equal(0, new GH_String("b").QC_CompareTo(new GH_String("b")));
      // Text read as a number is evaluated as an expression: 2+3 gives 5.
      Assert.Equal(5, new GH_String("2+3").QC_Num());
    }

    [Fact]
    public void GenericInputsWrapPlainValuesInTheirGoo()
    {
      var param = new Param_GenericObject();
      Assert.IsType<GH_Integer>(param.Cast(3));
      Assert.IsType<GH_Interval>(param.Cast(new Interval(0, 1)));
      Assert.IsType<GH_Matrix>(param.Cast(new Matrix(2, 2)));
      Assert.Equal(2, new Param_Matrix().Cast("(1,2;3,4)").Value.RowCount);
    }

    [Fact]
    public void ExpressionsEvaluateWithPrecedenceVariablesAndFunctions()
    {
      var parser = new GH_ExpressionParser();
      parser.AddVariable("x", 3);
      Assert.Equal(10, parser.Evaluate("x^2+1")._Int);
      // Power binds tighter than unary minus: −(2²) = −4.
      Assert.Equal(-4, parser.Evaluate("-2^2")._Double);
      // Power groups from the right: 2^(3^2) = 2^9 = 512.
      Assert.Equal(512, parser.Evaluate("2^3^2")._Double);
      Assert.True(parser.Evaluate("x > 2 and not (x = 4)")._Bool);
      Assert.Equal(1, parser.Evaluate("sin(pi/2)")._Double, 12);
      Assert.Equal(new Complex(0, 2), parser.Evaluate("sqrt(-4)")._Complex);
      Assert.Equal("3, 4", parser.Evaluate("format(\"{0}, {1}\", x, x+1)")._String);
      // A malformed expression gives an invalid variant instead of throwing.
      Assert.Equal(GH_VariantType.invalid, parser.Evaluate("x^^2").Type);
      // An unclosed bracket fails at the tokenising stage.
      Assert.False(parser.CacheSymbols("(1+2"));
      // y+1 tokenises without knowing y; only evaluating it with y undefined throws.
      Assert.Throws<System.Collections.Generic.KeyNotFoundException>(() => parser.Evaluate(new System.Collections.Generic.Queue<GH_ParserSymbol>(ParseOk(parser, "y+1"))));
    }

    /// <summary>
    /// Asserts that tokenising succeeds before returning the cached symbols, so a parse failure is
    /// reported here and not at evaluation.
    /// </summary>
    static System.Collections.Generic.Queue<GH_ParserSymbol> ParseOk(GH_ExpressionParser parser, string text)
    {
      Assert.True(parser.CacheSymbols(text));
      return parser.CachedSymbols();
    }

    [Fact]
    public void OperatorsDispatchOnTheTypePairAndNameTheUndefinedOnes()
    {
      var output = HostSession.Run(
        "Solve Addition A=2 B=3.5",
        "Solve Multiplication A=1,2,3 B=2",
        "Solve Addition A=complex(1,2) B=3",
        "Solve Multiplication A=matrix(1,2;3,4) B=matrix(0,1;1,0)",
        "Solve Addition A=rgb(255,0,0) B=rgb(0,0,255)",
        "Solve Subtraction A=true B=3",
        "Solve Addition A=2+3 B=1",
        "Solve Addition A=interval(0,1) B=2");
      Assert.Contains("Command: Solve Addition A=2 B=3.5\nComponent to solve: Addition\nInput (name=value, Enter solves): A=2\nInput (name=value, Enter solves): B=3.5\nResult (R) {0}: 1 item(s)\n  5.5\n", output);
      Assert.Contains("  2,4,6\n", output);
      Assert.Contains("  4+2i\n", output);
      // [1,2;3,4] times the swap matrix [0,1;1,0] exchanges the columns.
      Assert.Contains("  Matrix (2×2) [2,1; 4,3]\n", output);
      // Adding red and blue channel by channel gives 255,0,255.
      Assert.Contains("  255,0,255\n", output);
      // true reads as 1, so 1−3 = −2.
      Assert.Contains("  -2\n", output);
      // The text 2+3 is evaluated to 5 before 1 is added.
      Assert.Contains("  6\n", output);
      Assert.Contains("Error: Addition undefined between integers and domains.", output);
    }
  }
}
