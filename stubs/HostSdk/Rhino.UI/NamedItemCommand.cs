// Stand-in for the host SDK's NamedItemCommand: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.UI
{
  public class NamedItemCommand
  {
    public bool MenuSeparatorAfter { get; set; }
    public uint Id { get; set; }
    public bool IsRadio { get; set; }
    public States GetState(List<string> selection) => States.Up;
    public string MenuString() => default;
    public NamedItemCommandArray GetSubCommands() => new NamedItemCommandArray();
    /// <summary>The command's image at that size; none here (the host's images are not here).</summary>
    public System.Drawing.Bitmap Image(System.Drawing.Size size) => null;
    public string SvgResourceId() => default;
    public string SvgResourceIdDisabled() => default;
    public bool Enabled { get; set; }
    public bool Execute() => default;
    public enum States
    {
      Up,
      Down,
      Checked,
      Indeterminate,
      None,
    }

    public bool NeedsSelection { get; set; }

    public string CheckBoxString() => default;

    public string ToolTipString() => default;
  }
}
