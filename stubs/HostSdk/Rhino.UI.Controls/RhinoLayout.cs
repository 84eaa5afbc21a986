// Stand-in for the host SDK's layout helper: the spacing and padding its dialogs and panels use.
using Eto.Drawing;

namespace Rhino.UI.Controls
{
  public static class RhinoLayout
  {
    public enum SpacingType
    {
      Default,
      EtoDefault,
      Normal,
      Small,
      SpacingSmall,
      SmallRelated,
      Paragraph,
      Dialog,
    }

    public enum PaddingType
    {
      Default,
      PaddingSmall,
      Panel,
      Dialog,
      Wide,
    }

    /// <summary>The space between controls of that kind of layout.</summary>
    public static Size Spacing(SpacingType type = SpacingType.Default)
    {
      switch (type)
      {
        case SpacingType.SpacingSmall:
        case SpacingType.Small:
        case SpacingType.SmallRelated:
          return new Size(4, 4);
        case SpacingType.Paragraph:
          return new Size(12, 12);
        case SpacingType.Dialog:
          return new Size(8, 8);
        default:
          return new Size(6, 6);
      }
    }

    /// <summary>The space around the content of that kind of layout.</summary>
    public static Padding Padding(PaddingType type = PaddingType.Default)
    {
      switch (type)
      {
        case PaddingType.PaddingSmall:
          return new Padding(4);
        case PaddingType.Dialog:
        case PaddingType.Wide:
          return new Padding(12);
        default:
          return new Padding(8);
      }
    }

    /// <summary>A caption with a line after it (the line draws nothing here).</summary>
    public static LabelSeparator NewLabelSeparator(string text = null) => new LabelSeparator { Text = text };

    public static Eto.Forms.Label NewLabel(string text) => new Eto.Forms.Label { Text = text };

    /// <summary>The button with the host's open-file picture (none here).</summary>
    public static ImageButton NewFileOpenImageButton() => new ImageButton();
  }
}
