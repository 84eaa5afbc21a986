/*
 * Edits a glow post effect in an Eto dialog that has ten rows of on/off, colour and sensitivity,
 * plus a glow size and a gain value. The constructor hands the pointer it receives to a
 * GlowPostEffectViewModel, then builds the controls and layout, and leaves event wiring until the
 * load completes. Data moves two ways. DisplayData copies the view model's Reader into the
 * controls while their events are unhooked. Any control change runs ApplyDataChange, which writes
 * every row to the Writer and commits it. A PropertyChanged from the view model redisplays the
 * data, refreshes the Preview button and redraws the preview if preview is on. On unload the
 * handlers are removed and the view model is disposed and set to null.
 */
#pragma warning disable 1591 // Missing XML comment for publicly visible type or member

using System;
using Rhino.UI;

namespace RDK.Panels.Render
{
  /// <summary>
  /// Each glow row is held in three parallel field sets, m_checkN, m_colN and m_editN. DisplayData
  /// and ApplyDataChange gather them into arrays, so field N maps to data item index N-1 (m_check1
  /// is item 0, m_check10 is item 9).
  /// </summary>
  public class PostEffectGlowDlg:PostEffectBaseDlg
  {
    #region Fields
    // Controls
    Eto.Forms.CheckBox m_check1, m_check2, m_check3, m_check4, m_check5, m_check6, m_check7, m_check8, m_check9, m_check10;
    /// <summary>
    /// Sensitivity steppers have a floor of 0.0 and no maximum set in InitializeComponents.
    /// </summary>
    Eto.Forms.NumericStepper m_edit1, m_edit2, m_edit3, m_edit4, m_edit5, m_edit6, m_edit7, m_edit8, m_edit9, m_edit10;
    Eto.Forms.ColorPicker m_col1, m_col2, m_col3, m_col4, m_col5, m_col6, m_col7, m_col8, m_col9, m_col10;
    Eto.Forms.NumericStepper m_editAreaMultiplier, m_editGain;
    Eto.Forms.Button m_btPreview, m_btHelp;
    /// <summary>
    /// OnUnLoad disposes this and sets it to null, which is why RegisterControlEvents and
    /// UnRegisterControlEvents check it for null first.
    /// </summary>
    private GlowPostEffectViewModel m_view_model; // Not readonly; it gets disposed.
    #endregion

    #region constructor & initialization
    /// <summary>
    /// Creates an instance of this class to allow user to manipulate the
    /// contents of the RenderingPostEffectGlow class.
    /// </summary>
    public PostEffectGlowDlg(IntPtr pep)
    {
      // The controller must be set before anything reads Reader or Writer, which first happens in
      // OnLoadComplete.
      m_view_model = new GlowPostEffectViewModel();
      m_view_model.SetController(pep);
      InitializeComponents();
      InitializeLayout();

      // Hook up handlers to internal actions
      LoadComplete += OnLoadComplete;
      // Control handlers are not attached here. RegisterControlEvents runs only from
      // OnLoadComplete, so nothing can call ApplyDataChange before the controls hold the effect's
      // values.
      UnLoad += OnUnLoad;
    }

    /// <summary>
    /// Initializes all control components.
    /// </summary>
    private void InitializeComponents()
    {
      WindowState = Eto.Forms.WindowState.Normal;
      Title = Rhino.UI.Localization.LocalizeString("Glow Properties", 1409);
      Resizable = false;
      // The result starts false; OnOkClick closes with true and OnCancelClick with false.
      Result = false;
      // These buttons are placed in lay2, and their clicks are routed to OnOkClick and
      // OnCancelClick in RegisterControlEvents.
      DefaultButton = new Eto.Forms.Button { Text = Rhino.UI.Localization.LocalizeString("OK", 1410) };
      AbortButton = new Eto.Forms.Button { Text = Rhino.UI.Localization.LocalizeString("Cancel", 1411) };
      m_btHelp = new Eto.Forms.Button { Text = Rhino.UI.Localization.LocalizeString("Help", 1412) };

      // Glow size accepts 0.1 to 20.0 and gain accepts 0.1 to 5.0, both shown to two decimals;
      // ApplyDataChange casts both to float.
      m_editAreaMultiplier = new Eto.Forms.NumericStepper { DecimalPlaces = 2, MinValue = 0.1, MaxValue = 20.0 };
      m_editGain = new Eto.Forms.NumericStepper { DecimalPlaces = 2, MinValue = 0.1, MaxValue = 5.0 };

      m_edit1 = new Eto.Forms.NumericStepper { DecimalPlaces = 2, MinValue = 0.0 };
      m_edit2 = new Eto.Forms.NumericStepper { DecimalPlaces = 2, MinValue = 0.0 };
      m_edit3 = new Eto.Forms.NumericStepper { DecimalPlaces = 2, MinValue = 0.0 };
      m_edit4 = new Eto.Forms.NumericStepper { DecimalPlaces = 2, MinValue = 0.0 };
      m_edit5 = new Eto.Forms.NumericStepper { DecimalPlaces = 2, MinValue = 0.0 };
      m_edit6 = new Eto.Forms.NumericStepper { DecimalPlaces = 2, MinValue = 0.0 };
      m_edit7 = new Eto.Forms.NumericStepper { DecimalPlaces = 2, MinValue = 0.0 };
      m_edit8 = new Eto.Forms.NumericStepper { DecimalPlaces = 2, MinValue = 0.0 };
      m_edit9 = new Eto.Forms.NumericStepper { DecimalPlaces = 2, MinValue = 0.0 };
      m_edit10 = new Eto.Forms.NumericStepper { DecimalPlaces = 2, MinValue = 0.0 };

      m_check1 = new Eto.Forms.CheckBox();
      m_check2 = new Eto.Forms.CheckBox();
      m_check3 = new Eto.Forms.CheckBox();
      m_check4 = new Eto.Forms.CheckBox();
      m_check5 = new Eto.Forms.CheckBox();
      m_check6 = new Eto.Forms.CheckBox();
      m_check7 = new Eto.Forms.CheckBox();
      m_check8 = new Eto.Forms.CheckBox();
      m_check9 = new Eto.Forms.CheckBox();
      m_check10 = new Eto.Forms.CheckBox();

      m_col1 = new Eto.Forms.ColorPicker();
      m_col2 = new Eto.Forms.ColorPicker();
      m_col3 = new Eto.Forms.ColorPicker();
      m_col4 = new Eto.Forms.ColorPicker();
      m_col5 = new Eto.Forms.ColorPicker();
      m_col6 = new Eto.Forms.ColorPicker();
      m_col7 = new Eto.Forms.ColorPicker();
      m_col8 = new Eto.Forms.ColorPicker();
      m_col9 = new Eto.Forms.ColorPicker();
      m_col10 = new Eto.Forms.ColorPicker();

      m_btPreview = new Eto.Forms.Button { Text = Rhino.UI.Localization.LocalizeString("Preview", 1413) };
    }

    /// <summary>
    /// Initializes the layout of all of the controls.
    /// </summary>
    private void InitializeLayout()
    {
      // The top table has a header row, then ten three-column rows, then two two-column rows for
      // glow size and gain. The final null row takes any spare vertical space.
      var lay1 = new Eto.Forms.TableLayout
      {
        Padding = new Eto.Drawing.Padding(10), Spacing = new Eto.Drawing.Size(5, 5),
        Rows =
        {
          new Eto.Forms.TableRow(
            new Eto.Forms.TableCell(new Eto.Forms.Label {Text = Rhino.UI.Localization.LocalizeString("On", 1414), TextAlignment = Eto.Forms.TextAlignment.Left}, false), 
            new Eto.Forms.TableCell(new Eto.Forms.Label {Text = Rhino.UI.Localization.LocalizeString("Color", 1415), TextAlignment = Eto.Forms.TextAlignment.Left}, false),
            new Eto.Forms.TableCell(new Eto.Forms.Label {Text = Rhino.UI.Localization.LocalizeString("Sensitivity", 1416), TextAlignment = Eto.Forms.TextAlignment.Left}, false)
            ),
            new Eto.Forms.TableRow(m_check1, m_col1, m_edit1),
            new Eto.Forms.TableRow(m_check2, m_col2, m_edit2),
            new Eto.Forms.TableRow(m_check3, m_col3, m_edit3),
            new Eto.Forms.TableRow(m_check4, m_col4, m_edit4),
            new Eto.Forms.TableRow(m_check5, m_col5, m_edit5),
            new Eto.Forms.TableRow(m_check6, m_col6, m_edit6),
            new Eto.Forms.TableRow(m_check7, m_col7, m_edit7),
            new Eto.Forms.TableRow(m_check8, m_col8, m_edit8),
            new Eto.Forms.TableRow(m_check9, m_col9, m_edit9),
            new Eto.Forms.TableRow(m_check10, m_col10, m_edit10),
            
            new Eto.Forms.TableRow(new Eto.Forms.Label { Text = Rhino.UI.Localization.LocalizeString("Glow size:", 1417) }, m_editAreaMultiplier),
            new Eto.Forms.TableRow(new Eto.Forms.Label {Text = Rhino.UI.Localization.LocalizeString("Gain:", 1418)}, m_editGain),
            null
        }
      };

      // The scaling empty cell on the left pushes Preview, OK, Cancel and Help to the right edge.
      var lay2 = new Eto.Forms.TableLayout
      {
        Padding = new Eto.Drawing.Padding(10), Spacing = new Eto.Drawing.Size(5, 5),
        Rows =
        {
          new Eto.Forms.TableRow(new Eto.Forms.TableCell(null, true), m_btPreview, DefaultButton, AbortButton, m_btHelp)
        }
      };

      var lay3 = new Eto.Forms.TableLayout
      {
        Padding = new Eto.Drawing.Padding(10), Spacing = new Eto.Drawing.Size(5, 5),
        Rows =
        {
          lay1,
          lay2,
          null // <=== Since we set Resizable = false
        }
      };
      Content = lay3;
    }

    /// <summary>
    /// Eto will call this method when the dialog loads the layout and all controls.
    /// </summary>
    private void OnLoadComplete(object sender, EventArgs e)
    {
      // DisplayData unhooks and then rehooks the control events itself, so registering first is
      // fine. EnableDisableControls runs last so the Preview button state matches the data just
      // shown.
      RegisterControlEvents();
      DisplayData();
      EnableDisableControls();
    }

    /// <summary>
    /// Eto will call this method when the dialog is to be unloaded.
    /// </summary>
    private void OnUnLoad(object sender, EventArgs e)
    {
      // Handlers come off before disposal, while m_view_model is still non-null, so its
      // PropertyChanged subscription is also removed.
      UnRegisterControlEvents();
      if (null != m_view_model)
      {
        m_view_model.Dispose();
        m_view_model = null;
      }
    }
    #endregion

    #region Register control events
    private void RegisterControlEvents()
    {
      if (m_view_model != null)
      {
        // The view model has its own event hookup, which is paired with UnRegisterControlEvents
        // below. DisplayData calls both as a pair every time it runs.
        m_view_model.RegisterControlEvents();
        m_view_model.PropertyChanged += ViewModelChanged;
      }
      AbortButton.Click += OnCancelClick;
      DefaultButton.Click += OnOkClick;
      m_btPreview.Click += OnPreviewClick;
      // F1 in OnKeyDown goes to the same OnHelpClick handler as this button.
      m_btHelp.Click += OnHelpClick;

      // Check event handlers
      m_check1.CheckedChanged += OnChangeAnything;
      // Every checkbox and stepper shares one handler, so changing any single control rewrites all
      // ten rows plus gain and glow size.
      m_check2.CheckedChanged += OnChangeAnything;
      m_check3.CheckedChanged += OnChangeAnything;
      m_check4.CheckedChanged += OnChangeAnything;
      m_check5.CheckedChanged += OnChangeAnything;
      m_check6.CheckedChanged += OnChangeAnything;
      m_check7.CheckedChanged += OnChangeAnything;
      m_check8.CheckedChanged += OnChangeAnything;
      m_check9.CheckedChanged += OnChangeAnything;
      m_check10.CheckedChanged += OnChangeAnything;

      // Edit event handlers
      m_edit1.ValueChanged += OnChangeAnything;
      m_edit2.ValueChanged += OnChangeAnything;
      m_edit3.ValueChanged += OnChangeAnything;
      m_edit4.ValueChanged += OnChangeAnything;
      m_edit5.ValueChanged += OnChangeAnything;
      m_edit6.ValueChanged += OnChangeAnything;
      m_edit7.ValueChanged += OnChangeAnything;
      m_edit8.ValueChanged += OnChangeAnything;
      m_edit9.ValueChanged += OnChangeAnything;
      m_edit10.ValueChanged += OnChangeAnything;

      // Other edits
      m_editGain.ValueChanged  += OnChangeAnything;
      m_editAreaMultiplier.ValueChanged  += OnChangeAnything;

      // Listens at dialog level so F1 opens help wherever the focus is.
      KeyDown += OnKeyDown;
    }

    /// <summary>
    /// Unhook the event handlers.
    /// </summary>
    private void UnRegisterControlEvents()
    {
      if (m_view_model != null)
      {
        m_view_model.UnRegisterControlEvents();
        m_view_model.PropertyChanged -= ViewModelChanged;
      }
      AbortButton.Click -= OnCancelClick;
      DefaultButton.Click -= OnOkClick;
      m_btPreview.Click -= OnPreviewClick;
      m_btHelp.Click -= OnHelpClick;

      // Check event handlers
      m_check1.CheckedChanged -= OnChangeAnything;
      m_check2.CheckedChanged -= OnChangeAnything;
      m_check3.CheckedChanged -= OnChangeAnything;
      m_check4.CheckedChanged -= OnChangeAnything;
      m_check5.CheckedChanged -= OnChangeAnything;
      m_check6.CheckedChanged -= OnChangeAnything;
      m_check7.CheckedChanged -= OnChangeAnything;
      m_check8.CheckedChanged -= OnChangeAnything;
      m_check9.CheckedChanged -= OnChangeAnything;
      m_check10.CheckedChanged -= OnChangeAnything;

      // Edit event handlers
      m_edit1.ValueChanged -= OnChangeAnything;
      m_edit2.ValueChanged -= OnChangeAnything;
      m_edit3.ValueChanged -= OnChangeAnything;
      m_edit4.ValueChanged -= OnChangeAnything;
      m_edit5.ValueChanged -= OnChangeAnything;
      m_edit6.ValueChanged -= OnChangeAnything;
      m_edit7.ValueChanged -= OnChangeAnything;
      m_edit8.ValueChanged -= OnChangeAnything;
      m_edit9.ValueChanged -= OnChangeAnything;
      m_edit10.ValueChanged -= OnChangeAnything;

      // Other edits
      m_editGain.ValueChanged -= OnChangeAnything;
      m_editAreaMultiplier.ValueChanged -= OnChangeAnything;

      KeyDown -= OnKeyDown;
    }
    #endregion

    #region Event handlers
    private void ViewModelChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      // This is how changes from outside come back into the dialog: controls are refreshed first,
      // then the Preview button, then the render preview if it is switched on.
      DisplayData();
      EnableDisableControls();
      UpdatePreview();
    }

    private void OnChangeAnything(object sender, EventArgs e)
    {
      // ApplyDataChange commits but does not redraw the preview; a redraw only follows if the view
      // model raises PropertyChanged.
      ApplyDataChange();
    }

    /// <summary>
    /// Handles clicking of the OK button.
    /// </summary>
    private void OnOkClick(object sender, EventArgs e)
    {
      // Both OK and Cancel only close the dialog. Edits have already been committed by
      // ApplyDataChange as each control changed.
      Close(true);
    }

    /// <summary>
    /// Handles clicking of the Cancel button.
    /// </summary>
    private void OnCancelClick(object sender, EventArgs e)
    {
      Close(false);
    }

    /// <summary>
    /// Updates the rendered view fairly quickly with the current changes.
    /// </summary>
    private void OnPreviewClick(object sender, EventArgs e)
    {
      // Draws a preview on request regardless of the PreviewOn flag that UpdatePreview checks.
      var data = m_view_model.Reader; if (null == data) return;
      data.DisplayPreview();
    }

    private void OnKeyDown(object sender, Eto.Forms.KeyEventArgs e)
    {
      // Passes the key event arguments on as the EventArgs that OnHelpClick expects.
      if (Eto.Forms.Keys.F1 == e.Key)
        OnHelpClick(sender, e);
    }

    /// <summary>
    /// Displays help about glow PPE when help button is clicked.
    /// </summary>
    private void OnHelpClick(object sender, EventArgs e)
    {
      var data = m_view_model.Reader; if (null == data) return;
      data.DisplayHelp("glow");
    }
    #endregion

    #region Private methods
    /// <summary>
    /// Copies the data from the local data class (alse the RenderingPostEffectSdkInterface) onto the dialog.
    /// </summary>
    private void DisplayData()
    {
      var data = m_view_model.Reader; if (null == data) return;
      // Without unhooking, each value assigned below would fire OnChangeAnything. ApplyDataChange
      // would then read the rows not yet updated and commit their stale values over the data being
      // shown.
      UnRegisterControlEvents();

      m_editAreaMultiplier.Value = data.AreaMultiplier;
      m_editGain.Value = data.Gain;

      var cpickers = new[] { m_col1, m_col2, m_col3, m_col4, m_col5, m_col6, m_col7, m_col8, m_col9, m_col10 };
      var checkboxes = new[] { m_check1, m_check2, m_check3, m_check4, m_check5, m_check6, m_check7, m_check8, m_check9, m_check10 };
      var edits = new[] { m_edit1, m_edit2, m_edit3, m_edit4, m_edit5, m_edit6, m_edit7, m_edit8, m_edit9, m_edit10 };

      for (int i=0; i<10; i++)
      {
        var enable = false;
        var sensitivity = 0.0f;
        var color = default(System.Drawing.Color);

        // When GetItem returns false, that row's controls keep whatever values they already had.
        if (data.GetItem(i, ref enable, ref sensitivity, ref color))
        {
          // ToEto converts the System.Drawing colour into the Eto colour the picker needs.
          cpickers[i].Value = color.ToEto();
          checkboxes[i].Checked = enable;
          edits[i].Value = sensitivity;
        }
      }
      // This also reattaches the view model's PropertyChanged handler, which
      // UnRegisterControlEvents removed above.
      RegisterControlEvents();
    }

    /// <summary>
    /// Enable or disable controls according to the current selection.
    /// </summary>
    private void EnableDisableControls()
    {
      var data = m_view_model.Reader; if (null == data) return;
      // Preview can only be clicked when the effect reports that it works with the current image.
      // This is refreshed on load and after each view model change.
      m_btPreview.Enabled = data.WorksWithCurrentImage;
    }

    /// <summary>
    /// Copies the current data from the dialog controls onto the local PPE class (also the RenderingPostEffectSdkInterface).
    /// </summary>
    private void ApplyDataChange()
    {
      // If there is no Writer, nothing is written and nothing is committed.
      var data = m_view_model.Writer; if (null == data) return;

      data.Gain = (float)m_editGain.Value;
      data.AreaMultiplier = (float)m_editAreaMultiplier.Value;

      var cpickers = new[] { m_col1, m_col2, m_col3, m_col4, m_col5, m_col6, m_col7, m_col8, m_col9, m_col10 };
      var checkboxes = new[] { m_check1, m_check2, m_check3, m_check4, m_check5, m_check6, m_check7, m_check8, m_check9, m_check10 };
      var edits = new[] { m_edit1, m_edit2, m_edit3, m_edit4, m_edit5, m_edit6, m_edit7, m_edit8, m_edit9, m_edit10 };

      for (int i = 0; i < 10; i++)
      {
        var enable = (bool)checkboxes[i].Checked;
        // The stepper holds a double; this narrows it to float to match SetItem.
        var sensitivity = (float)edits[i].Value;
        var color = cpickers[i].Value;
        // Byte components are rebuilt into a System.Drawing colour; for example, an Eto colour of
        // A=1.0, R=1.0, G=0.5, B=0.0 gives roughly FromArgb(255, 255, 127 or 128, 0).
        var the_color = System.Drawing.Color.FromArgb(color.Ab, color.Rb, color.Gb, color.Bb);
        // All ten items are written on every change, including rows that are switched off.
        data.SetItem(i, enable, sensitivity, the_color);
      }

      // Only commit the changes (but don't update the preview)
      m_view_model.Commit(m_view_model.EffectId());
    }

    /// <summary>
    /// Updates the Rhino view based on the current parameters inside the data class.
    /// </summary>
    private void UpdatePreview()
    {
      var data = m_view_model.Reader; if (null == data) return;
      // Automatic redraws after view model changes only happen while the effect's preview flag is
      // on; OnPreviewClick skips this check.
      if (!data.PreviewOn) return;
      data.DisplayPreview();
    }
    #endregion
  }
}
#pragma warning restore 1591
