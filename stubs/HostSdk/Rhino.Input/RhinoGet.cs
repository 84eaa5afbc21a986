// Stand-in for the host SDK's stock prompts: a file dialog reads the file name from the command line.
namespace Rhino.Input
{
  public static class RhinoGet
  {
    /// <summary>The name typed, or null when the answer is empty or cancels.</summary>
    public static string GetFileName(GetFileNameMode mode, string defaultName, string title, object parent)
    {
      var answer = RhinoApp.ReadAnswer(string.IsNullOrEmpty(defaultName) ? title : $"{title} <{defaultName}>");
      return string.IsNullOrEmpty(answer) || answer.Equals("Cancel", System.StringComparison.OrdinalIgnoreCase) ? null : answer;
    }
  }
}
