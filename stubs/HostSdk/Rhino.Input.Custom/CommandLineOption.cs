// Stand-in for the host SDK's command-line option, as a prompt reports the one picked.
namespace Rhino.Input.Custom
{
  public class CommandLineOption
  {
    internal CommandLineOption(int index, string englishName) { Index = index; EnglishName = englishName; }

    public int Index { get; }

    public string EnglishName { get; }

    public string LocalName => EnglishName;

    public int CurrentListOptionIndex { get; internal set; } = -1;

    internal OptionToggle Toggle;
    internal string[] ListValues;
    internal OptionInteger Integer;
    internal OptionDouble Double;
    internal OptionColor Color;
    internal bool Hidden;
    /// <summary>An option that shows a value (its name=value); picking it answers with the value typed after it.</summary>
    internal string Value, Prompt;

    /// <summary>The value typed with an option that shows a value (Name=Value); empty when none was typed.</summary>
    public string StringOptionValue { get; internal set; } = "";

    internal string Shown => Toggle != null ? $"{EnglishName}={Toggle}" : ListValues != null ? $"{EnglishName}={ListValues[CurrentListOptionIndex]}"
      : Integer != null ? $"{EnglishName}={Integer}" : Double != null ? $"{EnglishName}={Double}" : Color != null ? $"{EnglishName}={Color}"
      : Value != null ? $"{EnglishName}={Value}" : EnglishName;
  }
}
