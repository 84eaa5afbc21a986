/*
 * Prompts for one line of text under an optional label, and closes with true when the user
 * confirms. The label is hidden while its text is empty, and the confirm button stays disabled
 * while the box is empty, so true always comes with non-empty text. On first show the window is
 * capped to the screen and its current size becomes the minimum in any dimension left at zero.
 * Callers read the entered text through Value.
 */
using Eto.Drawing;
using Eto.Forms;
using RDK.Panels.Snapshots;
using Rhino.Runtime;
using Rhino.UI;

namespace RDK.Panels.Snapshots
{
    public class TextBoxDlg : Dialog<bool>
    {
        #region Constructors
        public TextBoxDlg(string title, string label)
        {
            Title = title;
            MinimumSize = new Size(300, 0);
            Resizable = true;

            Result = false;

            m_label = new Label();
            m_label.TextAlignment = TextAlignment.Left;
            // A null label falls back to a localized prompt; an empty string is kept, and the
            // binding below then hides the label.
            Label = label ?? Localization.LocalizeString("Enter text", 1344);
            // One-way binding: the label is visible exactly while its Text is non-empty, and it
            // follows later changes to the Label property.
            m_label.Bind(c => c.Visible, m_label, Binding.Property((Label m) => m.Text).Convert(r => !string.IsNullOrEmpty(r)), DualBindingMode.OneWay);

            m_text = new TextBox();
            m_text.TextChanged += (sender, args) =>
            {
                // Keeps OK disabled while the box is empty, so Close(true) cannot be reached with
                // no text.
                DefaultButton.Enabled = m_text.Text.Length != 0;
            };

            // The confirm button reads OK on Windows and Apply elsewhere, and the button order
            // swaps to match.
            var okButton = new Button {Text = HostUtils.RunningOnWindows? Localization.LocalizeString("OK", 1345) : Localization.LocalizeString("Apply", 1346)};
            okButton.Enabled = false;
            DefaultButton = okButton;
            DefaultButton.Click += (sender, e) => Close(true);
            var cancelButton = new Button { Text = Localization.LocalizeString("C&ancel", 1347) };
            AbortButton = cancelButton;
            AbortButton.Click += (sender, e) => Close(false);

            var l = new TableLayout
            {
                Padding = new Padding(10),
                Spacing = new Size(5, 5),
                Rows =
                {
                    m_label,
                    new TableRow {ScaleHeight = true, Cells = {m_text}},
                    new TableRow
                    {
                        Cells =
                        {
                            // ButtonLayout
                            new TableCell {Control = null, ScaleWidth = true},
                            HostUtils.RunningOnWindows? DefaultButton : AbortButton,
                            HostUtils.RunningOnWindows ? AbortButton : DefaultButton
                        }
                    }
                }
            };

            Content = l;
            this.UseRhinoStyle();
            m_text.Focus();
        }

        protected override void OnShown(System.EventArgs e)
        {
            base.OnShown(e);
            if (Screen!=null)
            {
                // Caps the window at 80% of the display in each dimension; for example, a
                // 1000-pixel-high request on a 1080-pixel screen becomes 864.
                this.Size = Size.Min(this.Size, Size.Round(Screen.DisplayBounds.Size * 0.8f));
            }
            // MinimumSize starts as (300, 0), so only the height is replaced: a window shown at
            // 300×140 gets a minimum of 300×140 and cannot later be shrunk below its shown height.
            var min = MinimumSize;
            if (min.Height==0)
            {
                min.Height = this.Size.Height;
            }
            if (min.Width==0)
            {
                min.Width = this.Size.Width;
            }
            MinimumSize = Size.Max(Size.Empty, min);
        }
        #endregion
        #region EventHandlers

        private void text_TextChanged(object sender, System.EventArgs args)
        {
            DefaultButton.Enabled = m_text.Text.Length != 0;
        }

        private void OkButton_Click(object sender, System.EventArgs e)
        {
            Close(true);
        }

        private void Button_CancelClick(object sender, System.EventArgs e)
        {
            Close(false);
        }

        #endregion /* EventHandlers */

        #region Data_Properties

        TextBox m_text;
        /// <summary>
        /// Label displayed above the editable box.
        /// </summary>
        public string Label
        {
            get => m_label.Text;
            set => m_label.Text = value;
        }

        Label m_label;


        /// <summary>
        /// Content of the editable box.
        /// </summary>
        public string Value
        {
            // Read after ShowModal returns true; setting it before showing fills the box and,
            // through TextChanged, enables OK.
            get => m_text.Text;
            set => m_text.Text = value;
        }

        #endregion
    }
}
