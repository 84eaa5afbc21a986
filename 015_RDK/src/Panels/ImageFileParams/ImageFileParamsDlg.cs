using System;
using System.ComponentModel;
using System.Linq;

using Eto.Forms;
using Eto.Drawing;

using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.Render;
using System.Runtime.InteropServices;

namespace RDK.Panels.ImageFileParams
{
  /// <summary>
  /// The type's Guid attribute is the identity returned by PanelId, so changing it changes the
  /// panel id.
  /// </summary>
  [Guid("6463DCCE-7B33-43BA-8DE2-11F92680C25C")]
  class ImageFileParamsDlg : RdkDialog
  {
    int m_width;
    int m_height;
    int m_depth;

    NumericUpDownWithUnitParsing m_width_stepper;
    NumericUpDownWithUnitParsing m_heigth_stepper;

    CheckBox m_include_alpha_cb;

    Button m_button1;
    Button m_button2;
    Button m_button3;
    Button m_button4;
    Button m_button5;

    RDK.Controls.LockButton m_lock_button;

    Label m_width_lb;
    Label m_heigth_lb;

    bool m_hook = false;

    bool m_force_square;
    const int DefaultImageSize = 256;

    /// <summary>
    /// Width and height remembered for the aspect-ratio lock; both are zero while the lock is off
    /// and are only set when the lock button is clicked or a locked stepper changes.
    /// </summary>
    int _width;
    int _height;

    public class Options
    {
      public string Title { get; set; }
      public int Width { get; set; }
      public int Height { get; set; }
      public bool ForceSquare { get; set; }
      public bool ShowIncludeAlpha { get; set; } = true;
    }

    public int ImageHeigth { get { return m_height; } }
    public int ImageWidth { get { return m_width; } }

    public int ImageDepth { get { return m_depth; } }

    /// <summary>
    /// The size comes from options, else from the width and height arguments; a missing or
    /// non-positive value falls back to 256. Depth is kept as given.
    /// </summary>
    public ImageFileParamsDlg(int width, int height, int depth, Options options = null)
      :base()
    {
      m_width = options != null && options.Width > 0 ? options.Width : (width > 0 ? width : DefaultImageSize);
      m_height = options != null && options.Height > 0 ? options.Height : (height > 0 ? height : DefaultImageSize);
      m_depth = depth;

      m_force_square = options != null && options.ForceSquare;
      // A forced square copies the width into the height, so options 800 x 600 with ForceSquare
      // opens at 800 x 800.
      if (m_force_square)
      {
        m_height = m_width;
      }

      // Components must exist before the lock button and alpha checkbox are touched below.
      InitializeComponents();

      if (m_force_square)
      {
        // When forced square the lock shows as locked and cannot be toggled, because the change
        // handlers keep the sides equal anyway.
        m_lock_button.Locked = true;
        m_lock_button.Enabled = false;
      }

      // Set other options:
      if (!string.IsNullOrEmpty(options?.Title))
      {
        Title = options.Title;
      }

      if (options != null && !options.ShowIncludeAlpha)
      {
        m_include_alpha_cb.Visible = false;
      }

      // The layout step also writes the starting values into the steppers; handlers are not
      // attached yet, so this fires no change logic.
      InitializeLayout();

      // Control handlers are attached only once loading completes, which keeps the initial stepper
      // values from running the ratio code.
      LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;
    }
    /// <summary>
    /// Set up all the controls.
    /// </summary>
    private void InitializeComponents()
    {
      WindowState = WindowState.Normal;
      Title = Rhino.UI.Localization.LocalizeString("Save as Image", 336);

      Resizable = false;
      // A size of -1 x -1 lets the dialog size itself to its content.
      Size = new Size(-1, -1);

      Result = false;

      MinimumSize = new Size(300, 200);

      // The default button reads OK on Windows and Apply elsewhere; the layout also puts it in a
      // different position per platform.
      var defaultButton = new Button()
      {
        Text = Rhino.Runtime.HostUtils.RunningOnWindows ? Rhino.UI.Localization.LocalizeString("OK", 222) : Rhino.UI.Localization.LocalizeString("Apply", 223)
      };
      DefaultButton = defaultButton;

      var abortButton = new Button()
      {
        Text = Rhino.UI.Localization.LocalizeString("Cancel", 224)
      };
      AbortButton = abortButton;

      m_width_lb = new Label
      {
        Text = Rhino.UI.Localization.LocalizeString("Width", 364),
        TextAlignment = TextAlignment.Left,
        VerticalAlignment = VerticalAlignment.Center
      };
      m_heigth_lb = new Label
      {
        Text = Rhino.UI.Localization.LocalizeString("Height", 1206),
        TextAlignment = TextAlignment.Left,
        VerticalAlignment = VerticalAlignment.Center
      };
      // Invalid typed input is allowed and the minimum is 0, so a stepper can hold zero;
      // ApplyDataChange truncates the value to an int.
      m_width_stepper = new NumericUpDownWithUnitParsing(allowInvalidUserInput: true);
      m_width_stepper.MinValue = 0;
      m_width_stepper.Increment = 1;
      m_width_stepper.DecimalPlaces = 0;
      m_width_stepper.AlternateText = Rhino.UI.Localization.LocalizeString("Varies", 354);
      m_width_stepper.HideAlternateTextWhenValueChanges = true;
      m_width_stepper.TextAlignment = TextAlignment.Left;
      m_width_stepper.EscKeyDeletesValue = false;

      m_heigth_stepper = new NumericUpDownWithUnitParsing(allowInvalidUserInput: true);
      m_heigth_stepper.MinValue = 0;
      m_heigth_stepper.Increment = 1;
      m_heigth_stepper.DecimalPlaces = 0;
      m_heigth_stepper.AlternateText = Rhino.UI.Localization.LocalizeString("Varies", 354);
      m_heigth_stepper.HideAlternateTextWhenValueChanges = true;
      m_heigth_stepper.TextAlignment = TextAlignment.Left;
      m_heigth_stepper.EscKeyDeletesValue = false;

      m_lock_button = new Controls.LockButton();

      m_include_alpha_cb = new CheckBox() { Text = Rhino.UI.Localization.LocalizeString("Include alpha channel", 560), ThreeState = false };

      m_button1 = new Button() { Text = "256 x 256" };
      m_button2 = new Button() { Text = "512 x 512" };
      m_button3 = new Button() { Text = "1024 x 1024" };
      m_button4 = new Button() { Text = "2048 x 2048" };
      m_button5 = new Button() { Text = "4096 x 4096" };
    }

    private void InitializeLayout()
    {
      TableLayout dialog_button_layout = new TableLayout()
      {
        Spacing = new Size(5, 5)
      };
      if (Rhino.Runtime.HostUtils.RunningOnWindows)
      {
        dialog_button_layout.Rows.Add(new TableRow(new TableCell(null, true), DefaultButton, AbortButton));
      }
      else
      {
        dialog_button_layout.Rows.Add(new TableRow(new TableCell(null, true), AbortButton, DefaultButton));
      }

      TableLayout image_settings_layout = new TableLayout()
      {
        Spacing = new Size(5, 5),
        Rows =
        {
          new TableRow(m_width_lb, m_width_stepper),
          new TableRow(m_heigth_lb, m_heigth_stepper),
          null // Empty row at the end to push into upper-left corner
        }
      };
      TableLayout lock_settings_layout = new TableLayout()
      {
        Spacing = new Size(5, 5),
        Rows =
        {
          new TableRow(m_lock_button, null),
          null // Empty row at the end to push into upper-left corner
        }
      };
      TableLayout general_image_settings_layout = new TableLayout()
      {
        Spacing = new Size(5, 5),
        Rows =
        {
          new TableRow(new TableCell(image_settings_layout, true), new TableCell(lock_settings_layout)),
          new TableRow(m_include_alpha_cb),
          null // Empty row at the end to push into upper-left corner
        }
        };
      TableLayout preset_settings_layout = new TableLayout()
      {
        Padding = new Padding(4,0,0,0), // Add a padding on the left to account for the lock button
        Spacing = new Size(5, 5),
        Rows =
        {
          new TableRow(m_button1),
          new TableRow(m_button2),
          new TableRow(m_button3),
          new TableRow(m_button4),
          new TableRow(m_button5),
          null // Empty row at the end to push into upper-left corner
        }
      };
      TableLayout top_level_settings_layout = new TableLayout()
      {
        Rows =
        {
          new TableRow(new TableCell(general_image_settings_layout, true), new TableCell(preset_settings_layout)),
          null // Empty row at the end to push into upper-left corner
        }
      };

      // What goes into the dialog box
      Content = new TableLayout()
      {
        Padding = new Padding(10),
        Spacing = new Size(5, 5),
        Rows =
        {
          new TableRow(){ ScaleHeight = true, Cells = {  top_level_settings_layout } },
          dialog_button_layout
        }
      };

      // The alpha checkbox starts checked at 32 bits, so it shows the depth handed in and can
      // switch it either way.
      m_include_alpha_cb.Checked = m_depth == 32;
      m_width_stepper.Value = m_width;
      m_heigth_stepper.Value = m_height;
    }

    private void OnLoadComplete(object sender, EventArgs e)
    {
      RegisterControlEvents();
    }

    private void OnUnLoad(object sender, EventArgs e)
    {
      // We need to unattach the event handler when not in use in order to avoid object 
      // lifetime problems.
      UnRegisterControlEvents();
    }

    private void RegisterControlEvents()
    {
      // m_hook keeps the handlers from being attached twice; a repeated += would make every event
      // run twice.
      if (!m_hook)
      {
        AbortButton.Click += OnCancelClick;
        DefaultButton.Click += OnOkClick;

        m_button1.Click += OnButton1Click;
        m_button2.Click += OnButton2Click;
        m_button3.Click += OnButton3Click;
        m_button4.Click += OnButton4Click;
        m_button5.Click += OnButton5Click;

        m_lock_button.Click += OnLockButtonClick;

        m_width_stepper.ValueChanged += OnWidthChanged;
        m_heigth_stepper.ValueChanged += OnHeigthChanged;

        m_include_alpha_cb.CheckedChanged += OnAlphaChanged;

        m_hook = true;
      }
    }

    private void UnRegisterControlEvents()
    {
      if (m_hook)
      {
        AbortButton.Click -= OnCancelClick;
        DefaultButton.Click -= OnOkClick;

        m_button1.Click -= OnButton1Click;
        m_button2.Click -= OnButton2Click;
        m_button3.Click -= OnButton3Click;
        m_button4.Click -= OnButton4Click;
        m_button5.Click -= OnButton5Click;

        m_lock_button.Click -= OnLockButtonClick;

        m_width_stepper.ValueChanged -= OnWidthChanged;
        m_heigth_stepper.ValueChanged -= OnHeigthChanged;

        m_include_alpha_cb.CheckedChanged -= OnAlphaChanged;

        m_hook = false;
      }
    }

    /// <summary>
    /// The alpha checkbox was clicked, switch color depth from 24bit to 32bit
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnAlphaChanged(object sender, EventArgs e)
    {
      // Every handler detaches all handlers while it works, so setting one stepper from another
      // does not call back into the opposite handler.
      UnRegisterControlEvents();

      // Checked gives depth 32 and unchecked gives 24; any other value leaves the depth unchanged.
      if (m_include_alpha_cb.Checked == true)
      {
        m_depth = 32;
      }

      if (m_include_alpha_cb.Checked == false)
      {
        m_depth = 24;
      }

      RegisterControlEvents();
    }

    /// <summary>
    /// Event. Changes the widht value based on the height during resize of the image.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnHeigthChanged(object sender, EventArgs e)
    {
      UnRegisterControlEvents();
      // if the image doesn't need to be square but locked then change the width based on the percentage change
      if (m_force_square)
      {
        m_width_stepper.Value = m_heigth_stepper.Value;
      }
      else if(m_lock_button.Locked)
      {
        // Scales the width by the relative change in height. Example: locked at 400 x 200, height
        // set to 300, ratio 1.5, width becomes 600. _height is only zero while the lock is off, so
        // this branch does not divide by it.
        var percentage_change = (double)m_heigth_stepper.Value / _height;
        m_width_stepper.Value = percentage_change * _width;

        // The new pair becomes the reference for the next change, so a run of edits stays
        // proportional to the last values and not to the first ones.
        _height = (int)m_heigth_stepper.Value;
        _width = (int)m_width_stepper.Value;
      }

      RegisterControlEvents();
    }

    /// <summary>
    /// Event. Changes the height value  based on the width during resize of the image.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnWidthChanged(object sender, EventArgs e)
    {
      UnRegisterControlEvents();
      // if the image doesn't need to be square but locked then change the height based on the percentage change
      if (m_force_square)
      {
        m_heigth_stepper.Value = m_width_stepper.Value;
      }
      else if(m_lock_button.Locked)
      {
        // Same scaling from the width side. Example: locked at 400 x 200, width set to 200, ratio
        // 0.5, height becomes 100.
        var percentage_change = (double)m_width_stepper.Value / _width;
        m_heigth_stepper.Value = percentage_change * _height;

        _width = (int)m_width_stepper.Value;
        _height = (int)m_heigth_stepper.Value;
      }
      RegisterControlEvents();
    }

    /// <summary>
    /// Event. The lock button was pressed - lock/unlock the ratio between width and height
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnLockButtonClick(object sender, EventArgs e)
    {
      UnRegisterControlEvents();
      // lock the height and width ratios
      if (m_lock_button.Locked)
      {
        // Locking captures the current size as the reference ratio; unlocking clears it to zero.
        _width =  (int)m_width_stepper.Value;
        _height = (int)m_heigth_stepper.Value;
      }
      else // unlock the ratios
      {
        _width = 0;
        _height = 0;
      }
      RegisterControlEvents();
    }

    /// <summary>
    /// Event. Set the size of the image to 256 x 256
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnButton1Click(object sender, EventArgs e)
    {
      // Presets set both sides with handlers detached, so no ratio logic runs and the lock
      // reference stays as it was.
      UnRegisterControlEvents();
      m_width_stepper.Value = 256;
      m_heigth_stepper.Value = 256;
      RegisterControlEvents();
    }

    /// <summary>
    /// Event. Set the size of the image to 512 x 512
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnButton2Click(object sender, EventArgs e)
    {
      UnRegisterControlEvents();
      m_width_stepper.Value = 512;
      m_heigth_stepper.Value = 512;
      RegisterControlEvents();
    }

    /// <summary>
    /// Event. Set the size of the image to 1024 x 1024
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnButton3Click(object sender, EventArgs e)
    {
      UnRegisterControlEvents();
      m_width_stepper.Value = 1024;
      m_heigth_stepper.Value = 1024;
      RegisterControlEvents();
    }


    /// <summary>
    /// Event. Set the size of the image to 2048 x 2048
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnButton4Click(object sender, EventArgs e)
    {
      UnRegisterControlEvents();
      m_width_stepper.Value = 2048;
      m_heigth_stepper.Value = 2048;
      RegisterControlEvents();
    }

    /// <summary>
    /// Event. Set the size of the image to 4096 x 4096
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnButton5Click(object sender, EventArgs e)
    {
      UnRegisterControlEvents();
      m_width_stepper.Value = 4096;
      m_heigth_stepper.Value = 4096;
      RegisterControlEvents();
    }

    void OnOkClick(object sender, EventArgs e)
    {
      // Only OK copies the stepper values back into the public width and height; Cancel leaves the
      // starting values.
      ApplyDataChange();
      Close(true);
    }

    void OnCancelClick(object sender, EventArgs e)
    {
      Close(false);
    }

    void ApplyDataChange()
    {
      m_width = (int)m_width_stepper.Value;
      m_height = (int)m_heigth_stepper.Value;
    }

    public static Guid PanelId
    {
      get { return typeof(ImageFileParamsDlg).GUID; }
    }

    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);
    }

    protected override void OnShown(EventArgs e)
    {
      base.OnShown(e);

      // Set the keyboard focus on the OK button
      DefaultButton.Focus();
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
