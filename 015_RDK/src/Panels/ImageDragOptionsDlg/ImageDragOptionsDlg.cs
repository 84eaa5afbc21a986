/*
 * Lets the user choose what a dropped image becomes, keeps the pick in m_choice and exposes it
 * through Choice once the dialog closes. The constructor builds the controls, lays them out, and
 * then lets EnableDisableControls adjust the preselected choice and check the matching radio
 * button before any handler is attached. Handlers are hooked on LoadComplete and removed on
 * UnLoad, with m_hook preventing double subscription. Each CheckedChanged handler unhooks all
 * events, unchecks the other four buttons, records its choice and then rehooks.
 */
using System;
using System.ComponentModel;

using Eto.Forms;

using Rhino.UI;

namespace RDK.Panels.ImageDragOptionsDlg
{
  /// <summary>
  /// Provides interface for choices to be made when an image is dragged into Rhino
  /// </summary>
  [System.Runtime.InteropServices.Guid("6FAC51A6-600D-442F-99D2-F810694C819E")]
  class ImageDragOptionsDlg : RdkDialog
  {
    /// <summary>
    /// Values start at 1 so the constructor's int casts directly: 1 PictureFrame, 2 Wallpaper, 3
    /// Material, 4 Environment, 5 Texture. An int outside 1 to 5 matches no case in
    /// EnableDisableControls, so no button starts checked and Choice returns the raw value until
    /// the user picks one.
    /// </summary>
    public enum ImageDropChoice
    {
      PictureFrame = 1,
      Wallpaper,
      Material,
      Environment,
      Texture,
    }

    /// <summary>
    /// Set from the constructor argument, possibly replaced by Material in EnableDisableControls,
    /// and afterwards changed only by a handler whose own button became checked.
    /// </summary>
    private ImageDropChoice m_choice = ImageDropChoice.PictureFrame;

    /// <summary>
    /// Register and UnRegister test this flag, so repeated calls never add or remove a handler
    /// twice.
    /// </summary>
    private bool m_hook = false;

    /// <summary>
    /// The buttons get no shared controller, so the CheckedChanged handlers keep only one of them
    /// checked.
    /// </summary>
    private RadioButton m_picture_rb = null;
    private RadioButton m_wallpaper_rb = null;
    private RadioButton m_material_rb = null;
    private RadioButton m_environment_rb = null;
    private RadioButton m_texture_palette_rb = null;
    /// <summary>
    /// If m_bMultipleFiles is true or m_bbIsLDRBitmap is false, Picture and Wallpaper are
    /// unavailable; both flags are fixed at construction.
    /// </summary>
    private readonly bool m_bMultipleFiles = false;
    private readonly bool m_bbIsLDRBitmap = false;

    public ImageDropChoice Choice
    {
      get { return m_choice; }
    }


    /// <summary>
    /// The later two calls use the buttons InitializeComponents creates. EnableDisableControls
    /// checks a button while no CheckedChanged handler is attached yet, so no handler runs for that
    /// initial check.
    /// </summary>
    public ImageDragOptionsDlg(int choice, bool bMultipleFiles, bool bbIsLDRBitmap)
    {
      m_choice = (ImageDropChoice)choice;
      m_bMultipleFiles = bMultipleFiles;
      m_bbIsLDRBitmap = bbIsLDRBitmap;

      InitializeComponents();
      InitializeLayout();
      EnableDisableControls();

      LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;

    } // end of constructor method ImageDragOptionsDlg


    private void InitializeComponents()
    {
      WindowState = WindowState.Normal;
      Title = Rhino.UI.Localization.LocalizeString("Image Options", 1050);
      MinimumSize = new Eto.Drawing.Size(200, 200);
      Size = new Eto.Drawing.Size(250, 200);
      Resizable = false;

      // Result starts false; only OnOkClick passes true to Close.
      Result = false;

      // The default button reads OK on Windows and Apply elsewhere; both buttons get their Click
      // handlers only in RegisterControlEvents.
      DefaultButton = new Button { Text = Rhino.Runtime.HostUtils.RunningOnWindows ? Rhino.UI.Localization.LocalizeString("OK", 222) : Rhino.UI.Localization.LocalizeString("Apply", 223) };
      AbortButton = new Button { Text = Rhino.UI.Localization.LocalizeString("Cancel", 224) };

      m_picture_rb = new RadioButton { Text = Rhino.UI.Localization.LocalizeString("Picture", 1051) };
      m_wallpaper_rb = new RadioButton { Text = Rhino.UI.Localization.LocalizeString("Wallpaper", 1052) };
      m_material_rb = new RadioButton { Text = Rhino.UI.Localization.LocalizeString("Material", 1053) };
      m_environment_rb = new RadioButton { Text = Rhino.UI.Localization.LocalizeString("Environment", 1058) };
      m_texture_palette_rb = new RadioButton { Text = Rhino.UI.Localization.LocalizeString("Texture Palette", 1055) };

    }


    private void InitializeLayout()
    {
      TableLayout main_actions_tl = new TableLayout();
      main_actions_tl.Spacing = new Eto.Drawing.Size(0, 5);

      // Each option row ends with a null cell that takes the spare width, keeping the radio button
      // at its natural size on the left.
      main_actions_tl.Rows.Add(new TableRow(
        m_picture_rb,
        null /* scale */
        ));

      main_actions_tl.Rows.Add(new TableRow(
        m_wallpaper_rb,
        null /* scale */
        ));

      main_actions_tl.Rows.Add(new TableRow(
        m_material_rb,
        null /* scale */
        ));

      main_actions_tl.Rows.Add(new TableRow(
        m_environment_rb,
        null
        ));

      main_actions_tl.Rows.Add(new TableRow(
        m_texture_palette_rb,
        null /* scale */
        ));

      // A null row absorbs leftover height so the options stay packed at the top.
      main_actions_tl.Rows.Add((TableRow)null);

      TableLayout button_tl = new TableLayout();
      button_tl.Spacing = new Eto.Drawing.Size(5, 0);
      // The scaled empty cell pushes the buttons right; Windows puts OK before Cancel, macOS puts
      // Cancel before the default button.
      if (Rhino.Runtime.HostUtils.RunningOnWindows)
      {
        button_tl.Rows.Add(new TableRow(
          new TableCell(null, true),
          DefaultButton,
          AbortButton
          ));
      }
      else if (Rhino.Runtime.HostUtils.RunningOnOSX)
      {
        button_tl.Rows.Add(new TableRow(
          new TableCell(null, true),
          AbortButton,
          DefaultButton
          ));
      }

      var main_tl = new TableLayout
      {
        Padding = new Eto.Drawing.Padding(8),
        Rows =
        {
          new TableRow
          {
            Cells = {main_actions_tl},
            ScaleHeight = true,
          },
          button_tl
        }
      };

      Content = main_tl;
    }

    private void OnLoadComplete(object sender, EventArgs e)
    {
      RegisterControlEvents();
    }

    private void OnUnLoad(object sender, EventArgs e)
    {
      UnRegisterControlEvents();
    }

    private void RegisterControlEvents()
    {
      if(!m_hook)
      {
        AbortButton.Click += OnCancelClick;
        DefaultButton.Click += OnOkClick;

        m_picture_rb.CheckedChanged += OnPictureChanged;
        m_wallpaper_rb.CheckedChanged += OnWallpaperChanged;
        m_material_rb.CheckedChanged += OnMaterialChanged;
        m_environment_rb.CheckedChanged += OnEnvironmentChanged;
        m_texture_palette_rb.CheckedChanged += OnTexturePaletteChanged;

        m_hook = true;
      }
    }

    private void UnRegisterControlEvents()
    {
      if(m_hook)
      {
        AbortButton.Click -= OnCancelClick;
        DefaultButton.Click -= OnOkClick;

        m_picture_rb.CheckedChanged -= OnPictureChanged;
        m_wallpaper_rb.CheckedChanged -= OnWallpaperChanged;
        m_material_rb.CheckedChanged -= OnMaterialChanged;
        m_environment_rb.CheckedChanged -= OnEnvironmentChanged;
        m_texture_palette_rb.CheckedChanged -= OnTexturePaletteChanged;

        m_hook = false;
      }
    }

    /// <summary>
    /// Events are unhooked first because unchecking the other buttons raises their CheckedChanged
    /// events, which would otherwise re-enter these handlers. When this button is being unchecked
    /// the test fails and m_choice is left to the newly checked button's handler. Example: with
    /// Picture checked, checking Material runs OnMaterialChanged, which clears Picture without
    /// re-entry and sets m_choice to Material.
    /// </summary>
    private void OnPictureChanged(object sender, EventArgs e)
    {
      UnRegisterControlEvents();

      if(m_picture_rb.Checked)
      {
        m_wallpaper_rb.Checked = false;
        m_material_rb.Checked = false;
        m_environment_rb.Checked = false;
        m_texture_palette_rb.Checked = false;

        m_choice = ImageDropChoice.PictureFrame;
      }

      RegisterControlEvents();
    }

    private void OnWallpaperChanged(object sender, EventArgs e)
    {
      UnRegisterControlEvents();

      if(m_wallpaper_rb.Checked)
      {
        m_picture_rb.Checked = false;
        m_material_rb.Checked = false;
        m_environment_rb.Checked = false;
        m_texture_palette_rb.Checked = false;

        m_choice = ImageDropChoice.Wallpaper;
      }

      RegisterControlEvents();
    }

    private void OnMaterialChanged(object sender, EventArgs e)
    {
      UnRegisterControlEvents();

      if(m_material_rb.Checked)
      {
        m_picture_rb.Checked = false;
        m_wallpaper_rb.Checked = false;
        m_environment_rb.Checked = false;
        m_texture_palette_rb.Checked = false;

        m_choice = ImageDropChoice.Material;
      }

      RegisterControlEvents();
    }

    /// <summary>
    /// Checking this button selects Environment.
    /// </summary>
    private void OnEnvironmentChanged(object sender, EventArgs e)
    {
      UnRegisterControlEvents();

      if (m_environment_rb.Checked)
      {
        m_picture_rb.Checked = false;
        m_wallpaper_rb.Checked = false;
        m_material_rb.Checked = false;
        m_texture_palette_rb.Checked = false;

        m_choice = ImageDropChoice.Environment;
      }

      RegisterControlEvents();
    }

    private void OnTexturePaletteChanged(object sender, EventArgs e)
    {
      UnRegisterControlEvents();

      if (m_texture_palette_rb.Checked)
      {
        m_picture_rb.Checked = false;
        m_wallpaper_rb.Checked = false;
        m_material_rb.Checked = false;
        m_environment_rb.Checked = false;

        m_choice = ImageDropChoice.Texture;
      }

      RegisterControlEvents();
    }

    private void OnOkClick(object sender, EventArgs e)
    {
      Close(true);
    }

    private void OnCancelClick(object sender, EventArgs e)
    {
      Close(false);
    }

    /// <summary>
    /// Example: choice 1 with bMultipleFiles true becomes Material, checks the Material button and
    /// disables Picture and Wallpaper; choice 4 with a non-LDR bitmap stays Environment, yet the
    /// two buttons are still disabled.
    /// </summary>
    private void EnableDisableControls()
    {
      // The choice is coerced before the switch so the button checked below matches m_choice and
      // is not one of the two disabled afterwards.
      if(m_bMultipleFiles || !m_bbIsLDRBitmap)
      {
        if(ImageDropChoice.Wallpaper == m_choice || ImageDropChoice.PictureFrame == m_choice)
        {
          m_choice = ImageDropChoice.Material;
        }
      }

      switch(m_choice)
      {
        case ImageDropChoice.PictureFrame:
          m_picture_rb.Checked = true;
          break;
        case ImageDropChoice.Wallpaper:
          m_wallpaper_rb.Checked = true;
          break;
        case ImageDropChoice.Material:
          m_material_rb.Checked = true;
          break;
        case ImageDropChoice.Environment:
          m_environment_rb.Checked = true;
          break;
        case ImageDropChoice.Texture:
          m_texture_palette_rb.Checked = true;
          break;
      }

      if(m_bMultipleFiles || !m_bbIsLDRBitmap)
      {
        m_wallpaper_rb.Enabled = false;
        m_picture_rb.Enabled = false;
      }
    }

    /// <summary>
    /// Reads the Guid attribute declared on this class.
    /// </summary>
    public static Guid PanelId
    {
      get
      {
        return typeof(ImageDragOptionsDlg).GUID;
      }
    }

    /// <summary>
    /// These overrides only forward to the base class.
    /// </summary>
    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);
    }

    protected override void OnShown(EventArgs e)
    {
      base.OnShown(e);
    }

    protected override void OnUnLoad(EventArgs e)
    {
      base.OnUnLoad(e);
    }

    protected override void OnClosing(CancelEventArgs e)
    {
      base.OnClosing(e);
    }
  }
}
