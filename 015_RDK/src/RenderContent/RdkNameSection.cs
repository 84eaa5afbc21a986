/*
 * Edits the name of the selected contents in one text box. Typed text reaches ViewModel.Name when
 * Enter is released or when the box loses focus. When the view model's Name is null, the box shows
 * a localized "(varies)" placeholder, and that placeholder is never stored as a name. Name changes
 * from the view model refresh the box with the handlers detached, so the refresh is not read back
 * as an edit.
 */
using System;
using System.Runtime.InteropServices;

using Eto.Forms;
using Eto.Drawing;

using Rhino;
using Rhino.Runtime;
using Rhino.FileIO;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Commands;
using Rhino.UI.Forms;
using Rhino.UI.Controls;

using Rhino.Render;
using Rhino.UI;
using Rhino.Display;
using System.ComponentModel;
using RDK.Controls;

using RDK.Utilities;

namespace RDK.RenderContent
{
    [Guid("05577311-F9BB-4444-84A9-EA1ADDD82FB2")]
    internal class RdkNameSection : NameSection
    {
        #region Private Variables
        private TextBox m_name_textbox;
        #endregion

        #region Overriding Basic Properties
        public override LocalizeStringPair Caption
        {
            get { return new LocalizeStringPair("Name", Localization.LocalizeString("Name", 116)); }
        }

        public override int SectionHeight
        {
            //here you can tell the dialog how much vertical space your page takes up by default, if you don't set this, a default height is used
            get { return Content.Height + 2 * Section.m_table_padding_int_value; }
        }
        #endregion

        #region Construction
        public RdkNameSection()
            : base()
        {
            //create the GUI
            InitializeComponents();
            //layout the GUI controls.
            InitializeLayout();


            LoadComplete += new EventHandler<EventArgs>(OnLoadComplete);
            UnLoad += new EventHandler<EventArgs>(OnUnLoad);
         
        }
        #endregion

        #region Layout
        //creates and configures the controls
        private void InitializeComponents()
        {
            m_name_textbox = new TextBox();
         
        }

        public override Guid ViewModelId
        {
            get { return Guid.Empty; }
        }

        //layout the controls
        void InitializeLayout()
        {
            TableLayout layout = new TableLayout()
            {
                Padding = m_table_padding,
                Spacing = new Size(5, 5),
                Rows =
                {
                    new TableRow(m_name_textbox),
                    null,
                }
            };

            Content = layout;
        }
        #endregion

        #region LoadComplete and Unload Event

        void OnLoadComplete(object sender, EventArgs e)
        {
        }

        void OnUnLoad(object sender, EventArgs e)
        {
        
        }

        #endregion

        #region Overriding Event Register and UnRegister
        public override void RegisterControlEvents()
        {
            if (!m_control_hook)
            {

                // KeyUp commits on Enter, and LostFocus commits when the user leaves the box.
                m_name_textbox.LostFocus += OnLostFocus;
                m_name_textbox.KeyUp += OnTextChanged;
                m_control_hook = true;
            }
        }
        public override void UnRegisterControlEvents()
        {
            if (m_control_hook)
            {
                m_name_textbox.LostFocus -= OnLostFocus;
                m_name_textbox.KeyUp -= OnTextChanged;
                m_control_hook = false;
            }
        }

        #endregion

        #region Private Function
        void OnTextChanged(object sender, KeyEventArgs e)
        {

            // Other keys do nothing, so typing alone never changes the name.
            if (e.Key == Keys.Enter)
            {
                // Nothing is written when the text already equals the name. Nothing is written
                // either while the selection's names differ and the box still shows the
                // placeholder, for example with contents "A" and "B", Name null and the text
                // "(varies)".
                if (!string.Equals(ViewModel.Name, m_name_textbox.Text) && !(ViewModel.Name == null && m_name_textbox.Text == Localization.LocalizeString("(varies)", 387)))
                {
                    ViewModel.Name = m_name_textbox.Text;
                }
            }


        }
        void OnLostFocus(object sender, EventArgs e)
        {
            // we want to set the data source only when the user is finished typing
            // which we can detect by the lost focus event..

            if (ViewModel == null)
                return;
            if (m_name_textbox == null)
                return;

            // With no common name, any text other than the placeholder becomes the new name for
            // the whole selection.
            if (ViewModel.Name == null && m_name_textbox.Text != null)
            {
                if (m_name_textbox.Text != Localization.LocalizeString("(varies)", 387))
                    ViewModel.Name = m_name_textbox.Text;
                return;
            }

            // If the text is null but a name exists, the name is set to null.
            if ((m_name_textbox.Text == null) && (ViewModel.Name != null))
            {
                ViewModel.Name = m_name_textbox.Text;
                return;
            }

            // Past the checks above both values are non-null, and only a real difference is
            // written.
            if (!ViewModel.Name.Equals(m_name_textbox.Text))
            {
                ViewModel.Name = m_name_textbox.Text;
            }
        }

        #endregion

        #region Overriding ViewModel Chaned

        public override void OnViewModelActivated(object sender, EventArgs e)
        {
            base.OnViewModelActivated(sender, e);
            DisplayData();
        }

        //Set the content's name
        private void SetContentName()
        {
            UnRegisterControlEvents();

            if (ViewModel.Name == null)
            {
                // A null Name means the selected names differ or nothing is selected, so the
                // placeholder is shown.
                m_name_textbox.Text = Localization.LocalizeString("(varies)",387);
            }
            else m_name_textbox.Text = ViewModel.Name;

            RegisterControlEvents();
        }


        public override void ViewModelChanged(object sender, PropertyChangedEventArgs e)
        {


            base.ViewModelChanged(sender, e);

            // Only Name changes rewrite the text box.
            if (e.PropertyName.CompareTo("Name") == 0)
            {
                SetContentName();
            }
            
        }
        #endregion

        public override void CanVaries(bool can)
        {

        }
        public override void DisplayData()
        {
            // The view model is refreshed first, so SetContentName shows the current name.
            ViewModel.DisplayData();
            SetContentName();
        }

        
    }
}
