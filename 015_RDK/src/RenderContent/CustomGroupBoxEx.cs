/*
 * Builds a group-box-like frame from a TableLayout: a top border strip carrying a title and a
 * remove button, a middle row with left border, Content panel and right border, and a bottom
 * border strip. Callers place their controls inside Content and can register them in the keyed
 * dictionaries exposed as properties; the box only creates those dictionaries and hands them out.
 * A click on the top strip's remove button arrives here as a PropertyChanged event from that strip
 * and is re-raised to this box's own subscribers under the name "RemoveButtonClick".
 */
using System.Collections.Generic;

using Rhino.UI;

using Eto.Drawing;
using Eto.Forms;
using Rhino.PlugIns;
using System.Drawing.Drawing2D;
using Rhino.UI.Controls;
using Rhino.Render;
using RDK;
using Rhino.ApplicationSettings;
using Rhino.Display;
using Rhino.Runtime;
using System.ComponentModel;
using System.Runtime.CompilerServices;


using RDK.Utilities;
using RDK.Panels.Snapshots;


namespace RDK.RenderContent
{
  class CustomGroupBoxEx:Eto.Forms.TableLayout, INotifyPropertyChanged
  {


    public Eto.Forms.Panel Content;
    public string Param;
    GroupBoxBorderEx m_top;
    Dictionary<string, RDK.Controls.SubNodeCtrl> m_controls;
    Dictionary<string, CustomCheckBox> m_checkboxes;
    Dictionary<string, CustomNumericUpDown> m_numeric_updowns;
    Dictionary<string, RDK.Controls.ColorButton> m_color_buttons;
    Dictionary<string, RDK.Controls.DynamicLabel> m_title_labels;
    TableLayout m_title_layout;



    /// <summary>
    /// Passes straight through to the base control's visibility.
    /// </summary>
    public override bool Visible
    {
      get
      {
        return base.Visible;
      }
      set
      {
        base.Visible = value;
      }
    }

    /// <summary>
    /// The dictionaries are created empty in the constructor and returned by reference, so callers
    /// add and look up controls in them directly.
    /// </summary>
    public Dictionary<string, RDK.Controls.SubNodeCtrl> SubNodeControls
    {
      get { return m_controls; }
    }

    public Dictionary<string, CustomCheckBox> CheckBoxes
    {
      get { return m_checkboxes; }
    }

    public Dictionary<string, CustomNumericUpDown> NumericUpDowns
    {
      get { return m_numeric_updowns; }
    }

    public Dictionary<string, RDK.Controls.ColorButton> ColorButtons
    {
      get { return m_color_buttons; }
    }

    public Dictionary<string, RDK.Controls.DynamicLabel> TitleLabels
    {
      get { return m_title_labels; }
    }

    public TableLayout TitleLayout
    {
      set { m_title_layout = value; }
    }




    /// <summary>
    /// Write-only; the string is stored on the top border strip, which draws it as the title when
    /// it paints.
    /// </summary>
    public string Text
    {
      set
      {
        m_top.Text = value;
      }
    }


    public CustomGroupBoxEx(string param)
    {
      Param = param;

      // The box starts hidden, so a caller must set Visible to true before it shows.
      Visible = false;

      this.Padding = new Eto.Drawing.Padding(0, 0, 5, 2);
      Content = new Eto.Forms.Panel();
      Content.Padding = new Eto.Drawing.Padding(6, 4, 4, 0);
      m_controls = new Dictionary<string, RDK.Controls.SubNodeCtrl>();
      m_checkboxes = new Dictionary<string, CustomCheckBox>();
      m_numeric_updowns = new Dictionary<string, CustomNumericUpDown>();
      m_color_buttons = new Dictionary<string, RDK.Controls.ColorButton>();
      m_title_labels = new Dictionary<string, RDK.Controls.DynamicLabel>();

      // Top and bottom strips are TopBottomBorderHeigth (16) high, while the left and right strips
      // are LeftRightBorderWidth (1) wide.
      m_top = new GroupBoxBorderEx(GroupBoxBorderTypeEx.Top) { Height = (int)GroupBoxBorderEx.TopBottomBorderHeigth, Width = (int)GroupBoxBorderEx.TopBottomBorderHeigth };

      GroupBoxBorderEx bottom = new GroupBoxBorderEx(GroupBoxBorderTypeEx.Bottom)
      {
        Height = (int)GroupBoxBorderEx.TopBottomBorderHeigth,
        Width = (int)GroupBoxBorderEx.TopBottomBorderHeigth
      };

      GroupBoxBorderEx right = new GroupBoxBorderEx(GroupBoxBorderTypeEx.Right)
      {
        Height = (int)GroupBoxBorderEx.TopBottomBorderHeigth,
        Width = (int)GroupBoxBorderEx.LeftRightBorderWidth
      };

      GroupBoxBorderEx left = new GroupBoxBorderEx(GroupBoxBorderTypeEx.Left)
      {
        Height = (int)GroupBoxBorderEx.TopBottomBorderHeigth,
        Width = (int)GroupBoxBorderEx.LeftRightBorderWidth
      };

      // Only the Content cell scales horizontally, so the 1-unit side strips keep their width and
      // the content takes the rest.
      TableLayout middle = new TableLayout
      {
        Rows =
        {
          new TableRow(
            new TableCell(left, false),
            new TableCell(Content, true),
            new TableCell(right, false)),
          null
        }
      };

      // Top and bottom rows keep a fixed height; only the middle row grows with the layout.
      TableRow top_row = new TableRow(new TableCell(m_top)) { ScaleHeight = false };
      TableRow bottom_row = new TableRow(new TableCell(bottom)) { ScaleHeight = false };
      TableRow middle_row = new TableRow(new TableCell(middle)) { ScaleHeight = true };

      Rows.Add(top_row);
      Rows.Add(middle_row);
      Rows.Add(bottom_row);

      // The border strip raises PropertyChanged only from its remove button, so every event from
      // it means a remove click.
      m_top.PropertyChanged += TopBorderPropertyChanged;
    }

    /// <summary>
    /// The incoming property name is ignored and replaced with "RemoveButtonClick", so subscribers
    /// of this box see the same name the border strip uses.
    /// </summary>
    private void TopBorderPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      //fired when the remove button is clicked
      this.OnPropertyChanged("RemoveButtonClick");
    }


    /// <summary>
    /// event notification
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// event notification
    /// </summary>
    /// <param name="memberName"></param>
    protected void OnPropertyChanged([CallerMemberName] string memberName = null)
    {
      // Raising is skipped when nothing has subscribed.
      if (this.PropertyChanged != null)
      {
        this.PropertyChanged.Invoke(this, new PropertyChangedEventArgs(memberName));
      }
    }


  }
}
