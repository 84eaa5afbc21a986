/*
 * Provides the small drawn controls that make up a breadcrumb entry. ItemUI pairs a TextLabel
 * showing a render content's display name with an ArrowButton that is laid out only when the
 * content has a child. It raises both controls' clicks again as its own ItemClicked, with itself
 * as sender and the child's action name. TextLabel, ArrowButton and BackButton paint themselves on
 * a Drawable and turn mouse presses into named PropertyChanged-style events, while Border draws a
 * single gray line. Hovering over an ItemUI or a BackButton swaps in a highlight background, and
 * leaving restores a fixed colour.
 */
using System;
using System.Collections.Generic;
using Eto.Forms;
using Eto.Drawing;
using RDK.Utilities;
using Rhino.Render;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using Rhino.UI;
using Rhino.Runtime;

namespace RDK.Controls.BreadCrumb
{
    using RenderContent = Rhino.Render.RenderContent;
    class ItemUI : Panel
    {
        TextLabel m_text;
        ArrowButton m_item_button;
        RenderContent m_content;
        TableLayout m_layout;
        /// <summary>
        /// Measured width of the display name in pixels, truncated to int; this is the item's
        /// natural width without the arrow.
        /// </summary>
        int m_max_text_length;

        public event PropertyChangedEventHandler ItemClicked;

        public RenderContent RenderContent
        {
            get
            {
                return m_content;
            }
        }

        /// <summary>
        /// Measures the name with the label's own font so the width matches what TextLabel paints.
        /// The label copies the arrow's background so both parts show one colour.
        /// </summary>
        public ItemUI(RenderContent content)
        {

            m_content = content;
            m_text = new TextLabel(content.DisplayName);
            m_max_text_length = (int)RdkUtilities.MeasureString(m_text.Text, m_text.Font).Width;
            m_item_button = new ArrowButton(12) { BackgroundColor = ThemeSettings.Content.List.Enabled.Background };
            m_text.BackgroundColor = m_item_button.BackgroundColor;
           
            this.CreateLayout();

        }

        /// <summary>
        /// Also resets the text colour, undoing the macOS hover colour change.
        /// </summary>
        public void SetItemColor(Color col)
        {
            if (m_item_button != null)
            {
                m_item_button.BackgroundColor = col;
            }
            if (m_text != null)
            {
                m_text.BackgroundColor = col;
                m_text.TextColor = RdkUtilities.TextColor_MacWin();
            }

        }

        /// <summary>
        /// Natural width that BreadCrumbView uses when sharing out space. It is the text width plus
        /// 12, the arrow button's size, when the arrow is shown, so a 70-pixel name with children
        /// gives 82.
        /// </summary>
        public int GetMaxLength()
        {
            if (m_content.FirstChild != null)
            {
                return m_max_text_length + 12;
            }
            return m_max_text_length;



        }

        /// <summary>
        /// The text cell stretches and the arrow cell keeps its size. The arrow is added only for
        /// content with a child, but its handler is attached either way.
        /// </summary>
        public void CreateLayout()
        {

            m_layout = new TableLayout();
            TableRow item = new TableRow();
            

            item.Cells.Add(new TableCell(m_text, true));

            if (m_content.FirstChild != null)
            {
                item.Cells.Add(new TableCell(m_item_button, false));
            }

            m_layout.Rows.Add(item);

            m_text.ItemClicked += OnItemClicked;
            m_item_button.ArrowButtonClicked += OnItemClicked;
            
            this.Content = m_layout;
        }

        void OnItemTextClicked(object sender, EventArgs e)
        {

            OnItemClicked("OnItemClickSelect");
        }

        /// <summary>
        /// Raises the child's click again with this item as sender, keeping the child's name. The
        /// text sends OnItemClickSelect or OnItemClickContextMenu, and the arrow sends
        /// OnItemArrowClick or OnItemClickContextMenu.
        /// </summary>
        void OnItemClicked(object sender, PropertyChangedEventArgs e)
        {
            OnItemClicked(e.PropertyName);
        }

        void OnItemArrowClick(object sender, EventArgs e)
        {

            MouseEventArgs arg = (MouseEventArgs)e;
            if (arg.Buttons == MouseButtons.Primary)
            {
                OnItemClicked("OnItemClickSelect");
            }
            if (arg.Buttons == MouseButtons.Alternate)
            {
                OnItemClicked("OnItemClickContextMenu");
            }
        }

        void OnItemClick(object sender, MouseEventArgs e)
        {
            if (e.Buttons == MouseButtons.Primary)
            {
                OnItemClicked("OnItemClickSelect");
            }
            if (e.Buttons == MouseButtons.Alternate)
            {
                OnItemClicked("OnItemClickContextMenu");

            }
        }

        /// <summary>
        /// Highlights both parts on hover. On macOS in light mode the text switches to the control
        /// background colour so it stands out on the highlight.
        /// </summary>
        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            m_item_button.BackgroundColor = RdkUtilities.HotBackgroundColor_MacWin();
            m_text.BackgroundColor = m_item_button.BackgroundColor;
            if (HostUtils.RunningOnOSX && !HostUtils.RunningInDarkMode)
            {
                m_text.TextColor = Eto.Drawing.SystemColors.ControlBackground;
            }

        }

        /// <summary>
        /// Restores the theme list background, not any colour given to SetItemColor.
        /// </summary>
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            m_item_button.BackgroundColor = ThemeSettings.Content.List.Enabled.Background;
            m_text.BackgroundColor = m_item_button.BackgroundColor;
            if (HostUtils.RunningOnOSX && !HostUtils.RunningInDarkMode)
            {
                m_text.TextColor = RdkUtilities.TextColor_MacWin();
            }
        }

        void OnItemClicked([CallerMemberName] string memberName = null)
        {
            if (this.ItemClicked != null)
            {
                ItemClicked(this, new PropertyChangedEventArgs(memberName));
            }
        }
    }

    /// <summary>
    /// Paints one line of text on a Drawable and reports mouse presses as ItemClicked; setting Text
    /// or TextColor triggers a repaint.
    /// </summary>
    class TextLabel : Drawable
    {
        string m_text;
        Color m_text_color = RdkUtilities.TextColor_MacWin();

        public event PropertyChangedEventHandler ItemClicked;

        public Color TextColor
        {
            set
            {
                m_text_color = value;
                Invalidate();
            }
        }
        public string Text
        {
            get
            {
                return m_text;
            }
            set
            {
                m_text = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Built anew on every read from the system default font, scaled to 0.9 off Windows, so a
        /// 12-point default gives 10.8 there.
        /// </summary>
        public Font Font
        {
            get
            {
                float adj = 0.9f;
                if (HostUtils.RunningOnWindows)
                {

                    adj = 1f;
                }

                Font default_font = Eto.Drawing.SystemFonts.Default();
                return new Font(default_font.Family, default_font.Size * adj, default_font.FontStyle, default_font.FontDecoration);
            }
        }

        public TextLabel(string text)
        {

            m_text = text;
        }

        void OnItemClicked([CallerMemberName] string memberName = null)
        {
            if (this.ItemClicked != null)
            {
                ItemClicked(this, new PropertyChangedEventArgs(memberName));
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            DrawText(e.Graphics);
        }
        /// <summary>
        /// Text is left-aligned and centred vertically, with y set to half the spare height.
        /// 14-pixel text in a 20-pixel control starts at 3, and text taller than the control gives
        /// a negative y.
        /// </summary>
        internal void DrawText(Graphics g)
        {
            SizeF size = g.MeasureString(this.Font, m_text);

            float text_height = size.Height;
            float ctrl_height = ClientSize.Height;
            float center_height = ctrl_height - text_height;

            g.DrawText(this.Font, m_text_color, 0, center_height / 2, m_text);
        }
        /// <summary>
        /// Buttons must equal a single value exactly, so a press with both buttons down raises
        /// nothing. The base handler is not called.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {

            if (e.Buttons == MouseButtons.Primary)
            {
                OnItemClicked("OnItemClickSelect");
            }
            if (e.Buttons == MouseButtons.Alternate)
            {
                OnItemClicked("OnItemClickContextMenu");

            }
        }
    }

    /// <summary>
    /// A line control 1 pixel thick; a positive size stretches it along the line, so a Top or
    /// Bottom border of size 50 is 50 by 1.
    /// </summary>
    class Border : Drawable
    {
        BorderType m_border_type;

        public Border(BorderType type, int size = 0)
        {
            this.Width = 1;
            this.Height = 1;

            MinimumSize = new Size(Width, Height);
            m_border_type = type;

            if (size > 0)
            {

                if (m_border_type == BorderType.Top || m_border_type == BorderType.Bottom)
                {

                    this.Width = size;
                }
                if (m_border_type == BorderType.Left || m_border_type == BorderType.Right)
                {
                    this.Height = size;
                }
            }

        }

        /// <summary>
        /// Repaints only when the value actually changes.
        /// </summary>
        public override bool Enabled
        {
            set
            {
                if (Enabled == value)
                {
                    return;
                }
                base.Enabled = value;
                this.Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            DrawLine(e.Graphics);
        }

        /// <summary>
        /// Top and Bottom draw the same row at y=0, and Left and Right draw the same column at x=0,
        /// because the control is one pixel thick in that direction.
        /// </summary>
        internal void DrawLine(Graphics g)
        {

            Pen p = new Pen(Colors.DarkGray);


            RectangleF client = new RectangleF(ClientSize);

            if (m_border_type == BorderType.Top)
            {
                g.DrawLine(p, 0, 0, client.Width, 0);
            }
            if (m_border_type == BorderType.Bottom)
            {
                g.DrawLine(p, 0, 0, client.Width, 0);
            }
            if (m_border_type == BorderType.Left)
            {
                g.DrawLine(p, 0, 0, 0, client.Height);
            }
            if (m_border_type == BorderType.Right)
            {
                g.DrawLine(p, 0, 0, 0, client.Height);
            }
        }
    }

    class ArrowButton : Drawable
    {
        public event PropertyChangedEventHandler ArrowButtonClicked;

        public ArrowButton(int size)
        {
            this.Width = size;
            this.Height = size;


        }

        public override bool Enabled
        {
            set
            {
                if (Enabled == value)
                {
                    return;
                }
                base.Enabled = value;
                this.Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            DrawLine(e.Graphics);
        }

        /// <summary>
        /// Fills a right-pointing triangle, with the fourth point repeating the first to close it.
        /// For size 12 the corners are (4.8,4), (4.8,8) and (10,6).
        /// </summary>
        internal void DrawLine(Graphics g)
        {


            PointF[] points = new PointF[4];

            points[0] = new PointF(0.4f * this.Width, 0.33333334f * this.Height);
            points[1] = new PointF(0.4f * this.Width, 0.6666667f * this.Height);
            points[2] = new PointF(0.8333334f * this.Width, 0.5f * this.Height);
            points[3] = new PointF(0.4f * this.Width, 0.33333334f * this.Height);
            g.FillPolygon(RdkUtilities.TextColor_MacWin(), points);
        }

        void OnArrowButton([CallerMemberName] string memberName = null)
        {
            if (this.ArrowButtonClicked != null)
            {
                ArrowButtonClicked(this, new PropertyChangedEventArgs(memberName));
            }
        }

        /// <summary>
        /// A primary press raises OnItemArrowClick and an alternate press raises
        /// OnItemClickContextMenu; other or combined buttons raise nothing.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            if (e.Buttons == MouseButtons.Primary)
            {
                OnArrowButton("OnItemArrowClick");
            }
            if (e.Buttons == MouseButtons.Alternate)
            {
                OnArrowButton("OnItemClickContextMenu");

            }
        }
    }

    class BackButton : Drawable
    {
        public event PropertyChangedEventHandler BackButtonClicked;
        public BackButton(int size)
        {
            this.Width = size;
            this.Height = size;


        }

        public override bool Enabled
        {
            set
            {
                if (Enabled == value)
                {
                    return;
                }
                base.Enabled = value;
                this.Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            DrawLine(e.Graphics);
        }

        /// <summary>
        /// Draws two left-pointing chevrons with a 2-pixel pen, each spanning 40% to 60% of the
        /// height. For size 20 the first runs from (6.67,8) to (4,10) to (6.67,12).
        /// </summary>
        internal void DrawLine(Graphics g)
        {
            Eto.Drawing.Pen p = new Pen(RdkUtilities.TextColor_MacWin(), 2);


            g.DrawLine(p, 0.33333334f * this.Width, 0.4f * this.Height, 0.2f * this.Width, 0.5f * this.Height);
            g.DrawLine(p, 0.2f * this.Width, 0.5f * this.Height, 0.33333334f * this.Width, 0.6f * this.Height);
            g.DrawLine(p, 0.6666667f * this.Width, 0.4f * this.Height, 0.52380955f * this.Width, 0.5f * this.Height);
            g.DrawLine(p, 0.52380955f * this.Width, 0.5f * this.Height, 0.6666667f * this.Width, 0.6f * this.Height);
        }

        void OnBackButtonClicked([CallerMemberName] string memberName = null)
        {
            if (this.BackButtonClicked != null)
            {
                BackButtonClicked(this, new PropertyChangedEventArgs(memberName));
            }
        }

        /// <summary>
        /// Only a primary press raises BackButtonClicked, and the base handler is not called.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {


            if (e.Buttons == MouseButtons.Primary)
            {
                OnBackButtonClicked("OnBackButtonClicked");
            }

        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);

            this.BackgroundColor = RdkUtilities.HotBackgroundColor_MacWin();
        }

        /// <summary>
        /// Leaving sets the panel background colour, not the theme list background that the view
        /// gives the button when it creates it.
        /// </summary>
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);

            this.BackgroundColor = RdkUtilities.PanelBackgroundColor_MacWin();
        }
    }
}
