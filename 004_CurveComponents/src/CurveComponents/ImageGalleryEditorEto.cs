/*
 * Builds and runs a modal Eto dialog for editing an image gallery: the cycle delay, which image
 * sources to use, the play order, a list of remote URLs and a list of local images. The caller
 * fills it through the setters and SetUrls/SetImages, shows it, then checks Result and reads the
 * same properties, GetUrls and GetImages. Local images live in the embedded ListViewDialog grid.
 * The Browse button adds file items, Delete or Backspace removes the selected ones, and GetImages
 * turns what is left into bitmaps.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Grasshopper;
using Grasshopper.Kernel;
using Eto.Forms;
using Eto.Drawing;
using Rhino.UI.Controls;

namespace CurveComponents
{
    /// <summary>
    /// Every control is created in the constructor and kept in fields, so the public accessors read
    /// and write the live control state with no separate model.
    /// </summary>
    public sealed class ImageGalleryEditorEto : Dialog
    {
        /// <summary>
        /// Starts as Cancel and becomes OK only from the Apply button, so closing the window any
        /// other way reads as a cancel.
        /// </summary>
        public System.Windows.Forms.DialogResult Result = System.Windows.Forms.DialogResult.Cancel;
        /// <summary>
        /// Holds the local image items; SetImages, GetImages and the delete key handler all work on
        /// its Lv grid directly.
        /// </summary>
        private readonly ListViewDialog m_lvd = new ListViewDialog();
        private readonly TextArea m_urls_text_box = new TextArea();
        private readonly NumericStepper m_cycle_delay_stepper;
        private readonly CheckBox m_chk_randomize_order;
        private readonly CheckBox m_chk_use_local_images;
        private readonly CheckBox m_chk_use_remote_images;

        public ImageGalleryEditorEto()
        {
            var layout = new TableLayout()
            {
                Padding = new Padding(10),
                Spacing = new Size(4, 4)
            };


            var group_settings = new GroupBox()
            {
                Text = "Settings",
            };

            // Whole seconds only, from 1 to 9999, starting at 20.
            m_cycle_delay_stepper = new NumericStepper()
            {
                DecimalPlaces = 0,
                MinValue = 1,
                Value = 20,
                MaxValue = 9999
            };

            var label_cycle_delay = new TableLayout
            {
                Spacing = new Size(4, 4),
                Rows =
                {
                    new TableRow(
                        new TableCell()
                        {
                            Control = new Label()
                            {
                                Text = "Cycle Delay:",
                                TextAlignment = Eto.Forms.TextAlignment.Left,
                            }
                        },
                        new TableCell()
                        {
                            Control = m_cycle_delay_stepper
                        },
                        new TableCell()
                        {
                            Control = new Label()
                            {
                                Text = " seconds",
                                TextAlignment = Eto.Forms.TextAlignment.Left,
                            }
                        })
                }
            };

            // Remote images start enabled and local images start disabled, unless the caller
            // overrides them through the properties.
            m_chk_use_remote_images = new CheckBox
            {
                Text = "Use remote images",
                Checked = true
            };

            m_chk_use_local_images = new CheckBox
            {
                Text = "Use local images"
            };

            m_chk_randomize_order = new CheckBox
            {
                Text = "Randomize order"
            };

            var settings_table_layout = new TableLayout()
            {
                Padding = new Padding(4),
                Spacing = new Size(4, 4),
                Rows =
                {
                    label_cycle_delay,
                    new TableRow(new TableCell(m_chk_use_remote_images)),
                    new TableRow(new TableCell(m_chk_use_local_images)),
                    new TableRow(new TableCell(m_chk_randomize_order))
                }
            };

            group_settings.Content = settings_table_layout;

            var tab_control = new TabControl();

            var tp_urls = new TabPage
            {
                Text = "Remote Image Urls"
            };

            var tp_lists = new TabPage
            {
                Text = "Local Image Data"
            };

            // The URL text area fills the first tab and the local image grid fills the second, so
            // the two sources are edited apart.
            tp_urls.Content = m_urls_text_box;
            tp_lists.Content = m_lvd;


            tab_control.Pages.Add(tp_urls);
            tab_control.Pages.Add(tp_lists);

            layout.Rows.Add(new TableRow(new TableCell(group_settings)));
            // ScaleHeight lets the tab row take all the extra height when the dialog is resized,
            // while the settings group and button rows keep their natural size.
            layout.Rows.Add(new TableRow(new TableCell(tab_control))
            {
                ScaleHeight = true
            });

            var buttons = new TableLayout
            {
                Spacing = new Size(6, 6),
                Padding = 4
            };

            var btn_apply = new Button { Text = "Apply" };
            // Both buttons set Result before calling Close, so the value is already final when the
            // caller reads it after the dialog returns.
            btn_apply.Click += (sender, e) =>
            {
                Result = System.Windows.Forms.DialogResult.OK;
                Close();
            };

            var btn_cancel = new Button { Text = "Cancel" };
            btn_cancel.Click += (sender, e) =>
            {
                Result = System.Windows.Forms.DialogResult.Cancel;
                Close();
            };

            // The empty cell with ScaleWidth takes the free width and pushes Cancel and Apply to
            // the right edge.
            buttons.Rows.Add(new TableRow(
                new TableCell()
                {
                    ScaleWidth = true
                },
                new TableCell(btn_cancel),
                new TableCell(btn_apply)
            ));

            layout.Rows.Add(buttons);

            Content = layout;
            Title = "Image Gallery Editor";
            Size = new Size(640, 480);
            Resizable = true;

            m_urls_text_box.Size = tp_urls.Size;


            // Delete or Backspace removes every selected item in the image grid; unselected items
            // and items that are not ListViewControlItem stay.
            m_lvd.KeyDown += (sender, args) =>
            {
                if(args.Key == Keys.Delete || args.Key == Keys.Backspace)
                {
                    // Walks from the last index down so that RemoveAt never shifts an item that
                    // has not been checked yet. With items 0..3 and items 1 and 2 selected, 2 is
                    // removed first and 1 still points at the right item.
                    for (int i = m_lvd.Lv.Items.Count - 1; i >= 0; i--)
                    {
                        if(m_lvd.Lv.Items[i]is ListViewControlItem lvci && lvci.IsSelected)
                        {
                            m_lvd.Lv.Items.RemoveAt(i);
                        }
                    }
                }
            };
        }


        /// <summary>
        /// Checked is a nullable bool, so it is passed through Convert.ToBoolean and a null value
        /// comes back as false.
        /// </summary>
        public bool UseRemoteImages
        {
            get => System.Convert.ToBoolean(m_chk_use_remote_images.Checked);
            set => m_chk_use_remote_images.Checked = value;
        }

        public bool UseLocalImages
        {
            get => System.Convert.ToBoolean(m_chk_use_local_images.Checked);
            set => m_chk_use_local_images.Checked = value;
        }

        /// <summary>
        /// The stepper stores a double and this converts it back to an int. Because DecimalPlaces
        /// is 0, the value is normally already whole.
        /// </summary>
        public int CycleDelay
        {
            get => System.Convert.ToInt32(m_cycle_delay_stepper.Value);
            set => m_cycle_delay_stepper.Value = value;
        }

        public bool RandomizeOrder
        {
            get => System.Convert.ToBoolean(m_chk_randomize_order.Checked);
            set => m_chk_randomize_order.Checked = value;
        }

        /// <summary>
        /// Joins with CRLF so each URL gets its own line. For ["a", "b"] the text is "a\r\nb",
        /// which GetUrls splits back into the same two entries.
        /// </summary>
        public void SetUrls(string[] urls)
        {
            var text = string.Join("\r\n", urls);
            m_urls_text_box.Text = text;
        }

        /// <summary>
        /// Returns one entry per text line. Empty text gives an empty array, not an array holding
        /// one empty string.
        /// </summary>
        public string[] GetUrls()
        {
            if (string.IsNullOrEmpty(m_urls_text_box.Text))
                return new List<string>().ToArray();

            if (m_urls_text_box.Text.Length == 0)
                return new List<string>().ToArray();

            // At a CRLF the "\n" separator does not match at the "\r", so "\r\n" matches there and
            // no stray "\r" is left. StringSplitOptions.None keeps blank lines, so "a\r\nb\n"
            // gives ["a", "b", ""].
            var lines = m_urls_text_box.Text.Split(new[] { "\n", "\r\n" }, System.StringSplitOptions.None).ToArray();

            return lines; // Lines without newline chars
        }

        /// <summary>
        /// Replaces the whole grid with one item per bitmap, in array order.
        /// </summary>
        public void SetImages(System.Drawing.Bitmap[] images)
        {
            m_lvd.Lv.Items.Clear();

            foreach (var b in images)
            {
                // Tag is evaluated in the initializer before Add runs, so it holds the item's
                // 0-based position: the first bitmap gets 0 and the second gets 1.
                m_lvd.Lv.Items.Add(new ListViewControlItem(b)
                {
                    Tag = m_lvd.Lv.Items.Count
                });
            }
        }

        /// <summary>
        /// Returns one bitmap per usable item in grid order. Items without a bitmap or an existing
        /// file are skipped, so the array can be shorter than the item count.
        /// </summary>
        public System.Drawing.Bitmap[] GetImages()
        {
            var bitmaps_out = new List<System.Drawing.Bitmap>();

            foreach (var item in m_lvd.Lv.Items)
            {
                if (item is ListViewControlItem lv_item)
                {
                    // Items added by the Browse button are built from a file path, so they may
                    // carry no bitmap; these are loaded from disk here.
                    if (lv_item.WindowsBitmap == null)
                    {
                        // A missing or empty path, or a file that no longer exists, drops the item
                        // silently, with no error raised.
                        if (!string.IsNullOrEmpty(lv_item.FilePath) && File.Exists(lv_item.FilePath))
                        {
                            bitmaps_out.Add(new System.Drawing.Bitmap(lv_item.FilePath));
                        }
                    }
                    else if (lv_item.WindowsBitmap != null)
                    {
                        bitmaps_out.Add(lv_item.WindowsBitmap);

                    }
                }
            }

            return bitmaps_out.ToArray();
        }

    }
}
