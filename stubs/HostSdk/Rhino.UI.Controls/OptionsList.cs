// Stand-in for the host SDK's options list: sections (a caption, maybe with a switch) of labelled controls, one row
// each, in a vertical layout (headless: laid out, not drawn).
using Eto.Forms;

namespace Rhino.UI.Controls
{
  public class OptionsList : Panel
  {
    readonly StackLayout m_layout = new StackLayout { Orientation = Orientation.Vertical, HorizontalContentAlignment = HorizontalAlignment.Stretch };

    public OptionsList(bool compact = false, int right_margin = 0, bool enable_scroll = false)
    {
      Content = m_layout;
    }

    public OptionsList(bool collapsible, OptionsListSection.Width width) : this() { }

    IOptionsListItem Add(Control label, Control control, int indent)
    {
      var row = new StackLayout { Orientation = Orientation.Horizontal, Padding = new Eto.Drawing.Padding(indent * 8, 0, 0, 0), Items = { label, new StackLayoutItem(control, true) } };
      m_layout.Items.Add(row);
      return new Item(row);
    }

    /// <summary>A section's caption row (with the control beside it, e.g. the section's on/off switch).</summary>
    public IOptionsListItem AddSection(string caption, Control control) => Add(new Label { Text = caption }, control, 0);

    public IOptionsListItem AddSection(string caption, int indent = 0) => Add(new Label { Text = caption }, null, indent);

    /// <summary>A row of the section: the label and its control.</summary>
    public IOptionsListItem AddSectionItem(string label, Control control, int indent = 1) => Add(new Label { Text = label }, control, indent);

    public IOptionsListItem AddSectionItem(Label label, bool indented, Control control, bool stretch) => Add(label, control, indented ? 1 : 0);

    class Item : IOptionsListItem
    {
      public Item(Control control) { Control = control; }

      public Control Control { get; }
    }
  }
}
