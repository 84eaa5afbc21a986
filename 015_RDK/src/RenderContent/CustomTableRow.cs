/*
 * A resizable row of up to three controls that rearranges itself into a narrow or a wide
 * arrangement, but only when Control3 is a SubNodeCtrl. OnSizeChanged picks the arrangement by
 * comparing the width with SmallLayoutWidth. OnRenderContentChanged rebuilds the current
 * arrangement when the sub-node gains or loses content. HookListener has to be called before
 * content changes can reach the row, and Dispose unsubscribes it again.
 */
using System;
using Eto.Forms;
using Eto.Drawing;

using Rhino.UI;
using Rhino.UI.Controls;
using RDK.Controls;

namespace RDK.RenderContent
{
    class CustomTableRow : Panel
    {
        /// <summary>
        /// The row shows Control1 first, Control2 beside it and Control3, the sub-node control,
        /// last or below them, depending on the width.
        /// </summary>
        public Control Control1;
        public Control Control2;
        public Control Control3;

        /// <summary>
        /// Applied only to the table that wraps Control2.
        /// </summary>
        public Padding Control2Padding;

        /// <summary>
        /// True while OnRenderContentChanged is subscribed, so hooking twice adds no second handler
        /// and unhooking twice removes nothing.
        /// </summary>
        private bool m_hook;

        private bool bSmallLayout;
        /// <summary>
        /// Last size handled by OnSizeChanged, so a resize event that repeats the same size does no
        /// work.
        /// </summary>
        private int width;
        private int height;

        /// <summary>
        /// Last HasContent value seen. It starts as null, so the first change notification always
        /// rebuilds the layout.
        /// </summary>
        private bool? renderContentHasChanegd;

        /// <summary>
        /// The threshold is static, so changing it affects every row. Rows narrower than this get
        /// the stacked layout.
        /// </summary>
        public static int SmallLayoutWidth = 260;

        public void HookListener()
        {
            if (Control3!=null)
            {
                SubNodeCtrl subNodeControl = Control3 as SubNodeCtrl;
                if (subNodeControl != null && !m_hook)
                {
                    subNodeControl.OnRenderContentChanged += OnRenderContentChanged;
                    m_hook = true;
                }
            }
        }

        public void UnHookListener()
        {
            if (Control3!=null)
            {
                SubNodeCtrl subNodeControl = Control3 as SubNodeCtrl;
                if (subNodeControl!=null && m_hook)
                {
                    subNodeControl.OnRenderContentChanged -= OnRenderContentChanged;
                    m_hook = false;
                }
            }
        }

        /// <summary>
        /// Zero sizes are ignored. The layout is rebuilt only when the width crosses the threshold.
        /// For example, at 300 then 250 the row switches to small, and at 250 then 240 nothing is
        /// rebuilt. A width of exactly 260 matches neither branch and keeps the current layout.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);

            if (Width > 0 && Height > 0)
            {
                if (Width != width || Height != height)
                {
                    if (bSmallLayout && Width > SmallLayoutWidth)
                    {
                        DoLayout(false);
                        bSmallLayout = false;
                    }
                    else if (!bSmallLayout && Width < SmallLayoutWidth)
                    {
                        DoLayout(true);
                        bSmallLayout = true;
                    }

                    width = Width;
                    height = Height;
                }
            }
        }

        /// <summary>
        /// Each control is wrapped in its own table with null rows above and below, which centres
        /// it vertically.
        /// </summary>
        private void DoLayout(bool smallLayout)
        {
            SubNodeCtrl subNodeControl = Control3 as SubNodeCtrl;

            if (subNodeControl!=null)
            {
                // Clearing Content first releases the old tables before the same controls are
                // placed into the new ones.
                Content = null;
                // set textures
                TableLayout t1 = new TableLayout
                {
                    Rows =
                    {
                        null,
                        new TableRow(Control3),
                        null
                    }
                };
                TableLayout t2 = new TableLayout
                {
                    Padding = Control2Padding,
                    Rows =
                    {
                        null,
                        new TableRow(Control2),
                        null
                    }
                };
                TableLayout t3 = new TableLayout
                {
                    Rows =
                    {
                        null,
                        new TableRow(Control1),
                        null
                    }
                };

                // Small layout: Control1 and Control2 share the first line, with Control2
                // stretching. Control3 goes on a second line, indented 5 pixels.
                if(smallLayout)
                {
                    subNodeControl.DisplayEmptyLabel(true);

                    // small layout
                    TableLayout tableBtnSmallLayout = new TableLayout
                    {
                        Rows =
                        {
                            new TableRow(new TableCell(t3, false), new TableCell(t2, true)),
                        }
                    };

                    t1.Padding = new Padding(5, 0, 0, 0);

                    // columns
                    TableLayout table = new TableLayout
                    {
                        Spacing = new Size(0, 2),
                        Rows =
                        {
                            new TableRow(tableBtnSmallLayout),
                            new TableRow(t1),
                            null,
                        }
                    };

                    Content = table;
                }
                else
                {
                    subNodeControl.DisplayEmptyLabel(false);

                    // With content, Control2 gets a fixed width and Control3 takes the spare
                    // width. Without content, Control2 stretches and Control3 keeps its natural
                    // size.
                    if(subNodeControl.HasContent)
                    {
                        //wide layout
                        TableLayout table = new TableLayout
                        {
                            Rows =
                            {
                                new TableRow(new TableCell(t3, false), new TableCell(t2, false), new TableCell(t1, true)),

                                null
                            }
                        };

                        if (Control2!=null)
                        {
                            t2.Width = PBRMaterialAdvancedBaseSection.ColorNumericSpaceWidth;
                        }

                        Content = table;
                    }
                    else
                    {
                        //wide layout
                        TableLayout table = new TableLayout
                        {
                            Rows =
                            {
                                new TableRow(new TableCell(t3, false), new TableCell(t2, true), new TableCell(t1, false)),

                                null
                            }
                        };

                        Content = table;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds only when HasContent actually flips. For example, a true after a stored true
        /// returns early, while a false after it relayouts in the current small or wide mode.
        /// </summary>
        private void OnRenderContentChanged(object sender, EventArgs e)
        {
            if (Control3!=null)
            {
                SubNodeCtrl subNodeControl = Control3 as SubNodeCtrl;
                if (subNodeControl != null)
                {
                    if (renderContentHasChanegd == subNodeControl.HasContent)
                        return;
                    else
                        renderContentHasChanegd = subNodeControl.HasContent;
                }

                DoLayout(bSmallLayout);
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            UnHookListener();
        }
    }
}
