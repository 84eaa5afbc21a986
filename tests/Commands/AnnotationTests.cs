using Xunit;

namespace Tests.Commands
{
  /// <summary>Part 003's annotation commands through the host's command line.</summary>
  public class AnnotationTests
  {
    [Fact]
    public void TextLeaderAndTextObjectLandWhereTypedAndAnEmptyTextCancels()
    {
      var output = HostSession.Run("New",
        "-Text", "Height=2", "Hello world", "3,3,0",
        "-Text", "Second", "0,8,0",
        "-Text", "Third", "",
        "-Text", "",
        "-TextObject", "TX", "0,0,0",
        "-Leader", "0,0,0", "5,5,0", "8,5,0", "", "Note",
        "-Leader", "",
        "List");
      // A text cancelled at its location changes none of the texts made before it.
      Assert.Contains("0: TextEntity \"\" \"Hello world\" at 3,3,0\n1: TextEntity \"\" \"Second\" at 0,8,0\n", output);
      Assert.Contains("Text: Cancel", output);
      // TextObject draws the letters' outlines: one closed curve per letter.
      Assert.Contains("2: PolylineCurve", output);
      Assert.Contains("3: PolylineCurve", output);
      Assert.Contains("4: Leader \"\"", output);
      Assert.Contains("5 object(s).", output);
      Assert.Contains("Leader: Cancel", output);
    }

    [Fact]
    public void DimensionsOfACurvesLengthAndAClosedCurvesAreaShowTheirValues()
    {
      var output = HostSession.Run("New",
        "Polyline", "0,0,0", "4,0,0", "4,3,0", "0,3,0", "0,0,0", "",
        "Line", "0,0,0", "10,0,0",
        "-DimCurveLength", "Type", "1", "5,-2,0",
        "-DimArea", "Type", "0", "2,1.5,0",
        "-DimArea", "1", "",
        "-DimCurveLength", "",
        "List");
      Assert.Contains("2: TextEntity \"\" \"10.00\" at 5,-2,0\n3: TextEntity \"\" \"12.00\" at 2,1.5,0\n4 object(s).", output);
      // The line is no closed curve: DimArea does not take it.
      Assert.Contains("1 object(s) not accepted.", output);
      Assert.Contains("DimArea: Cancel", output);
      Assert.Contains("DimCurveLength: Cancel", output);
    }
  }
}
