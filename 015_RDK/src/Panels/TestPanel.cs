/*
 * Builds a test panel that stacks many Eto and Rhino UI controls (sliders, steppers, tree grid,
 * thumbnail view, dynamic labels, buttons) in one scrolling table. The constructor first creates
 * and configures every control, then places them in the layout, then looks up the Rhino document
 * from the serial number it was given. Once loading finishes, the two-valued slider and its two
 * steppers are kept in sync both ways. Those sync handlers are detached again on unload, and
 * m_control_hook prevents attaching them twice. The buttons change the panel at run time: they
 * swap column scaling, rebuild a table when rows are added or removed, switch the thumbnail view
 * mode and scroll it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Eto.Forms;
using Eto.Drawing;
using Rhino;
using Rhino.UI;
using Rhino.UI.Controls;
using System.Collections;
using System.ComponentModel;
using Rhino.Input.Custom;
using RDK.Controls;
using RDK.Controls.Thumbnaillist;
using Slider = Rhino.UI.Controls.Slider;
using Thumb = Rhino.UI.Controls.Thumb;
using Definitions = RDK.Controls.Definitions;

namespace RDK.Panels
{
  /// <summary>
  /// PanelId reads this attribute back through typeof(TestPanel).GUID, so the panel's identity is
  /// this value.
  /// </summary>
  [Guid("FBAD1699-E886-48A8-98A7-DC41E8582C27")]
  public class TestPanel : Panel, IRhinoDocObserver, IPanel
  {
    TreeGridView m_grid;
    ThumbView m_thumb_grid;
    /// <summary>
    /// Holds the Thumb items given to m_thumb_grid: one first item, 22 numbered ones and one last
    /// item, 24 in all.
    /// </summary>
    ArrayList m_thumbs_list;
    /// <summary>
    /// Replaced by a new TableLayout on every Add or Remove click; m_test_table_holder keeps its
    /// place in the outer layout.
    /// </summary>
    TableLayout m_test_table;
    Panel m_test_table_holder;
    NumericUpDownWithUnitParsing m_stepper;
    NumericStepper m_value1_ud, m_value2_ud;
    Slider m_slider = null;
    Slider m_slider2 = null;
    Slider m_slider3 = null;
    Slider m_intensity_slider = null;
    Slider m_slider4, m_slider5, m_slider6 = null;
    Slider m_styled_slider1, m_styled_slider2 = null;
    DynamicLabel m_dyn_label1, m_dyn_label2;
    Button m_content_browser_btn;
    EtoCollapsibleSectionHolder m_holder;
    EtoCollapsibleSection m_section1;
    RhinoDoc m_doc;
    RedDrawable m_red_drawable;
    /// <summary>
    /// True while the slider and stepper sync handlers are attached, so RegisterControlEvents and
    /// UnRegisterControlEvents can each be called repeatedly without adding or removing handlers
    /// twice.
    /// </summary>
    bool m_control_hook = false;
    Button m_scroll_to_button;
    Button m_mode_switch_button;
    NumericStepper m_scroll_to_stepper;
    /// <summary>
    /// Pointer position of the last mouse press on the thumbnail view; a drag starts only after the
    /// pointer moves far enough from it.
    /// </summary>
    PointF m_startLocation;

    Button m_change_scale_btn;
    /// <summary>
    /// Kept as fields so ChangeScaleClicked can later flip which of the two cells takes the extra
    /// width.
    /// </summary>
    TableCell cell1;
    TableCell cell2;
    ButtonSegmentedItem m_self_illumination_btn;
    SegmentedButton m_buttons;
    ImageView m_image_view;
    Button m_button;
    /// <summary>
    /// True while cell1 holds the width scaling, which matches cell1 being created with scaleWidth
    /// set to true.
    /// </summary>
    bool bScaleFirst = true;
    /// <summary>
    /// Static, so the alternation in ChangeValueClick is shared by every panel instance.
    /// </summary>
    static int s_change_value_clicks;

    /// <summary>
    /// Components must exist before InitializeLayout runs, because the layout places the fields
    /// created there; a serial of 0 leaves m_doc null, and the content browser button then does
    /// nothing.
    /// </summary>
    public TestPanel(uint serial)
    {
      InitializeComponents();
      InitializeLayout();

      if (serial > 0)
        m_doc = RhinoDoc.FromRuntimeSerialNumber(serial);

      // Slider and stepper sync is only hooked in OnLoadComplete, so the initial values set while
      // building the controls do not bounce between them.
      LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;

    }

    void InitializeComponents()
    {
      m_self_illumination_btn = new ButtonSegmentedItem
      {
        ToolTip = Localization.LocalizeString("Self illumination", 347),
        Image = Rhino.Resources.Assets.Rhino.Eto.Bitmaps.TryGet(Rhino.Resources.ResourceIds.Svg_MaterialPanelSelfIlluminationSvg, new Size(16, 16)),
      };

      // Multiple selection mode lets the single self-illumination item toggle on and off by
      // itself.
      m_buttons = new SegmentedButton
      {
        Style = "nofocusnoborder",
        SelectionMode = SegmentedSelectionMode.Multiple
      };
      m_buttons.Items.Add(m_self_illumination_btn);

      m_image_view = new ImageView();
      m_image_view.Image = Rhino.Resources.Assets.Rhino.Eto.Bitmaps.TryGet(Rhino.Resources.ResourceIds.Svg_MaterialPanelSelfIlluminationSvg, new Size(24,24));
      m_change_scale_btn = new Button {Text = "Change scale"};
      m_change_scale_btn.Click += ChangeScaleClicked;

      m_thumb_grid = new ThumbView();
      m_thumb_grid.Size = new Size(200, 200);
      m_thumb_grid.AllowNameEdit = true;

      m_scroll_to_button = new Button { Text = "Scroll to row..." };
      m_scroll_to_button.Click += ScrollTo;

      m_mode_switch_button = new Button { Text = "Grid <-> List" };
      m_mode_switch_button.Click += SwitchMode;

      m_scroll_to_stepper = new NumericStepper();
      m_scroll_to_stepper.Increment = 1;
      m_scroll_to_stepper.DecimalPlaces = 0;
      m_scroll_to_stepper.Value = 0;

      // Accepts values from 0 to 100 in steps of 0.1 and updates on every edit; its ValueChanged
      // handler, OnStepperChanged, has no body.
      m_stepper = new NumericUpDownWithUnitParsing(true)
      {
        ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.Immediate,
        Increment = 0.1,
        MaxValue = 100,
        MinValue = 0,
        DecimalPlaces = 1
      };
      m_stepper.ValueChanged += OnStepperChanged;

      m_red_drawable = new RedDrawable();
      m_value1_ud = new NumericStepper();
      m_value2_ud = new NumericStepper();
      m_value1_ud.DecimalPlaces = 2;
      m_value1_ud.Increment = 0.01;
      m_value2_ud.DecimalPlaces = 2;
      m_value2_ud.Increment = 0.01;

      // Two-valued slider over -100 to 200 whose two markers may not pass each other; m_value1_ud
      // and m_value2_ud mirror Value1 and Value2.
      m_slider = new Slider(this, false, "-100.0", "200.0")
      {
        MultipleValues = true,
        AllowValuesToCrossRange = true,
        AllowValuesToCross = false,
      };
      m_slider.SetMinMax(-100.0, 200.0);
      
      m_slider.Value1 = -1;
      m_slider.Value2 = 1;
      // Set by hand because the sync handlers are not attached yet, so setting the slider above
      // does not reach the steppers.
      m_value1_ud.Value = -1;
      m_value2_ud.Value = 1;

      m_grid = new TreeGridView();
      m_grid.AllowDrop = true;
      m_grid.Height = 150;

      m_slider2 = new Slider(this, false, "0.0", "2.0");
      m_slider2.SetMinMax(0.0, 2.0);
      m_slider2.Decimals = 1;

      m_slider3 = new Slider(this, false, "0.0", "200.0");
      m_slider3.SetMinMax(0.0, 200.0);
      m_slider3.Decimals = 1;

      m_intensity_slider = new Slider(null, false);
      m_intensity_slider.SetMinMax(0.0, 5.0);
      m_intensity_slider.Decimals = 2;

      m_intensity_slider.MultipleValues = false;
      m_intensity_slider.AllowValuesToCross = false;
      m_intensity_slider.AllowValuesToCrossRange = true;
      m_intensity_slider.AllowValuesToCrossMinRange = false;
      m_intensity_slider.DrawNumberUnderPoint = true;
      m_intensity_slider.Value1 = 10;

      // Its PropertyChanged drives the thumbnail size in ThumbSizeChanged, so moving this slider
      // to 80 gives 80 by 80 thumbs.
      m_slider4 = new Slider(null, true);
      m_slider4.SetMinMax(0.0, 200.0);
      m_slider4.Decimals = 0;
      m_slider4.DrawNumberUnderPoint = true;
      m_slider4.DrawTextLabels = true;
      m_slider4.DrawEndLines = true;
      m_slider4.PropertyChanged += ThumbSizeChanged;

      m_slider5 = new Slider(this, false, "0.0", "200.0");
      m_slider5.Decimals = 1;
      m_slider5.DrawTextLabels = true;
      m_slider5.SetMinMax(0.0, 200.0);
      m_slider5.DynamicDecimals = true;

      // Built with a name string and with ShowSettings off, unlike m_slider5, which is otherwise
      // set up the same way.
      m_slider6 = new Slider("TestPanelNoSettings", this, false, "0.0", "200.0");
      m_slider6.Decimals = 1;
      m_slider6.DrawTextLabels = true;
      m_slider6.SetMinMax(0.0, 200.0);
      m_slider6.ShowSettings = false;

      m_styled_slider1 = new Slider(this, false);
      m_styled_slider1.Decimals = 0;
      m_styled_slider1.SetMinMax(0.0, 100.0);
      m_styled_slider1.DrawTextLabels = true;
      m_styled_slider1.Value1 = 40;

      m_styled_slider1.BarHeight = 26;
      m_styled_slider1.CornerRadius = 100;
      m_styled_slider1.BorderWidth = 2;
      m_styled_slider1.BarColor = Color.FromArgb(255, 170, 60, 255);
      m_styled_slider1.BorderColor = Color.FromArgb(230, 120, 0, 255);
      m_styled_slider1.BorderHoverColor = Color.FromArgb(200, 40, 0, 255);
      m_styled_slider1.MarkerColor = Colors.White;
      m_styled_slider1.MarkerBorderColor = Color.FromArgb(230, 120, 0, 255);
      m_styled_slider1.TextColor = Color.FromArgb(150, 70, 0, 255);
      m_styled_slider1.ValueFont = SystemFonts.Bold(12);
      m_styled_slider1.LabelFont = SystemFonts.Default(8);


      // One color is used for the border, the marker and the marker border, and DrawBarColor is
      // off, so only the outline and the marker show.
      Color sliderborder = Color.FromArgb(40, 110, 200, 255);
      m_styled_slider2 = new Slider(this, false);
      m_styled_slider2.SetMinMax(-1.0, 1.0);
      m_styled_slider2.Decimals = 3;
      m_styled_slider2.Value1 = 0.25;

      m_styled_slider2.BarHeight = 14;
      m_styled_slider2.CornerRadius = 0;
      m_styled_slider2.BorderWidth = 1;
      m_styled_slider2.BorderColor = sliderborder;
      m_styled_slider2.DrawBarColor = false;
      m_styled_slider2.MarkerMinWidth = 60;
      m_styled_slider2.MarkerColor = sliderborder;
      m_styled_slider2.MarkerBorderColor = sliderborder;
      m_styled_slider2.TextColor = Colors.White;
      m_styled_slider2.ValueFont = new Font(FontFamilies.Monospace, 9.0f);

      m_button = new Button { Text = "Change value" };
      m_button.Click += ChangeValueClick;

      m_dyn_label1 = new DynamicLabel { NormalText = "This is a test label", SmallText = "Small text", TinyText = "T. Te." };
      m_dyn_label2 = new DynamicLabel { NormalText = "This is another test label", SmallText = "Small text2", TinyText = "T. Te2" };

      m_content_browser_btn = new Button { Text = "Content New / Existing Browser..." };
      // Opens the new-or-existing content browser for materials, seeded with the double-sided
      // material type and with no type or content exclusions, then shows one message box per
      // chosen content id; nothing happens without a document.
      m_content_browser_btn.Click += (sender, e) =>
        {
          if (m_doc != null)
          {
            var kind = Rhino.Render.RenderContentKind.Material;
            var old_id = string.Empty;
            var exclude_type_ids = new List<string>();
            var exclude_self_and_descendants_of = new List<Guid>();
            Guid[] new_content_ids;

            Rhino.Render.Utilities.ShowContentNewExistingBrowser(
              m_doc,
              Rhino.Render.ContentUuids.DoubleSidedMaterialType,
              Guid.Empty,
              kind,
              Rhino.Render.Utilities.ContentNewExistingFlags.None,
              old_id,
              exclude_type_ids,
              exclude_self_and_descendants_of,
              out new_content_ids);

            for(var i = 0; i < new_content_ids.Length; i++)
              MessageBox.Show("Content id: " + new_content_ids[i].ToString());
          }
        };

      // Both drag sources call this factory, so each drag carries a new DataObject holding one
      // string entry.
      Func<DataObject> createDataObject = () =>
      {
        var dataObject = new DataObject();
        dataObject.SetString("test", "test");

        return dataObject;
      };

      // Unlike the thumbnail view, the tree grid starts a drag on any move with the primary button
      // held, with no distance threshold.
      m_grid.MouseMove += (sender, e) =>
        {
          if (e.Buttons == MouseButtons.Primary)
          {
            var data = createDataObject();
            if(data == null)
              return;

            m_grid.DoDragDrop(data, DragEffects.Copy | DragEffects.Move | DragEffects.Link);
          }
        };
      // Enter, over and leave all offer copy, move and link; the drop handler takes no action, so
      // nothing changes on drop.
      m_grid.DragEnter += (sender, e) => { e.Effects = DragEffects.Copy | DragEffects.Move | DragEffects.Link; };
      m_grid.DragOver += (sender, e) => { e.Effects = DragEffects.Copy | DragEffects.Move | DragEffects.Link; };
      m_grid.DragLeave += (sender, e) => { e.Effects = DragEffects.Copy | DragEffects.Move | DragEffects.Link; };
      m_grid.DragDrop += (sender, e) => { };

      // Text cell bound to CustomTreeGridItem.Name and editable, so edits write straight back to
      // the item's Name.
      var column = new GridColumn
      {
        DataCell = new TextBoxCell { Binding = Binding.Property<CustomTreeGridItem, string>(r => r.Name) },
        HeaderText = Rhino.UI.Localization.LocalizeString("Name", 70),
        Width = 80,
        Editable = true,
        Sortable = true,
        AutoSize = true
      };
      m_grid.Columns.Add(column);
      var items = new TreeGridItemCollection();
      items.Add(new CustomTreeGridItem() { Name = "test" });
      items.Add(new CustomTreeGridItem() { Name = "test2" });
      items.Add(new CustomTreeGridItem() { Name = "test3" });
      items.Add(new CustomTreeGridItem() { Name = "test4" });
      m_grid.DataStore = items;

      var contextMenu = new ContextMenu();
      contextMenu.Items.Add(
        new Command
        {
          MenuText = "test", Image = RDK_EtoUI.RDK_EtoUIPlugIn.IconToEtoBitmap("light_bulb_off.ico", 8)
        }, 0);
      // Assigned to the panel itself, so the menu appears anywhere on it; its single "test"
      // command has no action attached.
      ContextMenu = contextMenu;


      Eto.Drawing.Bitmap bitmap = Rhino.Resources.Assets.Rhino.Eto.Bitmaps.TryGet(Rhino.Resources.ResourceIds.TabNamedPositionsIco, new Size(50,50));
      m_thumbs_list = new ArrayList();
      Size si = new Size(50, 50);
      var first = new Thumb { Image = bitmap, Title = "first long name item in the list" };
      m_thumbs_list.Add(first);
      for (int i = 0; i < 22; ++i)
      {
        var thumb = new Thumb { Image = bitmap, Title = "thumb" + i.ToString() };
        m_thumbs_list.Add(thumb);
      }
      var last = new Thumb
      {
        Image = bitmap, Title = "thumbthumbthumbthumbthumbgdgfdg sdgsdg sdgs dg"
      };
      m_thumbs_list.Add(last);
      m_thumb_grid.Items = m_thumbs_list;

      m_thumb_grid.AllowDrop = true;
      // Records where the press happened so the MouseMove handler can measure how far the pointer
      // travelled.
      m_thumb_grid.MouseDown += (sender, e) => { m_startLocation = e.Location; };
      m_thumb_grid.MouseMove += (sender, e) =>
        {
          // A drag begins only when the primary button is held, the pointer is at least DragOffset
          // from the press point, and a thumb lies under the pointer.
          bool over_distance = m_startLocation.Distance(e.Location) >= Definitions.Drag.DragOffset;
          if (e.Buttons == MouseButtons.Primary && over_distance)
          {
            var thumb = m_thumb_grid.GetThumbOnLocation(e.Location);
            if(thumb == null)
              return;

            var data = createDataObject();
            if(data == null)
              return;

            m_thumb_grid.DoDragDrop(data, DragEffects.Copy | DragEffects.Move | DragEffects.Link);
          }
        };
      // Each drag event first proposes Move and then lets the thumbnail view adjust the effect or
      // handle the drop itself.
      m_thumb_grid.DragEnter += (sender, e) => { e.Effects = DragEffects.Move; m_thumb_grid.HandleDragEnterEffects(e); };
      m_thumb_grid.DragOver += (sender, e) => { e.Effects = DragEffects.Move; m_thumb_grid.HandleDragOverEffects(e); };
      m_thumb_grid.DragLeave += (sender, e) => { e.Effects = DragEffects.Move; m_thumb_grid.HandleDragLeaveEffects(e); };
      m_thumb_grid.DragDrop += (sender, e) => { m_thumb_grid.HandleDragDropEffects(e); };

      m_test_table = new TableLayout();
      m_test_table.BackgroundColor = Colors.Cyan;

      // The holder with its one section is only placed on screen by
      // InitializeCollapsibleHolderLayout.
      m_holder = new EtoCollapsibleSectionHolder();
      m_section1 = new Section1();
      m_holder.Add(m_section1);

    }


    /// <summary>
    /// Replaces the whole panel content, so the scrolling test layout built by InitializeLayout is
    /// no longer shown.
    /// </summary>
    void InitializeCollapsibleHolderLayout()
    {
      Content = m_holder;
    }

    /// <summary>
    /// Builds one vertical table inside a borderless Scrollable; rows appear top to bottom in the
    /// order they are added.
    /// </summary>
    void InitializeLayout()
    {
      Label label1 = new Label { Text = "cell1" };
      label1.BackgroundColor = Colors.Red;
      Label label2 = new Label { Text = "cell2" };
      label2.BackgroundColor = Colors.Blue;
      cell1 = new TableCell(label1, true);
      cell2 = new TableCell(label2);
      // The trailing null row takes up spare height so the colored cells keep their natural
      // height.
      var color_layout = new TableLayout { Rows =
        {
          new TableRow(cell1, cell2),
          null
        }
      };
      var draw_layout = new TableLayout
      {
        Spacing = new Size(5,5),
        Rows =
        {
          new TableRow(m_red_drawable),
          null
        }
      };
      // The null cell takes the spare width, so both steppers stay at their natural size on the
      // left.
      var spinner_layout = new TableLayout
      {
        Spacing = new Size(5,5),
        Rows =
        {
          new TableRow(m_value1_ud, m_value2_ud, null),
          null
        }
      };
      var button1 = new Button { Text = "Add" };
      button1.Click += OnAddClick;
      var button2 = new Button { Text = "Remove" };
      button2.Click += OnRemoveClick;

      var icon_light_bulb = RDK_EtoUI.RDK_EtoUIPlugIn.IconToEtoBitmap("light_bulb_off.ico", 32);

      // Both labels scale width, so the two dynamic labels share the row width evenly.
      var label_table_layout = new TableRow();
      label_table_layout.Cells.Add(new TableCell(m_dyn_label1, true));
      label_table_layout.Cells.Add(new TableCell(m_dyn_label2, true));

      var label_table = new TableLayout
      {
        Rows = { label_table_layout, null }
      };

      var SSIBox = new TableLayout {Spacing = new Size(5, 5), Rows = { new TableRow(m_buttons, m_image_view, null ) }};

      var icon_layout = new TableLayout
      {
        Rows = { new TableRow ( SSIBox ) },
      };

      icon_layout.Rows.Add(new TableRow(m_change_scale_btn));
      icon_layout.Rows.Add(new TableRow(color_layout));
      icon_layout.Rows.Add(new TableRow(m_stepper));
      icon_layout.Rows.Add(new TableRow(draw_layout));
      icon_layout.Rows.Add(new TableRow(spinner_layout));
      icon_layout.Rows.Add(new TableRow(m_slider));
      icon_layout.Rows.Add(new TableRow(m_slider2));
      icon_layout.Rows.Add(new TableRow(m_slider3));
      icon_layout.Rows.Add(new TableRow(m_slider4));
      icon_layout.Rows.Add(new TableRow(m_slider5));
      icon_layout.Rows.Add(new TableRow(m_slider6));
      icon_layout.Rows.Add(new TableRow(m_styled_slider1));
      icon_layout.Rows.Add(new TableRow(m_styled_slider2));
      icon_layout.Rows.Add(new TableRow(m_button));
      icon_layout.Rows.Add(new TableRow(m_intensity_slider));
      icon_layout.Rows.Add(new TableRow(label_table));
      icon_layout.Rows.Add(new TableRow(m_grid));
      icon_layout.Rows.Add(new TableRow(icon_light_bulb));
      icon_layout.Rows.Add(new TableRow(m_thumb_grid));
      icon_layout.Rows.Add(new TableRow(m_scroll_to_button));
      icon_layout.Rows.Add(new TableRow(m_mode_switch_button));
      icon_layout.Rows.Add(new TableRow(m_scroll_to_stepper));
      icon_layout.Rows.Add(new TableRow(button1));
      icon_layout.Rows.Add(new TableRow(button2));
      // The holder is what stays in the layout, so OnAddClick and OnRemoveClick can swap its
      // content for a rebuilt table.
      m_test_table_holder = new Panel { Content = m_test_table };
      icon_layout.Rows.Add(new TableRow(m_test_table_holder));
      icon_layout.Rows.Add(new TableRow(m_content_browser_btn));

      var scroll = new Scrollable { Border = BorderType.None, Content = icon_layout, Padding = 2 };
      Content = scroll;
    }

    /// <summary>
    /// Each click swaps m_slider5 between 1.001 and 1. The static counter s_change_value_clicks decides which value
    /// comes next: even counts give 1.001 and odd counts give 1. Because s_change_value_clicks is static, the turn is
    /// shared by every TestPanel instance.
    /// </summary>
    void ChangeValueClick(object sender, EventArgs e)
    {
      if (s_change_value_clicks % 2 == 0)
      {
        m_slider5.Value1 = 1.001;
      }
      else
      {
        m_slider5.Value1 = 1;
      }
      s_change_value_clicks++;
    }

    void OnStepperChanged(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Alternates which cell takes the spare width: the first click gives it to cell2, the second
    /// gives it back to cell1.
    /// </summary>
    void ChangeScaleClicked(object sender, EventArgs e)
    {
      if (bScaleFirst == true)
      {
        cell2.ScaleWidth = true;
        cell1.ScaleWidth = false;
        bScaleFirst = false;
      }
      else
      {
        cell2.ScaleWidth = false;
        cell1.ScaleWidth = true;
        bScaleFirst = true;
      }
    }

    /// <summary>
    /// Toggles between list and grid; any other view mode is left as it is.
    /// </summary>
    void SwitchMode(object sender, EventArgs e)
    {
      if (m_thumb_grid.Mode == ThumbView.ViewMode.List)
      {
        m_thumb_grid.Mode = ThumbView.ViewMode.Grid;
      }
      else if (m_thumb_grid.Mode == ThumbView.ViewMode.Grid)
      {
        m_thumb_grid.Mode = ThumbView.ViewMode.List;
      }
    }

    void ScrollTo(object sender, EventArgs e)
    {
      // The stepper has no decimal places, so the cast just turns a whole value such as 7.0 into
      // row 7.
      m_thumb_grid.ScrollToRow = (int)m_scroll_to_stepper.Value;
    }

    /// <summary>
    /// Appends a label row whose text is its index; the first click gives "Index: 0". The old rows
    /// are then moved into a fresh TableLayout assigned to m_test_table. The new table is then
    /// shown in place of the old one through m_test_table_holder.
    /// </summary>
    void OnAddClick(object sender, EventArgs e)
    {
      int nRowNumber = m_test_table.Rows.Count;
      Label label = new Label { Text = "Index: " + nRowNumber.ToString() };
      // Inserting at an index equal to Count appends the row at the end.
      m_test_table.Rows.Insert(nRowNumber, label);
      // The rows of the old layout are re-added one by one to a new TableLayout, which then
      // replaces the old one in the holder.
      var old_rows = m_test_table.Rows;
      m_test_table = new TableLayout();

      foreach(var row in old_rows)
        m_test_table.Rows.Add(row);
      m_test_table_holder.Content = m_test_table;
    }

    /// <summary>
    /// Removes the last row and rebuilds the table the same way OnAddClick does; with rows "Index:
    /// 0" to "Index: 2", one click drops "Index: 2", and an empty table is left as it is.
    /// </summary>
    void OnRemoveClick(object sender, EventArgs e)
    {
      int nRowNumber = m_test_table.Rows.Count;
      if(nRowNumber == 0)
        return;
      m_test_table.Rows.RemoveAt(nRowNumber - 1);
      var old_rows = m_test_table.Rows;
      m_test_table = new TableLayout();

      foreach(var row in old_rows)
        m_test_table.Rows.Add(row);
      m_test_table_holder.Content = m_test_table;
    }

    /// <summary>
    /// Reacts only to Value1 changes and uses the truncated value for both sides, so 64.7 gives a
    /// 64 by 64 thumb size.
    /// </summary>
    void ThumbSizeChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName.CompareTo("Value1") == 0)
      {
        m_thumb_grid.ThumbSize = new Size((int)m_slider4.Value1.Value, (int)m_slider4.Value1.Value);
      }
    }

    /// <summary>
    /// Handlers are detached while a stepper is written, so its ValueChanged does not call back
    /// into the slider; dragging Value1 to 50 sets m_value1_ud to 50 once, with no feedback loop,
    /// and the handlers are attached again afterwards.
    /// </summary>
    void OnSliderValueChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName.CompareTo("Value1") == 0)
      {
        UnRegisterControlEvents();

        m_value1_ud.Value = (double)m_slider.Value1;

        RegisterControlEvents();
      }

      if (e.PropertyName.CompareTo("Value2") == 0)
      {
        UnRegisterControlEvents();

        m_value2_ud.Value = (double)m_slider.Value2;

        RegisterControlEvents();
      }
    }

    /// <summary>
    /// Setting the slider raises its PropertyChanged, and OnSliderValueChanged then writes the same
    /// value back into this stepper with the handlers detached.
    /// </summary>
    void OnStepperValue1Changed(object sender, EventArgs e)
    {
      m_slider.Value1 = m_value1_ud.Value;
    }
    void OnStepperValue2Changed(object sender, EventArgs e)
    {
      m_slider.Value2 = m_value2_ud.Value;
    }

    /// <summary>
    /// Only passes the event on to the base class.
    /// </summary>
    protected override void OnMouseDown(MouseEventArgs e)
    {
      base.OnMouseDown(e);
    }

    /// <summary>
    /// Attaches the slider and stepper sync once layout has finished, and gives the red drawable
    /// keyboard focus.
    /// </summary>
    void OnLoadComplete(object sender, EventArgs e)
    {

      RegisterControlEvents();
      m_red_drawable.Focus();
    }

    /// <summary>
    /// Detaches the sync handlers, so a later LoadComplete can attach them again without doubling
    /// them.
    /// </summary>
    void OnUnLoad(object sender, EventArgs e)
    {
      UnRegisterControlEvents();
    }

    /// <summary>
    /// The flag check keeps repeated calls from adding the same handlers more than once.
    /// </summary>
    void RegisterControlEvents()
    {
      if (m_control_hook == false)
      {
        m_value1_ud.ValueChanged += OnStepperValue1Changed;
        m_value2_ud.ValueChanged += OnStepperValue2Changed;
        m_slider.PropertyChanged += OnSliderValueChanged;
        m_control_hook = true;
      }
    }

    /// <summary>
    /// The flag check keeps repeated calls from removing handlers that are not attached.
    /// </summary>
    void UnRegisterControlEvents()
    {
      if (m_control_hook == true)
      {
        m_value1_ud.ValueChanged -= OnStepperValue1Changed;
        m_value2_ud.ValueChanged -= OnStepperValue2Changed;
        m_slider.PropertyChanged -= OnSliderValueChanged;
        m_control_hook = false;
      }
    }

    /// <summary>
    /// Read from the Guid attribute on the class, so every caller gets the same id.
    /// </summary>
    public static Guid PanelId
    {
      get { return typeof(TestPanel).GUID; }
    }

    /// <summary>
    /// The document observer callbacks have no body, so m_doc keeps whatever document the
    /// constructor found.
    /// </summary>
    public void RhinoDocClosed(RhinoDocObserverArgs e)
    {
    }

    public void ActiveRhinoDocChanged(RhinoDocObserverArgs e)
    {
    }

    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);

      // Executes when the form first loads. You cannot get the form size
      // within this function, as UI has not performed its layout yet.
    }

    protected override void OnShown(EventArgs e)
    {
      base.OnShown(e);

      // Executes each time the form is shown, regardless of if it has been closed.
      // Here is where you should get the form size, as the UI has performed its layout.

    }

    /// <summary>
    /// base.OnUnLoad raises the UnLoad event, which runs the OnUnLoad handler attached in the
    /// constructor.
    /// </summary>
    protected override void OnUnLoad(EventArgs e)
    {
      base.OnUnLoad(e);

      // Executes each time the form becomes invisible
    }

    /// <summary>
    /// The panel show, hide and close notifications take no action.
    /// </summary>
    void IPanel.PanelShown(uint documentSerialNumber, ShowPanelReason reason)
    {
    }

    void IPanel.PanelHidden(uint documentSerialNumber, ShowPanelReason reason)
    {
    }

    void IPanel.PanelClosing(uint documentSerialNumber, bool onCloseDocument)
    {
    }

  }
}
