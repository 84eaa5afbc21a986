// Stand-in for the host SDK's floating number box: a small window over a control holding a text box with a number
// (and its suffix, e.g. a degree sign) that the user edits in place.
using System.Globalization;
using Eto.Forms;

namespace Rhino.UI.Controls
{
  public class CustomTextEditBox : Form
  {
    readonly TextBox m_text = new TextBox();
    readonly int m_decimals;
    readonly string m_suffix;

    public CustomTextEditBox(float value, int decimals, int precision, string suffix)
    {
      m_decimals = decimals;
      m_suffix = suffix ?? "";
      Content = m_text;
      Value = value;
    }

    /// <summary>The number the box shows; 0 when its text is no number.</summary>
    public float Value
    {
      get => float.TryParse(m_text.Text.Replace(m_suffix, "").Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : 0f;
      set => m_text.Text = value.ToString("F" + m_decimals, CultureInfo.InvariantCulture) + m_suffix;
    }

    /// <summary>Whether the box shows a text in place of a number (where values vary).</summary>
    public bool ShowAlternateText { get; set; }

    public Eto.Drawing.Font Font
    {
      get => m_text.Font;
      set => m_text.Font = value;
    }
  }
}
