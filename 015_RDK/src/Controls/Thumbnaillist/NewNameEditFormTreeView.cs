using System;
using Rhino;
using Rhino.UI.Controls;
using Rhino.Display;
using Rhino.Commands;
using RDK.Controls.ThumbnailUI;
using Rhino.Render;
using Rhino.UI;
using Eto.Drawing;
using Eto.Forms;

namespace RDK.Controls.Thumbnaillist
{
	using RenderContent = Rhino.Render.RenderContent;
	/// <summary>
	/// NewNameEditFormTreeView class
	/// </summary>
	internal class NewNameEditFormTreeView : Form
	{		
    private string m_item_name;
     InternalThumbData m_item_data;
    TableLayout m_layout;
    private TextBox m_text_box;
    CustomTreeGridItem m_item;
    bool m_closing;
    /// <summary>
    /// Set when the content has several underlying instances, so no single name can be shown.
    /// </summary>
    bool m_bNameVaries = false;

		/// <summary>
		/// ItemName
		/// </summary>
		public string ItemName
		{
			get { return m_item_name; }
			set
			{
				if (value.CompareTo(m_item_name) != 0)
				{
					m_item_name = value;
				}
			}
		}

		/// <summary>
		/// Custom constructor
		/// </summary>
		public NewNameEditFormTreeView(CustomTreeGridItem item)
		{
			m_item = item;
      m_closing = false;

      m_item_data = m_item.ThumbData;

      WindowStyle = WindowStyle.None;
      ShowInTaskbar = false;
      Maximizable = false;
      Resizable = false;
    BackgroundColor = SystemColors.ControlBackground;

      m_text_box = new TextBox();

      Rhino.Render.RenderContentCollection contents = new RenderContentCollection();
      int count = 0;
      // Only the number of instances matters; more than one leaves the box empty.
      if (item.ThumbData.Content.GetUnderlyingInstances(contents))
      {
        foreach (RenderContent rc in contents)
        {
          count++;
        }
      }
      if (count > 1)
        m_bNameVaries = true;

      if (m_bNameVaries)
        m_text_box.Text = "";
      else
        m_text_box.Text = item.ThumbData.Name;
      m_text_box.Font = Rhino.Resources.EtoFonts.NormalFont;

      m_layout = new TableLayout
      {
        Rows = { new TableRow { Cells = {m_text_box}}}
      };
      Content = m_layout;
    }

		public void Terminate()
		{
			try
			{
				m_closing = true;
				Close();
			}
			catch{}
		}

		/// <summary>
		/// Register the event listeners for this UI control
		/// </summary>
		private void RegisterControlEvents()
		{
      m_text_box.KeyUp += OnTextKeyUp;
		}

		/// <summary>
		/// Un-Register the event listeners for this UI control
		/// </summary>
		private void UnRegisterControlEvents()
		{
      m_text_box.KeyUp -= OnTextKeyUp;
    }

		/// <summary>
		/// Called when the dialog box is created.
		/// </summary>
		/// <param name="e">Standard event argument</param>
		protected override void OnLoadComplete(EventArgs e)
		{
			base.OnLoadComplete(e);

			RegisterControlEvents();
		}
			
		/// <summary>
		/// Called when the UI dialog box is closed.
		/// </summary>
		/// <param name="e">Standard event argument</param>
		protected override void OnUnLoad(EventArgs e)
		{
			base.OnUnLoad(e);

			// Cleanup our event handlers
			UnRegisterControlEvents();
		}

    private void OnTextKeyUp(object sender, KeyEventArgs e)
    {
      // Enter with an empty box does nothing, so the box cannot be committed empty this way.
      if (e.Key == Keys.Enter && m_text_box.Text.Length > 0)
      {
        m_closing = true;
        Close();
      }
    }

    /// <summary>
    /// Closing on Enter also loses focus, so the name is written here in both cases.
    /// </summary>
    protected override void OnLostFocus(EventArgs e)
    {
			// When names vary, an empty box keeps the existing names instead of clearing them.
			if (m_bNameVaries == false || !m_text_box.Text.Equals(string.Empty))
			{
				m_item_data.Name = m_text_box.Text;
				m_item.Name = m_item_data.Name;
			}
			
			// m_closing stops a second Close when the form is already closing.
			if(!m_closing)
				Close();
    }
  }
}
