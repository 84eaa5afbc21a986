// Stand-in for the host SDK's text prompt: the answer is the next line as typed.
namespace Rhino.Input.Custom
{
  public class GetString : GetBaseClass
  {
    string m_string = "";

    public string StringResult() => m_string;

    /// <summary>Typed text prompts take no undo here.</summary>
    public void AcceptUndo(bool enable) { }

    /// <summary>The whole line, blanks and all; an empty line is nothing, `Cancel` or the end of input cancels.</summary>
    public GetResult GetLiteralString()
    {
      // With a default string, an empty answer is that string.
      if (DefaultString != null)
        AcceptNothing(true);
      var rc = Ask(out var answer);
      if (rc == GetResult.Nothing && DefaultString != null)
      {
        m_string = DefaultString;
        return SetResult(GetResult.String);
      }
      if (rc != GetResult.NoResult)
        return rc;
      m_string = answer;
      return SetResult(GetResult.String);
    }

    /// <summary>A string typed on the command line (options answer as options).</summary>
    public GetResult Get() => GetLiteralString();
  }
}
