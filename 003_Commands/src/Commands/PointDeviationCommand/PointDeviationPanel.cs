/*
 * Builds the docked Rhino panel that drives the point-deviation tool. It shows color bars,
 * distance and hair edits, option checkboxes, statistics and a Start/End button, all working
 * against a PointDeviationViewModel taken from the document's runtime data. Edits feed
 * UpdateViewModel: ValidateEditValues first keeps the Ignore > Bad > Good distance ordering. If
 * auto-update is checked, hair scale and proximity angle are then copied and UpdateValues runs;
 * otherwise the Apply button does this. The Start/End button moves between modes through SetMode:
 * Start runs the _PointDeviation command, and End finishes the view model and cancels the running
 * command.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.UI;
using Rhino.UI.Controls;
using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Commands.Commands.PointDeviationCommand
{
  /// <summary>
  /// PanelId reads typeof(PointDeviationPanel).GUID, so this attribute is the panel's identity;
  /// changing it changes the id that Rhino uses to register and find the panel.
  /// </summary>
  [Guid("717D8D14-8A49-4720-A71C-986BA8224671")]
  public class PointDeviationPanel : Panel, IPanel, IHelp
  {
    /// <summary>
    /// OnPushButton sets this to true before it branches, so the End branch always passes false as
    /// the first argument of Finish.
    /// </summary>
    private bool m_button_pushed;
    /// <summary>
    /// Start/End toggle button; SetButtonText updates its text and m_start_button together so the
    /// two stay in step.
    /// </summary>
    private readonly Button m_button;
    /// <summary>
    /// These three distance edits are not data-bound; they are seeded from the view model, and
    /// ValidateEditValues compares them against it to detect which one the user changed.
    /// </summary>
    private NumericUpDownWithUnitParsing IgnoreDistanceEdit;
    private NumericUpDownWithUnitParsing BadDistanceEdit;
    private NumericUpDownWithUnitParsing GoodDistanceEdit;
    /// <summary>
    /// Proximity angle and hair scale reach the view model only through PrivateUpdateViewModel, on
    /// Apply or on an edit while auto-update is checked.
    /// </summary>
    private NumericUpDownWithUnitParsing ProximityAngleEdit;
    private NumericUpDownWithUnitParsing HairScaleEdit;
    private Button m_apply_button;
    private Button m_copy_button;
    /// <summary>
    /// Kept as a field because both OnAutoUpdate and UpdateViewModel read its checked state.
    /// </summary>
    private CheckBox m_auto_update;

    public static Guid PanelId => typeof(PointDeviationPanel).GUID;
    /// <summary>
    /// Returns the panel instance that Panels has for the given document serial number.
    /// </summary>
    public static PointDeviationPanel FromDocument(uint documentSerialNumber)
    {
      return Panels.GetPanel<PointDeviationPanel>(documentSerialNumber);
    }

    private RhinoLayout.SpacingType SpacingType => RhinoLayout.SpacingType.Small;
    private Size LayoutSpacing => RhinoLayout.Spacing(SpacingType);

    /// <summary>
    /// True means the next click of m_button starts a session; it mirrors the button's Start/End
    /// text.
    /// </summary>
    private bool m_start_button = true;

    public PointDeviationPanel(uint documentRuntimeSerialNumber)
    {
      // If the serial number resolves to no document, view_model stays null; every seeding step
      // below is guarded, and the panel is built with a null DataContext.
      var doc = RhinoDoc.FromRuntimeSerialNumber(documentRuntimeSerialNumber);
      var view_model = doc?.RuntimeData.GetValue(
        typeof(PointDeviationViewModel),
        rhinoDoc => new PointDeviationViewModel(rhinoDoc.RuntimeSerialNumber));
      // Child controls inherit this DataContext. The BindDataContext calls below and the
      // reflection in ColorDrawable.OnMouseDown rely on it.
      DataContext = view_model;

      m_button_pushed = false;

      // Left column of five color bars. Ignore and Bad draw a top line, Middle draws none, and
      // Good and On Surface draw a bottom line; the trailing empty label takes up the remaining
      // height.
      TableLayout left_drawables = new()
      {
        Width = 80,
        Padding = new Padding(0, 6, 0, 0),
        Rows =
        {
          new TableRow(new TableCell (NewColorDrawable("IgnoreColor", true, false), true)),
          new TableRow(new TableCell(NewColorDrawable("BadColor", true, false), true)),
          new TableRow(new TableCell(NewColorDrawable("MiddleColor", false, false), true)),
          new TableRow(new TableCell(NewColorDrawable("GoodColor", false, true), true)),
          new TableRow(new TableCell(NewColorDrawable("OnSurfaceColor", false, true), true)),
          new Label()
        }
      };

      // The value is copied once here; later changes flow back only through ValidateEditValues.
      IgnoreDistanceEdit = PointDeviationNumericEditWithUnitParsing(nameof(view_model.IgnoreDistance));
      if (view_model != null) IgnoreDistanceEdit.Value = view_model.IgnoreDistance;
      BadDistanceEdit = PointDeviationNumericEditWithUnitParsing(nameof(view_model.BadDistance));
      if (view_model != null) BadDistanceEdit.Value = view_model.BadDistance;

      // Ignore and Bad rows with 15-pixel row spacing; the last row's 60-wide empty panel reserves
      // width for the label column.
      var near_far = new TableLayout
      {
        Padding = new Padding(0, 0, 0, 0),
        Spacing = new Size(LayoutSpacing.Width, 15),
        Rows =
        {
          // IgnoreDistance
          new TableRow(
            new TableCell(new Label {Text = Localization.LocalizeString("Ignore: ", 265), VerticalAlignment = VerticalAlignment.Top, TextAlignment = TextAlignment.Right },  false),
            IgnoreDistanceEdit
            ),
          // BadDistance
          new TableRow(
            new TableCell(new Label {Text = Localization.LocalizeString("Bad point: ", 266), VerticalAlignment = VerticalAlignment.Top, TextAlignment = TextAlignment.Right },  false),
            BadDistanceEdit),
          new TableRow(
            new TableCell(new Panel{ Width = 60 }), null
            )
        }
      };

      GoodDistanceEdit = PointDeviationNumericEditWithUnitParsing(nameof(view_model.GoodDistance));
      if (view_model != null) GoodDistanceEdit.Value = view_model.GoodDistance;

      // Top padding and two placeholder rows push the Good and On Surface labels down the column
      // beside the lower color bars.
      var near_far_others = new TableLayout
      {
        Padding = new Padding(0, 14, 0, 0),
        Spacing = new Size(LayoutSpacing.Width, 8),
        Rows =
        {
          new TableRow(new TableCell(new Panel{ Width = 60 }), null),
          new TableRow(new Label(), null),
          new TableRow(
            new TableCell(new Label { Text = Localization.LocalizeString("Good point: ", 267), VerticalAlignment = VerticalAlignment.Center, TextAlignment = TextAlignment.Right }),
            GoodDistanceEdit
            ),
          new TableRow(new TableCell {Control= new Label { Text = Localization.LocalizeString("On Surface  ", 268), VerticalAlignment = VerticalAlignment.Center, TextAlignment = TextAlignment.Right } }, null),
        }
      };

      TableLayout near_far_and_drawables = new()
      {
        Rows =
        {
          new TableRow ( new TableCell(near_far) ),
          new TableRow( new TableCell(new Label() , false)),
          near_far_others
        }
      };

      // The first row pairs the color column with the distance labels; rows for proximity angle
      // and hair scale are appended below.
      TableLayout near_far_for_hair = new()
      {
        Spacing = new Size(LayoutSpacing.Width, 8),
        Rows =
        {
          new TableRow (new TableCell(left_drawables,true),new TableCell(near_far_and_drawables) )
        }
      };

      // Unlike the distance edits, this one shows a stepper with an increment of 1.
      ProximityAngleEdit = PointDeviationNumericUpDownWithUnitParsing();
      if (view_model != null) ProximityAngleEdit.Value = view_model.ProximityAngle;
      TableLayout proximity_angle_layout = new TableLayout
      {
        Padding = new Padding(0, 10, 0, 0),
      };
      proximity_angle_layout.Rows.Add(new TableRow(null, new TableCell(ProximityAngleEdit)));

      near_far_for_hair.Rows.Add(new TableRow(
        new TableCell(new Label { Text = Localization.LocalizeString("Proximity angle:", 258), VerticalAlignment = VerticalAlignment.Center }),
        new TableCell(proximity_angle_layout)));

      HairScaleEdit = PointDeviationNumericUpDownWithUnitParsing();
      if (view_model != null) HairScaleEdit.Value = view_model.HairScale;
      TableLayout hair_scale_layout = new TableLayout();
      hair_scale_layout.Rows.Add( new TableRow( null, new TableCell(HairScaleEdit)));
      near_far_for_hair.Rows.Add(new TableRow(
      new TableCell(new Label { Text = Localization.LocalizeString("Hair scale:", 259), VerticalAlignment = VerticalAlignment.Center}), new TableCell(hair_scale_layout)));

      // The checkboxes come first, then the Apply button, placed in the second cell after a null
      // cell that takes up the spare width.
      var table_layout = new RhinoNestedTableLayout(SpacingType)
      {
        Rows =
        {
          new Label { Text = "" },
          DisplayHair(),
          MakePermanentHairs(),
          AutoUpdate(),
          new Label { Text = "" },
          new RhinoNestedTableLayout(SpacingType)
          {
            Rows =
            {
              new TableRow(null, new TableCell(ApplyButton()))
            }
          }
        }
      };

      var components_stack_layout = new RhinoPanelStackLayout(Orientation.Vertical)
      {
        Items =
        {
          new RhinoNestedTableLayout(SpacingType)
          {
            Rows =
            {
              near_far_for_hair,
              table_layout
            }
          },
          RhinoLayout.NewLabelSeparator(Localization.LocalizeString("Statistics", 260)),
          Statistics(),
          null
        }
      };
      // The whole scrollable section follows the view model's Enabled flag one way, so
      // SetMode(true, …) greys it out.
      components_stack_layout.BindDataContext(
          c => c.Enabled, 
          (PointDeviationViewModel m) => m.Enabled, 
          DualBindingMode.OneWay); 

      // With no view model the count is 0, so the button reads Start; Enabled becomes true only
      // when the view model already holds points.
      var point_count = view_model?.PointCount ?? 0;
      if (view_model != null)
        view_model.Enabled = point_count > 0;

      m_button = new Button();
      SetButtonText(point_count < 1);
      m_button.Click += (sender, e) => { OnPushButton(); };

      var scrollable = new RhinoPanelScrollable
      {
        Content = components_stack_layout,
      };

      var panel_padding = RhinoLayout.Padding(RhinoLayout.PaddingType.Wide);
      var split_button_layout = new RhinoPanelTableLayout
      {
        Rows = { new TableRow(m_button, null) },
        Padding = new Padding(panel_padding.Left, 0, panel_padding.Right, panel_padding.Bottom),
      };
      // Rows from top to bottom: the Start/End button, a units separator, then the scroll area,
      // which takes all the remaining height.
      var outer_layout = new RhinoPanelTableLayout
      {
        Padding = new Padding(panel_padding.Left, panel_padding.Top + 8, panel_padding.Right, 0),
        Spacing = RhinoLayout.Spacing(),
        Rows =
        {
          split_button_layout,
          RhinoLayout.NewLabelSeparator(Localization.LocalizeString("All measurements are in file units", 270)),
          // Give the scroll area the rest of the space made later on by scalesize
          new TableRow(new TableCell(scrollable)) { ScaleHeight = true }
        }
      };

      Content = outer_layout;
    }

    /// <summary>
    /// start == true shows "Start" and arms the next click to run the command; false shows "End".
    /// </summary>
    private void SetButtonText(bool start)
    {
      m_button.Text = start ? Localization.LocalizeString("Start", 254) : Localization.LocalizeString("End", 269);
      m_start_button = start;
    }

    public void PanelShown(uint documentSerialNumber, ShowPanelReason reason)
    {
    }

    public void PanelHidden(uint documentSerialNumber, ShowPanelReason reason)
    {
    }

    /// <summary>
    /// Finish receives whether the document itself is closing, plus this method's name;
    /// SetMode(true, true) then resets the view model and returns the button to Start.
    /// </summary>
    public void PanelClosing(uint documentSerialNumber, bool onCloseDocument)
    {
      PointDeviationViewModel view_model = DataContext as PointDeviationViewModel;
      if (view_model is null)
        return;
      view_model.Finish(onCloseDocument, nameof(IPanel.PanelClosing));
      SetMode(true, true);
    }

    private TableRow DrawbleSeparatorRow()
    {
      return NewDrawbleTableRow(new Label(), new Label(), new Label());
    }

    private TableRow NewDrawbleTableRow(Control drawable, string text, Control control)
    {
      return NewDrawbleTableRow(drawable, new Label { Text = text }, control);
    }

    private TableRow NewDrawbleTableRow(Control drawable, Control control1, Control control2)
    {
      return new TableRow(new TableCell(drawable), null, new TableCell(control1), new TableCell(control2));
    }

    /// <summary>
    /// The property name does two jobs: FillColor is bound one way to it, and the drawable uses it
    /// through reflection to write back a color picked by the user.
    /// </summary>
    ColorDrawable NewColorDrawable(string propertyName, bool topLine, bool bottomLine)
    {
      ColorDrawable drawable = new ColorDrawable(propertyName)
      {
        DrawTopLine = topLine,
        DrawBottomLine = bottomLine
      };
      drawable.BindDataContext(Binding.Property<Color>(nameof(ColorDrawable.FillColor)), Binding.Property<Color>(propertyName), DualBindingMode.OneWay);
      return drawable;
    }

    /// <summary>
    /// A 20×30 swatch: the left half is filled with FillColor, the right half may carry top and
    /// bottom rule lines, and a primary click on the left half opens a color dialog.
    /// </summary>
    sealed class ColorDrawable : Drawable, INotifyPropertyChanged
    {
      readonly string m_property_name;
      private ColorDialog m_color_dialog;
      readonly static int ColorBarWidth = 20;
      readonly static int ColorBarHeight = 30;
      public ColorDrawable(string propertyName)
      {
        m_property_name = propertyName;
        Size = new Size(ColorBarWidth, ColorBarHeight);
        ToolTip = Localization.LocalizeString("Click to change the color", 540);
      }

      public event PropertyChangedEventHandler PropertyChanged;
      private void OnPropertyChanged([CallerMemberName] string propertyName = null)
      {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
      }

      protected override void OnPaint(PaintEventArgs e)
      {
        base.OnPaint(e);

        // Example: Width 20 gives middle = 10, so the fill covers x 0 to 10 and the rule lines run
        // from x 12 to x 19.
        var middle = Width / 2f;
        e.Graphics.FillRectangle(FillColor, 0, 0, middle, Height);

        // Height − 1 keeps the bottom line inside the control; for a height of 30 it is drawn at y
        // = 29.
        var bottom_y_pixel = Height - 1;
        middle += 2;
        if (DrawTopLine)
          e.Graphics.DrawLine(Pens.Black, middle, 0, Width - 1, 0);
        if (DrawBottomLine)
          e.Graphics.DrawLine(Pens.Black, middle, bottom_y_pixel, Width - 1, bottom_y_pixel);
      }

      protected override void OnMouseDown(MouseEventArgs e)
      {
        const float fraction = 0.5f;
        // Only a primary-button click with X ≤ Width × 0.5 (≤ 10 for width 20), on a drawable that
        // has a property name, opens the dialog; everything else goes to the base handler.
        if (e.Buttons != MouseButtons.Primary || e.Location.X > Width * fraction || string.IsNullOrEmpty(m_property_name))
        {
          base.OnMouseDown(e);
          return;
        }
        // The name is looked up on PointDeviationViewModel; a name that matches no property falls
        // back to the base handler.
        PropertyInfo property_info = typeof(PointDeviationViewModel).GetProperty(m_property_name);
        if (property_info == null)
        {
          base.OnMouseDown(e);
          return;
        }

        // Marks the click as handled so it does not reach the base handler.
        e.Handled = true;

        MethodInfo get_method = property_info.GetGetMethod();
        MethodInfo set_method = property_info.GetSetMethod();

        // The getter's result is cast to Color, so the property must be of type Color. Each
        // ColorChanged writes the new color straight to the view model, and the one-way binding
        // then updates FillColor.
        m_color_dialog = new ColorDialog { Color = (Color)get_method.Invoke(DataContext, new object[0]) };
        m_color_dialog.ColorChanged += (sender, args) => { set_method.Invoke(DataContext, new object[] { m_color_dialog.Color }); };
        m_color_dialog.ShowDialog(null);
      }

      private Color m_fill_color;
      /// <summary>
      /// The setter returns early on an equal value, avoiding a redundant repaint and notification;
      /// otherwise it repaints and then raises PropertyChanged.
      /// </summary>
      public Color FillColor
      {
        get => m_fill_color;
        set
        {
          if (m_fill_color == value)
            return;
          m_fill_color = value;
          Invalidate();
          OnPropertyChanged();
        }
      }

      private bool m_top_line;
      public bool DrawTopLine
      {
        // Only OnPaint reads this, hence the private getter.
        private get => m_top_line;
        set
        {
          if (m_top_line == value)
            return;
          m_top_line = value;
          Invalidate();
          OnPropertyChanged();
        }
      }
      private bool m_bottom_line;
      public bool DrawBottomLine
      {
        private get => m_bottom_line;
        set
        {
          if (m_bottom_line == value)
            return;
          m_bottom_line = value;
          Invalidate();
          OnPropertyChanged();
        }
      }
    };

    /// <summary>
    /// Distance edit without a stepper; finishing a text edit or a step both route to
    /// UpdateViewModel.
    /// </summary>
    NumericUpDownWithUnitParsing PointDeviationNumericEditWithUnitParsing(string propertyName)
    {
      var drawable = new NumericUpDownWithUnitParsing(true) { ShowStepper = false, Width = RhinoLayout.FixedWidth(RhinoLayout.WidthControlType.NumericUpDown), MaximumDecimalPlaces = 10 };
      drawable.TextChangingDone += (sender, e) => { UpdateViewModel(); };
      drawable.SteppingDone += (sender, e) => { UpdateViewModel(); };
      return drawable;
    }

    private TableRow OnSurfaceRow()
    {
      var layout = new TableLayout()
      {
        Rows =
        {
          null,
          new TableRow(new TableCell
            {
              Control = new Label
              {
                Text = Localization.LocalizeString("On Surface  ", 268),
                VerticalAlignment = VerticalAlignment.Bottom,
                TextAlignment = TextAlignment.Right
              }
            }, null, null
          )
        }
      };

      return new TableRow(new TableCell(NewColorDrawable("OnSurfaceColor", false, true)), null, new TableCell(layout));
    }

    /// <summary>
    /// Stepper edit with an increment of 1; both completion events route to UpdateViewModel, like
    /// the distance edits.
    /// </summary>
    NumericUpDownWithUnitParsing PointDeviationNumericUpDownWithUnitParsing()
    {
      var size = new NumericUpDownWithUnitParsing(true) { Increment = 1.0, Width = RhinoLayout.FixedWidth(RhinoLayout.WidthControlType.NumericUpDown), MaximumDecimalPlaces = 10 };
      size.TextChangingDone += (sender, args) => { UpdateViewModel(); };
      size.SteppingDone += (sender, args) => { UpdateViewModel(); };
      return size;
    }

    /// <summary>
    /// The label's Text follows the named string property of the view model one way, so statistics
    /// refresh when the view model raises change notifications.
    /// </summary>
    Label NewStatValueLabel(string propertyName)
    {
      var label = RhinoLayout.NewLabel("");
      label.TextAlignment = TextAlignment.Left;
      label.BindDataContext(Binding.Property<string>(nameof(Label.Text)), Binding.Property<string>(propertyName), DualBindingMode.OneWay);
      return label;
    }

    /// <summary>
    /// The trailing null cell takes up the spare width, keeping label and value left-packed.
    /// </summary>
    static TableRow NewStatisticsRow(string labelText, Label label)
    {
      return new TableRow(new TableCell(RhinoLayout.NewLabel(labelText)), new TableCell(label), null);
    }

    TableLayout Statistics()
    {
      return new RhinoIndentedTableLayout(SpacingType)
      {
        Rows = {
          NewStatisticsRow(Localization.LocalizeString("Point count:", 261), NewStatValueLabel(nameof(PointDeviationViewModel.PointCountString))),
          NewStatisticsRow(Localization.LocalizeString("Average distance:", 262), NewStatValueLabel(nameof(PointDeviationViewModel.MeanDistanceString))),
          NewStatisticsRow(Localization.LocalizeString("Median distance:", 263), NewStatValueLabel(nameof(PointDeviationViewModel.MedianDistanceString))),
          NewStatisticsRow(Localization.LocalizeString("Standard deviation:", 264), NewStatValueLabel(nameof(PointDeviationViewModel.StandardDeviationString))),
          NewStatisticsRow(Localization.LocalizeString("Maximum distance:", 1950), NewStatValueLabel(nameof(PointDeviationViewModel.MaxDistanceString))),
          NewStatisticsRow(Localization.LocalizeString("Minimum distance:", 1951), NewStatValueLabel(nameof(PointDeviationViewModel.MinDistanceString))),
          new TableRow (null, new TableCell(CopyButton()), null )
        }
      };
    }

    /// <summary>
    /// Bound two way. Its CheckedChanged also calls UpdateViewModel, so toggling it revalidates the
    /// edits and applies at once when auto-update is checked.
    /// </summary>
    CheckBox DisplayHair()
    {
      var button = new CheckBox { Text = Localization.LocalizeString("Display hair", 255) };
      button.CheckedBinding.BindDataContext((PointDeviationViewModel m) => m.ShowHair, DualBindingMode.TwoWay);
      button.CheckedChanged += (sender, args) => { UpdateViewModel(); };
      return button;
    }

    /// <summary>
    /// Bound two way only; the change is picked up on the next update rather than triggering one.
    /// </summary>
    CheckBox MakePermanentHairs()
    {
      var button = new CheckBox { Text = Localization.LocalizeString("Make hair permanent", 256) };
      button.CheckedBinding.BindDataContext((PointDeviationViewModel m) => m.CreateLines, DualBindingMode.TwoWay);
      return button;
    }

    /// <summary>
    /// The binding is one way, so a user click changes the box but is not written back to the view
    /// model's AutoUpdate; the click only affects OnAutoUpdate and UpdateViewModel.
    /// </summary>
    CheckBox AutoUpdate()
    {
      m_auto_update = new CheckBox { Text = Localization.LocalizeString("Automatically apply changes", 1553) };
      m_auto_update.CheckedBinding.BindDataContext((PointDeviationViewModel m) => m.AutoUpdate, DualBindingMode.OneWay);
      m_auto_update.CheckedChanged += (sender, e) => { OnAutoUpdate(); };
      return m_auto_update;
    }

    Button ApplyButton()
    {
      m_apply_button = new Button { Text = Localization.LocalizeString("Apply", 1554) };
      m_apply_button.Click += (sender, e) => { OnApply(); };
      return m_apply_button;
    }

    Button CopyButton()
    {
      m_copy_button = new Button { Text = Localization.LocalizeString("Copy", 1952) };
      m_copy_button.Click += (sender, e) => { OnCopy(); };
      return m_copy_button;
    }

    /// <summary>
    /// start == true shows Start, disables the controls and calls Reset; false shows End and
    /// enables them. Repainting happens only when requested and the panel is visible.
    /// </summary>
    public void SetMode(bool start, bool shouldInvalidate)
    {
      SetButtonText(start);
      var view_model = DataContext as PointDeviationViewModel;
      if (view_model != null)
        view_model.Enabled = !start;
      if (start)
        view_model?.Reset();

      if (shouldInvalidate && Visible) Invalidate();
    }

    /// <summary>
    /// The null guard matters because AutoUpdate() runs before ApplyButton() in the constructor. An
    /// indeterminate (null) check state leaves Apply unchanged; otherwise Apply is enabled exactly
    /// when auto-update is off.
    /// </summary>
    private void OnAutoUpdate()
    {
      if (m_apply_button is null || m_auto_update is null)
        return;
      if (m_auto_update.Checked.HasValue)
      {
        m_apply_button.Enabled = !m_auto_update.Checked.Value;
      }
    }

    /// <summary>
    /// Copies only hair scale and angle, because ValidateEditValues has already pushed accepted
    /// distances. Then UpdateValues runs.
    /// </summary>
    private void PrivateUpdateViewModel()
    {
      var view_model = DataContext as PointDeviationViewModel;
      if (view_model != null)
      {
        view_model.HairScale = HairScaleEdit.Value;
        view_model.ProximityAngle = ProximityAngleEdit.Value;
      }
      view_model?.UpdateValues();
    }

    /// <summary>
    /// Enforces Ignore &gt; Bad &gt; Good, handling only the first differing edit, in the order
    /// Ignore, Bad, Good. A rejected value is reverted to the view model's value and
    /// RaiseInvalidProperty is called. Example: with Ignore 10, Bad 5 and Good 1, typing Bad = 12
    /// is reverted to 5, while Bad = 3 is accepted.
    /// </summary>
    private void ValidateEditValues()
    {
      var view_model = DataContext as PointDeviationViewModel;
      if (IgnoreDistanceEdit.Value != view_model.IgnoreDistance)
      {
        // Equality counts as invalid: Ignore must be strictly greater than Bad.
        if (view_model.BadDistance >= IgnoreDistanceEdit.Value)
        {
          IgnoreDistanceEdit.Value = view_model.IgnoreDistance;
          view_model.RaiseInvalidProperty();
        }
        else
        {
          view_model.IgnoreDistance = IgnoreDistanceEdit.Value;
        }
        return;
      }

      if (BadDistanceEdit.Value != view_model.BadDistance)
      {
        // Bad must lie strictly between Good and Ignore; touching either bound is rejected.
        if (view_model.IgnoreDistance <= BadDistanceEdit.Value || view_model.GoodDistance >= BadDistanceEdit.Value)
        {
          BadDistanceEdit.Value = view_model.BadDistance;
          view_model.RaiseInvalidProperty();
        }
        else
        {
          view_model.BadDistance = BadDistanceEdit.Value;
        }
        return;
      }

      if (GoodDistanceEdit.Value != view_model.GoodDistance)
      {
        // Good must be strictly less than Bad.
        if (view_model.BadDistance <= GoodDistanceEdit.Value)
        {
          GoodDistanceEdit.Value = view_model.GoodDistance;
          view_model.RaiseInvalidProperty();
        }
        else
        {
          view_model.GoodDistance = GoodDistanceEdit.Value;
        }
      }
    }

    /// <summary>
    /// Validation always runs, so accepted distances reach the view model even with auto-update
    /// off; hair scale and angle wait for Apply unless the box is checked.
    /// </summary>
    private void UpdateViewModel()
    {
      ValidateEditValues();

      if (m_auto_update is null || !m_auto_update.Checked.HasValue)
        return;

      if (m_auto_update.Checked.Value)
        PrivateUpdateViewModel();
    }

    /// <summary>
    /// Builds the text with FormatResults, puts it on the clipboard by assigning it to a new
    /// Clipboard's Text, then reports this on the command line.
    /// </summary>
    private void OnCopy()
    {
      var doc = DataContext as PointDeviationViewModel;
      if (doc is null)
        return;

      var result = doc.FormatResults();
      var clipboard = new Clipboard { Text = result };
      RhinoApp.WriteLine(Localization.LocalizeString("PointDeviation statistics copied to clipboard.", 1953));
    }

    private void OnApply()
    {
      PrivateUpdateViewModel();
    }

    /// <summary>
    /// In start mode, SetMode switches the panel to End before the command runs; any result other
    /// than Success switches it back. In end mode, Finish runs, "!" cancels the running command,
    /// and the panel returns to start mode.
    /// </summary>
    public void OnPushButton()
    {
      m_button_pushed = true;

      PointDeviationViewModel vm = DataContext as PointDeviationViewModel;
      if (vm is null)
      {
        return;
      }

      if (m_start_button)
      {
        SetMode(false, true);

        // Start selecting points.
        var result = RhinoApp.ExecuteCommand(vm.Document, "_PointDeviation");
        if (result != Rhino.Commands.Result.Success)
        {
          SetMode(true, true);
        }
      }
      else
      {
        // Finish selecting points.
        vm.Finish(!m_button_pushed, nameof(OnPushButton));
        RhinoApp.RunScript("!", false);
        SetMode(true, true);
      }
    }

    #region IHelp
    /// <summary>
    /// Relative help path that the IHelp implementation supplies for this panel.
    /// </summary>
    public string HelpUrl => "commands/pointdeviation.htm";
    #endregion

  }
}
