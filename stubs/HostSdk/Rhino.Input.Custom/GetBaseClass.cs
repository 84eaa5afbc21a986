// Stand-in for the host SDK's prompt base: the prompt and its options print on the host's command line,
// and the answer is the next line. An option answers by its name, `Name=Value` or the name and then the
// value; an empty line is "nothing"; `Cancel`, `Escape` or the end of input cancels.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.UI;

namespace Rhino.Input.Custom
{
  public abstract class GetBaseClass : IDisposable
  {
    readonly List<CommandLineOption> m_options = new List<CommandLineOption>();
    string m_prompt = "";
    bool m_acceptNothing;
    CommandLineOption m_option;
    GetResult m_result = GetResult.NoResult;

    public void SetCommandPrompt(string prompt) => m_prompt = prompt;

    public void AcceptNothing(bool enable) => m_acceptNothing = enable;

    string m_default;

    /// <summary>Shown in the prompt; an empty answer then accepts it (as "nothing", the caller keeps the default).</summary>
    public void SetDefaultString(string defaultValue) => m_default = defaultValue;

    /// <summary>No command runs inside a prompt here.</summary>
    public void EnableTransparentCommands(bool enable) { }

    public void ClearCommandOptions() => m_options.Clear();

    public int AddOption(string englishName) => Add(new CommandLineOption(m_options.Count + 1, englishName));

    public int AddOptionToggle(string englishName, ref OptionToggle toggleValue) =>
      Add(new CommandLineOption(m_options.Count + 1, englishName) { Toggle = toggleValue });

    public int AddOptionList(string englishOptionName, IEnumerable<string> listValues, int listCurrentIndex) =>
      Add(new CommandLineOption(m_options.Count + 1, englishOptionName) { ListValues = listValues.ToArray(), CurrentListOptionIndex = listCurrentIndex });

    public int AddOptionInteger(string englishName, ref OptionInteger intValue) =>
      Add(new CommandLineOption(m_options.Count + 1, englishName) { Integer = intValue });

    public int AddOptionDouble(string englishName, ref OptionDouble numberValue) =>
      Add(new CommandLineOption(m_options.Count + 1, englishName) { Double = numberValue });

    public int AddOptionList(LocalizeStringPair optionName, IEnumerable<LocalizeStringPair> listValues, int listCurrentIndex) =>
      AddOptionList(optionName.English, listValues.Select(v => v.English), listCurrentIndex);

    public int AddOptionToggle(LocalizeStringPair optionName, ref OptionToggle toggleValue) => AddOptionToggle(optionName.English, ref toggleValue);

    public int AddOptionInteger(LocalizeStringPair optionName, ref OptionInteger intValue) => AddOptionInteger(optionName.English, ref intValue);

    public int AddOptionDouble(LocalizeStringPair optionName, ref OptionDouble numberValue) => AddOptionDouble(optionName.English, ref numberValue);

    int Add(CommandLineOption option)
    {
      m_options.Add(option);
      return option.Index;
    }

    public CommandLineOption Option() => m_option;

    public int OptionIndex() => m_option?.Index ?? -1;

    public GetResult Result() => m_result;

    /// <summary>Keeps the result a subclass got (e.g. objects picked), as Result() answers it.</summary>
    internal GetResult SetResult(GetResult result) => m_result = result;

    public Commands.Result CommandResult()
    {
      switch (m_result)
      {
        case GetResult.Cancel: return Commands.Result.Cancel;
        case GetResult.Nothing: return Commands.Result.Nothing;
        default: return Commands.Result.Success;
      }
    }

    /// <summary>
    /// Prints the prompt, reads the answer and handles it when it is an option, "nothing" or a cancel.
    /// Anything else is handed back to the subclass in <paramref name="answer"/> with NoResult.
    /// </summary>
    internal GetResult Ask(out string answer)
    {
      m_option = null;
      var shown = m_options.Count > 0 ? $" ( {string.Join(" ", m_options.Select(o => o.Shown))} )" : "";
      answer = RhinoApp.ReadAnswer(m_prompt + (m_default == null ? "" : $" <{m_default}>") + shown);
      if (answer == null || answer.Equals("Cancel", StringComparison.OrdinalIgnoreCase) || answer.Equals("Escape", StringComparison.OrdinalIgnoreCase))
        return m_result = GetResult.Cancel;
      if (answer.Length == 0)
        return m_result = m_acceptNothing || m_default != null ? GetResult.Nothing : GetResult.Cancel;
      var text = answer;
      var eq = text.IndexOf('=');
      var name = eq < 0 ? text : text.Substring(0, eq).Trim();
      var option = m_options.FirstOrDefault(o => o.EnglishName.Equals(name, StringComparison.OrdinalIgnoreCase));
      if (option == null)
        return m_result = GetResult.NoResult;
      var value = eq < 0 ? null : text.Substring(eq + 1).Trim();
      if (option.Toggle != null)
        option.Toggle.CurrentValue = value == null ? !option.Toggle.CurrentValue : value.Equals(option.Toggle.OnValue, StringComparison.OrdinalIgnoreCase);
      else if (option.ListValues != null)
      {
        value = value ?? RhinoApp.ReadAnswer($"{option.EnglishName} <{option.ListValues[option.CurrentListOptionIndex]}> ( {string.Join(" ", option.ListValues)} )");
        var index = Array.FindIndex(option.ListValues, v => v.Equals(value, StringComparison.OrdinalIgnoreCase));
        if (index >= 0)
          option.CurrentListOptionIndex = index;
        else
          RhinoApp.WriteLine($"{option.EnglishName}: \"{value}\" is not a valid value.");
      }
      else if (option.Integer != null || option.Double != null)
      {
        value = value ?? RhinoApp.ReadAnswer($"{option.EnglishName} <{option.Shown.Substring(option.EnglishName.Length + 1)}>");
        if (!(option.Integer?.TrySet(value) ?? option.Double.TrySet(value)))
          RhinoApp.WriteLine($"{option.EnglishName}: \"{value}\" is not a valid value.");
      }
      m_option = option;
      return m_result = GetResult.Option;
    }

    public void Dispose() { }
  }
}
