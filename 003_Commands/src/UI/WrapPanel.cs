/*
 * Shows the view model's text in a rich text area under a ruler, with a Wrap check box that turns
 * wrapping on. While wrapping is on, the ruler is enabled and its value sets the text area's width
 * as a share of the visible area. Size changes and ruler value changes all rerun CalcTextWrap,
 * which resizes the text area and refreshes the scroll sizes.
 */
using Commands.ViewModels;
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI;
using Rhino.UI.Controls;
using System;

namespace Commands.UI
{
  class WrapPanel : Panel
  {
    public WrapPanel(TextWrapViewModel viewModel)
    {
      if (viewModel == null)
        throw new ArgumentNullException(nameof(viewModel));

      DataContext = viewModel;
      var richtextarea = new RichTextArea
      {
        Wrap = false
      };
      var ruler = new Ruler()
      {
        MinValue = 0,
        MaxValue = 100,
        TickFrequency = 10,
        Height = 12,
        Enabled = false
      };

      var textbox = new Scrollable
      {
        Padding = new Padding(0, 0, 0, 0),
        ExpandContentWidth = false,
        ExpandContentHeight = false,
        Content = richtextarea
      };

      var wrap_layout = new TableLayout()
      {
        Spacing = new Size(0, 0),
        Padding = new Padding(0, 0, 0, 0),
        Rows =
          {
            new TableRow { Cells = { ruler }, ScaleHeight = false },
            new TableRow { Cells = { textbox }, ScaleHeight = true },
          }
      };
      var wrap_check = new CheckBox
      {
        Text = Localization.LocalizeString("Wrap", 734),
        Checked = false
      };
      var wrapbox = new Scrollable
      {
        Padding = new Padding(0, 0, 0, 0),
        ExpandContentWidth = true,
        ExpandContentHeight = true,
        Content = wrap_layout
      };

      var layout = new TableLayout()
      {
        Spacing = new Size(5, 5),
        Padding = new Padding(10, 10, 10, 10),
        Rows =
          {
            new TableRow { Cells = { wrapbox }, ScaleHeight = true },
            new TableRow { Cells = { wrap_check } }
          }
      };

      Content = layout;

      // Two-way binding keeps the area's Wrap flag and the check box in step in both directions.
      richtextarea.Bind(c => c.Wrap, wrap_check, w => w.Checked, DualBindingMode.TwoWay);
      richtextarea.BindDataContext(t => t.Text, (TextWrapViewModel m) => m.TextString);

      textbox.SizeChanged += (sender, args) =>
      {
        CalcTextWrap(ruler.Enabled, textbox, ruler);
        ruler.MinValue = 0;
        // Resets the ruler's range to its own width, so a ruler value is a width along the ruler.
        ruler.MaxValue = ruler.Width;
      };
      ruler.ValueChanged += (sender, args) => { CalcTextWrap(ruler.Enabled, textbox, ruler); };
      wrapbox.SizeChanged += (sender, args) =>
      {
        var size = new Size(wrap_layout.Size);
        // Keeps the inner layout one unit shorter than the outer scrollable's client height,
        // leaving its width as it is.
        size.Height = wrapbox.ClientSize.Height - 1;
        wrap_layout.Size = size;
        wrapbox.UpdateScrollSizes();
      };
      wrap_check.CheckedChanged += (sender, args) =>
      {
        // A null Checked state counts as checked and enables the ruler.
        ruler.Enabled = wrap_check.Checked ?? true;
        ruler.Update(new Rectangle(ruler.Size));
        CalcTextWrap(ruler.Enabled, textbox, ruler);
      };

    }

    private void CalcTextWrap(bool wrap, Scrollable textbox, Ruler ruler)
    {
      // RichTextArea
      var richtextarea = textbox.Content as TextArea;
      // Width of scrollable area
      var width = textbox.ClientSize.Width - 1;
      // Set RichTextArea to the width of the scrollable area if no text wrap
      // Otherwise don't change the RichTextArea width - user is responsible
      var text_area_width = richtextarea.Width;
      if (wrap)
      {
        // Example: with a range of 0 to 400 and a value of 200, the fraction is 0.5, so a client
        // width of 400 gives a width of 199.
        float range = ruler.MaxValue - ruler.MinValue;
        int value = ruler.Value - ruler.MinValue;
        float fraction = value / range;
        width = (int)(fraction * textbox.ClientSize.Width) - 1;
      }
      if (width != richtextarea.Width)
      {
        // The new width is capped at one less than the scrollable's full width.
        text_area_width = Math.Min(width, textbox.Width - 1);
      }

      // Set up new text area size
      var text_area_size = new Size(text_area_width, textbox.ClientSize.Height - 1);
      // The size is only written when it differs, but the scroll sizes are refreshed every time.
      if (text_area_size != richtextarea.Size)
      {
        richtextarea.Size = text_area_size;
      }
      textbox.UpdateScrollSizes();
    }
  }
}
