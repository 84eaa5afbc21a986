/*
 * Shows one macro of a duplicate set: its names, tooltip, help text and script in read-only boxes,
 * a strip of its small, normal and large bitmaps, a Keep check box and a button for choosing this
 * macro. The Keep box writes straight to the shared DuplicateMacroItem, so the caller reads the
 * user's choices from the items it passed in. The button raises the constructor's callback with
 * this control as sender. The controls are filled only in OnLoad, and only when running inside
 * Rhino.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Forms;

namespace Toolbars.Commands.FindDuplicateMacros
{
    partial class DuplicateMacroUserControl : UserControl
    {
        /// <summary>
        /// Shared with the caller; Keep changes made here are visible to it.
        /// </summary>
        private readonly DuplicateMacroItem m_macro;

        /// <summary>
        /// Height as read in the constructor before InitializeComponent runs; DefaultHeight returns
        /// it unchanged.
        /// </summary>
        private readonly int m_default_height;

        /// <summary>
        /// May be null, in which case the button click does nothing.
        /// </summary>
        private readonly EventHandler m_on_use_this_macro;

        public DuplicateMacroUserControl(DuplicateMacroItem macro, EventHandler useThisMacroCallback)
        {
            m_macro = macro;
            m_default_height = Height;
            m_on_use_this_macro = useThisMacroCallback;

            InitializeComponent();
        }

        DuplicateMacroUserControl()
        {
            InitializeComponent();
        }

        public int DefaultHeight
        {
            get
            {
                return m_default_height;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Outside Rhino the macro is not read and the controls keep what InitializeComponent
            // gave them.
            if (Rhino.Runtime.HostUtils.RunningInRhino)
            {
                labelName.Text = Macro.TextString;
                textBoxMenu.Text = Macro.MenuTextString;
                textBoxButton.Text = Macro.ButtonTextString;
                textBoxTooltip.Text = Macro.ToolTipString;
                textBoxHelp.Text = Macro.HelpTextString;
                textBoxScript.Text = Macro.Script;
                checkBoxKeep.Checked = m_macro.Keep;

                Size[] arr = new Size[]
                {
                    BitmapCollection.SmallBitmapSize,
                    BitmapCollection.NormalBitmapSize,
                    BitmapCollection.LargeBitmapSize,
                };

                Bitmap[] bitmaps = new Bitmap[]
                {
                    Macro.File.Bitmaps.CachedExtractedBitmap(BitmapCollections.CollectionImageSize.Small, Macro.BitmapId),
                    Macro.File.Bitmaps.CachedExtractedBitmap(BitmapCollections.CollectionImageSize.Medium, Macro.BitmapId),
                    Macro.File.Bitmaps.CachedExtractedBitmap(BitmapCollections.CollectionImageSize.Large, Macro.BitmapId),
                };

                // Strip width is the sum of the three slot widths and its height is the tallest
                // slot, so the images sit side by side.
                Size new_size = Size.Empty;
                foreach (Size size in arr)
                {
                    new_size.Width += size.Width;
                    new_size.Height = Math.Max(size.Height, new_size.Height);
                }

                Bitmap new_bitmap = new Bitmap(new_size.Width, new_size.Height, PixelFormat.Format32bppPArgb);
                Graphics new_graphics = Graphics.FromImage(new_bitmap);
                // Cleared to transparent so empty slots and the margins around shorter images show
                // nothing.
                new_graphics.Clear(Color.Transparent);

                int x = 0;
                for(int i = 0; i < arr.Length; i++)
                {
                    Bitmap bitmap_size = bitmaps[i];
                    // A missing bitmap leaves its slot blank, but x still advances by the slot
                    // width so later images keep their positions.
                    if(null != bitmap_size)
                    {
                        // Vertically centred: e.g. a 16-pixel image in a 32-pixel strip is drawn
                        // at y = (32 - 16) / 2 = 8.
                        int y = (new_bitmap.Height - bitmap_size.Height) / 2;
                        new_graphics.DrawImage(bitmap_size, Rectangle.FromLTRB(x, y, x + bitmap_size.Width, y + bitmap_size.Height), Rectangle.FromLTRB(0, 0, bitmap_size.Width, bitmap_size.Height), GraphicsUnit.Pixel);
                    }

                    x += arr[i].Width;
                }

                pictureBox.Image = new_bitmap;
            }
        }

        /// <summary>
        /// Keeps the shared item in step with the box, including when OnLoad sets Checked.
        /// </summary>
        private void checkBoxKeep_CheckedChanged(Object sender, EventArgs e)
        {
            m_macro.Keep = checkBoxKeep.Checked;
        }

        /// <summary>
        /// Passes this control as sender so the callback can tell which macro was chosen, e.g.
        /// through MacroItem.
        /// </summary>
        private void buttonDefault_Click(Object sender, EventArgs e)
        {
            if (null != m_on_use_this_macro)
            {
                m_on_use_this_macro(this, EventArgs.Empty);
            }
        }

        public Macro Macro
        {
            get
            {
                return m_macro.Macro;
            }
        }

        public DuplicateMacroItem MacroItem
        {
            get
            {
                return m_macro;
            }
        }
    }
}
