// Stand-in for the host SDK's prompt base: the prompt and its options print on the host's command line,
// and the answer is the next line. An option answers by its name, `Name=Value` or the name and then the
// value; an empty line is "nothing" (or the default number, where numbers are taken); `Cancel`, `Escape` or the end
// of input cancels.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.UI;

namespace Rhino.Input.Custom
{
  public abstract class GetBaseClass : IDisposable
  {
    readonly List<CommandLineOption> m_options = new List<CommandLineOption>();
    string m_prompt = "", m_promptDefault = "";
    bool m_acceptNothing, m_acceptNumber, m_acceptZero, m_hasDefaultNumber;
    double m_number;
    CommandLineOption m_option;
    GetResult m_result = GetResult.NoResult;

    public void SetCommandPrompt(string prompt) => m_prompt = prompt;

    /// <summary>The default shown in angle brackets after the prompt.</summary>
    public void SetCommandPromptDefault(string defaultValue) => m_promptDefault = defaultValue ?? "";

    /// <summary>With numbers accepted, a number typed is the answer (GetResult.Number); zero only when acceptZero.</summary>
    public void AcceptNumber(bool enable, bool acceptZero)
    {
      m_acceptNumber = enable;
      m_acceptZero = acceptZero;
    }

    /// <summary>Where numbers are taken, an empty answer gives this number.</summary>
    public void SetDefaultNumber(double defaultNumber)
    {
      m_number = defaultNumber;
      m_hasDefaultNumber = true;
    }

    public double Number() => m_number;

    /// <summary>Takes the answer as the number when numbers are accepted and it is one.</summary>
    internal bool TakeNumber(string answer)
    {
      if (!m_acceptNumber || !double.TryParse(answer, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var number)
        || (number == 0 && !m_acceptZero))
        return false;
      m_number = number;
      return true;
    }

    /// <summary>The number a number prompt read.</summary>
    internal double NumberValue
    {
      set => m_number = value;
    }

    public void AcceptNothing(bool enable) => m_acceptNothing = enable;

    /// <summary>With strings accepted, a word that is no option answers an option prompt (GetResult.String).</summary>
    public void AcceptString(bool enable) => StringAccepted = enable;

    internal bool StringAccepted { get; private set; }

    bool m_hasDefaultString;

    /// <summary>Shown as the prompt's default; an empty answer then accepts it (as "nothing", the caller keeps the default).</summary>
    public void SetDefaultString(string defaultValue)
    {
      SetCommandPromptDefault(defaultValue);
      m_hasDefaultString = true;
      DefaultString = defaultValue;
    }

    /// <summary>No command runs inside a prompt here.</summary>
    public void EnableTransparentCommands(bool enable) { }

    public void ClearCommandOptions() => m_options.Clear();

    public int AddOption(string englishName) => Add(new CommandLineOption(m_options.Count + 1, englishName));

    /// <summary>An option shown with its value (Name=Value); picking it is the caller's to act on.</summary>
    public int AddOption(string englishName, string englishValue) => Add(new CommandLineOption(m_options.Count + 1, englishName) { Value = englishValue });

    /// <summary>As AddOption(name, value); a hidden option is listed here too.</summary>
    public int AddOption(string englishOption, string englishOptionValue, bool hiddenOption) => AddOption(englishOption, englishOptionValue);

    public int AddOptionInteger(string englishName, ref OptionInteger intValue, string prompt) =>
      Add(new CommandLineOption(m_options.Count + 1, englishName) { Integer = intValue, Prompt = prompt });

    public int AddOptionToggle(string englishName, ref OptionToggle toggleValue) =>
      Add(new CommandLineOption(m_options.Count + 1, englishName) { Toggle = toggleValue });

    /// <summary>A list option of the enum's names, on the current value.</summary>
    public int AddOptionEnumList<T>(string englishOptionName, T defaultValue) where T : struct, System.Enum =>
      AddOptionList(englishOptionName, System.Enum.GetNames(typeof(T)), System.Array.IndexOf(System.Enum.GetValues(typeof(T)), defaultValue));

    public int AddOptionList(string englishOptionName, IEnumerable<string> listValues, int listCurrentIndex) =>
      Add(new CommandLineOption(m_options.Count + 1, englishOptionName) { ListValues = listValues.ToArray(), CurrentListOptionIndex = listCurrentIndex });

    public int AddOptionInteger(string englishName, ref OptionInteger intValue) =>
      Add(new CommandLineOption(m_options.Count + 1, englishName) { Integer = intValue });

    public int AddOptionDouble(string englishName, ref OptionDouble numberValue) =>
      Add(new CommandLineOption(m_options.Count + 1, englishName) { Double = numberValue });

    public int AddOption(LocalizeStringPair optionName, LocalizeStringPair optionValue) => AddOption(optionName.English, optionValue?.English);

    /// <summary>A hidden option is not shown in the prompt, but answers when typed.</summary>
    public int AddOption(LocalizeStringPair optionName, LocalizeStringPair optionValue, bool hiddenOption) =>
      Add(new CommandLineOption(m_options.Count + 1, optionName.English) { Value = optionValue?.English ?? "", Hidden = hiddenOption });

    public int AddOptionColor(LocalizeStringPair optionName, ref OptionColor colorValue) =>
      Add(new CommandLineOption(m_options.Count + 1, optionName.English) { Color = colorValue });

    public int AddOptionList(LocalizeStringPair optionName, IEnumerable<LocalizeStringPair> listValues, int listCurrentIndex) =>
      AddOptionList(optionName.English, listValues.Select(v => v.English), listCurrentIndex);

    public int AddOptionToggle(LocalizeStringPair optionName, ref OptionToggle toggleValue) => AddOptionToggle(optionName.English, ref toggleValue);

    public int AddOptionInteger(LocalizeStringPair optionName, ref OptionInteger intValue) => AddOptionInteger(optionName.English, ref intValue);

    public int AddOptionDouble(LocalizeStringPair optionName, ref OptionDouble numberValue) => AddOptionDouble(optionName.English, ref numberValue);

    /// <summary>The prompt is what asks for the number when the option is picked without a value.</summary>
    public int AddOptionDouble(LocalizeStringPair optionName, ref OptionDouble numberValue, string prompt) =>
      Add(new CommandLineOption(m_options.Count + 1, optionName.English) { Double = numberValue, Prompt = prompt });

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

    /// <summary>Cancel for a cancelled prompt; any answer, Enter (nothing) too, is a success the caller goes on from.</summary>
    public Commands.Result CommandResult() => m_result == GetResult.Cancel ? Commands.Result.Cancel : Commands.Result.Success;

    /// <summary>The default string a text prompt answers an empty line with.</summary>
    internal string DefaultString { get; private set; }

    /// <summary>
    /// Prints the prompt, reads the answer and handles it when it is an option, "nothing" or a cancel.
    /// Anything else is handed back to the subclass in <paramref name="answer"/> with NoResult.
    /// </summary>
    internal GetResult Ask(out string answer)
    {
      m_option = null;
      var shown = m_options.Any(o => !o.Hidden) ? $" ( {string.Join(" ", m_options.Where(o => !o.Hidden).Select(o => o.Shown))} )" : "";
      var promptDefault = DefaultString != null ? $" <{DefaultString}>" : m_promptDefault.Length > 0 ? $" <{m_promptDefault}>" : "";
      answer = RhinoApp.ReadAnswer(m_prompt + promptDefault + shown);
      if (answer == null || answer.Equals("Cancel", StringComparison.OrdinalIgnoreCase) || answer.Equals("Escape", StringComparison.OrdinalIgnoreCase))
        return m_result = GetResult.Cancel;
      if (answer.Length == 0)
        return m_result = m_acceptNumber && m_hasDefaultNumber ? GetResult.Number : m_acceptNothing || m_hasDefaultString ? GetResult.Nothing : GetResult.Cancel;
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
      else if (option.Color != null)
      {
        value = value ?? RhinoApp.ReadAnswer($"{option.EnglishName} <{option.Color}>");
        if (!option.Color.TrySet(value))
          RhinoApp.WriteLine($"{option.EnglishName}: \"{value}\" is not a valid value.");
      }
      else if (option.Value != null)
        option.StringOptionValue = value ?? "";
      else if (option.Integer != null || option.Double != null)
      {
        value = value ?? RhinoApp.ReadAnswer($"{option.Prompt ?? option.EnglishName} <{option.Shown.Substring(option.EnglishName.Length + 1)}>");
        if (!(option.Integer?.TrySet(value) ?? option.Double.TrySet(value)))
          RhinoApp.WriteLine($"{option.EnglishName}: \"{value}\" is not a valid value.");
      }
      m_option = option;
      return m_result = GetResult.Option;
    }

    public void Dispose() { }
  }
}
