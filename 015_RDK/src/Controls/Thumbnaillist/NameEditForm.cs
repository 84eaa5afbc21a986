/*
 * A borderless pop-up form with a single text box for renaming a thumbnail item. The constructor
 * counts the item content's underlying instances, and if there is more than one, the name counts
 * as varying and the box starts empty. Key handling is attached on load and detached on unload.
 * Losing focus writes the text to the item data and label, then closes the form unless a close is
 * already under way.
 */
namespace RDK.Controls.Thumbnaillist
{
    using Eto.Drawing;
    using Eto.Forms;
    using RDK.Controls.ThumbnailUI;
    using Rhino.Render;
    using Rhino.Resources;
    using System;

    internal class NameEditForm : Form
    {
        private string m_item_name;
        private InternalThumbData m_item_data;
        private TableLayout m_layout;
        private TextBox m_text_box;
        private Item m_item;
        /// <summary>
        /// Set before each deliberate Close so that OnLostFocus skips its own Close call.
        /// </summary>
        private bool m_closing;
        /// <summary>
        /// True when the content has more than one underlying instance. An empty box then leaves
        /// the existing name untouched.
        /// </summary>
        private bool m_bNameVaries;

        public string ItemName
        {
            get 
            {
                return m_item_name;
            }
            set
            {
                if (value.CompareTo(m_item_name) != 0 )
                {
                    m_item_name = value;
                }
            }
        }

        public NameEditForm(Item item)
        {
          m_item = item;
          m_closing = false;
          m_item_data = m_item.InternalThumbData;

          WindowStyle = Eto.Forms.WindowStyle.None;
          Maximizable = false;
          Resizable = false; 

          BackgroundColor = SystemColors.ControlBackground;

          m_text_box = new TextBox();

          RenderContentCollection RCC = new RenderContentCollection();
          int NID = 0;

          // Counts the instances only to compare with one. For example, three instances give NID
          // 3, so the name varies, while zero or one shows the current name.
          if (item.InternalThumbData.Content.GetUnderlyingInstances(ref RCC) == true)
          {
              foreach (RenderContent RC in RCC)
              {
                  NID++;
              }
          }
          if (NID > 1)
          {
              m_bNameVaries = true;
          }

          if (m_bNameVaries == true)
          {
              m_text_box.Text = "";
          }
          else
          {
              m_text_box.Text = item.InternalThumbData.Name;
          }

          m_text_box.Font = EtoFonts.NormalFont;

          m_layout = new TableLayout(

              new TableRow(m_text_box));

          Content = m_layout;
        }

        public void Terminate()
        {
            try
            {
                // The flag is set before Close so that a focus loss while closing does not call
                // Close again. Any exception from Close is discarded.
                m_closing = true;
                Close();
            }
            catch { }
        }

        private void RegisterControlEvents()
        {
            m_text_box.KeyUp += OnTextKeyUp;
        }
        private void UnRegisterControlEvents()
        {
            m_text_box.KeyUp -= OnTextKeyUp;
        }
        protected override void OnLoadComplete(EventArgs e)
        {
            base.OnLoadComplete(e);

            RegisterControlEvents();
        }

        protected override void OnUnLoad(EventArgs e)
        {
            base.OnUnLoad(e);

            UnRegisterControlEvents();
        }

        private void OnTextKeyUp(object sender, KeyEventArgs e)
        {
          // Enter closes only when there is text, so an empty box stays open. The name itself is
          // saved in OnLostFocus, not here.
          if (e.Key == Keys.Enter && m_text_box.Text.Length > 0)
          {
            m_closing = true;
            Close();
          }
        }

        protected override void OnLostFocus(EventArgs e)
        {

            // Commits unless the name varies and the box is empty. With two instances and empty
            // text, nothing is changed. Invalidate redraws the item with its new label.
            if (m_bNameVaries == false || m_text_box.Text.Equals(string.Empty) == false)
            {
                m_item_data.Name = m_text_box.Text;
                m_item.Text = m_item_data.Name;
                m_item.Invalidate();
            }
            if (!m_closing)
                Close();
        }
    }
}
