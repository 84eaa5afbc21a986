/*
 * Draws a row's title text and, when given one, places the row's enable/disable check box to its
 * left. Text and Enabled forward to an inner TitleDrawable, which does the painting.
 * PreferredWidth and OnSizeChanged size the drawable from the text and the check box.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.UI;
using System;
using Rhino.Runtime;

namespace RDK.AutomaticUI
{
    internal class Title : Panel
    {
        private readonly CheckBox m_EnableDisableCheckBox;
        private readonly TitleDrawable m_title_drawable;

        public string Text
        {
            get { return m_title_drawable.Text; }
            set { m_title_drawable.Text = value; }
        }

        /// <summary>
        /// Hides Panel.Enabled, so enabling or disabling a title changes only how the drawable
        /// paints, not the check box beside it.
        /// </summary>
        public new bool Enabled
        {
            get { return m_title_drawable.Enabled; }
            set { m_title_drawable.Enabled = value; }
        }


        public Title(CheckBox cb)
        {
            m_EnableDisableCheckBox = cb;
            m_title_drawable = new TitleDrawable();
            // With a check box, the two sit in one row 5 pixels apart; without one, the drawable
            // is the whole content.
            if(m_EnableDisableCheckBox != null)
            {
                var layout = new TableLayout {Spacing = new Size(5,5), Rows =
                {
                    new TableRow(m_EnableDisableCheckBox, m_title_drawable),
                    null
                }
                };

                Content = layout;
            }
            else
            {
                Content = m_title_drawable;
            }
        }

        /// <summary>
        /// Colours follow the appearance settings on Windows only. AppSettingsChanged is a static
        /// event, so the handler is attached on load, with the colours brought up to date, and
        /// removed on unload, when a rebuilt section drops the title.
        /// </summary>
        protected override void OnLoadComplete(EventArgs e)
        {
            base.OnLoadComplete(e);
            if(HostUtils.RunningOnWindows)
            {
                RhinoApp.AppSettingsChanged += OnAppSettingsChanged;
                OnAppSettingsChanged(this, EventArgs.Empty);
            }
        }

        protected override void OnUnLoad(EventArgs e)
        {
            base.OnUnLoad(e);
            if(HostUtils.RunningOnWindows)
            {
                RhinoApp.AppSettingsChanged -= OnAppSettingsChanged;
            }
        }

        /// <summary>
        /// Returns the text width plus, when a check box is present, its rounded-up preferred width
        /// and the 5-pixel gap. A 40.3-wide check box with 60-wide text gives 60 + 41 + 5 = 106.
        /// </summary>
        public int PreferredWidth()
        {
            int w = m_title_drawable.TextWidth();
            if (m_EnableDisableCheckBox != null)
            {
                w += (int)Math.Ceiling(m_EnableDisableCheckBox.GetPreferredSize().Width) + 5;
            }
            return w;
        }

        private void OnAppSettingsChanged(object sender, EventArgs e)
        {
            if (m_title_drawable.Enabled)
            {
                var c = Rhino.ApplicationSettings.AppearanceSettings.GetPaintColor(Rhino.ApplicationSettings.PaintColor.TextEnabled).ToEto();
                if(m_title_drawable.TextColor != c)
                {
                    m_title_drawable.TextColor = c;
                }
            }
            else
            {
                // TextColor's setter also sets the colour used for drawing. The drawable is
                // therefore briefly enabled, recoloured and disabled again, which lets its
                // enabled-changed handler restore the disabled colour.
                var c = Rhino.ApplicationSettings.AppearanceSettings.GetPaintColor(Rhino.ApplicationSettings.PaintColor.TextEnabled).ToEto();
                m_title_drawable.Enabled = true;
                if (m_title_drawable.TextColor != c)
                {
                    m_title_drawable.TextColor = c;
                }
                m_title_drawable.Enabled = false;
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            var w = Width;
            if(m_EnableDisableCheckBox != null)
            {
                w -= m_EnableDisableCheckBox.Width - 5;
            }
            // Only a positive width that differs from the drawable's current width is applied, so
            // repeated size notifications do not resize it again.
            if (w > 0)
            {
                if(m_title_drawable.Width != w)
                {
                    m_title_drawable.Width = w;
                }
            }
        }

    }
}
