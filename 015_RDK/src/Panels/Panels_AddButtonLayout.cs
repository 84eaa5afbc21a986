/*
 * Places an AddButton at the top left of a table layout and re-raises its click as the layout's
 * own AddButtonClicked event, with the layout as sender. ExpandedItem pairs an id with an expanded
 * flag.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Eto.Forms;
using Eto.Drawing;

namespace RDK.Panels
{
  public class AddButtonLayout : TableLayout
  {
    public event PropertyChangedEventHandler AddButtonClicked;

    readonly AddButton m_button;

    public ContextMenu ContextMenu
    {
      get { return m_button.ContextMenu; }
      set { m_button.ContextMenu = value; }
    }

    public AddButtonLayout(int size)
    {
      m_button = new AddButton(size);
      // The trailing null cell and the null row take up the spare width and height, keeping the
      // button at its own size.
      Rows.Add(new TableRow(new TableCell(m_button, false), null));
      Rows.Add(null);
      m_button.AddButtonClicked += ButtonClicked;
    }

    private void ButtonClicked(object sender, PropertyChangedEventArgs e)
    {
      OnAddButtonClicked("OnAddButtonClicked");
    }

    private void OnAddButtonClicked([CallerMemberName] string memberName = null)
    {
      AddButtonClicked?.Invoke(this, new PropertyChangedEventArgs(memberName));
    }
  }

  public class ExpandedItem
  {
    private Guid m_id = Guid.Empty;
    private bool m_expanded = false;

    public ExpandedItem(Guid uuid, bool expanded)
    {
      m_id = uuid;
      m_expanded = expanded;
    }
    public Guid Id
    {
      get { return m_id; }
      // The setters assign only on change and raise no notification.
      set
      {
        if (value != m_id)
        {
          m_id = value;
        }
      }
    }
    public bool Expanded
    {
      get { return m_expanded; }
      set
      {
        if (value != m_expanded)
        {
          m_expanded = value;
        }
      }
    }
  }
}
