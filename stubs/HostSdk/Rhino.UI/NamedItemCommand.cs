// Stand-in for the host SDK's NamedItemCommand: a command of a named items list (add, restore, rename, delete, ...), as
// the host's list offers it for its selection; Execute runs it.
using System;
using System.Collections.Generic;

namespace Rhino.UI
{
  public class NamedItemCommand
  {
    readonly string m_text;
    readonly Func<bool> m_execute;

    public NamedItemCommand() { }

    /// <summary>A command of that id and text (its menu string and tool tip) that runs the action.</summary>
    internal NamedItemCommand(uint id, string text, bool enabled, Func<bool> execute)
    {
      Id = id;
      m_text = text;
      Enabled = enabled;
      m_execute = execute;
    }

    public bool MenuSeparatorAfter { get; set; }
    public uint Id { get; set; }
    public bool IsRadio { get; set; }
    public States GetState(List<string> selection) => States.Up;
    public string MenuString() => m_text;
    public NamedItemCommandArray GetSubCommands() => new NamedItemCommandArray();
    /// <summary>The command's image at that size; none here (the host's images are not here).</summary>
    public System.Drawing.Bitmap Image(System.Drawing.Size size) => null;
    public string SvgResourceId() => default;
    public string SvgResourceIdDisabled() => default;
    public bool Enabled { get; set; }
    /// <summary>Runs the command; false when it is disabled or did nothing.</summary>
    public bool Execute() => Enabled && m_execute != null && m_execute();
    public enum States
    {
      Up,
      Down,
      Checked,
      Indeterminate,
      None,
    }

    public bool NeedsSelection { get; set; }

    public string CheckBoxString() => m_text;

    public string ToolTipString() => m_text;
  }
}
