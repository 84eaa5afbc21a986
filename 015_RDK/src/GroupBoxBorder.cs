/*
 * Paints one side of the rounded frame used by CustomGroupBox; the side is chosen by the
 * GroupBoxBorderType given to the constructor. A Top border draws its caption, line segments
 * around it, a square remove button with an X, and the two upper corner arcs. A Bottom border
 * draws a line and the lower arcs, and Left and Right borders fill themselves with the border
 * colour. Mouse moves toggle the button highlight and repaint, and a mouse-up inside the button
 * raises PropertyChanged named RemoveButtonClick.
 */
using Eto.Drawing;
using Eto.Forms;
using System;
using System.Runtime.CompilerServices;
using System.ComponentModel;

namespace RDK
{
    namespace RenderContent
    {
        class GroupBoxBorder : Drawable, INotifyPropertyChanged
        {
            /// <summary>
            /// These static sizes are shared by every border. CustomGroupBox uses them as control
            /// sizes, and DrawText takes half of TopBottomBorderHeigth as its line inset, so with
            /// 16 the lines sit at y = 8.
            /// </summary>
            public static float LeftRightBorderWidth = 1;
            public static float TopBottomBorderHeigth = 16;

            public string Text;
            public Font Font;

            GroupBoxBorderType m_type;

            /// <summary>
            /// Assigned only while a Top border paints, so the mouse handlers hit-test against the
            /// rectangle from the latest paint.
            /// </summary>
            RectangleF m_remove_btn;
            bool m_bHighlightRemoveButton;

            public Eto.Drawing.Color BorderColor
            {
                get
                {
                    // On macOS the colour is the control text colour at one-eighth alpha.
                    // Elsewhere a native paint-manager colour is read as a packed ARGB int and
                    // rebuilt from R, G and B only, so the result is fully opaque.
                    if (Rhino.Runtime.HostUtils.RunningOnOSX) {
                        return new Eto.Drawing.Color(Eto.Drawing.SystemColors.ControlText, 1f / 8);
                    }
                    else {
                        int c = UnsafeNativeMethods.CRhinoUiPaintManager_DrawExpanderHeaderDefaultColor(UnsafeNativeMethods.PaintManagerExpanderHeaderDefaultColorPart.BorderColor);
                        var colour = System.Drawing.Color.FromArgb(c);
                        return Eto.Drawing.Color.FromArgb(colour.R, colour.G, colour.B);
                    }
                }
            }

            public event PropertyChangedEventHandler PropertyChanged;

            public GroupBoxBorder(GroupBoxBorderType type)
            {
                Font = Eto.Drawing.SystemFonts.Default();
                Text = "";

                m_type = type;
            }

            public override bool Enabled
            {
                set
                {
                    // Returns early when the state is unchanged, so only a real change causes a
                    // redraw.
                    if (Enabled == value) return;

                    base.Enabled = value;
                    Invalidate();
                }
            }

            protected override void OnMouseMove(MouseEventArgs e)
            {
                base.OnMouseMove(e);

                // Invalidates only when the pointer crosses the button edge, so moving within the
                // button or outside it causes no extra repaints.
                if (m_remove_btn.Contains(e.Location))
                {
                    if (!m_bHighlightRemoveButton)
                    {
                        m_bHighlightRemoveButton = true;
                        Invalidate();
                    }
                }
                else
                {
                    if (m_bHighlightRemoveButton)
                    {
                        m_bHighlightRemoveButton = false;
                        Invalidate();
                    }
                }
            }

            protected override void OnMouseUp(MouseEventArgs e)
            {
                base.OnMouseUp(e);

                if (m_remove_btn.Contains(e.Location))
                {
                    // The click is reported as a property change rather than as a dedicated event;
                    // CustomGroupBox listens for this name and raises it again.
                    OnPropertyChanged("RemoveButtonClick");
                }
            }

            protected override void OnMouseEnter(MouseEventArgs e)
            {
                base.OnMouseEnter(e);
            }

            protected override void OnMouseLeave(MouseEventArgs e)
            {
                base.OnMouseLeave(e);

                // Clears the highlight on leaving, so the button does not stay lit once the
                // pointer is outside the control.
                m_bHighlightRemoveButton = false;
                Invalidate();
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                base.OnPaint(e);

                DrawText(e.Graphics);
            }

            internal void DrawText(Graphics g)
            {
                RectangleF rect = new RectangleF(ClientSize);

                float offset = 0;

                Color border_color = BorderColor;

                // Example with 16: offset is 8 and the caption starts at x = 28. For a border 200
                // wide and 16 high, the button sits at x = 172, y = 0.5, and is 15 by 15.
                offset = TopBottomBorderHeigth / 2;

                if (m_type == GroupBoxBorderType.Top)
                {
                    //Measure text

                    SizeF s = g.MeasureString(Font, Text);

                    float text_height = s.Height;
                    float text_width = s.Width;

                    //Parameters

                    float btn_size = 20;
                    float btn_margin = 2;

                    float btn_height = Height - 1;
                    float btn_width = Height - 1;

                    float text_x_start = 20;
                    float text_x_margin = 5;

                    //Calculate important points

                    float text_start = offset + text_x_start;
                    float text_end = text_start + text_width;

                    // The caption and the button are both centred vertically on the line at y =
                    // offset.
                    float text_y_start = offset - text_height / 2;
                    float btn_y_start = offset - btn_height / 2;

                    //Draw text

                    g.DrawText(Font, Eto.Drawing.SystemColors.ControlText, text_start, text_y_start, Text);



                    //Draw left border
                    g.DrawLine(border_color, offset, offset, text_start - text_x_margin, rect.Height - offset);

                    //Draw right border_filter
                    g.DrawLine(border_color, text_end + text_x_margin, offset, rect.Width - offset - btn_size - btn_margin, rect.Height - offset);

                    //Draw right border_cross
                    g.DrawLine(border_color, rect.Width - offset - btn_size + btn_width + btn_margin, offset, rect.Width - offset, rect.Height - offset);



                    //Draw x button

                    m_remove_btn = new RectangleF(rect.Width - offset - btn_size, btn_y_start, btn_width, btn_height);

                    // The fill colour follows the highlight flag that the mouse handlers set.
                    if (!m_bHighlightRemoveButton)
                    {
                        g.FillRectangle(Eto.Drawing.SystemColors.Control, m_remove_btn);
                    }
                    else
                    {
                        g.FillRectangle(Eto.Drawing.SystemColors.Highlight, m_remove_btn);
                    }



                    //Draw X inside button

                    float k = 3; //кол-во пикселов от уголка кнопки до начала сетки

                    // Each diagonal runs between opposite corners inset by k on both axes, so
                    // together they form the X.
                    g.DrawLine(Eto.Drawing.Colors.Black, m_remove_btn.TopRight.X - k, m_remove_btn.TopRight.Y + k, m_remove_btn.BottomLeft.X + k, m_remove_btn.BottomLeft.Y - k);
                    g.DrawLine(Eto.Drawing.Colors.Black, m_remove_btn.BottomRight.X - k, m_remove_btn.BottomRight.Y - k, m_remove_btn.TopLeft.X + k, m_remove_btn.TopLeft.Y + k);



                    //Draw left top corner
                    RectangleF r_left_top = new RectangleF(0, offset, offset * 2, 2 * offset);
                    // The arc rectangle starts at y = offset, so the sweep from 180 to 270 degrees
                    // runs from its left-middle point (0, 16) up to (8, 8), where the top line
                    // begins.
                    g.DrawArc(border_color, r_left_top, 180, 90);

                    //Draw right top corner
                    RectangleF r_right_top = new RectangleF(rect.Width - offset * 2 - LeftRightBorderWidth, offset, 2 * offset, 2 * offset);
                    // Placed 2*offset plus LeftRightBorderWidth from the right edge; the sweep
                    // from 270 to 360 degrees ends at its right-middle point.
                    g.DrawArc(border_color, r_right_top, 270, 90);
                }


                if (m_type == GroupBoxBorderType.Bottom)
                {
                    //Draw bottom line
                    g.DrawLine(border_color, offset, offset, rect.Width - offset, rect.Height - offset);


                    //Draw left bottom corner
                    RectangleF r_left_bottom = new RectangleF(0, rect.Height - 3 * offset, 2 * offset, 2 * offset);
                    // The rectangle starts 3*offset above the bottom, so with height 16 it spans y
                    // = -8 to 8. Its sweep from 90 to 180 degrees runs from the line at y = 8 up
                    // to the left edge at y = 0.
                    g.DrawArc(border_color, r_left_bottom, 90, 90);

                    //Draw right bottom corner
                    RectangleF r_right_bottom = new RectangleF(rect.Width - offset * 2 - LeftRightBorderWidth, rect.Height - 3 * offset, 2 * offset, 2 * offset);
                    g.DrawArc(border_color, r_right_bottom, 0, 90);
                }


                // Side borders have no lines: the whole client area is filled, so the control's
                // width is the visible stroke width.
                if (m_type == GroupBoxBorderType.Right || m_type == GroupBoxBorderType.Left)
                {
                    //Fill side borders
                    g.FillRectangle(border_color, rect);
                }
            }

            protected void OnPropertyChanged([CallerMemberName] string memberName = null)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(memberName));
            }
        }
    }
}
