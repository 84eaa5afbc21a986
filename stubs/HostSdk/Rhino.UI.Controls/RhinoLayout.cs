// Stand-in for the host SDK's layout helper: the spacing and padding its dialogs and panels use, and the panel host's
// background colour, which a control can keep its own of.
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
      Tiny,
      xs,
      ExtraSmall,
      Tight,
      Medium,
      Control,
      ControlSameType,
      Standard,
      SpacedWithinGroup,
      Editor,
      MaterialEditors,
      Comfortable,
      Separated,
      NewLine,
      PaddingIndentation,
      Horizontal,
      Custom,
    }

    public enum PaddingType
    {
      Default,
      SmallSpacing,
      PaddingSmall,
      Panel,
      Dialog,
      Wide,
      Small,
      SmallControl,
      Medium,
      MediumControl,
      TableLayout,
      StackedGroupPanel,
      OptionsDialogSectionV,
      Window,
      DialogCenter,
      Comfortable,
    }

    /// <summary>The width of a splitter's bar, in pixels.</summary>
    public static int SplitterWidth => 4;

    public enum WidthControlType
    {
      NumericUpDown,
    }

    /// <summary>The width the host gives controls of that kind in its panels.</summary>
    public static int FixedWidth(WidthControlType type) => 80;

    /// <summary>The space between controls of that kind of layout.</summary>
    public static Size Spacing(SpacingType type = SpacingType.Default)
    {
      switch (type)
      {
        case SpacingType.Tiny:
        case SpacingType.xs:
        case SpacingType.ExtraSmall:
        case SpacingType.Tight:
          return new Size(2, 2);
        case SpacingType.SpacingSmall:
        case SpacingType.Small:
        case SpacingType.SmallRelated:
          return new Size(4, 4);
        case SpacingType.Paragraph:
        case SpacingType.Comfortable:
        case SpacingType.Separated:
        case SpacingType.NewLine:
          return new Size(12, 12);
        case SpacingType.PaddingIndentation:
          return new Size(16, 16);
        case SpacingType.Dialog:
          return new Size(8, 8);
        default:
          return new Size(6, 6);
      }
    }

    /// <summary>The space around the content of that kind of layout.</summary>
    /// <summary>The same space on every side.</summary>
    public static Padding Padding(int all) => new Padding(all);

    public static Padding Padding(PaddingType type = PaddingType.Default)
    {
      switch (type)
      {
        case PaddingType.PaddingSmall:
        case PaddingType.SmallSpacing:
        case PaddingType.Small:
        case PaddingType.SmallControl:
          return new Padding(4);
        case PaddingType.Dialog:
        case PaddingType.Wide:
        case PaddingType.Window:
        case PaddingType.DialogCenter:
        case PaddingType.Comfortable:
          return new Padding(12);
        default:
          return new Padding(8);
      }
    }

    /// <summary>A caption with a line after it (the line draws nothing here).</summary>
    public static LabelSeparator NewLabelSeparator(string text = null) => new LabelSeparator { Text = text };

    public static LabelSeparator NewLabelSeparator(string text, Eto.Forms.WrapMode wrap) => new LabelSeparator { Text = text, Wrap = wrap };

    public static Eto.Forms.Label NewLabel(string text) => new Eto.Forms.Label { Text = text };

    /// <summary>A stepper of increments starting at the value.</summary>
    public static NumericUpDownByOrderOfMagnitude NewNumericUpDownByOrderOfMagnitude(double value, bool forceForEmptyField = false)
    {
      var box = new NumericUpDownByOrderOfMagnitude();
      box.SetBaseValue(value);
      return box;
    }

    /// <summary>A label and a control side by side, in a table of one row.</summary>
    public static Eto.Forms.TableLayout LabelTableLayout(string label, Eto.Forms.Control control, bool stretch = true, SpacingType horiz_spacing = SpacingType.Default) =>
      new Eto.Forms.TableLayout(new Eto.Forms.TableRow(NewLabel(label), new Eto.Forms.TableCell(control, stretch))) { Spacing = Spacing(horiz_spacing) };

    /// <summary>A table row of a label and a control.</summary>
    public static Eto.Forms.TableRow LabelRow(string label, Eto.Forms.Control control) => new Eto.Forms.TableRow(NewLabel(label), control);

    /// <summary>The colours the panel host's style gives a control, which a control can keep its own of.</summary>
    public enum DisablePanelColorStylingProperty
    {
      ControlBackgroundColor,
      All,
    }

    /// <summary>The colours each control keeps its own of.</summary>
    static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Eto.Forms.Control, System.Collections.Generic.HashSet<DisablePanelColorStylingProperty>> g_own_colors =
      new System.Runtime.CompilerServices.ConditionalWeakTable<Eto.Forms.Control, System.Collections.Generic.HashSet<DisablePanelColorStylingProperty>>();

    /// <summary>The control keeps its own colour of that kind: the panel host's style leaves it.</summary>
    public static void DisablePanelColorStyling(Eto.Forms.Control control, DisablePanelColorStylingProperty property) => g_own_colors.GetOrCreateValue(control).Add(property);

    /// <summary>The panel host's style gives the control that colour again (at once when asked).</summary>
    public static void EnablePanelColorStyling(Eto.Forms.Control control, DisablePanelColorStylingProperty property, bool applyNow)
    {
      g_own_colors.GetOrCreateValue(control).Remove(property);
      if (applyNow)
        ApplyPanelHostStyle(control);
    }

    /// <summary>Gives the control the panel's background colour, unless it keeps its own.</summary>
    public static void ApplyPanelHostStyle(Eto.Forms.Control control)
    {
      if (!g_own_colors.GetOrCreateValue(control).Contains(DisablePanelColorStylingProperty.ControlBackgroundColor) && !g_own_colors.GetOrCreateValue(control).Contains(DisablePanelColorStylingProperty.All))
        control.BackgroundColor = Eto.Drawing.SystemColors.Control;
    }

    /// <summary>The button with the host's open-file picture (none here).</summary>
    public static ImageButton NewFileOpenImageButton() => new ImageButton();
  }
}
