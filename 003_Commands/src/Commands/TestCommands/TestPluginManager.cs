/*
 * Hidden test command that shows the plug-in manager panel in a modal dialog. Its constructor
 * stores the instance for the static Instance property and reads a boolean setting, defaulting to
 * false, into ShowPluginManager.
 */
using Rhino;
using Rhino.Commands;
using Rhino.UI.Forms;
using Commands.UI;

namespace Commands.Commands.TestCommands
{
  [CommandStyle(Style.Hidden)]
  public class TestPluginManager : Command
  {
    static TestPluginManager _instance;
    public static bool ShowPluginManager;
    public bool GetPluginManagerVisibleState()
    {
      return Settings.GetBool("EnableETOPluginManger", false);
    }
    public TestPluginManager()
    {
      _instance = this;
      ShowPluginManager = GetPluginManagerVisibleState();
    }

    ///<summary>The only instance of the TestPluginManager command.</summary>
    public static TestPluginManager Instance
    {
      get { return _instance; }
    }

    public override string EnglishName => "TestPluginManager";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      CommandDialog c = new CommandDialog();
      c.Content = new PluginManagerPanel();
      c.Width = 600;
      c.ShowModal();
      // The command reports Cancel however the dialog was closed.
      return Result.Cancel;
    }
  }
}
