/*
 * Builds the settings panel for a bitmap texture and keeps it in step with its view model. The
 * panel shows a preview, image info, a file name picker, three toggle buttons and colour mask
 * controls. The constructor creates the controls, lays them out and subscribes to their events.
 * When the view model is activated, DisplayData copies every value into the controls;
 * ViewModelChanged then refreshes single controls by property name, and control events write user
 * edits back. Each Set* helper unsubscribes the control events while it writes to the controls, so
 * its own writes don't flow back into the view model. Image updates are queued onto the UI thread
 * with AsyncInvoke, and on macOS the file name row changes its arrangement with the panel width.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using Eto.Drawing;
using Eto.Forms;
using OpenFileDialog = Eto.Forms.OpenFileDialog;
using Rhino.Render;
using Rhino.Resources;
using Rhino.UI;
using Rhino.UI.Controls;

using PreviewDrawableCtrl = RDK.Controls.PreviewDrawableCtrl;
using ColorButton = RDK.Controls.ColorButton;
using Slider = RDK.Controls.Slider;
using ToggleButton = Eto.Forms.ToggleButton;
using RDK.Controls;
using RDK.Utilities;
using EtoExtensions = Rhino.UI.EtoExtensions;
using InternalRdkViewModel = Rhino.UI.Controls.InternalRdkViewModel;
using Rhino.Runtime;


#pragma warning disable 0067
#pragma warning disable 0168
#pragma warning disable 0169
#pragma warning disable 1591

namespace RDK.RenderContent
{
    /// <summary>
    /// Displays and lets the user edit bitmap style settings
    /// </summary>
    [Guid("2D158B4A-1D85-4A35-99C7-17BAF1CADD03")]
    internal class RdkBitmapTextureSection : BitmapTextureSection
    {
        #region Declarations and things

        #region Controls

        /// <summary>
        /// 140 by 140 preview that SetPreview fills from ViewModel.Preview.
        /// </summary>
        PreviewDrawableCtrl m_preview;
        /// <summary>
        /// Text area that SetImageInfo fills from ViewModel.ImageInfo.
        /// </summary>
        TextDrawableCtrl m_image_info_lb;
        CheckBox m_original_image_cb;
        Label m_filename_lb;
        /// <summary>
        /// Each item's key and text are the same file path. SetFileName adds the view model's
        /// original file name when it isn't already listed, and FilenameComboBoxLostFocus handles
        /// free text typed with no item selected.
        /// </summary>
        ComboBox m_filename_dd;
        Button m_filename_btn;
        Button m_filename_edit_btn;
        CheckBox m_has_transparent_color_cb;
        CheckBox m_alpha_channel_cb;
        ColorButton m_transparent_color_button;
        Slider m_transparency_sensitivity_ud;
        Label m_transparency_lb;
        Label m_found_lb;
        /// <summary>
        /// Shows ViewModel.FoundFileName. EnableDisableControls shows it, with m_found_lb, only
        /// when the found name is set and differs from the original name.
        /// </summary>
        Label m_found_edit;

        /// <summary>
        /// Prevents OnImageUpdate from being added twice when HookViewModel runs more than once,
        /// and from being removed when it was never added.
        /// </summary>
        bool m_image_update_hook;   // Remembers whether the OnItemImageUpdate has been hooked

        /// <summary>
        /// Segmented row of three toggles. When the view model reports null for a value, the Set*
        /// helpers swap in the matching "varies" image and tooltip.
        /// </summary>
        ToggleButton m_mirror_alternate_tiles_btn;
        ToggleButton m_enable_filtering_btn;
        ToggleButton m_treat_as_linear_btn;

        /// <summary>
        /// Each of these icons is requested as a square with sides of m_seg_button_size.
        /// </summary>
        Image m_mirror_alternate_tiles_img;
        Image m_mirror_alternate_tiles_varies_img;
        Image m_enable_filtering_img;
        Image m_enable_filtering_varies_img;
        Image m_treat_as_linear_img;
        Image m_treat_as_linear_varies_img;

        /// <summary>
        /// Side length of the toggle button icons. The constructor sets it to 24 before
        /// InitializeComponents reads it; if it were set later, the icons would be requested at
        /// size 0.
        /// </summary>
        int m_seg_button_size;

        /// <summary>
        /// Normal and "varies" tooltips for the three toggles; the Set* helpers switch between each
        /// pair.
        /// </summary>
        string m_mirror_alternate_tooltip;
        string m_mirror_alternate_varies_tooltip;
        string m_enable_filtering_tooltip;
        string m_enable_filtering_varies_tooltip;
        string m_treat_as_linear_tooltip;
        string m_treat_as_linear_varies_tooltip;

        /// <summary>
        /// Holder whose Content SetFilenameLayout replaces. big_layout records the current
        /// arrangement: true is a single row and false is two rows. It starts true to match the
        /// single row that InitializeLayout builds.
        /// </summary>
        Panel m_filename_layout;
        bool big_layout = true;

        /// <summary>
        /// Starts hidden; SetPreview shows it whenever the view model has no preview.
        /// </summary>
        Label m_file_not_found_lb;

        #endregion

        #region Undo

        /// <summary>
        /// Makes Dispose run its body only once, so the colour button isn't disposed twice.
        /// </summary>
        bool bDisposed = false;

        /// <summary>
        /// Created on the slider's OnBeginChange notification and disposed on OnEndChanged, so it
        /// spans the sensitivity changes made between those two notifications.
        /// </summary>
        InternalRdkViewModel.NewUndoRecord m_transparency_sensitivity_undo;
        #endregion

        #region Sizes

        /// <summary>
        /// Fixed value; it doesn't depend on which rows are visible or which file name layout is
        /// active.
        /// </summary>
        public override int SectionHeight => 70;
        #endregion

        #region Rebind

        /// <summary>
        /// Names the view model type this section works with by the GUID of the
        /// RdkBitmapTextureViewModel type, taken from its Guid attribute when it has one.
        /// </summary>
        public override Guid ViewModelId
        {
            get { return typeof(RdkBitmapTextureViewModel).GUID; }
        }
        #endregion

        #endregion

        #region UI setup

        /// <summary>
        /// Last non-negative selected index of the file name combo box. OnFilenameDropDown and
        /// SetFileName update it; it stays -1 until something has been selected.
        /// </summary>
        int m_last_good_selected_index = -1;
        /// <summary>
        /// The English text is paired with its localized form.
        /// </summary>
        public override LocalizeStringPair Caption => new("Bitmap Texture Settings",
                                                            Localization.LocalizeString("Bitmap Texture Settings", 328));

        /// <summary>
        /// Public constructor.
        /// </summary>
        public RdkBitmapTextureSection()
        {
            // The order matters: the icon size must be set before the controls are created, the
            // layout needs the controls, and the events can only be subscribed once the controls
            // exist.
            m_seg_button_size = 24;

            InitializeComponents();
            InitializeLayout();
            RegisterControlEvents();
        }

        /// <summary>
        /// Disposes important unmanaged resources
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // A second call returns here, so base.Dispose and the button disposal each run once.
            if (bDisposed)
                return;

            bDisposed = true;
            base.Dispose(disposing);

            // Nulling the field makes the null-conditional calls in HookViewModel and
            // UnHookViewModel skip the button afterwards.
            if (m_transparent_color_button != null)
            {
                m_transparent_color_button.Dispose();
                m_transparent_color_button = null;
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);

            // A zero size would count as narrower than 350 and switch to the two-row layout.
            // Skipping it keeps the wide layout until a real size is known.
            if (Width > 0 && Height > 0)
                SetFilenameLayout();
        }

        /// <summary>
        /// Acts only on macOS. Above 350 pixels wide it uses one row: the combo box, then the two
        /// buttons. At 350 or less it puts the combo box on one row and the buttons, pushed right,
        /// on a second row. big_layout means a rebuild happens only when the width crosses the
        /// threshold: going from 400 to 360 does nothing, and going from 360 to 300 builds the
        /// two-row form once. On other platforms the row from InitializeLayout stays in place.
        /// </summary>
        void SetFilenameLayout()
        {
            if (HostUtils.RunningOnOSX)
            {
                if (Width > 350)
                {
                    if (!big_layout)
                    {
                        var row = new TableLayout();
                        row.Spacing = new Size(0, 2);
                        row.Rows.Add(new TableRow(new TableCell(m_filename_dd, true),
                            new TableCell(m_filename_btn, false),
                            new TableCell(m_filename_edit_btn, false)));

                        var layout = row;
                        m_filename_layout.Content = layout;
                        big_layout = true;
                    }
                }
                else
                {
                    if (big_layout)
                    {
                        var row = new TableLayout();
                        row.Spacing = new Size(0, 2);
                        // The scaled empty cell takes the spare width, so both buttons sit at the
                        // right edge.
                        row.Rows.Add(new TableRow(new TableCell("", true), new TableCell(m_filename_btn, false),
                            new TableCell(m_filename_edit_btn, false)));

                        var button_layout = row;

                        row = new TableLayout();
                        row.Spacing = new Size(0, 2);
                        // The second row nests the button table built just above.
                        row.Rows.Add(new TableRow(m_filename_dd));
                        row.Rows.Add(new TableRow(button_layout));

                        var layout = row;

                        m_filename_layout.Content = layout;

                        big_layout = false;
                    }
                }
            }
        }

        void InitializeComponents()
        {
            // Created first because InitializeLayout and SetFilenameLayout put the file name rows
            // inside it.
            m_filename_layout = new Panel();

            // Hidden until SetPreview finds no preview.
            m_file_not_found_lb = new Label { Text = Localization.LocalizeString("File not found", 781), Visible = false };

            m_mirror_alternate_tooltip = Localization.LocalizeString("Mirror alternate tiles", 330);
            m_mirror_alternate_varies_tooltip = Localization.LocalizeString("Mirror alternate tiles varies", 453);
            m_enable_filtering_tooltip = Localization.LocalizeString("Enable filtering", 454);
            m_enable_filtering_varies_tooltip = Localization.LocalizeString("Enable filtering varies", 576);
            m_treat_as_linear_tooltip = Localization.LocalizeString("Treat as linear", 875);
            m_treat_as_linear_varies_tooltip = Localization.LocalizeString("Treat as linear varies", 877);

            // Each toggle has a normal icon and a "varies" icon, both at the same square size so
            // the button doesn't change size when they swap.
            m_mirror_alternate_tiles_img = Assets.Rhino.Eto.Icons.TryGet(ResourceIds.Svg_TexturesMirrorAlternateTilesSvg,
                new Size(m_seg_button_size, m_seg_button_size));
            m_mirror_alternate_tiles_varies_img = Assets.Rhino.Eto.Icons.TryGet(ResourceIds.Svg_TexturesMirrorAlternateTilesVariesSvg,
                new Size(m_seg_button_size, m_seg_button_size));
            m_enable_filtering_img = Assets.Rhino.Eto.Icons.TryGet(ResourceIds.Svg_TexturesEnableFilteringSvg,
                new Size(m_seg_button_size, m_seg_button_size));
            m_enable_filtering_varies_img = Assets.Rhino.Eto.Icons.TryGet(ResourceIds.Svg_TexturesEnableFilteringVariesSvg,
                new Size(m_seg_button_size, m_seg_button_size));
            m_treat_as_linear_img = Assets.Rhino.Eto.Icons.TryGet(ResourceIds.Svg_TexturesTreatAsLinearOnSvg,
                new Size(m_seg_button_size, m_seg_button_size));
            m_treat_as_linear_varies_img = Assets.Rhino.Eto.Icons.TryGet(ResourceIds.Svg_TexturesTreatAsLinearVariesSvg,
                new Size(m_seg_button_size, m_seg_button_size));

            // The toggles start with their normal image and tooltip; SetFilter,
            // SetMirrorAlternateTiles and SetTreatAsLinear change them later.
            m_mirror_alternate_tiles_btn = new ToggleButton
            {
                Style = "noborder",
                ToolTip = m_mirror_alternate_tooltip,
                Image = m_mirror_alternate_tiles_img,
            };

            m_enable_filtering_btn = new ToggleButton
            {
                Style = "noborder",
                ToolTip = m_enable_filtering_tooltip,
                Image = m_enable_filtering_img
            };

            m_treat_as_linear_btn = new ToggleButton
            {
                Style = "noborder",
                ToolTip = m_treat_as_linear_tooltip,
                Image = m_treat_as_linear_img
            };

            // Fixed square size, and the preview column is sized to fit it.
            m_preview = new PreviewDrawableCtrl
                {
                    Size = new Size(140, 140),
                };

            m_image_info_lb = new TextDrawableCtrl
            {
                Size = new Size(20, 20)
            };

            m_original_image_cb = new CheckBox { Text = Localization.LocalizeString("Show original image", 356) };
            // Section-style labels for the found path and the file name picker.
            m_found_lb = RhinoLayout.NewLabelSeparator(Localization.LocalizeString("Found at:", 1784));
            m_found_edit = new Label();
            m_filename_lb = RhinoLayout.NewLabelSeparator(Localization.LocalizeString("Filename:", 331));

            // Can't have data editor on the OS X due to key bindings
            m_filename_dd = new ComboBox { Width = 200 };

            // Opens the file dialog in OnFileOpenClick; a 24 pixel icon sits inside a 32 by 24
            // button.
            m_filename_btn = new Button
            {
                Image = (Image)Assets.Rhino.Eto.Icons.TryGet(ResourceIds.Svg_namedItemImportFrom3dmFileHotSvg,
                    new Size(24, 24)),
                Size = new Size(32, 24)
            };

            // Passes the found file, not the original name, to the image editor in
            // OnFileEditClick.
            m_filename_edit_btn = new Button
            {
                ToolTip = Localization.LocalizeString("Edit", 1220),
                Image = (Image)Assets.Rhino.Eto.Icons.TryGet(ResourceIds.Svg_missingImagesEditSvg, new Size(24, 24)),
                Size = new Size(24, 24)
            };

            // ThreeState follows CanVary, so these checkboxes can show a mixed state when the view
            // model reports null; CanVaries applies it again later.
            m_has_transparent_color_cb = new CheckBox { Text = Localization.LocalizeString("Color mask", 332), ThreeState = CanVary };
            m_alpha_channel_cb = new CheckBox { Text = Localization.LocalizeString("Use alpha channel", 333), ThreeState = CanVary };

            // Colour button that can accept dropped data. OnViewModelActivated binds it to this
            // section under the "transparent-color" key.
            m_transparent_color_button = new ColorButton { AllowDrop = true };
            // Range 0 to 100 with one decimal place and no percent sign.
            // SetTransparencySensitivity and OnTransparencySensitivityChanged copy the view
            // model's sensitivity into and out of it unchanged.
            m_transparency_sensitivity_ud = new Slider("BitmapTextureTransparencySlider")
            {
                UsePercentageSign = false,
                MinValue = 0.0,
                MaxValue = 100.0,
                Decimals = 1
            };

            m_transparency_lb = new Label
            {
                Text = Localization.LocalizeString("Tolerance:", 1017),
                TextAlignment = TextAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center,
            };
        }

        void InitializeLayout()
        {
            // Left column, which holds only the preview.
            var st1 = new TableLayout { Rows = { new TableRow(m_preview) } };

            // The trailing null cell takes the spare width, so the three toggles stay packed at
            // the left.
            var seg_layout = new TableLayout
            {
                Spacing = new Size(2, 2),
                Rows =
                    {
                        new TableRow(m_mirror_alternate_tiles_btn, m_enable_filtering_btn,
                            m_treat_as_linear_btn, null),
                    }
            };

            // The image info row has ScaleHeight, so it takes the spare height and pushes the
            // toggle row to the bottom of the preview column.
            var st2 = new TableLayout
            {
                Spacing = new Size(0, 5),
                Rows =
                    {
                        new TableRow(m_original_image_cb),
                        new TableRow(m_image_info_lb) {ScaleHeight = true},
                        new TableRow(seg_layout),
                    }
            };

            // Preview on the left; the right column isn't scaled horizontally.
            var preview_layout = new TableLayout
            {
                Spacing = new Size(4, 0),
                Rows =
                    {
                        new TableRow(st1, new TableCell(st2, false))
                    },
            };

            // Same single-row arrangement as the wide case in SetFilenameLayout, which is why
            // big_layout starts true.
            var row = new TableLayout();
            row.Spacing = new Size(0, 2);
            row.Rows.Add(new TableRow(new TableCell(m_filename_dd, true), new TableCell(m_filename_btn, false),
                new TableCell(m_filename_edit_btn, false)));

            var layout = row;
            m_filename_layout.Content = layout;

            var label_layout = new TableLayout();
            label_layout.Spacing = new Size(0, 2);
            label_layout.Rows.Add(new TableRow(new TableCell(m_filename_lb, true)));
            // The holder panel itself is added as a row, so SetFilenameLayout can swap its Content
            // without rebuilding this table.
            label_layout.Rows.Add(m_filename_layout);

            var found_layout = new TableLayout
            {
                Spacing = new Size(0, 2),
                Rows =
                    {
                        new TableRow(new TableCell(m_found_lb, true)),
                        new TableRow(new TableCell(m_found_edit, true))
                    }
            };

            // Colour mask row: checkbox, colour, tolerance label, then the slider, which takes the
            // remaining width.
            var transparent_colour_layout = new TableLayout
            {
                Spacing = new Size(8, 0),
                Rows =
                    {
                        new TableRow(new TableCell(m_has_transparent_color_cb, false),
                            new TableCell(m_transparent_color_button, false),
                            new TableCell(m_transparency_lb, false),
                            new TableCell(m_transparency_sensitivity_ud, true))
                    }
            };

            // The null cell keeps the alpha checkbox at its natural width on the left.
            var misct = new TableLayout { Rows = { new TableRow(m_alpha_channel_cb, null) } };

            // m_table_padding comes from the base class. The final null row takes the spare height
            // so the content stays at the top.
            var table = new TableLayout
            {
                Padding = m_table_padding,
                Spacing = new Size(0, 5),
                Rows =
                {
                    new TableRow(preview_layout),
                    new TableRow(label_layout),
                    new TableRow(m_file_not_found_lb),
                    new TableRow(found_layout),
                    new TableRow(transparent_colour_layout),
                    new TableRow(misct),
                    null
                }
            };

            Content = table;
        }
        #endregion

        #region Events

        void OnLoadComplete(object sender, EventArgs e)
        {
        }

        void OnUnLoad(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The base class hooks first, then the colour button's listeners. The image update handler
        /// is added once; if there is no view model yet, the method returns with the flag still
        /// false, so a later call tries again.
        /// </summary>
        public override void HookViewModel()
        {
            base.HookViewModel();

            m_transparent_color_button?.HookListeners();

            if (!m_image_update_hook)
            {
                var vm = ViewModel;
                if (vm == null)
                    return;

                vm.OnItemImageUpdate += OnImageUpdate;
                m_image_update_hook = true;
            }
        }

        /// <summary>
        /// Mirrors HookViewModel. If the view model is already gone, the handler can't be removed,
        /// and the flag stays true.
        /// </summary>
        public override void UnHookViewModel()
        {
            base.UnHookViewModel();

            m_transparent_color_button?.UnHookListeners();

            if (m_image_update_hook)
            {
                var vm = ViewModel;
                if (vm == null)
                    return;

                vm.OnItemImageUpdate -= OnImageUpdate;
                m_image_update_hook = false;
            }
        }

        /// <summary>
        /// m_control_hook comes from the base class and makes this idempotent. Every Set* helper
        /// ends by calling this method, so after any of them runs the control events are
        /// subscribed, whatever their state was before.
        /// </summary>
        public override void RegisterControlEvents()
        {
            if (m_control_hook == false)
            {
                m_original_image_cb.CheckedChanged += OnOriginalImageChanged;
                m_filename_dd.SelectedKeyChanged += OnFilenameDropDown;
                m_filename_dd.LostFocus += OnFileNameLostFocus;
                m_filename_dd.KeyDown += OnKeyDownFileName;
                m_mirror_alternate_tiles_btn.CheckedChanged += OnMirrorAlternateChanged;
                m_enable_filtering_btn.CheckedChanged += OnFilterChanged;
                m_treat_as_linear_btn.CheckedChanged += OnTreatAsLinearChanged;
                m_alpha_channel_cb.CheckedChanged += OnAlphaChannelChanged;
                m_has_transparent_color_cb.CheckedChanged += OnHasTransparentColorChanged;
                m_transparency_sensitivity_ud.PropertyChanged += OnTransparencySensitivityChanged;
                m_filename_edit_btn.Click += OnFileEditClick;
                m_filename_btn.Click += OnFileOpenClick;

                m_control_hook = true;
            }
        }

        /// <summary>
        /// Removes the same twelve handlers RegisterControlEvents adds; the two lists must be kept
        /// matched, or a handler would be left attached or added twice.
        /// </summary>
        public override void UnRegisterControlEvents()
        {
            if (m_control_hook == true)
            {
                m_original_image_cb.CheckedChanged -= OnOriginalImageChanged;
                m_filename_dd.SelectedKeyChanged -= OnFilenameDropDown;
                m_filename_dd.LostFocus -= OnFileNameLostFocus;
                m_filename_dd.KeyDown -= OnKeyDownFileName;
                m_mirror_alternate_tiles_btn.CheckedChanged -= OnMirrorAlternateChanged;
                m_enable_filtering_btn.CheckedChanged -= OnFilterChanged;
                m_treat_as_linear_btn.CheckedChanged -= OnTreatAsLinearChanged;
                m_alpha_channel_cb.CheckedChanged -= OnAlphaChannelChanged;
                m_has_transparent_color_cb.CheckedChanged -= OnHasTransparentColorChanged;
                m_transparency_sensitivity_ud.PropertyChanged -= OnTransparencySensitivityChanged;
                m_filename_edit_btn.Click -= OnFileEditClick;
                m_filename_btn.Click -= OnFileOpenClick;

                m_control_hook = false;
            }
        }

        /// <summary>
        /// Queues the refresh with AsyncInvoke so the controls are updated on the UI thread. The
        /// view model is checked inside the queued action because it may be gone by the time the
        /// action runs.
        /// </summary>
        void OnImageUpdate(object sender, EventArgs e)
        {
            Eto.Forms.Application.Instance.AsyncInvoke(() =>
            {
                var vm = ViewModel;
                if (vm == null)
                    return;

                SetPreview();
                SetImageInfo();
                SetFileName();
            });
        }

        /// <summary>
        /// The dialog's filters are, in order: all supported image types, one per format, and all
        /// files. "All supported" is selected by default. The starting folder is the found file's
        /// folder when that file exists, otherwise the library folder.
        /// </summary>
        void OnFileOpenClick(object sender, EventArgs e)
        {
            var path = ViewModel.FoundFileName;

            // File.Exists returns false for a null or empty path, so a texture without a file goes
            // to the library folder branch.
            var file_exists = File.Exists(path);

            // Presetting FileName lets the dialog select the current file.
            var dialog = new OpenFileDialog() {FileName = path};

            var all_filter = new FileFilter
            {
                Name = Localization.LocalizeString("All supported formats", 1221),
                Extensions = new[]
                    {
                        ".bmp", ".jpg", ".jpeg", ".jpe",
                        ".png",
                        ".tif", ".tiff",
                        ".tga",
                        ".dds",
                    }
            };

            dialog.Filters.Add(all_filter);

            var bmp_filter = new FileFilter
            {
                Name = Localization.LocalizeString("Windows Bitmap (*.bmp)", 1222),
                Extensions = new[] {".bmp"}
            };
            dialog.Filters.Add(bmp_filter);

            var jpg_filter = new FileFilter
            {
                Name = Localization.LocalizeString("JPEG - JFIF Compliant (*.jpg, *.jpeg, *.jpe)", 1223),
                Extensions = new[] {".jpg", ".jpeg", ".jpe"}
            };

            dialog.Filters.Add(jpg_filter);

            var png_filter = new FileFilter
            {
                Name = Localization.LocalizeString("Portable Network Graphics (*.png)", 1224),
                Extensions = new[] {".png"}
            };

            dialog.Filters.Add(png_filter);

            var tif_filter = new FileFilter
            {
                Name = Localization.LocalizeString("Tagged Image File Format (*.tif, *.tiff)", 1225),
                Extensions = new[] {".tif", ".tiff"}
            };

            dialog.Filters.Add(tif_filter);

            var tga_filter = new FileFilter
            {
                Name = Localization.LocalizeString("Truevision Targa (*.tga)", 1226),
                Extensions = new[] {".tga"}
            };
            dialog.Filters.Add(tga_filter);

            var dds_filter = new FileFilter
            {
                Name = Localization.LocalizeString("DDS files (*.dds)", 1227),
                Extensions = new[] {".dds"}
            };
            dialog.Filters.Add(dds_filter);

            // The ".*" extension lets any file be chosen, including types not listed above.
            var all_files_filter = new FileFilter() { Name = Localization.LocalizeString("All files (*.*)", 1228), Extensions = new[]{".*"}};
            dialog.Filters.Add(all_files_filter);

            dialog.CurrentFilter = all_filter;

            // For example, a found path of C:\maps\wood.png opens the dialog in C:\maps.
            if (file_exists)
            {
                // Just select the file in the dialog
                dialog.Directory = new Uri(Path.GetDirectoryName(path));
            }
            else
            {
                // A custom library path is used when it is set; otherwise the libraries root
                // folder is used.
                var currf_path = SupportOptions.Libraries_CustomPath();
                var currf = currf_path ?? Rhino.Render.Utilities.LibrariesRootFolder;

                // An empty folder leaves the directory unset, because an empty string isn't a
                // valid Uri.
                if (currf != System.String.Empty)
                {
                    dialog.Directory = new Uri(currf);
                }
            }

            var dr = dialog.ShowDialog(ParentWindow);

            // Both Ok and Yes count as accepted; any other result leaves the texture unchanged.
            if (dr == DialogResult.Ok || dr == DialogResult.Yes)
            {
                // DisplayData runs straight after the new file name is set, so every control shows
                // the result at once.
                ViewModel.SetTextureFileName(dialog.FileName);
                DisplayData();
            }
        }

        void OnFileEditClick(object sender, EventArgs e)
        {
            RdkUtilities.EditImageFile(ViewModel.FoundFileName);
        }

        void OnOriginalImageChanged(object sender, EventArgs e)
        {
            // This checkbox isn't three-state, so Checked holds true or false here.
            ViewModel.OriginalImage = m_original_image_cb.Checked.Value;
        }

        /// <summary>
        /// Handles three kinds of slider notification. Every notification goes to ViewPortUpdate
        /// first. "Value" writes the sensitivity to the view model, "OnBeginChange" opens an undo
        /// record, and "OnEndChanged" closes it.
        /// </summary>
        void OnTransparencySensitivityChanged(object sender, PropertyChangedEventArgs e)
        {
            var vm = ViewModel;
            if (vm == null)
                return;

            ViewPortUpdate(e);

            if (e.PropertyName.CompareTo("Value") == 0)
            {
                // The event priority is changed to SuspendEvent for this one assignment only, and
                // the saved level is put back afterwards, whatever it was.
                var old_priority = vm.SetEventPriority(InternalRdkViewModel.EventPriority.SuspendEvent);
                vm.TransparentColorSensitivity = m_transparency_sensitivity_ud.Value;
                vm.SetEventPriority(old_priority);
            }

            if (e.PropertyName.Equals("OnBeginChange"))
                m_transparency_sensitivity_undo = new InternalRdkViewModel.NewUndoRecord(Localization.LocalizeString("Transparent color sensitivity changed", 342), vm);

            // The null check skips disposal when no begin notification has created a record.
            if (e.PropertyName.Equals("OnEndChanged") && m_transparency_sensitivity_undo != null)
                m_transparency_sensitivity_undo.Dispose();
        }

        void OnAlphaChannelChanged(object sender, EventArgs e)
        {
            // Passes the nullable Checked value, so a mixed checkbox state reaches the view model
            // as null.
            ViewModel.AlphaChannel = m_alpha_channel_cb.Checked;
        }

        void OnHasTransparentColorChanged(object sender, EventArgs e)
        {
            // The colour, tolerance label and slider are enabled or disabled straight away to
            // match the new checkbox state.
            ViewModel.HasTransparentColor = m_has_transparent_color_cb.Checked;
            EnableDisableControls();
        }

        /// <summary>
        /// Only a non-null key, which is a listed path, is applied. After DisplayData, the index is
        /// kept as the last good selection when it is valid.
        /// </summary>
        void OnFilenameDropDown(object sender, EventArgs e)
        {
            if (m_filename_dd.SelectedKey != null)
            {
                ViewModel.SetTextureFileName(m_filename_dd.SelectedKey);
                DisplayData();

                if (m_filename_dd.SelectedIndex != -1)
                    m_last_good_selected_index = m_filename_dd.SelectedIndex;
            }
        }

        /// <summary>
        /// Enter commits typed text the same way losing focus does.
        /// </summary>
        void OnKeyDownFileName(object sender, KeyEventArgs e)
        {
            if (e.Key == Keys.Enter)
                FilenameComboBoxLostFocus();
        }
        void OnFileNameLostFocus(object sender, EventArgs e)
        {
            FilenameComboBoxLostFocus();
        }

        /// <summary>
        /// Acts only when no list item is selected, that is, when the text was typed rather than
        /// chosen. An existing file path is applied. Any other text clears the selection and sets
        /// an empty file name: typing a path that doesn't exist removes the texture's file. Unlike
        /// OnFilenameDropDown, this method doesn't call DisplayData.
        /// </summary>
        void FilenameComboBoxLostFocus()
        {
            if (m_filename_dd.SelectedIndex == -1)
            {
                var s = m_filename_dd.Text;

                var exists = false;

                exists = File.Exists(s);

                if (exists)
                    ViewModel.SetTextureFileName(s);
                else
                {
                    {
                        m_filename_dd.SelectedIndex = -1;
                        ViewModel.SetTextureFileName("");
                    }
                }
            }
        }

        void OnFilterChanged(object sender, EventArgs e)
        {
            // Each toggle handler copies the button's Checked state into the matching view model
            // property.
            ViewModel.Filter = m_enable_filtering_btn.Checked;
        }

        void OnMirrorAlternateChanged(object sender, EventArgs e)
        {
            ViewModel.MirrorAlternateTiles = m_mirror_alternate_tiles_btn.Checked;
        }

        void OnTreatAsLinearChanged(object sender, EventArgs e)
        {
            ViewModel.TreatAsLinear = m_treat_as_linear_btn.Checked;
        }
        #endregion

        #region Helpers
        /// <summary>
        /// The colour button is given this section as its controller before the base activation and
        /// DisplayData, so it is bound when DisplayData calls its own DisplayData. Invalidate then
        /// forces it to repaint.
        /// </summary>
        public override void OnViewModelActivated(object sender, EventArgs e)
        {
            m_transparent_color_button.SetController(this, "", "transparent-color", false);
            base.OnViewModelActivated(sender, e);
            DisplayData();

            m_transparent_color_button.Invalidate();

        }

        void SetPreview()
        {
            // The view model's preview is converted to an Eto image for the control.
            m_preview.Image = EtoExtensions.ToEto(ViewModel.Preview);

            // A missing preview is what shows the "File not found" label.
            if (ViewModel.Preview == null)
            {
                m_file_not_found_lb.Visible = true;
            }
            else
            {
                m_file_not_found_lb.Visible = false;
            }
        }

        void SetImageInfo()
        {
            m_image_info_lb.Text = ViewModel.ImageInfo;
        }

        /// <summary>
        /// A null view model value means the selection varies. In that case the varies image and
        /// tooltip are shown and Checked is left as it was; otherwise Checked follows the value and
        /// the normal image and tooltip come back. Events are unsubscribed so that setting Checked
        /// doesn't call OnFilterChanged.
        /// </summary>
        void SetFilter()
        {
            UnRegisterControlEvents();

            if ((!ViewModel.Filter.HasValue))
            {
                m_enable_filtering_btn.ToolTip = m_enable_filtering_varies_tooltip;
                m_enable_filtering_btn.Image = m_enable_filtering_varies_img;
            }
            else
            {
                m_enable_filtering_btn.Checked = ViewModel.Filter.Value;
                m_enable_filtering_btn.ToolTip = m_enable_filtering_tooltip;
                m_enable_filtering_btn.Image = m_enable_filtering_img;
            }

            RegisterControlEvents();
        }

        /// <summary>
        /// Same pattern as SetFilter, for mirrored alternate tiles.
        /// </summary>
        void SetMirrorAlternateTiles()
        {
            UnRegisterControlEvents();

            if ((!ViewModel.MirrorAlternateTiles.HasValue))
            {
                m_mirror_alternate_tiles_btn.ToolTip = m_mirror_alternate_varies_tooltip;
                m_mirror_alternate_tiles_btn.Image = m_mirror_alternate_tiles_varies_img;
            }
            else
            {
                m_mirror_alternate_tiles_btn.Checked = ViewModel.MirrorAlternateTiles.Value;
                m_mirror_alternate_tiles_btn.ToolTip = m_mirror_alternate_tooltip;
                m_mirror_alternate_tiles_btn.Image = m_mirror_alternate_tiles_img;
            }

            RegisterControlEvents();
        }

        /// <summary>
        /// Same pattern as SetFilter, for the treat-as-linear toggle.
        /// </summary>
        void SetTreatAsLinear()
        {
            UnRegisterControlEvents();

            if ((!ViewModel.TreatAsLinear.HasValue))
            {
                m_treat_as_linear_btn.ToolTip = m_treat_as_linear_varies_tooltip;
                m_treat_as_linear_btn.Image = m_treat_as_linear_varies_img;
            }
            else
            {
                m_treat_as_linear_btn.Checked = ViewModel.TreatAsLinear.Value;
                m_treat_as_linear_btn.ToolTip = m_treat_as_linear_tooltip;
                m_treat_as_linear_btn.Image = m_treat_as_linear_img;
            }

            RegisterControlEvents();
        }

        /// <summary>
        /// Linear search over the item keys using ordinal, case-sensitive string equality. For
        /// example, C:\A.png and c:\a.png count as different items.
        /// </summary>
        bool DropDownContains(string s)
        {
            foreach (IListItem drop_down_item in m_filename_dd.Items)
            {
                if (drop_down_item.Key == s)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// A null or empty original name is never added. This method only adds items, so earlier
        /// file names stay in the list.
        /// </summary>
        void SetFileName()
        {
            UnRegisterControlEvents();

            if (DropDownContains(ViewModel.OriginalFileName) == false)
                if (ViewModel.OriginalFileName != null && ViewModel.OriginalFileName.Length > 0)
                    m_filename_dd.Items.Add(ViewModel.OriginalFileName, ViewModel.OriginalFileName);

            // The selected key is set even for a name that isn't listed; the index then reads -1
            // and isn't recorded.
            m_filename_dd.SelectedKey = ViewModel.OriginalFileName;

            if (m_filename_dd.SelectedIndex != -1)
                m_last_good_selected_index = m_filename_dd.SelectedIndex;

            // The found path is shown even when it is hidden; EnableDisableControls decides
            // whether it is visible.
            m_found_edit.Text = ViewModel.FoundFileName;

            RegisterControlEvents();
        }

        void SetAlphaChannel()
        {
            UnRegisterControlEvents();
            // A null view model value shows the mixed state when the checkbox is three-state.
            m_alpha_channel_cb.Checked = ViewModel.AlphaChannel;
            RegisterControlEvents();
        }

        void SetHasTransparentColor()
        {
            UnRegisterControlEvents();
            m_has_transparent_color_cb.Checked = ViewModel.HasTransparentColor;
            // EnableDisableControls runs while the events are still unsubscribed, so enabling the
            // controls can't trigger their handlers.
            EnableDisableControls();
            RegisterControlEvents();
        }

        /// <summary>
        /// A null sensitivity sets the slider's Varies flag and leaves its value unchanged;
        /// otherwise Varies is cleared and the value is cast to float.
        /// </summary>
        void SetTransparencySensitivity()
        {
            UnRegisterControlEvents();

            if (ViewModel.TransparentColorSensitivity == null)
            {
                m_transparency_sensitivity_ud.Varies = true;
            }
            else
            {
                m_transparency_sensitivity_ud.Varies = false;
                m_transparency_sensitivity_ud.Value = (float)ViewModel.TransparentColorSensitivity;
            }

            RegisterControlEvents();
        }

        /// <summary>
        /// Visibility of the found row, enabled state of the colour mask controls, and visibility
        /// of the treat-as-linear toggle are all worked out from the view model each time this
        /// runs.
        /// </summary>
        public override void EnableDisableControls()
        {
            // For example, an original name of wood.png with a found name of C:\maps\wood.png
            // shows the found row, while a null found name hides it.
            var found_file_not_original = (ViewModel.FoundFileName != null && ViewModel.FoundFileName != ViewModel.OriginalFileName);
            m_found_lb.Visible = found_file_not_original;
            m_found_edit.Visible = found_file_not_original;

            // The colour, label and slider are enabled only when the colour mask is definitely on;
            // off and mixed (null) both disable them.
            if (ViewModel.HasTransparentColor.HasValue)
            {
                if (ViewModel.HasTransparentColor.Value)
                {
                    m_transparent_color_button.Enabled = true;
                    m_transparency_lb.Enabled = true;
                    m_transparency_sensitivity_ud.Enabled = true;
                }
                else
                {
                    m_transparent_color_button.Enabled = false;
                    m_transparency_lb.Enabled = false;
                    m_transparency_sensitivity_ud.Enabled = false;
                }
            }
            else
            {
                m_transparent_color_button.Enabled = false;
                m_transparency_lb.Enabled = false;
                m_transparency_sensitivity_ud.Enabled = false;
            }

            // The treat-as-linear toggle is shown only when the view model reports a colour slot
            // at the top-level parent.
            m_treat_as_linear_btn.Visible = ViewModel.HasColorSlotAtTopLevelParent();
        }

        /// <summary>
        /// Calls the matching Set* helper for the changed property; the names are all different, so
        /// one notification calls at most one helper. EnableDisableControls runs afterwards for
        /// every name, including ones not listed here.
        /// </summary>
        public override void ViewModelChanged(object sender, PropertyChangedEventArgs e)
        {
            base.ViewModelChanged(sender, e);

            if (e.PropertyName.Equals("Preview"))
                SetPreview();

            if (e.PropertyName.Equals("ImageInfo"))
                SetImageInfo();

            if (e.PropertyName.Equals("Filter"))
                SetFilter();

            if (e.PropertyName.Equals("MirrorAlternateTiles"))
                SetMirrorAlternateTiles();

            if (e.PropertyName.Equals("TreatAsLinear"))
                SetTreatAsLinear();

            if (e.PropertyName.Equals("FileName"))
                SetFileName();

            if (e.PropertyName.Equals("AlphaChannel"))
                SetAlphaChannel();

            if (e.PropertyName.Equals("HasTransparentColor"))
                SetHasTransparentColor();

            if (e.PropertyName.Equals("TransparentColorSensitivity"))
                SetTransparencySensitivity();

            EnableDisableControls();
        }

        /// <summary>
        /// Reads CanVary again for both checkboxes so they gain or lose the mixed state.
        /// </summary>
        public override void CanVaries(bool can)
        {
            m_has_transparent_color_cb.ThreeState = CanVary;
            m_alpha_channel_cb.ThreeState = CanVary;
        }

        /// <summary>
        /// Asks the view model and the colour button to refresh first, then copies every value into
        /// the controls. EnableDisableControls runs last, after the file name, because it compares
        /// the found and original names.
        /// </summary>
        public override void DisplayData()
        {
            ViewModel.DisplayData();
            m_transparent_color_button.DisplayData();

            SetPreview();
            SetImageInfo();
            SetFilter();
            SetMirrorAlternateTiles();
            SetTreatAsLinear();
            SetAlphaChannel();
            SetHasTransparentColor();
            SetTransparencySensitivity();
            SetFileName();
            EnableDisableControls();
        }
        #endregion
    }

}
