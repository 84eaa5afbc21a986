/*
 * Hidden command that registers the settings panel and opens it. It stores a flag in plug-in
 * settings recording that registration happened, so the panel is registered again the next time
 * the command is constructed.
 */
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;
using Command = Rhino.Commands.Command;

namespace Commands.Commands.Developer
{
  [Rhino.Commands.CommandStyle(Style.Hidden)]
  public class TestRhinoUiSettings : Command
  {
    /// <summary>
    /// Set by the constructor so that other code, such as the multi-document panel's button, can
    /// ask this command to register the panel.
    /// </summary>
    internal static TestRhinoUiSettings Instance { get; private set; }

    public TestRhinoUiSettings()
    {
      Instance = this;
      if (PanelPrviouslyRegistered)
        RegisterPanel();
    }
    bool PanelPrviouslyRegistered
    {
      get
      {
        return Settings.GetBool("PanelPrviouslyRegistered", false);
      }
      set
      {
        Settings.SetBool("PanelPrviouslyRegistered", value);
      }
    }
    public override string EnglishName => "TestRhinoUiSettings";

    private bool m_panel_registered;

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      RegisterPanel();
      Panels.OpenPanel(typeof(RhinoUiSettingsPanel).GUID);
      return Result.Success;
    }

    internal void RegisterPanel()
    {
      // Prevents registering twice from the same instance, whether the call comes from the
      // constructor, the command or a panel button.
      if (m_panel_registered)
        return;
      Panels.RegisterPanel(PlugIn, typeof(RhinoUiSettingsPanel), Localization.LocalizeString("Rhino UI Settings", 1292),
        CommandsPlugIn.GetIcon("ico_gear_hot.ico"), PanelType.System);
      // Also persists the flag that the constructor reads.
      PanelPrviouslyRegistered = m_panel_registered = true;
    }
  }
}
