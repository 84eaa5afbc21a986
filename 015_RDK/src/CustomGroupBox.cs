/*
 * Builds a framed container: an outer TableLayout stacks a fixed-height top border, a stretching
 * middle row and a fixed-height bottom border. The middle row holds an inner layout with thin left
 * and right borders around Content, the only cell that widens. Callers put their controls into
 * Content and set Text, which goes to the top border's caption. A click on the top border's remove
 * button arrives as a property change from that border and is raised again as RemoveButtonClick on
 * the group box, so owners subscribe here rather than to the border.
 */
using Eto.Drawing;
using Eto.Forms;
using System.Runtime.CompilerServices;
using System.ComponentModel;

namespace RDK
{
    namespace RenderContent
    {
        class CustomGroupBox : TableLayout, INotifyPropertyChanged
        {
            public Panel Content;
            public string Param;

            GroupBoxBorder m_top;

            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// Write-only. It stores the caption in the top border's Text field and requests no
            /// repaint, so the new caption shows on that border's next paint.
            /// </summary>
            public string Text { set { m_top.Text = value; } }

            public CustomGroupBox(string param)
            {
                Param = param;

                Padding = Padding.Empty;

                // The padding keeps children 6 px off the left border, 4 px off the top and right,
                // and 0 px off the bottom.
                Content = new Panel() { Padding = new Padding(6, 4, 4, 0) };

                m_top = new GroupBoxBorder(GroupBoxBorderType.Top)
                {
                    Height = (int)GroupBoxBorder.TopBottomBorderHeigth,
                    Width = (int)GroupBoxBorder.TopBottomBorderHeigth
                };

                GroupBoxBorder bottom = new GroupBoxBorder(GroupBoxBorderType.Bottom)
                {
                    Height = (int)GroupBoxBorder.TopBottomBorderHeigth,
                    Width = (int)GroupBoxBorder.TopBottomBorderHeigth
                };

                GroupBoxBorder right = new GroupBoxBorder(GroupBoxBorderType.Right)
                {
                    Height = (int)GroupBoxBorder.TopBottomBorderHeigth,
                    Width = (int)GroupBoxBorder.LeftRightBorderWidth
                };

                GroupBoxBorder left = new GroupBoxBorder(GroupBoxBorderType.Left)
                {
                    Height = (int)GroupBoxBorder.TopBottomBorderHeigth,
                    Width = (int)GroupBoxBorder.LeftRightBorderWidth
                };

                TableLayout bottom_layout = new TableLayout()
                {
                    Rows = {
                        new TableRow( new TableCell[]
                        {
                            new TableCell( left, false ), new TableCell( Content, true ), new TableCell( right, false )
                        } ),
                        null
                    }
                };

                TableRow top_row = new TableRow(m_top) { ScaleHeight = false };
                TableRow bottom_row = new TableRow(bottom) { ScaleHeight = false };
                TableRow center_row = new TableRow(bottom_layout) { ScaleHeight = true };

                Rows.Add(top_row);
                Rows.Add(center_row);
                Rows.Add(bottom_row);

                // Every change the top border reports is forwarded. The border shown raises only
                // RemoveButtonClick, on a mouse-up inside its remove button.
                m_top.PropertyChanged += TopBorderPropertyChanged;
            }

            private void TopBorderPropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                OnPropertyChanged("RemoveButtonClick");
            }

            protected void OnPropertyChanged([CallerMemberName] string memberName = null)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(memberName));
            }
        }
    }
}
