/*
 * Builds an Eto dialog that edits a fog post effect through a view model bound to the native
 * pointer given to the constructor. Controls are created and laid out in the constructor, but
 * events are wired only in the LoadComplete handler and unwired, along with disposal of the view
 * model, in UnLoad. Edits go out through the view model's Writer followed by Commit, and
 * view-model PropertyChanged events come back through DisplayData, which detaches handlers while
 * it refills the controls. Pick buttons run an interactive image pick between
 * PepBeginEditorCommand and PepEndEditorCommand, then commit the picked value or call Discard.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Runtime;
using Rhino.Render;
using Rhino.UI;

namespace RDK.Panels.Render
{
  ///<summary>Dialog for editing the properties of the fog post effect.</summary>
  public class PostEffectFogDlg : PostEffectBaseDlg
  {
    #region UI declarations

    private GroupBox m_groupVisualProperties;
    private NumericStepper m_editStrength;
    private NumericStepper m_editNoise;
    private ColorPicker m_colorFog;
    private Button m_btPick;

    private GroupBox m_groupAreaOfEffect;
    private NumericStepper m_editStartDistance;
    private Button m_btPickStartDistance;
    private NumericStepper m_editEndDistance;
    private Button m_btPickEndDistance;

    private GroupBox m_groupBounds;
    private NumericStepper m_editTop;
    private NumericStepper m_editLeft;
    private NumericStepper m_editRight;
    private NumericStepper m_editBottom;
    private Button m_btPickArea;

    private CheckBox m_checkFogBackground;
    private NumericStepper m_editFeathering;
    private Button m_btPreview;
    private Button m_btHelp;

    /// <summary>
    /// The only route to the effect: Reader is used for display, preview and help, and Writer is
    /// used for edits. It is set to null in OnUnLoad after disposal, and both event-registration
    /// methods test it for null.
    /// </summary>
    private FogPostEffectViewModel m_view_model = null;
    #endregion
    /// <summary>
    /// Dialog box constructor
    /// </summary>
    /// <param name="pep"></param>
    public PostEffectFogDlg(IntPtr pep)
    {
      // create view model
      m_view_model = new FogPostEffectViewModel();
      // The view model must be bound to the pointer before anything reads its Reader or Writer, so
      // this comes before the controls are created or filled.
      m_view_model.SetController(pep);

      // InitializeLayout places the controls and the DefaultButton and AbortButton assigned here,
      // so the two calls must run in this order or the layout would hold null cells.
      InitializeComponents();
      InitializeLayout();

      // Since we don't know what will happen when the dialog is cancelled, everything
      // MUST be enclosed in LoadComplete and UnLoad handlers.
      LoadComplete += OnLoadComplete;
      // OnUnLoad undoes what OnLoadComplete sets up, in reverse: handlers first, then the view
      // model.
      UnLoad += OnUnLoad;
    }
    /// <summary>
    /// Create controls using the localization support methods
    /// </summary>
    private void InitializeComponents()
    {
      // dialog properties
      WindowState = WindowState.Normal;
      // localization
      Title = Localization.LocalizeString("Fog Properties", 1369);
      Resizable = false;
      // Result starts as false, so any close that does not go through Close(true) in OnOkClick
      // reports false.
      Result = false;

      // The base dialog's default and abort buttons are replaced with localized ones; the layout
      // and RegisterControlEvents use these same instances.
      DefaultButton = new Button { Text = Localization.LocalizeString("OK", 1370) };
      AbortButton = new Button { Text = Localization.LocalizeString("Cancel", 1371) };
      m_btHelp = new Button { Text = Localization.LocalizeString("Help", 1372) };

      m_groupVisualProperties = new GroupBox { Text = Localization.LocalizeString("Visual properties", 1373) };
      m_groupAreaOfEffect = new GroupBox { Text = Localization.LocalizeString("Area of effect", 1374) };
      m_groupBounds = new GroupBox { Text = Localization.LocalizeString("Bounds", 1375) };

      // Each of the nine steppers has a lower bound of zero and no upper bound, and shows one
      // decimal place; the bounds steppers therefore show fractions such as 0.25 rounded in
      // display.
      m_editStrength = new NumericStepper { MinValue = 0.0, DecimalPlaces = 1 };
      m_editNoise = new NumericStepper { MinValue = 0.0, DecimalPlaces = 1 };
      m_editStartDistance = new NumericStepper { MinValue = 0.0, DecimalPlaces = 1 };
      m_editEndDistance = new NumericStepper { MinValue = 0.0, DecimalPlaces = 1 };
      m_editTop = new NumericStepper { MinValue = 0.0, DecimalPlaces = 1 };
      m_editLeft = new NumericStepper { MinValue = 0.0, DecimalPlaces = 1 };
      m_editRight = new NumericStepper { MinValue = 0.0, DecimalPlaces = 1 };
      m_editBottom = new NumericStepper { MinValue = 0.0, DecimalPlaces = 1 };
      m_editFeathering = new NumericStepper { MinValue = 0.0, DecimalPlaces = 1 };

      m_colorFog = new ColorPicker();
      // The three "Pick>" buttons share a caption but use separate localization ids.
      m_btPick = new Button { Text = Localization.LocalizeString("Pick>", 1376) };
      m_btPickStartDistance = new Button { Text = Localization.LocalizeString("Pick>", 1377) };
      m_btPickEndDistance = new Button { Text = Localization.LocalizeString("Pick>", 1378) };
      m_btPickArea = new Button { Text = Localization.LocalizeString("Pick Area>", 1379) };
      m_checkFogBackground = new CheckBox { Text = Localization.LocalizeString("Fog background", 1380) };

      m_btPreview = new Button { Text = Localization.LocalizeString("Preview", 1381) };

    }
    /// <summary>
    /// Create and attach controls to layout
    /// </summary>
    private void InitializeLayout()
    {
      // left  group
      m_groupVisualProperties.Content = new TableLayout
      {
        Padding = new Padding(10),
        Spacing = new Size(5, 5),
        Rows = { new TableLayout(new TableRow(
                                    new Label{Text = Localization.LocalizeString("Strength:", 1382)},
                                    m_editStrength,  null, 
                                    new Label{Text = Localization.LocalizeString("Noise:", 1383)},
                                    m_editNoise)),
                    new TableLayout(new TableRow(
                                    new Label{Text = Localization.LocalizeString("Fog Color:", 1384)},
                                    new TableCell(m_colorFog, true), m_btPick)),
        }
      };
      // Null cells on both sides of Top centre it above the Left/Right row; Bottom shares its row
      // with the area-pick button.
      m_groupBounds.Content = new TableLayout
      {
        Padding = new Padding(10),
        Spacing = new Size(5, 5),
        Rows = { new TableLayout(new TableRow (
                                    null, 
                                    new TableCell(new Label{Text = Localization.LocalizeString("Top:", 1385)}, false),
                                    m_editTop,
                                    null)),
                    new TableLayout(new TableRow (
                                      new TableCell(new Label{Text = Localization.LocalizeString("Left:", 1386)}, false),
                                      m_editLeft,
                                      null,
                                      new Label{Text = Localization.LocalizeString("Right:", 1387)}, 
                                      m_editRight) ),
                    new TableLayout(new TableRow (
                                      null, 
                                      new TableCell(new Label{Text = Localization.LocalizeString("Bottom:", 1388)}, false),
                                      m_editBottom,
                                      m_btPickArea) ),
        }
      };

      // m_groupBounds is nested inside this group, so its content must already be built when this
      // layout is created.
      m_groupAreaOfEffect.Content = new TableLayout
        {
          Padding = new Padding(10),
          Spacing = new Size(5, 5),
          Rows = { new TableLayout(new TableRow (
                                      null, 
                                      new Label{Text = Localization.LocalizeString("Start distance:", 1389)}, 
                                      m_editStartDistance,
                                      m_btPickStartDistance) ),
                    new TableLayout(new TableRow (
                                      null, 
                                      new Label{Text = Localization.LocalizeString("End distance:", 1390)}, 
                                      m_editEndDistance,
                                      m_btPickEndDistance) ),
                    new TableLayout(new TableRow(new TableCell(m_groupBounds, false))),
                    new TableLayout(new TableRow(
                                      m_checkFogBackground, 
                                      null, 
                                      new TableCell(new Label{Text = Localization.LocalizeString("Feathering:", 1391)}, false),
                                      new TableCell(m_editFeathering, false) )),
          }
        };

      // The leading null cell takes the spare width, pushing the five buttons to the right edge.
      var bottomrow = new TableLayout
        {
          Padding = new Padding(10),
          Spacing = new Size(5, 5),
          Rows = { new TableRow(null, m_btPreview, DefaultButton, AbortButton, m_btHelp) }
        };

      // The trailing null row absorbs extra height so the groups stay at the top.
      var master_table = new TableLayout
      {
        Padding = new Padding(10),
        Spacing = new Size(5, 5),
        Rows = {m_groupVisualProperties,
                m_groupAreaOfEffect,
                bottomrow,
                null }
      };

      // set content
      Content = master_table;
    }

    /// <summary>
    /// Events are hooked before DisplayData, which itself unhooks and rehooks them around filling
    /// the controls; enable states are set last from the effect's capabilities.
    /// </summary>
    private void OnLoadComplete(object sender, EventArgs e)
    {
      RegisterControlEvents();
      DisplayData();
      EnableDisableControls();
    }

    /// <summary>
    /// Handlers are removed before disposal because UnRegisterControlEvents still calls into the
    /// view model.
    /// </summary>
    private void OnUnLoad(object sender, EventArgs e)
    {
      UnRegisterControlEvents();
      // dispose of view model
      if (m_view_model != null)
      {
        m_view_model.Dispose();
        m_view_model = null;
      }
    }

    /// <summary>
    /// Each call adds every handler once more, so calls must alternate with
    /// UnRegisterControlEvents; DisplayData keeps that pairing.
    /// </summary>
    private void RegisterControlEvents()
    {
      if (m_view_model != null)
      {
        m_view_model.RegisterControlEvents();
        m_view_model.PropertyChanged += ViewModelChanged;
      }

      AbortButton.Click += OnCancelClick;
      DefaultButton.Click += OnOkClick;
      m_btPreview.Click += OnPreviewClick;
      m_btHelp.Click += OnHelpClick;

      m_editStrength.ValueChanged += OnChangeAnything;
      m_editNoise.ValueChanged += OnChangeAnything;
      m_editStartDistance.ValueChanged += OnChangeAnything;
      m_editEndDistance.ValueChanged += OnChangeAnything;
      m_editTop.ValueChanged += OnChangeAnything;
      m_editLeft.ValueChanged += OnChangeAnything;
      m_editRight.ValueChanged += OnChangeAnything;
      m_editBottom.ValueChanged += OnChangeAnything;
      m_editFeathering.ValueChanged += OnChangeAnything;

      // The colour picker has its own handler because ApplyDataChange never writes the colour.
      m_colorFog.ValueChanged += OnBnClickedColor;
      m_btPick.Click += OnBnClickedPick;
      m_btPickStartDistance.Click += OnBnClickedStartDistance;
      m_btPickEndDistance.Click += OnBnClickedEndDistance;
      m_btPickArea.Click += OnBnClickedPickArea;
      m_checkFogBackground.CheckedChanged += OnBnClickedBackground;

      // Dialog-level key handling provides F1 help.
      KeyDown += OnKeyDown;
    }

    /// <summary>
    /// Mirrors RegisterControlEvents handler for handler; removing a handler that was never added
    /// has no effect on a C# event.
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

      m_editStrength.ValueChanged -= OnChangeAnything;
      m_editNoise.ValueChanged -= OnChangeAnything;
      m_editStartDistance.ValueChanged -= OnChangeAnything;
      m_editEndDistance.ValueChanged -= OnChangeAnything;
      m_editTop.ValueChanged -= OnChangeAnything;
      m_editLeft.ValueChanged -= OnChangeAnything;
      m_editRight.ValueChanged -= OnChangeAnything;
      m_editBottom.ValueChanged -= OnChangeAnything;
      m_editFeathering.ValueChanged -= OnChangeAnything;

      m_colorFog.ValueChanged -= OnBnClickedColor;
      m_btPick.Click -= OnBnClickedPick;
      m_btPickStartDistance.Click -= OnBnClickedStartDistance;
      m_btPickEndDistance.Click -= OnBnClickedEndDistance;
      m_btPickArea.Click -= OnBnClickedPickArea;
      m_checkFogBackground.CheckedChanged -= OnBnClickedBackground;

      KeyDown -= OnKeyDown;
    }

    /// <summary>
    /// Copies the picker's colour into the effect and commits only that change.
    /// </summary>
    private void OnBnClickedColor(object sender, EventArgs e)
    {
     var fx = m_view_model.Writer;
      if (fx == null)
        return;

      var c = m_colorFog.Value;
      // Eto's byte components are passed in alpha, red, green, blue order, so alpha is kept.
      fx.Color = System.Drawing.Color.FromArgb(c.Ab, c.Rb, c.Gb, c.Bb);
      m_view_model.Commit(m_view_model.EffectId());
    }

    /// <summary>
    /// Lets the user pick a pixel and uses its red, green and blue channel values as the fog
    /// colour.
    /// </summary>
    private void OnBnClickedPick(object wndMain, EventArgs e)
    {
      var fx = m_view_model.Writer;
      if (fx == null)
        return;

      bool bAccept = false;

      RenderingPostEffectFog fog = fx;
      if (fog != null && fog.IsPickPointOnImageImplemented)
      {
        // The interactive pick is bracketed by the editor-command calls, and the end call runs
        // whether or not a point was picked.
        PepBeginEditorCommand();
        int xPos = 0, yPos = 0;
        bool bRet = (fog.PickPointOnImage(ref xPos, ref yPos));
        PepEndEditorCommand();
        if (bRet)
        {
          // The three channel ids are requested in red, green, blue order, so RGB[0..2] come back
          // in that order.
          var Channels = new List<Guid>();
          Channels.Add(RenderWindow.ChannelId(RenderWindow.StandardChannels.Red));
          Channels.Add(RenderWindow.ChannelId(RenderWindow.StandardChannels.Green));
          Channels.Add(RenderWindow.ChannelId(RenderWindow.StandardChannels.Blue));
          var RGB = new float[3];
          if ((fog.GetChannelValues(Channels.ToArray(), xPos, yPos, ref RGB, 3)))
          {
            // The float channels become an opaque Eto colour, for example (1, 0.5, 0) gives full
            // red, about half green and no blue, and the packed ARGB value is unpacked into a
            // System.Drawing colour.
            var c = new Eto.Drawing.Color(RGB[0], RGB[1], RGB[2], 1f);
            fx.Color = System.Drawing.Color.FromArgb(c.ToArgb());
            m_view_model.Commit(m_view_model.EffectId());
            bAccept = true;
          }
        }
      }
      // Any failed step, such as a missing capability, a cancelled pick or an unreadable channel,
      // ends in Discard; a null Writer returns before this point.
      if (!bAccept)
        m_view_model.Discard(m_view_model.EffectId());
    }

    /// <summary>
    /// The bool from GetDistance is ignored by both handlers.
    /// </summary>
    private void OnBnClickedStartDistance(object sender, EventArgs e) { GetDistance(true); }
    private void OnBnClickedEndDistance(object sender, EventArgs e) { GetDistance(false); }

    /// <summary>
    /// Picks a pixel, reads its distance-from-camera channel and stores it as the start or end
    /// distance depending on bStart.
    /// </summary>
    private bool GetDistance(bool bStart)
    {
      var fx = m_view_model.Writer;
      if (fx == null)
        return false;

      bool bAccept = false;
      RenderingPostEffectFog fog = fx;

      if (fog != null && fog.IsPickPointOnImageImplemented)
      {
        PepBeginEditorCommand();
        int xPos = 0, yPos = 0;
        bool bRet = fog.PickPointOnImage(ref xPos, ref yPos);
        PepEndEditorCommand();
        if (bRet)
        {
          float Distance = 0.0f;
          if ((fog.GetChannelValue(RenderWindow.ChannelId(RenderWindow.StandardChannels.DistanceFromCamera), xPos, yPos, ref Distance)))
          {
            // Only non-negative distances are stored; a negative value shows an error box titled
            // with the affected field and then falls through to Discard.
            if (Distance >= 0.0)
            {
              if (bStart)
                fx.StartDistance = Distance;
              else
                fx.EndDistance = Distance;
              m_view_model.Commit(m_view_model.EffectId());
              bAccept = true;
            }
            else
            {
              var sStart = Localization.LocalizeString("Start distance", 1392);
              var sEnd = Localization.LocalizeString("End distance", 1393);
              var sErr = Localization.LocalizeString("The chosen distance is invalid or too far away", 1394);
              if (bStart)
                MessageBox.Show(this, sErr, sStart, MessageBoxType.Error);
              else
                MessageBox.Show(this, sErr, sEnd, MessageBoxType.Error);
            }
          }
        }
      }
      if (!bAccept)
        m_view_model.Discard(m_view_model.EffectId());

      // True is returned even when the pick was discarded; false comes only from a null Writer.
      return true;
    }

    private void OnBnClickedPickArea(object sender, EventArgs e)
    {
      var fx = m_view_model.Writer;
      if (fx == null)
        return;

      bool bAccept = false;

      RenderingPostEffectFog fog = fx;
      // Area picking depends on the separate rectangle capability, not the point-pick one.
      if (fog != null && fog.IsPickRectangleOnImageImplemented)
      {
        PepBeginEditorCommand();
        System.Drawing.Rectangle r = new System.Drawing.Rectangle();
        bool bRet = fog.PickRectangleOnImage(ref r);
        PepEndEditorCommand();
        if (bRet)
        {
          var rf = new Eto.Drawing.RectangleF();
          // Pixel edges become fractions of the image size; on an 800 by 600 image, edges 200,
          // 150, 600 and 450 give 0.25, 0.25, 0.75 and 0.75.
          rf.Left = (float)r.Left / (float)fog.Width;
          rf.Top = (float)r.Top / (float)fog.Height;
          rf.Right = (float)r.Right / (float)fog.Width;
          rf.Bottom = (float)r.Bottom / (float)fog.Height;
          // The effect's rectangle is rebuilt from the Eto rectangle's X, Y, Width and Height, so
          // edges 0.25 to 0.75 give X 0.25 and Width 0.5.
          fx.Rectangle = new System.Drawing.RectangleF(rf.X, rf.Y, rf.Width, rf.Height);
          m_view_model.Commit(m_view_model.EffectId());
          bAccept = true;
        }
      }
      if (!bAccept)
        m_view_model.Discard(m_view_model.EffectId());
    }

    /// <summary>
    /// The checkbox goes through the same full write-and-commit as the steppers.
    /// </summary>
    private void OnBnClickedBackground(object sender, EventArgs e)
    {
      ApplyDataChange();
    }

    /// <summary>
    /// Runs whenever the view model reports a change: it refreshes the controls and enable states,
    /// and redraws the preview only if the effect has preview turned on.
    /// </summary>
    private void ViewModelChanged(object sender, PropertyChangedEventArgs e)
    {
      DisplayData();
      EnableDisableControls();
      UpdatePreview();
    }

    /// <summary>
    /// Any stepper change rewrites every edited field from the controls and commits once.
    /// </summary>
    private void OnChangeAnything(object wndMain, EventArgs e)
    {
      ApplyDataChange();
    }

    private void OnOkClick(object wndMain, EventArgs e)
    {
      Close(true);
    }

    private void OnCancelClick(object wndMain, EventArgs e)
    {
      Close(false);
    }

    /// <summary>
    /// Shows a preview on demand whatever PreviewOn says; the button is enabled only when the
    /// effect reports it works with the current image.
    /// </summary>
    private void OnPreviewClick(object wndMain, EventArgs e)
    {
      var fx = m_view_model.Reader;
      if (fx == null)
        return;
      fx.DisplayPreview();
    }

    /// <summary>
    /// F1 forwards to the Help button's handler, passing the key arguments as plain event
    /// arguments.
    /// </summary>
    private void OnKeyDown(object sender, KeyEventArgs e)
    {
      if (e.Key == Keys.F1)
        OnHelpClick(sender, e);
    }

    private void OnHelpClick(object wndMain, EventArgs e)
    {
      var fx = m_view_model.Reader;
      if (fx == null)
        return;
      fx.DisplayHelp("fog");
    }

    /// <summary>
    /// Copies every effect property into its control; the handlers are detached first so these
    /// assignments do not write back through ApplyDataChange and commit.
    /// </summary>
    private void DisplayData()
    {
      var fx = m_view_model.Reader;
      if (fx == null)
        return;

      UnRegisterControlEvents(); // setting control values can cause spurious events

      m_checkFogBackground.Checked = fx.FogBackground;
      // The colour is rebuilt component by component and converted to Eto for the picker.
      m_colorFog.Value = System.Drawing.Color.FromArgb(fx.Color.A, fx.Color.R, fx.Color.G, fx.Color.B).ToEto();
      var r = fx.Rectangle;
      m_editBottom.Value = r.Bottom;
      m_editLeft.Value = r.Left;
      m_editRight.Value = r.Right;
      m_editTop.Value = r.Top;
      m_editEndDistance.Value = fx.EndDistance;
      m_editFeathering.Value = fx.Feathering;
      m_editNoise.Value = fx.Noise;
      m_editStartDistance.Value = fx.StartDistance;
      m_editStrength.Value = fx.Strength;

      RegisterControlEvents();
    }

    /// <summary>
    /// The pick buttons are disabled first so that a null Reader leaves them disabled; the preview
    /// button keeps its previous state in that case.
    /// </summary>
    private void EnableDisableControls()
    {
      m_btPickStartDistance.Enabled = false;
      m_btPickEndDistance.Enabled = false;
      m_btPickArea.Enabled = false;
      m_btPick.Enabled = false;

      var fx = m_view_model.Reader;
      if (fx == null)
        return;

      var bEnable = fx.IsPickPointOnImageImplemented;
      m_btPickStartDistance.Enabled = bEnable;
      m_btPickEndDistance.Enabled = bEnable;
      // The colour pick button is enabled by the point-pick capability as well, so it is disabled
      // together with the distance pick buttons.
      m_btPick.Enabled = bEnable;
      m_btPickArea.Enabled = fx.IsPickRectangleOnImageImplemented;
      m_btPreview.Enabled = fx.WorksWithCurrentImage;
    }

    /// <summary>
    /// Writes every stepper and the checkbox into the effect in one pass and commits once; the
    /// colour is set only by the picker and pick handlers.
    /// </summary>
    private void ApplyDataChange()
    {
      var fx = m_view_model.Writer;
      if (fx == null)
        return;

      fx.FogBackground = m_checkFogBackground.Checked.Value;
      fx.StartDistance = m_editStartDistance.Value;
      fx.EndDistance = m_editEndDistance.Value;
      fx.Strength = m_editStrength.Value;
      fx.Noise = m_editNoise.Value;
      fx.Feathering = m_editFeathering.Value;
      // The four bound steppers are treated as edges and turned into a rectangle, as in the area
      // pick.
      var r = new Eto.Drawing.RectangleF();
      r.Left = (float)m_editLeft.Value;
      r.Right = (float)m_editRight.Value;
      r.Top = (float)m_editTop.Value;
      r.Bottom = (float)m_editBottom.Value;
      fx.Rectangle = new System.Drawing.RectangleF(r.X, r.Y, r.Width, r.Height);

      m_view_model.Commit(m_view_model.EffectId());
    }

    /// <summary>
    /// Used after view-model changes so an active preview follows the edits; it does nothing when
    /// Reader is null or preview is off.
    /// </summary>
    private void UpdatePreview()
    {
      var fx = m_view_model.Reader;
      if (fx == null) return;
      if (!fx.PreviewOn)
        return;
      fx.DisplayPreview();
    }
  }
}
