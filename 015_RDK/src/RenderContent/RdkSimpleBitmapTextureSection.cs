/*
 * Builds the panel for a simple bitmap texture: a preview with image info and a filter checkbox, a
 * filename combo box with browse and edit buttons, and a "Found at" line. User actions on these
 * controls push values into the view model, through SetTextureFileName and Filter. View-model
 * property changes, and its image-update event, pull values back through the Set* helpers.
 * SetFilter and SetFileName detach the control handlers while they write to the controls, so those
 * writes do not flow back into the model. On macOS the filename row is rebuilt into two rows when
 * the section is 350 pixels wide or less.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;

using Eto.Drawing;
using Eto.Forms;
using OpenFileDialog = Eto.Forms.OpenFileDialog;

using RDK.Controls;
using RDK.Utilities;

using Rhino;
using Rhino.Render;
using Rhino.UI;
using Rhino.UI.Controls;

namespace RDK.RenderContent
{
  // Simple Bitmap Texture replicates C++ CRhSimpleBitmapTextureDropDown.
  // It is largely mirrored from RdkBitmapTextureSection, however this is a reduced function class.
  [Guid("F34F73EC-BEB6-4290-A8DC-7DB89D48DB1B")]
  class RdkSimpleBitmapTextureSection : SimpleBitmapTextureSection
  {
    PreviewDrawableCtrl m_preview;
    TextDrawableCtrl m_image_info_lb;
    CheckBox m_filter_cb;
    Label m_filename_lb;
    ComboBox m_filename_dd;
    Button m_filename_btn;
    Button m_filename_edit_btn;
    Label m_found_lb;
    Label m_found_edit;

    /// <summary>
    /// Guards against attaching OnImageUpdate to the view model twice. HookViewModel sets it and
    /// UnHookViewModel clears it.
    /// </summary>
    bool m_image_update_hook;
    Label m_file_not_found_lb;
    /// <summary>
    /// Stable container for the filename row. SetFilenameLayout swaps only its Content, so the
    /// enclosing table never has to change.
    /// </summary>
    Panel m_filename_layout;
    public override LocalizeStringPair Caption
    {
      get
      { return new LocalizeStringPair("Simple Bitmap Texture", Localization.LocalizeString("Simple Bitmap Texture", 631)); }
    }

    public override int SectionHeight => 70;
    public override Guid ViewModelId
    {
      get
      { return typeof(RdkSimpleBitmapTextureViewModel).GUID; }
    }

    /// <summary>
    /// A value of -1 means no selection has been recorded yet. OnFilenameDropDown and SetFileName
    /// update it only when the combo box reports a real index.
    /// </summary>
    int m_last_good_selected_index = -1;
    /// <summary>
    /// Starts true because InitializeLayout builds the one-row arrangement. SetFilenameLayout
    /// compares against it, so the layout is rebuilt only when the width crosses the threshold, not
    /// on every resize.
    /// </summary>
    bool big_layout = true;
    /// <summary>
    /// Controls must exist before the layout places them and before handlers are attached to them,
    /// which fixes this order.
    /// </summary>
    public RdkSimpleBitmapTextureSection()
    {
      InitializeComponents();
      InitializeLayout();

      RegisterControlEvents();

    }
    void InitializeComponents()
    {
      // Hidden until SetPreview finds that the view model has no preview bitmap.
      m_file_not_found_lb = new Label { Text = Localization.LocalizeString("File not found", 1119), Visible = false };

      m_filename_layout = new Panel();
      m_preview = new PreviewDrawableCtrl() { Size = new Size(140, 140) };

      m_image_info_lb = new TextDrawableCtrl() { Size = new Size(20, 20) };

      m_found_lb = RhinoLayout.NewLabelSeparator(Localization.LocalizeString("Found at:", 1790), WrapMode.None);
      m_found_edit = new Label();


      // Filter checkbox
      m_filter_cb = new CheckBox { ThreeState = CanVary, Text = Localization.LocalizeString("Enable filtering", 329) };

      // Filename, dropdown, and browse button
      m_filename_lb = RhinoLayout.NewLabelSeparator(Localization.LocalizeString("Filename:", 331), WrapMode.None);
      m_filename_dd = new ComboBox() { Width = 200 };
      // The icon lookup uses an "as" cast, so a missing or mismatched resource leaves Image null
      // instead of throwing.
      m_filename_btn = new Button { Image = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.Svg_namedItemImportFrom3dmFileHotSvg, new Size(24, 24)) as Image, Size = new Size(32, 24) };
      m_filename_edit_btn = new Button() { ToolTip = Localization.LocalizeString("Edit", 1305), Image = Icon.FromResource("RDK.Resources.pencil.ico").WithSize(20, 20), Size = new Size(24, 24) };
    }

    void InitializeLayout()
    {
      var preview = new TableLayout { Rows = { new TableRow(m_preview) } };
      var image_info = new TableLayout
      {
        Spacing = new Size(0, 5),
        Rows =
              {
                  new TableRow(m_image_info_lb){ScaleHeight = true},
                new TableRow(m_filter_cb),
              }
      };

      var preview_image_info = new TableLayout
      {
        Spacing = new Size(4, 0),
        Rows =
              {
                  new TableRow(preview, new TableCell(image_info,false))
              }
      };

      // The combo box cell scales to take the spare width, while both buttons keep their natural
      // size.
      var f_layout = new TableLayout
      {
        Spacing = new Size(0, 2),
        Rows =
              {
                  new TableRow(
                      new TableCell(m_filename_dd, true),
                      new TableCell(m_filename_btn, false),
                      new TableCell(m_filename_edit_btn, false)
                  )
              }
      };
      m_filename_layout.Content = f_layout;

      var filename_layout = new TableLayout
      {
        Spacing = new Size(0, 2),
        Rows =
              {
                      new TableRow(new TableCell(m_filename_lb, true)),
                      m_filename_layout
              }
      };

      var found_layout = new TableLayout
      {
        Spacing = new Size(0, 2),
        Rows =
              {
                  new TableRow(new TableCell(m_found_lb, true)),
                  new TableRow(new TableCell(m_found_edit, true))
              }
      };

      // The trailing null row acts as a stretching spacer in Eto, keeping the real rows packed at
      // the top.
      var panel_layout = new TableLayout
      {
        Padding = m_table_padding,
        Spacing = new Size(0, 5),
        Rows =
          {
              new TableRow(preview_image_info),
              new TableRow(filename_layout),
              new TableRow(m_file_not_found_lb),
              new TableRow(found_layout),
              null
          }
      };
      Content = panel_layout;
    }

    void OnLoadComplete(object sender, EventArgs e)
    {
    }
    void OnUnLoad(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Skips layout while the width or height is still zero.
    /// </summary>
    protected override void OnSizeChanged(EventArgs e)
    {
      base.OnSizeChanged(e);
      if (Width > 0 && Height > 0)
      {
        SetFilenameLayout();
      }
    }

    /// <summary>
    /// Only acts on macOS; other platforms keep the one-row layout from InitializeLayout. For
    /// example, width 300 with big_layout true produces the stacked layout, and a later width of
    /// 400 restores the single row. New TableLayout objects are built each time because the same
    /// controls are moved into them.
    /// </summary>
    void SetFilenameLayout()
    {
      if (Rhino.Runtime.HostUtils.RunningOnOSX)
      {
        if (Width > 350)
        {
          if (this.big_layout == false)
          {
            var f_layout = new TableLayout
            {
              Spacing = new Size(0, 2),
              Rows =
                      {
                          new TableRow(
                              new TableCell(m_filename_dd, true),
                              new TableCell(m_filename_btn, false),
                              new TableCell(m_filename_edit_btn, false)
                          )
                      }
            };
            m_filename_layout.Content = f_layout;
            this.big_layout = true;
          }
        }
        else
        {
          if (this.big_layout == true)
          {
            // The empty-string cell scales, which pushes the two buttons to the right edge beneath
            // the combo box.
            var button_layout = new TableLayout
            {
              Spacing = new Size(0, 2),
              Rows =
                  {
                      new TableRow(
                          new TableCell("", true),
                          new TableCell(m_filename_btn, false),
                          new TableCell(m_filename_edit_btn, false)
                      )
                  }
            };
            var f_layout = new TableLayout
            {
              Spacing = new Size(0, 2),
              Rows =
                  {
                      new TableRow(new TableCell(m_filename_dd)),
                      new TableRow(new TableCell(button_layout))
                  }
            };
            m_filename_layout.Content = f_layout;
            this.big_layout = false;
          }
        }
      }
    }

    /// <summary>
    /// The inherited m_control_hook flag makes this idempotent. SetFilter and SetFileName rely on
    /// pairing it with UnRegisterControlEvents.
    /// </summary>
    public override void RegisterControlEvents()
    {
      if (m_control_hook == false)
      {
        m_filename_dd.SelectedKeyChanged += this.OnFilenameDropDown;
        m_filename_dd.LostFocus += this.OnFileNameLostFocus;
        m_filename_dd.KeyDown += this.OnKeyDownFileName;
        m_filter_cb.CheckedChanged += this.OnFilterChanged;
        m_filename_edit_btn.Click += this.OnFileEditClick;
        m_filename_btn.Click += this.OnFileOpenClick;
        m_control_hook = true;
      }
    }
    public override void UnRegisterControlEvents()
    {
      if (m_control_hook)
      {
        m_filename_dd.SelectedKeyChanged -= this.OnFilenameDropDown;
        m_filename_dd.LostFocus -= this.OnFileNameLostFocus;
        m_filename_dd.KeyDown -= this.OnKeyDownFileName;
        m_filter_cb.CheckedChanged -= this.OnFilterChanged;
        m_filename_edit_btn.Click -= this.OnFileEditClick;
        m_filename_btn.Click -= this.OnFileOpenClick;
        m_control_hook = false;
      }
    }

    /// <summary>
    /// The refresh is queued with AsyncInvoke, so it runs later on the UI thread. ViewModel is
    /// checked inside the queued action because it may be gone by the time the action runs.
    /// </summary>
    private void OnImageUpdate(object sender, EventArgs e)
    {
      Application.Instance.AsyncInvoke
      (() =>
          {
            if (ViewModel == null)
              return;
            SetPreview();
            SetImageInfo();
            SetFileName();
          }
      );
    }

    /// <summary>
    /// When ViewModel is null the flag stays false, so a later call can still attach the handler.
    /// </summary>
    public override void HookViewModel()
    {
      base.HookViewModel();
      if (m_image_update_hook == false)
      {
        if (ViewModel == null)
          return;
        ViewModel.OnItemImageUpdate += OnImageUpdate;
        m_image_update_hook = true;
      }
    }

    public override void UnHookViewModel()
    {
      base.UnHookViewModel();
      if (m_image_update_hook)
      {
        if (ViewModel == null)
          return;
        ViewModel.OnItemImageUpdate -= OnImageUpdate;
        m_image_update_hook = false;
      }
    }

    /// <summary>
    /// The dialog starts in the folder of the currently found file if that file exists. Otherwise
    /// it starts in the custom library path, falling back to the libraries root. Either Ok or Yes
    /// counts as acceptance, and the whole section is then reloaded.
    /// </summary>
    void OnFileOpenClick(object sender, EventArgs e)
    {
      string found = ViewModel.FoundFileName;
      bool bFileExist = File.Exists(found);

      var open_file_dialog = new OpenFileDialog { FileName = found };

      var file_filter = new FileFilter
      {
        Name = Localization.LocalizeString("All supported formats", 1306),
        Extensions = new[] { ".bmp", ".jpg", ".jpeg", ".jpe", ".png", ".tif", ".tiff", ".tga", ".dds" }
      };
      var file_filter_1 = new FileFilter
      {
        Name = Localization.LocalizeString("Windows Bitmap (*.bmp)", 1307),
        Extensions = new[] { ".bmp" }
      };
      var file_filter_2 = new FileFilter
      {
        Name = Localization.LocalizeString("JPEG - JFIF Compliant (*.jpg, *.jpeg, *.jpe)", 1308),
        Extensions = new[] { ".jpg", ".jpeg", ".jpe" }
      };
      var file_filter_3 = new FileFilter
      {
        Name = Localization.LocalizeString("Portable Network Graphics (*.png)", 1309),
        Extensions = new[] { ".png" }
      };
      var file_filter_4 = new FileFilter
      {
        Name = Localization.LocalizeString("Tagged Image File Format (*.tif, *.tiff)", 1310),
        Extensions = new[] { ".tif", ".tiff" }
      };
      var file_filter_5 = new FileFilter
      {
        Name = Localization.LocalizeString("Truevision Targa (*.tga)", 1311),
        Extensions = new[] { ".tga" }
      };
      var file_filter_6 = new FileFilter
      {
        Name = Localization.LocalizeString("DDS files (*.dds)", 1312),
        Extensions = new[] { ".dds" }
      };
      var file_filter_7 = new FileFilter
      {
        Name = Localization.LocalizeString("All files (*.*)", 1313),
        Extensions = new[] { ".*" }
      };

      open_file_dialog.Filters.Add(file_filter);
      open_file_dialog.Filters.Add(file_filter_1);
      open_file_dialog.Filters.Add(file_filter_2);
      open_file_dialog.Filters.Add(file_filter_3);
      open_file_dialog.Filters.Add(file_filter_4);
      open_file_dialog.Filters.Add(file_filter_5);
      open_file_dialog.Filters.Add(file_filter_6);
      open_file_dialog.Filters.Add(file_filter_7);

      open_file_dialog.CurrentFilter = file_filter;

      if (bFileExist)
      {
        open_file_dialog.Directory = new Uri(Path.GetDirectoryName(found));
      }
      else
      {
        // The empty-path check matters because new Uri("") throws, so no initial folder is set in
        // that case.
        String libRoot = Rhino.Render.SupportOptions.Libraries_CustomPath();
        String paths = libRoot != null ? libRoot : Rhino.Render.Utilities.LibrariesRootFolder;
        // set initial location
        if (paths != String.Empty)
        {
          open_file_dialog.Directory = new Uri(paths);
        }
      }

      var result = open_file_dialog.ShowDialog(ParentWindow);

      if (result == DialogResult.Ok || result == DialogResult.Yes)
      {
        ViewModel.SetTextureFileName(open_file_dialog.FileName);
        DisplayData();
      }
    }
    /// <summary>
    /// Opens the resolved found path, not the name stored in the texture.
    /// </summary>
    void OnFileEditClick(object sender, EventArgs e)
    {
      RdkUtilities.EditImageFile(ViewModel.FoundFileName);
    }
    /// <summary>
    /// Checked is a nullable bool, so the indeterminate state of a three-state box is passed on as
    /// null.
    /// </summary>
    void OnFilterChanged(object sender, EventArgs e)
    {
      ViewModel.Filter = m_filter_cb.Checked;
    }

    /// <summary>
    /// Reloads every control whenever the view model becomes active again.
    /// </summary>
    public override void OnViewModelActivated(object sender,EventArgs e)
    {
      base.OnViewModelActivated(sender, e);
      // if user had previously expanded, then automatically display data again
      DisplayData();
    }

    /// <summary>
    /// The file-not-found label is shown exactly when the view model has no preview bitmap.
    /// </summary>
    void SetPreview()
    {
      m_preview.Image = ViewModel.Preview.ToEto();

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
    /// Handlers are detached while Checked is set, so OnFilterChanged does not write the same value
    /// back to the model.
    /// </summary>
    void SetFilter()
    {
      UnRegisterControlEvents();
      m_filter_cb.Checked = ViewModel.Filter;
      RegisterControlEvents();
    }

    /// <summary>
    /// Applies the chosen item as the new texture file name and then reloads the section.
    /// </summary>
    void OnFilenameDropDown(object sender, EventArgs e)
    {
      if (m_filename_dd.SelectedKey != null)
      {
        ViewModel.SetTextureFileName(m_filename_dd.SelectedKey);
        DisplayData();

        // save off last good selection, in case the user enters a bad value in the combo box edit
        if (m_filename_dd.SelectedIndex != -1)
          m_last_good_selected_index = m_filename_dd.SelectedIndex;
      }
    }

    /// <summary>
    /// Pressing Enter commits typed text the same way that leaving the field does.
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
    /// Acts only when no list item is selected, which is the case when the text was typed freely. A
    /// typed path that exists becomes the texture file name. A path that does not exist clears the
    /// selection and sets the file name to an empty string.
    /// </summary>
    void FilenameComboBoxLostFocus()
    {
      // set selected path in the combo box. OnChanged event is triggered.
      if (m_filename_dd.SelectedIndex == -1)
      {
        String filename = m_filename_dd.Text;
        bool bFileExist = false;
        bFileExist = File.Exists(filename);
        if (bFileExist)
        {
          ViewModel.SetTextureFileName(filename);
        }
        else
        {
          m_filename_dd.SelectedIndex = -1;
          ViewModel.SetTextureFileName("");

        }

      }

    }

    /// <summary>
    /// Linear scan comparing item keys to s using ordinal string equality. Items are added with the
    /// file name as both key and text, so the key holds the path.
    /// </summary>
    bool DropDownContains(string s)
    {
      foreach (var item in m_filename_dd.Items)
      {
        if (item.Key == s)
          return true;
      }
      return false;
    }

    /// <summary>
    /// Appends the original name as an item when it is non-empty and not already listed, so the
    /// list only grows as names are used. Handlers are detached so that assigning SelectedKey does
    /// not fire OnFilenameDropDown, which would set the file name and reload the section again.
    /// </summary>
    void SetFileName()
    {
      // Set the items for both drop down and found text box.
      UnRegisterControlEvents();
      if (!DropDownContains(ViewModel.OriginalFileName))
        if (ViewModel.OriginalFileName != null && ViewModel.OriginalFileName.Length > 0)
          m_filename_dd.Items.Add(ViewModel.OriginalFileName, ViewModel.OriginalFileName);

      m_filename_dd.SelectedKey = ViewModel.OriginalFileName;
      if (m_filename_dd.SelectedIndex != -1)
        m_last_good_selected_index = m_filename_dd.SelectedIndex;

      m_found_edit.Text = ViewModel.FoundFileName;
      RegisterControlEvents();
    }
    /// <summary>
    /// For example, when the original name resolves to a different full path, both "Found at"
    /// controls appear. When the found name equals the original, or is null, they are hidden.
    /// </summary>
    public override void EnableDisableControls()
    {
      // Show found label only if the found differs from the original name
      bool visible = ViewModel.FoundFileName != null && ViewModel.FoundFileName != ViewModel.OriginalFileName;
      m_found_lb.Visible = visible;
      m_found_edit.Visible = visible;
    }

    /// <summary>
    /// The property checks are independent, so several updates can run for one notification.
    /// EnableDisableControls runs afterwards in every case because visibility depends on the file
    /// names.
    /// </summary>
    public override void ViewModelChanged(object sender, PropertyChangedEventArgs e)
    {
      base.ViewModelChanged(sender, e);

      if (e.PropertyName.Equals("Preview"))
      {
        SetPreview();
      }
      if (e.PropertyName.Equals("ImageInfo"))
      {
        SetImageInfo();
      }
      if (e.PropertyName.Equals("Filter"))
      {
        SetFilter();
      }
      if (e.PropertyName.Equals("FileName"))
      {
        SetFileName();
      }

      EnableDisableControls();
    }

    public override void CanVaries(bool can)
    {
      m_filter_cb.ThreeState = CanVary;
    }

    /// <summary>
    /// The view model reloads from the render content first, so the Set* helpers read fresh values.
    /// EnableDisableControls runs last because it compares the found name with the original name,
    /// which have just been loaded.
    /// </summary>
    public override void DisplayData()
    {
      ViewModel.DisplayData();
      // entire section needs to be populated.
      SetPreview();
      SetImageInfo();
      SetFilter();
      SetFileName(); // sets combobox and found label
      EnableDisableControls();

    }

  }
}
