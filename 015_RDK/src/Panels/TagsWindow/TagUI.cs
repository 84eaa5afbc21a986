namespace RDK.Panels.TagsWindow
{
    using Eto.Drawing;
    using Eto.Forms;
    using System;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Tag for the box
    /// </summary>
    internal class TagUI : Panel
    {
        private Label m_text;
        private ImageView m_image;
        private TableLayout m_layout;
        private Guid m_uuid_content;

        /// <summary>
        /// Raised when the close icon is released. The sender is this tag and the property name is
        /// always "OnRemoveClick".
        /// </summary>
        public event PropertyChangedEventHandler OnRemoveClick;

        public string TagText { get { return m_text.Text; } }
        public Guid ContentId { get { return m_uuid_content; } }

        /// <summary>
        /// Initializes a new instance of the <see cref="TagUI"/> class.
        /// </summary>
        /// <param name="tag_text">Tag text.</param>
        public TagUI(string tag_text, Guid uuidContent)
        {
            // Only read back through ContentId, so a listener can tell which content the tag
            // belongs to.
            m_uuid_content = uuidContent;

            m_layout = new TableLayout();
            m_layout.Spacing = new Size(5, 0);

            m_text = new Label();
            m_text.Wrap = WrapMode.None;
            m_text.Text = tag_text;
            m_text.Width = 150;

            m_image = new ImageView();
            m_image.BackgroundColor = Colors.White;
            m_image.Image = RDK_EtoUI.RDK_EtoUIPlugIn.IconToEtoBitmap("close_tags.ico", 16);

            // The text cell scales with spare width, which keeps the 16-pixel close icon at the
            // right edge.
            m_layout.Rows.Add(new TableRow(
                new TableCell(m_text, true),
                new TableCell(m_image)));
            Content = m_layout;
        }

        /// <summary>
        /// Registers control events and system events (delegates)
        /// Registration shall be done OnLoadComplete
        /// </summary>
        private void RegisterControlEvents()
        {
            m_image.MouseUp += OnImageClick;
        }

        /// <summary>
        /// Unregisters the control events.
        /// Un-registration shall be done OnUnLoad
        /// </summary>
        private void UnRegisterControlEvents()
        {
            m_image.MouseUp -= OnImageClick;
        }
        
        /// <summary>
        /// Handlers are attached on load and detached on unload, so a tag that is loaded again is
        /// not subscribed twice.
        /// </summary>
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

        private void OnImageClick(object sender, EventArgs e)
        {
            OnPropertyChanged("OnRemoveClick");
        }

        /// <summary>
        /// Property changed event for this object
        /// </summary>
        /// <param name="memberName"></param>
        private void OnPropertyChanged([CallerMemberName] string memberName = null)
        {
            if (OnRemoveClick != null)
                OnRemoveClick(this, new PropertyChangedEventArgs(memberName));
        }
    }
}
