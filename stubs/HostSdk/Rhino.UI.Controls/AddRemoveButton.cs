using System;
// Stand-in for the host SDK's add/remove button pair: "+" runs its add command, "-" its remove command.
using Eto.Forms;

namespace Rhino.UI.Controls
{
  public class AddRemoveButton : Panel
  {
    readonly Button m_add = new Button { Text = "+" };
    readonly Button m_remove = new Button { Text = "-" };

    public AddRemoveButton()
    {
      Content = new StackLayout { Orientation = Orientation.Horizontal, Items = { m_add, m_remove } };
      m_add.Click += (sender, e) => Added?.Invoke(this, EventArgs.Empty);
      m_remove.Click += (sender, e) => Removed?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>The buttons in a style (as "mac-small"; one look here).</summary>
    public AddRemoveButton(string style) : this() { Style = style; }

    /// <summary>Raised when the add button, or the remove button, is clicked (besides running its command).</summary>
    public event EventHandler Added;
    public event EventHandler Removed;

    public bool AddEnabled
    {
      get => m_add.Enabled;
      set => m_add.Enabled = value;
    }

    public bool RemoveEnabled
    {
      get => m_remove.Enabled;
      set => m_remove.Enabled = value;
    }

    public Command AddCommand
    {
      get => (Command)m_add.Command;
      set => m_add.Command = value;
    }

    public Command RemoveCommand
    {
      get => (Command)m_remove.Command;
      set => m_remove.Command = value;
    }
  }
}
