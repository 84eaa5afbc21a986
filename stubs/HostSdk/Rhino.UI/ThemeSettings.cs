// Stand-in for the host SDK's ThemeSettings: the colours of the host's user interface theme (Eto's system colours).
using System;
using Eto.Drawing;

namespace Rhino.UI
{
  public static class ThemeSettings
  {
    public class StateColors
    {
      public Color Background { get; set; } = SystemColors.ControlBackground;

      public Color Foreground { get; set; } = SystemColors.ControlText;
    }

    public class ListColors
    {
      public StateColors Enabled { get; } = new StateColors();
    }

    public class TextColors
    {
      public Color Enabled { get; set; } = SystemColors.ControlText;
    }

    public class ContentColors
    {
      public ListColors List { get; } = new ListColors();

      public TextColors Text { get; } = new TextColors();

      public Color Highlight { get; set; } = SystemColors.Highlight;

      public Color HighlightHover { get; set; } = SystemColors.Highlight;
    }

    public class FrameColors
    {
      public Color Background { get; set; } = SystemColors.Control;
    }

    public static ContentColors Content { get; } = new ContentColors();

    public static FrameColors Frame { get; } = new FrameColors();

    public static event EventHandler ThemeChanged;
  }
}
