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
    internal string Value, Prompt;

    internal string Shown => Toggle != null ? $"{EnglishName}={Toggle}" : ListValues != null ? $"{EnglishName}={ListValues[CurrentListOptionIndex]}"
      : Integer != null ? $"{EnglishName}={Integer}" : Double != null ? $"{EnglishName}={Double}" : Value != null ? $"{EnglishName}={Value}" : EnglishName;
  }
}
