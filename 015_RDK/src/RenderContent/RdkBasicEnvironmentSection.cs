/*
 * Builds the property sections for a basic environment: intensity, rotation, general settings and
 * a texture preview. All four bind to RdkBasicEnvironmentViewModel. Each section follows the same
 * cycle: OnViewModelActivated calls DisplayData, which reloads the view model and copies its
 * values into the controls. Control events write user edits back to view model properties such as
 * Multiplier, Azimuth and Projection, and ViewModelChanged routes property notifications to the
 * matching Set method. Before a section changes a control itself, it unregisters its control
 * events, so the change does not loop back as a new edit. SimplePreview draws a simulated bitmap
 * of the environment's child texture for the texture section.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;

using Eto.Drawing;
using Eto.Forms;

using Rhino;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.Geometry;
using Rhino.PlugIns;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Render;
using Rhino.Render.DataSources;
using static Rhino.Render.Utilities;
using Rhino.UI;
using Rhino.UI.Controls;

using RDK;
using RDK.Controls;

using Color = Eto.Drawing.Color;
using Line = Rhino.Geometry.Line;
using Point = System.Drawing.Point;

namespace RDK.RenderContent
{
  [Guid("4C91BFCF-D2A5-4551-A05D-69AA3822C25E")]
  class RdkBasicEnvironmentIntensitySection : BasicEnvironmentSection
  {
    /// <summary>
    /// Slider whose Value1 mirrors the view model's Multiplier.
    /// </summary>
    private Rhino.UI.Controls.Slider m_intensity_slider;
    /// <summary>
    /// Cached from IntensitySectionHidden by SetHidden and reported through Hidden.
    /// </summary>
    bool m_hidden;
    /// <summary>
    /// Undo record opened when a slider change begins and disposed when it ends, so one whole drag
    /// forms one undo step.
    /// </summary>
    private InternalRdkViewModel.NewUndoRecord m_intensity_undo;
    #region Implemented from abstract class "EtoCollapsibleSection"
    public override Rhino.UI.LocalizeStringPair Caption
    {
      get
      {
        return new Rhino.UI.LocalizeStringPair("Intensity", Rhino.UI.Localization.LocalizeString("Intensity", 305));
      }
    }
    public override bool Hidden
    {
      get
      {
        return m_hidden;
      }
    }
    public override int SectionHeight
    {
      get
      {
        // Content height plus the table padding counted once for the top and once for the bottom.
        return this.Content.Height + 2 * Section.m_table_padding_int_value;
      }
    }
    public override Guid ViewModelId
    {
      get
      {
        return typeof(RdkBasicEnvironmentViewModel).GUID;
      }
    }
    #endregion // Implemented from abstract class "EtoCollapsibleSection"

    public RdkBasicEnvironmentIntensitySection() : base()
    {
      InitializeComponents();
      InitializeLayout();
      this.LoadComplete += new EventHandler<EventArgs>(this.OnLoadComplete);
      this.UnLoad += new EventHandler<EventArgs>(this.OnUnLoad);
    }

    private void InitializeComponents()
    {
      m_intensity_slider = new Rhino.UI.Controls.Slider("BasicEnvironmentIntensitySlider", null, false);
      m_intensity_slider.AlternateText = Rhino.UI.Localization.LocalizeString("Varies", 1216);
      // Slider range 0 to 5; with the flags below, values may go past 5 but not below 0, and they
      // show two decimals.
      m_intensity_slider.SetMinMax(0, 5);
      m_intensity_slider.AllowValuesToCrossRange = true;
      m_intensity_slider.AllowValuesToCrossMinRange = false;
      m_intensity_slider.AllowValuesToCrossMaxRange = true;
      m_intensity_slider.Decimals = 2;
      m_intensity_slider.NewUIStyle = true;
    }
    private void InitializeLayout()
    {
      TableLayout tableLayout = new TableLayout
      {
        Spacing = new Size(10, 10),
        Rows =
        {
          new TableRow
          {
            Cells = 
            {
              m_intensity_slider
            }
          },
          null
        }
      };

      this.Content = tableLayout;
    }

    #region Hooked events for Common User Interface
    private void OnLoadComplete(object sender, EventArgs e)
    {

    }
    private void OnUnLoad(object sender, EventArgs e)
    {

    }
    #endregion // Hooked events for Common User Interface

    #region Implemented from abstract class "EtoCollapsibleSection"
    public override void RegisterControlEvents()
    {
      if (!m_control_hook)
      {
        m_intensity_slider.PropertyChanged += new PropertyChangedEventHandler(OnIntensityChanged);
        m_control_hook = true;
      }
    }
    public override void UnRegisterControlEvents()
    {
      if (m_control_hook)
      {
        m_intensity_slider.PropertyChanged -= new PropertyChangedEventHandler(OnIntensityChanged);
        m_control_hook = false;
      }
    }
    #endregion // Implemented from abstract class "EtoCollapsibleSection"

    #region Implemented from abstract class "BasicEnvironmentSection"
    /// <summary>
    /// User UI changed causing change to underlying data
    /// </summary>
    private void OnIntensityChanged(object sender, PropertyChangedEventArgs e)
    {
      if (ViewModel == null)
        return;

      // Control events stay unhooked while this runs, so slider changes made during handling do
      // not re-enter the handler.
      UnRegisterControlEvents();
      // The viewport update runs for every slider notification, including live Value1 changes,
      // while the view model is written only at the end of a change.
      ViewPortUpdate(e);

      switch (e.PropertyName)
      {
        // Intermediate drag values are not stored in the view model.
        case "Value1":
          break;
        case "OnBeginChange":
          m_intensity_undo = new InternalRdkViewModel.NewUndoRecord(Rhino.UI.Localization.LocalizeString("Intensity changed", 327), ViewModel);
          break;
        case "OnEndChanged":
          // Multiplier is set while the event priority is temporarily Other, and the previous
          // priority is restored right after.
          var priority = this.ViewModel.SetEventPriority(InternalRdkViewModel.EventPriority.Other);
          this.ViewModel.Multiplier = m_intensity_slider.Value1;
          this.ViewModel.SetEventPriority(priority);
          // Closing the record groups the Multiplier change into the undo step opened at
          // OnBeginChange; if no begin event came, the field is null and nothing happens.
          m_intensity_undo?.Dispose();
          break;
        default:
          break;
      }

      RegisterControlEvents();
    }
    /// <summary>
    /// Programmatically change the UI (because data-model has changed)
    /// </summary>
    public override void OnViewModelActivated(object sender, EventArgs e)
    {
      base.OnViewModelActivated(sender, e);
      DisplayData();
    }

    private void SetIntensity()
    {
      if (ViewModel == null)
        return;

      UnRegisterControlEvents();

      // Events are off here, so this programmatic assignment is not taken for a user edit.
      m_intensity_slider.Value1 = ViewModel.Multiplier;

      RegisterControlEvents();
    }

    /// <summary>
    /// Instructs the UI to Hide or show this section depending on visibility of child-slots
    /// </summary>
    public override void SetHidden()
    {
      if (ViewModel == null)
        return;

      UnRegisterControlEvents();
      // View model notifications are cut while CheckSectionState runs, so properties it raises,
      // such as IntensitySectionHidden, do not call SetHidden again through ViewModelChanged.
      UnHookViewModel();
      ViewModel.CheckSectionState();
      m_hidden = ViewModel.IntensitySectionHidden;
      HookViewModel();
      RegisterControlEvents();
    }

    /// <summary>if a value is changed in the view-model, this is called to handle that change</summary>
    public override void ViewModelChanged(object sender, PropertyChangedEventArgs e)
    {
      base.ViewModelChanged(sender, e);

      // An intensity notification refreshes the slider; a hidden-state notification re-evaluates
      // this section's visibility.
      if (e.PropertyName.Equals("Intensity"))
      {
        SetIntensity();
      }
      if (e.PropertyName.Equals("IntensitySectionHidden"))
      {
        SetHidden();
      }
    }

    /// <summary>
    /// Instructs the UI to "undo" any data that may "Vary"
    /// </summary>
    public override void CanVaries(bool can)
    {
    }

    /// <summary>
    /// Causes the UI to update its displayed data from the underlying data structures.
    /// </summary>
    public override void DisplayData()
    {
      if (ViewModel == null)
        return;

      // Reloads first, so SetIntensity and SetHidden read current values.
      ViewModel.DisplayData();

      SetIntensity();
      SetHidden();
    }
    #endregion // Implemented from abstract class "BasicEnvironmentSection"


  }




  [Guid("D2680BF9-BEBD-4FB0-A81A-62BAD1EB6EFB")]
  class RdkBasicEnvironmentRotationSection : BasicEnvironmentSection
  {
    /// <summary>
    /// Dial and numeric box show the same angle in degrees, while the view model stores Azimuth in
    /// radians.
    /// </summary>
    private RotationDial m_dial;
    private NumericUpDownWithUnitParsing m_angle_ud;
    private bool m_hidden;

    #region Implemented from abstract class "EtoCollapsibleSection"
    public override Rhino.UI.LocalizeStringPair Caption
    {
      get
      {
        return new Rhino.UI.LocalizeStringPair("Rotation", Rhino.UI.Localization.LocalizeString("Rotation", 307));
      }
    }
    public override bool Hidden
    {
      get
      {
        return m_hidden;
      }
    }
    public override int SectionHeight
    {
      get
      {
        // Uses the bare content height, with no padding added as in the intensity section.
        return this.Content.Height;
      }
    }
    public override Guid ViewModelId
    {
      get
      {
        return typeof(RdkBasicEnvironmentViewModel).GUID;
      }
    }
    #endregion // Implemented from abstract class "EtoCollapsibleSection"

    public RdkBasicEnvironmentRotationSection() : base()
    {
      InitializeComponents();
      InitializeLayout();
      this.LoadComplete += new EventHandler<EventArgs>(this.OnLoadComplete);
      this.UnLoad += new EventHandler<EventArgs>(this.OnUnLoad);
    }

    private void InitializeComponents()
    {
      m_dial = new RotationDial();
      // Numeric box limited to 0 to 360 degrees, one decimal and step 1; the "Varies" text is used
      // when Azimuth is null.
      m_angle_ud = new NumericUpDownWithUnitParsing(forAngles: true)
      {
        ShowStepper = false,
        HideAlternateTextWhenValueChanges = true,
        DecimalPlaces = 1,
        Increment = 1,
        MinValue = 0,
        MaxValue = 360,
        AlternateText = Rhino.UI.Localization.LocalizeString("Varies", 308),
        TextAlignment = TextAlignment.Left,
        EscKeyDeletesValue = false
      };
    }

    private void InitializeLayout()
    {
      StackLayout horz = new StackLayout();
      horz.Orientation = Orientation.Horizontal;
      horz.VerticalContentAlignment = VerticalAlignment.Center ;
      // Both items expand to share the row's width.
      var dial = new StackLayoutItem(m_dial, true);
      var angle = new StackLayoutItem(m_angle_ud, true);
      horz.Items.Add(dial);
      horz.Items.Add(angle);
      Content = horz;
    }

    #region Hooked events for Common User Interface
    private void OnLoadComplete(object sender, EventArgs e)
    {

    }
    private void OnUnLoad(object sender, EventArgs e)
    {

    }
    #endregion // Hooked events for Common User Interface

    #region Implemented from abstract class "EtoCollapsibleSection"
    /// <summary>Register to listen for changes in the section UI</summary>
    public override void RegisterControlEvents()
    {
      if (!m_control_hook)
      {
        m_dial.AngleChanged += OnAngleChanged;
        m_angle_ud.ValueChanged += OnNumericAngleChanged;

        m_control_hook = true;
      }
    }
    /// <summary>Unregister to listen for changes in the section UI</summary>
    public override void UnRegisterControlEvents()
    {
      if (m_control_hook)
      {
        m_dial.AngleChanged -= OnAngleChanged;
        m_angle_ud.ValueChanged -= OnNumericAngleChanged;
        m_control_hook = false;
      }
    }
    #endregion // Implemented from abstract class "EtoCollapsibleSection"

    #region Implemented from abstract class "BasicEnvironmentSection"
    /// <summary>
    /// User UI changed causing change to underlying data
    /// </summary>
    private void OnAngleChanged(object sender, AngleChangedEvent e)
    {
      UnRegisterControlEvents();

      // Only the end of a dial change writes Azimuth; other angle events leave the view model and
      // numeric box as they are. Example: a dial angle of 90 becomes about 1.5708 radians, and the
      // numeric box is set to 90.
      if ((e.Type == AngleChangedType.OnEndChange) && (this.ViewModel != null))
      {
        ViewModel.Azimuth = (Section.DegreesToRadians(m_dial.Angle));
        m_angle_ud.Value = m_dial.Angle;
      }

      RegisterControlEvents();
    }
    private void OnNumericAngleChanged(object sender, EventArgs e)
    {
      UnRegisterControlEvents();

      if (this.ViewModel != null)
      {
        // Every numeric edit writes Azimuth at once and moves the dial to match.
        ViewModel.Azimuth = (Section.DegreesToRadians((float) m_angle_ud.Value));
        m_dial.Angle = (float)m_angle_ud.Value;
      }

      RegisterControlEvents();
    }
    /// <summary>
    /// Programmatically change the UI (because data-model has changed)
    /// </summary>
    public override void OnViewModelActivated(object sender, EventArgs e)
    {
      base.OnViewModelActivated(sender, e);
      DisplayData();
    }

    private void SetAngle()
    {
      UnRegisterControlEvents();

      // A null Azimuth leaves the dial at its previous angle.
      if (ViewModel.Azimuth != null)
      {
        m_dial.Angle = (float)Section.RadiansToDegrees((double)ViewModel.Azimuth);
      }

      RegisterControlEvents();
    }

    private void SetNumericAngle()
    {
      UnRegisterControlEvents();

      // A null Azimuth shows the alternate "Varies" text instead of a number.
      if (ViewModel.Azimuth == null)
        m_angle_ud.IsAlternateTextVisible = true;
      else
      {
        m_angle_ud.IsAlternateTextVisible = false;
        m_angle_ud.Value = (float)Section.RadiansToDegrees((double)ViewModel.Azimuth);
      }
      RegisterControlEvents();
    }
    /// <summary>
    /// Instructs the UI to Hide or show this section depending on visibility of child-slots
    /// </summary>
    public override void SetHidden()
    {
      UnRegisterControlEvents();
      // Same unhook, check and rehook order as the intensity section, so CheckSectionState
      // notifications do not call SetHidden again.
      UnHookViewModel();
      ViewModel.CheckSectionState();
      m_hidden = ViewModel.RotationSectionHidden;
      HookViewModel();
      RegisterControlEvents();
    }

    /// <summary>if a value is changed in the view-model, this is called to handle that change</summary>
    public override void ViewModelChanged(object sender, PropertyChangedEventArgs e)
    {
      base.ViewModelChanged(sender, e);

      // An azimuth change updates both controls; a hidden-state change re-evaluates visibility.
      if (e.PropertyName.Equals("Azimuth"))
      {
        SetAngle();
        SetNumericAngle();
      }
      if (e.PropertyName.Equals("RotationSectionHidden"))
      {
        SetHidden();
      }
    }

    /// <summary>
    /// Instructs the UI to "undo" any data that may "Vary"
    /// </summary>
    public override void CanVaries(bool can)
    {
    }

    /// <summary>
    /// Causes the UI to update its displayed data from the underlying data structures.
    /// </summary>
    public override void DisplayData()
    {
      // Reloads first, so both angle controls and the hidden state come from current values.
      ViewModel.DisplayData();

      SetAngle();
      SetNumericAngle();
      SetHidden();
    }
    #endregion // Implemented from abstract class "BasicEnvironmentSection"


  }






  [Guid("EB893408-3B74-4CBE-AE29-648AE4CD3B4F")]
  class RdkBasicEnvironmentSettingsSection : BasicEnvironmentSection
  {
    /// <summary>
    /// Sub-node control for the "texture" child slot of basic environment contents.
    /// </summary>
    private SubNodeCtrl m_subnode;
    private ColorButton m_color_picker;
    private Label m_color_lb;
    private Label m_image_lb;
    private Label m_projection_lb;
    private DropDown m_projection_dd;
    /// <summary>
    /// Lets Dispose return at once on any call after the first.
    /// </summary>
    bool bDisposed = false;

    #region Implemented from abstract class "EtoCollapsibleSection"
    public override Rhino.UI.LocalizeStringPair Caption
    {
      get
      {
        return new Rhino.UI.LocalizeStringPair("Basic Environment Settings", Rhino.UI.Localization.LocalizeString("Basic Environment Settings", 309));
      }
    }
    public override int SectionHeight
    {
      get
      {
        return 100;
      }
    }
    public override Guid ViewModelId
    {
      get
      {
        return typeof(RdkBasicEnvironmentViewModel).GUID;
      }
    }
    #endregion // Implemented from abstract class "EtoCollapsibleSection"

    public RdkBasicEnvironmentSettingsSection() : base()
    {
      InitializeComponents();
      InitializeLayout();
      this.LoadComplete += new EventHandler<EventArgs>(this.OnLoadComplete);
      this.UnLoad += new EventHandler<EventArgs>(this.OnUnLoad);
    }

    protected override void Dispose(bool disposing)
    {
      if (bDisposed)
        return;

      bDisposed = true;

      // The base is disposed first; then the sub-node and color picker are disposed and their
      // fields nulled.
      base.Dispose(disposing);

      if (m_subnode != null)
      {
        m_subnode.Dispose();
        m_subnode = null;
      }

      if (m_color_picker != null)
      {
        m_color_picker.Dispose();
        m_color_picker = null;
      }
    }

    private void InitializeComponents()
    {
      m_color_picker = new ColorButton() { AllowDrop = true };
      m_color_lb = Rhino.UI.Controls.RhinoLayout.NewLabel(Rhino.UI.Localization.LocalizeString("Background color:", 1217));
      m_color_lb.Wrap = WrapMode.None;
      m_image_lb = Rhino.UI.Controls.RhinoLayout.NewLabel(Rhino.UI.Localization.LocalizeString("Background image:", 1218));
      m_image_lb.Wrap = WrapMode.None;
      // CanVary is copied from the section here, and CanVaries copies it again later.
      m_subnode = new SubNodeCtrl(string.Empty, ContentUuids.BasicEnvironmentType, this, "texture", false
              , false //can_set_as_parameter
              , false //test_for_temporary
              , true //use_default_none_texture_label
              , false //auto_size
        ) { CanVary = this.CanVary };
      m_projection_lb = Rhino.UI.Controls.RhinoLayout.NewLabel(Rhino.UI.Localization.LocalizeString("Projection:", 1219));
      m_projection_lb.Wrap = WrapMode.None;
      m_projection_dd = new DropDown();

      // Fills the drop-down for "BasicEnvironmentProjection"; the selected key of these entries is
      // what gets stored in Projection.
      PopulateDropDown(m_projection_dd, "BasicEnvironmentProjection");
    }
    private void InitializeLayout()
    {
      TableLayout tableLayout = new TableLayout
      {
        Spacing = new Size(5, 5),
        Rows =
        {
          new TableRow {Cells =
          {
            new TableCell(m_color_lb, false),
            new TableCell(m_color_picker, true)
          }
          },
          new TableRow {Cells =
          {
            new TableCell(m_image_lb, false),
            new TableCell(m_subnode, true)
          }
          },
          new TableRow {Cells =
          {
            new TableCell(m_projection_lb, false),
            new TableCell(m_projection_dd, true)
          }
          },
          null
        }
      };

      this.Content = tableLayout;
    }

    #region Hooked events for Common User Interface
    private void OnLoadComplete(object sender, EventArgs e)
    {

    }
    private void OnUnLoad(object sender, EventArgs e)
    {

    }
    #endregion // Hooked events for Common User Interface

    #region Implemented from abstract class "EtoCollapsibleSection"
    public override void RegisterControlEvents()
    {
      if (!m_control_hook)
      {
        m_projection_dd.SelectedValueChanged += m_projection_dd_ValueChanged;
        m_control_hook = true;
      }
    }
    public override void UnRegisterControlEvents()
    {
      if (m_control_hook)
      {
        m_projection_dd.SelectedValueChanged -= m_projection_dd_ValueChanged;
        m_control_hook = false;
      }
    }
    #endregion // Implemented from abstract class "EtoCollapsibleSection"

    private void m_projection_dd_ValueChanged(object sender, EventArgs e)
    {
      UnRegisterControlEvents();

      if (this.ViewModel != null)
      {
        // The drop-down's selected key becomes the view model's projection.
        ViewModel.Projection = this.m_projection_dd.SelectedKey;
      }

      RegisterControlEvents();
    }

    #region Implemented from abstract class "Section + EtoCollapsibleSection"
    #region Implemented from abstract class "BasicEnvironmentSection"

    /// <summary>
    /// The color picker and sub-node keep their own listeners, which are hooked and unhooked
    /// together with the section's view model hook.
    /// </summary>
    public override void HookViewModel()
    {
      base.HookViewModel();

      m_color_picker?.HookListeners();
      m_subnode?.HookListeners();
    }
    public override void UnHookViewModel()
    {
      base.UnHookViewModel();

      m_color_picker?.UnHookListeners();
      m_subnode?.UnHookListeners();
    }

    /// <summary>
    /// Programmatically change the UI (because data-model has changed)
    /// </summary>
    public override void OnViewModelActivated(object sender, EventArgs e)
    {
      // The sub-node is initialized and the color picker bound to "background-color" before base
      // activation and DisplayData, which calls DisplayData on both.
      m_subnode.InitializeViewModel();
      m_color_picker.SetController(this, string.Empty, "background-color", false);

      base.OnViewModelActivated(sender, e);
      DisplayData();
      // Repaints the color button once its data is loaded.
      m_color_picker.Invalidate();
    }

    private void SetProjection()
    {
      UnRegisterControlEvents();

      if (this.ViewModel != null)
      {
        // A null projection clears the selection with index -1 instead of picking an entry.
        if (ViewModel.Projection == null)
        {
          m_projection_dd.SelectedIndex = -1;
        }
        else
        {
          m_projection_dd.SelectedKey = ViewModel.Projection;
        }
      }

      RegisterControlEvents();
    }

    /// <summary>if a value is changed in the view-model, this is called to handle that change</summary>
    public override void ViewModelChanged(object sender, PropertyChangedEventArgs e)
    {
      base.ViewModelChanged(sender, e);

      if (e.PropertyName.Equals("Projection"))
        SetProjection();
    }

    /// <summary>
    /// Instructs the UI to "undo" any data that may "Vary"
    /// </summary>
    public override void CanVaries(bool can)
    {
      m_subnode.CanVary = this.CanVary;
    }

    /// <summary>
    /// Causes the UI to update its displayed data from the underlying data structures.
    /// </summary>
    public override void DisplayData()
    {
      if (ViewModel == null)
        return;

      // View model reload comes first; the color, projection and texture controls then read from
      // it.
      ViewModel.DisplayData();
      m_color_picker.DisplayData();
      SetProjection();
      m_subnode.DisplayData();
    }
    #endregion // Implemented from abstract class "BasicEnvironmentSection"
    #endregion // Implemented from abstract class "Section + EtoCollapsibleSection"



  }

  /// <summary>
  /// Control that shows a simulated image of a texture; m_view_model and m_section are set by
  /// RdkBasicEnvironmentTextureSection when its view model activates.
  /// </summary>
  class SimplePreview : PreviewDrawableCtrl
  {
    /// <summary>
    /// Id of the content to show, resolved through the view model each time an image is made.
    /// </summary>
    Guid m_texture_id;
    /// <summary>
    /// Last size seen; an image is produced only when both are positive.
    /// </summary>
    int m_width, m_height;
    public RdkBasicEnvironmentViewModel m_view_model;
    public RdkBasicEnvironmentTextureSection m_section;
    public SimplePreview()
    {
      // Red background, visible wherever no image is set.
      BackgroundColor = Colors.Red;
    }
    protected override void OnSizeChanged(EventArgs e)
    {
      base.OnSizeChanged(e);
      // Size events that leave the size the same do not regenerate the bitmap.
      if (m_width == this.Width && m_height == this.Height)
        return;
      m_width = this.Width;
      m_height = this.Height;
      if ((m_width > 0) && (m_height > 0))
      {
        GetImageOnMainThread();
      }
    }
    private void GetImageOnMainThread()
    {
      // No image is produced while the owning section is unset or hidden.
      if ((m_section != null) && (m_section.Hidden == false))
      {
        GetImage();
      }
    }

    private Eto.Drawing.Image GetPreviewImagery(Rhino.Render.RenderContent c)
    {
      // Only RenderTexture content yields imagery; any other content returns null.
      RenderTexture rtexture = c as RenderTexture;
      if (rtexture != null)
      {
        // Bitmap at the control's current size, for example 140 by 140 when the section's assigned
        // size holds.
        var bitmap = new System.Drawing.Bitmap(m_width, m_height);
        // The simulation fills the bitmap; a false result returns null and leaves the preview
        // without an image.
        bool b = rtexture.GenerateTextureSimulation(ref bitmap, RenderTexture.TextureEvaluatorFlags.Normal);
        if (b)
        {
          return bitmap.ToEto();
        }
      }
      return null;
    }
    private void GetImage()
    {
      // Nothing is drawn before the control has a parent.
      if (Parent == null)
        return;
      if (this.m_view_model != null)
      {
        Rhino.Render.RenderContent target = m_view_model.LookUpRenderContent(m_texture_id);
        // If the id no longer resolves to content, the previous Image stays.
        if (target != null)
        {
          Image = GetPreviewImagery(target);
        }
      }
      else
      {
        Image = null;
      }
    }
    public void Clear()
    {
      Image = null;
    }
    public void SetContent(Rhino.Render.RenderContent c, bool clear = true)
    {
      // With clear false, the old image stays on screen until the new one replaces it.
      if (clear)
        Clear();
      m_texture_id = c.Id;
      // If no size is known yet, the image waits for OnSizeChanged.
      if ((m_width > 0) && (m_height > 0))
      {
        GetImageOnMainThread();
      }
    }
  }

  [Guid("82BC5623-F752-4E43-8A11-4C39BD7DE3B8")]
  class RdkBasicEnvironmentTextureSection : BasicEnvironmentSection
  {
    private SimplePreview m_preview;
    /// <summary>
    /// True when the view model has no Child; combined with base.Hidden in the Hidden property.
    /// </summary>
    private bool m_hidden;
    bool bDisposed = false;

    #region Implemented from abstract class "EtoCollapsibleSection"
    public override Rhino.UI.LocalizeStringPair Caption
    {
      get
      {
        return new Rhino.UI.LocalizeStringPair("Basic Environment Texture", Rhino.UI.Localization.LocalizeString("Basic Environment Texture", 1845));
      }
    }
    public override bool Hidden
    {
      get
      {
        return base.Hidden || m_hidden;
      }
    }
    public override int SectionHeight
    {
      get
      {
        return 100;
      }
    }

    public override Guid ViewModelId
    {
      get
      {
        return typeof(RdkBasicEnvironmentViewModel).GUID;
      }
    }
    #endregion // Implemented from abstract class "EtoCollapsibleSection"

    public RdkBasicEnvironmentTextureSection() : base()
    {
      m_hidden = false;
      InitializeComponents();
      InitializeLayout();
      this.LoadComplete += new EventHandler<EventArgs>(this.OnLoadComplete);
      this.UnLoad += new EventHandler<EventArgs>(this.OnUnLoad);
    }
    protected override void Dispose(bool disposing)
    {
      if (bDisposed)
        return;

      bDisposed = true;

      base.Dispose(disposing);
    }

    private void InitializeComponents()
    {
      m_preview = new SimplePreview();
      // Initial preview size, which OnSizeChanged records before any image is made.
      m_preview.Size = new Size(140,140);
    }
    private void InitializeLayout()
    {
      TableLayout tableLayout = new TableLayout
      {
        Spacing = new Size(5, 5),
        Rows =
        {
          m_preview,
          null
        }
     };

     Content = tableLayout;
    }

    #region Hooked events for Common User Interface
    private void OnLoadComplete(object sender, EventArgs e)
    {

    }
    private void OnUnLoad(object sender, EventArgs e)
    {
    }
    #endregion // Hooked events for Common User Interface

    #region Implemented from abstract class "EtoCollapsibleSection"
    /// <summary>
    /// No control events exist here, so only the flag is toggled.
    /// </summary>
    public override void RegisterControlEvents()
    {
      if (!m_control_hook)
      {
        m_control_hook = true;
      }
    }

    public override void UnRegisterControlEvents()
    {
      if (m_control_hook)
      {
        m_control_hook = false;
      }
    }
    #endregion // Implemented from abstract class "EtoCollapsibleSection"

    public override void HookViewModel()
    {
      base.HookViewModel();
    }
    public override void UnHookViewModel()
    {
      base.UnHookViewModel();
    }

    /// <summary>
    /// Programmatically change the UI (because data-model has changed)
    /// </summary>
    public override void OnViewModelActivated(object sender, EventArgs e)
    {
      // The preview gets the view model and this section before DisplayData, so it can resolve
      // content and check Hidden.
      m_preview.m_view_model = ViewModel;
      m_preview.m_section = this;
      base.OnViewModelActivated(sender, e);
      DisplayData();
      // No child texture hides the section and blanks the preview; otherwise the child is shown.
      if (this.ViewModel.Child == null)
      {
        m_preview.Clear();
        m_hidden = true;
      }
      else
      {
        m_hidden = false;
        m_preview.SetContent(ViewModel.Child);
      }
    }

    /// <summary>if a value is changed in the view-model, this is called to handle that change</summary>
    public override void ViewModelChanged(object sender, PropertyChangedEventArgs e)
    {
      base.ViewModelChanged(sender, e);
      // A new Child clears and reloads the preview; a ChildParamChanged notification redraws over
      // the old image without clearing it first.
      if (e.PropertyName.Equals("Child"))
      {
        HandlePreview();
      }
      if (e.PropertyName.Equals("ChildParamChanged"))
      {
        HandlePreview(clear:false);
      }
    }

    /// <summary>
    /// Same show or hide logic as activation, with clearing left to the caller.
    /// </summary>
    private void HandlePreview(bool clear = true)
    {
      if (ViewModel != null)
      {
        if (ViewModel.Child == null)
        {
          m_preview.Clear();
          m_hidden = true;
        }
        else
        {
          m_hidden = false;
          m_preview.SetContent(ViewModel.Child,clear:clear);
        }
      }
    }

    /// <summary>
    /// Instructs the UI to "undo" any data that may "Vary"
    /// </summary>
    public override void CanVaries(bool can)
    {
    }

    /// <summary>
    /// Causes the UI to update its displayed data from the underlying data structures.
    /// </summary>
    public override void DisplayData()
    {
      // Only the view model is reloaded here; the preview updates through Child notifications and
      // activation.
      if (ViewModel != null)
        ViewModel.DisplayData();
    }


  }
}
