// Stand-in for the host SDK's list of commands that the Enter key does not repeat: kept for the session.
namespace Rhino.ApplicationSettings
{
  public static class NeverRepeatList
  {
    static string[] g_names = new string[0];

    public static string[] CommandNames() => (string[])g_names.Clone();

    public static int SetList(string[] commandNames)
    {
      g_names = (string[])(commandNames ?? new string[0]).Clone();
      return g_names.Length;
    }
  }
}
