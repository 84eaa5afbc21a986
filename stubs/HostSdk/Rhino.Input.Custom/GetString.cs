// Stand-in for the host SDK's text prompt: the answer is the next line as typed.
namespace Rhino.Input.Custom
{
  public class GetString : GetBaseClass
  {
    string m_string = "";

    public string StringResult() => m_string;

    string m_default;

    /// <summary>The string an empty answer gives (GetResult.String); shown in the prompt.</summary>
    public void SetDefaultString(string defaultValue) => m_default = defaultValue;

    /// <summary>Typed text prompts take no undo here.</summary>
    public void AcceptUndo(bool enable) { }

    /// <summary>The whole line, blanks and all; an empty line is nothing, `Cancel` or the end of input cancels.</summary>
    public GetResult GetLiteralString()
    {
      if (m_default != null)
        AcceptNothing(true);
      var rc = Ask(out var answer, m_default);
      if (rc == GetResult.Nothing && m_default != null)
      {
        m_string = m_default;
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
