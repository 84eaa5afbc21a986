namespace RDK.Controls.Thumbnaillist
{
    using Eto.Drawing;
    using Eto.Forms;
    using Rhino.Runtime;
    using System;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Tag for the box
    /// </summary>
    class Tag : Panel
    {
        Label m_text;
        ImageView m_image;

        TableLayout layout;

        /// <summary>
        /// delegate for the window which will user OnRemoveClick
        /// notify when Image clicked
        /// </summary>
        public event PropertyChangedEventHandler OnRemoveClick; 

        public string TagText { get { return m_text.Text; } }

        /// <summary>
        /// Initializes a new instance of the <see cref="Tag"/> class.
        /// </summary>
        /// <param name="tag_text">Tag text.</param>
        public Tag(string tag_text)
        {
            layout = new TableLayout();
            layout.Spacing = new Size(5, 0);
            m_text = new Label();
            m_text.Wrap = WrapMode.None;
            m_text.Text = tag_text;
            m_text.Width = 150;

            m_image = new ImageView();
            m_image.BackgroundColor = Colors.White;
            // The icon is loaded from an embedded resource and scaled to 16 by 16.
            m_image.Image = new Bitmap(Bitmap.FromResource("RDK.Resources.close_tags.ico"), 16, 16);

            layout.Rows.Add(new TableRow(
                new TableCell(m_text),
                new TableCell(m_image)));
            Content = layout;
        }

        /// <summary>
        /// Registers control events and system events (delegates)
        /// Registration shall be done OnLoadComplete
        /// </summary>
        private void RegisterControlEvents()
        {
            // Windows listens for MouseUp and macOS for MouseDown. On any other platform the close
            // icon gets no handler.
            if (HostUtils.RunningOnWindows)
            {
                m_image.MouseUp += OnImageClick;
            }
            if (HostUtils.RunningOnOSX)
            {
                m_image.MouseDown += OnImageClick;
            }
        }
        
        /// <summary>
        /// Unregisters the control events.
        /// Un-registration shall be done OnUnLoad
        /// </summary>
        private void UnRegisterControlEvents()
        {
            // Mirrors the platform checks above so the event that was attached is the one
            // detached.
            if (HostUtils.RunningOnWindows)
            {
                m_image.MouseUp -= OnImageClick;
            }
            if (HostUtils.RunningOnOSX)
            {
                m_image.MouseDown -= OnImageClick;
            }
        }
        
        /// <summary>
        /// Attach on load and detach on unload, so reloading the tag does not add a second handler.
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
            // Listeners receive this tag as sender and the literal name "OnRemoveClick".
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
