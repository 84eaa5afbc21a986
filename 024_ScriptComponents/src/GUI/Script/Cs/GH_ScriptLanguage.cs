/*
 * Lists the script languages a component can report, with None as zero.
 */
namespace GUI.Script.Cs
{
  public enum GH_ScriptLanguage
  {
    None = 0,
    VB = 1,
    CS = 2
  }
}
