// Stand-in for the host SDK's text prompt: the answer is the next line as typed.
namespace Rhino.Input.Custom
{
  public class GetString : GetBaseClass
  {
    string m_string = "";

    public string StringResult() => m_string;

    bool m_hasDefault;

    /// <summary>An empty answer gives this text (shown after the prompt).</summary>
    public void SetDefaultString(string defaultValue)
    {
      m_string = defaultValue;
      m_hasDefault = true;
      SetCommandPromptDefault(defaultValue);
    }

    /// <summary>The whole line, blanks and all; an empty line is nothing, `Cancel` or the end of input cancels.</summary>
    public GetResult GetLiteralString()
    {
      var rc = Ask(out var answer);
      if (m_hasDefault && answer?.Length == 0)
        return SetResult(GetResult.String);
      if (rc != GetResult.NoResult)
        return rc;
      m_string = answer;
      return SetResult(GetResult.String);
    }

    /// <summary>A string typed on the command line (options answer as options).</summary>
    public GetResult Get() => GetLiteralString();
  }
}
