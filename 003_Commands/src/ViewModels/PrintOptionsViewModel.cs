using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Runtime;
using Rhino.UI;
using Rhino.UI.Controls;

namespace Commands.ViewModels
{
  public class PrintOptionsViewModel : ViewModel
  {
    /// <summary>
    /// Serial number of document that displays are drawing to. This is required,
    /// because multiple Display Views might be sharing this runtime instance.
    /// </summary>
    uint DocumentSerialNumber { get; }

    Bitmap m_print_preview_image;

    /// <summary>
    /// Gets the print preview image. This is a capture of image displayed in the viewport
    /// </summary>
    /// <value>The print preview image.</value>
    public Bitmap PrintPreviewImage
    {
      get
      {
        // The capture uses whatever m_vcs is at this moment. It must already be built through Vcs,
        // or the call gets a null settings object.
        using (var preview_bitmap = ViewCapture.CaptureToBitmap(m_vcs))
        // Add text to the preview image
        using (var g = System.Drawing.Graphics.FromImage(preview_bitmap))
        {
          // Header text
          if (FilenameTextOptionsSelectedIndex > 0)
          {

            switch (FilenameTextOptionsSelectedIndex)
            {
              // Print the filename above the bitmap
              case 1:
                // The filename is drawn at 10,15 pixels from the top left. A document that has not
                // been saved may give a null path.
                g.DrawString(RhinoDoc.FromRuntimeSerialNumber(DocumentSerialNumber)?.Path,
                  Rhino.UI.Fonts.NormalFont, System.Drawing.Brushes.Black, 10, 15);
                break;
              // Print the filename below the bitmap
              case 2:
                g.DrawString(RhinoDoc.FromRuntimeSerialNumber(DocumentSerialNumber)?.Path,
                  Rhino.UI.Fonts.NormalFont, System.Drawing.Brushes.Black, 10, preview_bitmap.Height - 25);
                break;
            }
          }

          // A solid border means margins are drawn. A dashed border marks the crop area only.
          var pen = new System.Drawing.Pen(System.Drawing.Color.Black, (float)2)
          {
            DashStyle = m_vcs.DrawMargins ? System.Drawing.Drawing2D.DashStyle.Solid : System.Drawing.Drawing2D.DashStyle.Dash,
          };
          // Draw rectangle around crop border
          g.DrawRectangle(pen, m_vcs.CropRectangle);
          g.Flush();

          // The bitmap is converted to an Eto image before the using block disposes the
          // System.Drawing bitmap, so the returned image does not depend on it.
          m_print_preview_image = preview_bitmap.ToEto();

          return m_print_preview_image;
        }
      }
      private set { SetProperty(value, ref m_print_preview_image); }
    }

    static readonly string g_scale_text = Localization.LocalizeString("Scale", 1662);
    #region View and Output Scale

    #region Scale DropDown
    /// <summary>
    /// Gets or sets the plot scale selected index.
    /// </summary>
    public int PlotScaleSelectedIndex { get; set; }

    /// <summary>
    /// Gets a list of plot scales
    /// </summary>
    public List<KeyValuePair<double, string>> PlotScaleList { get; } = new List<KeyValuePair<double, string>>();

    /// <summary>
    /// Constructs the plot scale list.
    /// </summary>
    private void ConstructPlotScaleList()
    {
      // The list is cleared first, so calling this again does not add duplicate entries.
      PlotScaleList.Clear();
      // The first two entries share the value -1. The index, not the value, tells Custom apart
      // from Scaled to Fit.
      ADD_PLOT_SCALE(-1, Localization.LocalizeString("Custom", 1663));
      ADD_PLOT_SCALE(-1, Localization.LocalizeString("Scaled to Fit", 1664));
      // The value is model units per paper unit. "1:50" stores 50, and "2:1" stores 0.5.
      ADD_PLOT_SCALE(1.0f, Localization.LocalizeString("1:1", 1665));
      ADD_PLOT_SCALE(2.0f, Localization.LocalizeString("1:2", 1666));
      ADD_PLOT_SCALE(4.0f, Localization.LocalizeString("1:4", 1667));
      ADD_PLOT_SCALE(5.0f, Localization.LocalizeString("1:5", 1668));
      ADD_PLOT_SCALE(8.0f, Localization.LocalizeString("1:8", 1669));
      ADD_PLOT_SCALE(10.0f, Localization.LocalizeString("1:10", 1670));
      ADD_PLOT_SCALE(16.0f, Localization.LocalizeString("1:16", 1671));
      ADD_PLOT_SCALE(20.0f, Localization.LocalizeString("1:20", 1672));
      ADD_PLOT_SCALE(25.0f, Localization.LocalizeString("1:25", 1673));
      ADD_PLOT_SCALE(30.0f, Localization.LocalizeString("1:30", 1674));
      ADD_PLOT_SCALE(40.0f, Localization.LocalizeString("1:40", 1675));
      ADD_PLOT_SCALE(50.0f, Localization.LocalizeString("1:50", 1676));
      ADD_PLOT_SCALE(75.0f, Localization.LocalizeString("1:75", 1677));
      ADD_PLOT_SCALE(100.0f, Localization.LocalizeString("1:100", 1678));
      ADD_PLOT_SCALE(200.0f, Localization.LocalizeString("1:200", 1679));
      ADD_PLOT_SCALE(500.0f, Localization.LocalizeString("1:500", 1680));
      ADD_PLOT_SCALE(1.0 / 2, Localization.LocalizeString("2:1", 1681));
      ADD_PLOT_SCALE(1.0 / 2.5, Localization.LocalizeString("2.5:1", 1682));
      ADD_PLOT_SCALE(1.0 / 4, Localization.LocalizeString("4:1", 1683));
      ADD_PLOT_SCALE(1.0 / 5, Localization.LocalizeString("5:1", 1684));
      ADD_PLOT_SCALE(1.0 / 8, Localization.LocalizeString("8:1", 1685));
      ADD_PLOT_SCALE(1.0 / 10, Localization.LocalizeString("10:1", 1686));
      ADD_PLOT_SCALE(1.0 / 100, Localization.LocalizeString("100:1", 1687));
      // The architectural scales give inches of model per inch of paper. For example, 1/4" = 1'-0"
      // is 12 / 0.25 = 48, and 1/128" is 12 × 128 = 1536.
      ADD_PLOT_SCALE(12.0 / (1.0 / 128), Localization.LocalizeString("1/128\" = 1'-0\"", 1688));
      ADD_PLOT_SCALE(12.0 / (1.0 / 64), Localization.LocalizeString("1/64\" = 1'-0\"", 1689));
      ADD_PLOT_SCALE(12.0 / (1.0 / 32), Localization.LocalizeString("1/32\" = 1'-0\"", 1690));
      ADD_PLOT_SCALE(12.0 / (1.0 / 16), Localization.LocalizeString("1/16\" = 1'-0\"", 1691));
      ADD_PLOT_SCALE(12.0 / (3.0 / 32), Localization.LocalizeString("3/32\" = 1'-0\"", 1692));
      ADD_PLOT_SCALE(12.0 / (1.0 / 8), Localization.LocalizeString("1/8\" = 1'-0\"", 1693));
      ADD_PLOT_SCALE(12.0 / (3.0 / 16), Localization.LocalizeString("3/16\" = 1'-0\"", 1694));
      ADD_PLOT_SCALE(12.0 / (1.0 / 4), Localization.LocalizeString("1/4\" = 1'-0\"", 1695));
      ADD_PLOT_SCALE(12.0 / (3.0 / 8), Localization.LocalizeString("3/8\" = 1'-0\"", 1696));
      ADD_PLOT_SCALE(12.0 / (1.0 / 2), Localization.LocalizeString("1/2\" = 1'-0\"", 1697));
      ADD_PLOT_SCALE(12.0 / (3.0 / 4), Localization.LocalizeString("3/4\" = 1'-0\"", 1698));
      ADD_PLOT_SCALE(12.0 / 1, Localization.LocalizeString("1\" = 1'-0\"", 1699));
      ADD_PLOT_SCALE(12.0 / 3, Localization.LocalizeString("3\" = 1'-0\"", 1700));
      ADD_PLOT_SCALE(12.0 / 6, Localization.LocalizeString("6\" = 1'-0\"", 1701));
      ADD_PLOT_SCALE(12.0 / 12, Localization.LocalizeString("1'-0\" = 1'-0\"", 1702));
    }

    private void ADD_PLOT_SCALE(double scaleValue, string scaleName)
    {
      PlotScaleList.Add(new KeyValuePair<double, string>(scaleValue, scaleName));
    }
    #endregion

    public bool ViewAndOutputScaleExpanderExpandedState { get; private set; }
    /// <summary>
    /// Gets or sets a value indicating whether [layout and viewports list view disabled]. Set to true if layouts exist.
    /// </summary>
    public bool DisableLayouts { get; private set; }

    /// <summary>
    /// Gets the view and layout object list.
    /// </summary>
    /// <value>The view and layout names.</value>
    public List<ImageListItem> ViewAndLayoutNames
    {
      get
      {
        // The icons are loaded from resources in this assembly on every read, as the names below
        // show.
        var assembly = GetType().Assembly;
        // Load icons
        var viewport_grid_icon = Icon.FromResource("Commands.Resources.viewport_grid.png", assembly);
        var layout_icon = Icon.FromResource("Commands.Resources.view_layout.png", assembly);

        var doc = RhinoDoc.FromRuntimeSerialNumber(DocumentSerialNumber);

        // On each read the list is rebuilt from the document's current views, so indexes stay in
        // step with the document's view order.
        m_list_view_items = new List<ImageListItem>();

        if (doc == null)
        {
          return m_list_view_items;
        }

        // Standard views come first and page views after them. Saved indexes such as
        // SelectedViewIndex depend on that order.
        m_list_view_items = new List<ImageListItem>(
            from v in doc.Views.GetStandardRhinoViews()
              select new ImageListItem
              {
                Image = viewport_grid_icon,
                Text = v.MainViewport.Name,
                Key = v.ActiveViewportID.ToString(),
              });

        // Layout labels are numbered from 1 in the order the document returns the page views, for
        // example "1-Page A".
        int count = 1;
        // add in pageviews
        foreach (var page_view in doc.Views.GetPageViews())
        {
          var page_item = new ImageListItem
          {
            Image = layout_icon,
            Text = $"{count}-{page_view.PageName}",
            Key = page_view.ActiveViewportID.ToString(),
          };
          m_list_view_items.Add(page_item);
          count++;
        }

        // This stays true whenever the document has at least one layout.
        DisableLayouts = doc.Views.GetPageViews().Any();

        RaisePropertyChanged(nameof(DisableLayouts));

        // This getter raises a change on Vcs, and reading Vcs reads this list again through
        // FindSelectedViewport.
        RaisePropertyChanged(nameof(Vcs));

        return m_list_view_items;
      }
    }

    private List<ImageListItem> m_list_view_items = new List<ImageListItem>();

    /// <summary>
    /// Gets or sets the index of the selected view.
    /// </summary>
    public int SelectedViewIndex
    {
      get { return m_selected_view_index; }
      private set
      {
        // SetProperty already raises the change for SelectedViewIndex. Vcs must also be told
        // because the captured view depends on this index.
        if (SetProperty(value, ref m_selected_view_index))
        {
          RaisePropertyChanged(nameof(SelectedViewIndex));
          RaisePropertyChanged(nameof(Vcs));
        }
      }
    }
    int m_selected_view_index;

    public bool MultipleLayouts { get; set; }

    public bool AllLayouts { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether [viewport printing].
    /// </summary>
    /// <value><c>true</c> if [viewport printing]; otherwise, <c>false</c>.</value>
    public bool Viewport
    {
      get
      {
        return m_viewport;
      }
      set
      {
        if (SetProperty(value, ref m_viewport))
        {
          RaisePropertyChanged(nameof(m_viewport));
          RaisePropertyChanged(nameof(Vcs));
        }
      }
    }
    bool m_viewport = true;

    /// <summary>
    /// Gets or sets a value indicating whether [view to print corresponds to extents].
    /// </summary>
    /// <value><c>true</c> if extents; otherwise, <c>false</c>.</value>
    public bool Extents
    {
      get
      {
        return m_extents;
      }
      set
      {
        if (SetProperty(value, ref m_extents))
        {
          RaisePropertyChanged(nameof(Extents));
          RaisePropertyChanged(nameof(Vcs));
        }
      }
    }
    bool m_extents;

    /// <summary>
    /// Gets or sets a value indicating whether [view to print corresponds to a selection window].
    /// </summary>
    /// <value><c>true</c> if printing a window; otherwise, <c>false</c>.</value>
    public bool Window
    {
      get
      {
        return m_window;
      }
      set
      {
        if (SetProperty(value, ref m_window))
        {
          RaisePropertyChanged(nameof(Window));
        }
      }
    }
    bool m_window;
    #endregion

    #region In Model Panel

    /// <summary>
    /// Index of the document's model unit system in the model units list
    /// </summary>
    int CurrentUnitSystem { get; }

    public double InModelValue { get; set; }

    /// <summary>
    /// The currently active unit system
    /// </summary>
    public int ModelUnitSystemSelectedIndex { get; set; }
    /// <summary>
    /// Gets a list of strings representing the model unit system
    /// </summary>
    public List<string> ModelUnitSystemVm { get; private set; } = new List<string>();

    /// <summary>
    /// Constructs a list of model units to be displayed in the UI
    /// </summary>
    private void ConstructModelUnitsList()
    {
      ModelUnitSystemVm = new List<string>();
      // Every UnitSystem value is listed except None and the alternate unset value, 255. The order
      // here fixes ModelUnitSystemSelectedIndex.
      foreach (UnitSystem item in Enum.GetValues(typeof(UnitSystem)))
      {
        // skip "None" and alternate "Unset" unit system types 
        if ((item == UnitSystem.None) || ((int)item == 255)) continue;
        ModelUnitSystemVm.Add(Localization.UnitSystemName(item, true, true, false));
      }
    }

    #endregion

    #region On Paper Panel
    /// <summary>
    /// Gets or sets the on paper value. (Needs to be a Double. Code errors happen if we use a Float)
    /// </summary>
    public double OnPaperValue { get; set; } = 1.0f;
    public List<string> PaperUnitStrings { get; private set; } = new List<string>();

    /// <summary>
    /// Constructs the drop down list of paper units
    /// </summary>
    private void ConstructPaperUnitsList()
    {
      // The order of this list fixes what PaperUnitsSelectedIndex means. The default, 4, is
      // Inches.
      PaperUnitStrings = new List<string>()
        {
            Localization.UnitSystemName(UnitSystem.Millimeters,      true,true,false),
            Localization.UnitSystemName(UnitSystem.Centimeters,      true,true,false),
            Localization.UnitSystemName(UnitSystem.Decimeters,       true,true,false),
            Localization.UnitSystemName(UnitSystem.Meters,           true,true,false),
            Localization.UnitSystemName(UnitSystem.Inches,           true,true,false),
            Localization.UnitSystemName(UnitSystem.Feet,             true,true,false),
            Localization.UnitSystemName(UnitSystem.Yards,            true,true,false),
            Localization.UnitSystemName(UnitSystem.PrinterPoints,    true,true,false),
            Localization.UnitSystemName(UnitSystem.PrinterPicas,     true,true,false),
        };
    }
    /// <summary>
    /// Gets or sets the index of the currently selected paper unit system
    /// </summary>
    public int PaperUnitsSelectedIndex { get; set; } = 4;

    #endregion
    #region Margins and Position
    /// <summary>
    /// View Capture Settings corresponding to the current options
    /// </summary>
    ViewCaptureSettings m_vcs;

    /// <summary>
    /// Gets or sets a value indicating whether [margins and position expander expanded state].
    /// </summary>
    public bool MarginsandPositionExpanderExpandedState { get; set; }
    /// <summary>
    /// Gets the margins selection list.
    /// </summary>
    public IEnumerable<string> MarginsSelectionList { get; } = new List<string>()
    {
      Localization.LocalizeString("Margins",                1703),
      Localization.LocalizeString("Top,Left,Width,Height"   ,1704),
      Localization.LocalizeString("Top,Right,Width,Height"  ,1705),
      Localization.LocalizeString("Bottom,Left,Width,Height",1706),
      Localization.LocalizeString("Bottom,Right,Width,Height",1707),
      Localization.LocalizeString("Centered,Width,Height",    1708),
    };

    /// <summary>
    /// The margins list selected index, i.e. which margin selection the user has chosen
    /// </summary>
    public int MarginsListSelectedIndex
    {
      get
      {
        return m_margins_list_selected_index;
      }
      private set
      {
        // The index picks which margin fields are shown: 0 shows the four edges; 1 to 4 show two
        // edges plus width and height; 5 shows only width and height. Other values leave the flags
        // unchanged.
        switch (value)
        {
          // Margins
          case 0:
            MarginTopValueVisible = true;
            MarginLeftValueVisible = true;
            MarginRightValueVisible = true;
            MarginBottomValueVisible = true;
            MarginHeightValueVisible = false;
            MarginWidthValueVisible = false;
            break;
          // Top, Left, Width, Height
          case 1:
            MarginTopValueVisible = true;
            MarginLeftValueVisible = true;
            MarginRightValueVisible = false;
            MarginBottomValueVisible = false;
            MarginHeightValueVisible = true;
            MarginWidthValueVisible = true;
            break;
          // Top, Right, Width, Height
          case 2:
            MarginTopValueVisible = true;
            MarginLeftValueVisible = false;
            MarginRightValueVisible = true;
            MarginBottomValueVisible = false;
            MarginHeightValueVisible = true;
            MarginWidthValueVisible = true;
            break;
          // Bottom Left, Width, Height
          case 3:
            MarginTopValueVisible = false;
            MarginLeftValueVisible = true;
            MarginRightValueVisible = false;
            MarginBottomValueVisible = true;
            MarginHeightValueVisible = true;
            MarginWidthValueVisible = true;
            break;
          // Bottom, Right, Width, Height
          case 4:
            MarginTopValueVisible = false;
            MarginLeftValueVisible = false;
            MarginRightValueVisible = true;
            MarginBottomValueVisible = true;
            MarginHeightValueVisible = true;
            MarginWidthValueVisible = true;
            break;
          // Centered, Width, Height
          case 5:
            MarginTopValueVisible = false;
            MarginLeftValueVisible = false;
            MarginRightValueVisible = false;
            MarginBottomValueVisible = false;
            MarginHeightValueVisible = true;
            MarginWidthValueVisible = true;
            break;
        }
        // The visibility flags are set before the index so the rebuilt margin table sees the new
        // layout.
        SetProperty(value, ref m_margins_list_selected_index);
        // The margin table is rebuilt from these flags each time it is read, so the table must be
        // told to refresh.
        RaisePropertyChanged(nameof(GetMarginTable));
      }
    }
    int m_margins_list_selected_index;

    /// <summary>
    /// Gets or sets the Margin Unit system e.g. Inches, Centimeters, Millimeters, etc.
    /// </summary>
    /// <value>The margin units selected index.</value>
    public int UnitSelectedIndex
    {
      get { return m_unit_selected_index; }
      private set
      {
        // The switch reads the new index before SetProperty stores it, so MarginUnits
        // follows the current selection.
        switch (value)
        {
          case 0:
            MarginUnits = UnitSystem.Inches;
            break;
          case 1:
            MarginUnits = UnitSystem.Centimeters;
            break;
          case 2:
            MarginUnits = UnitSystem.Millimeters;
            break;
          case 3:
            MarginUnits = UnitSystem.None;
            break;
        }

        // m_current_unit is set equal to MarginUnits here, so a later UpdateMarginUnits call
        // returns without converting until one of the two changes.
        m_current_unit = MarginUnits;

        if (SetProperty(value, ref m_unit_selected_index))
        {
          RaisePropertyChanged(nameof(UnitSelectionText));
        }
      }
    }
    int m_unit_selected_index;

    /// <summary>
    /// Margin unit system in use before the latest change
    /// </summary>
    UnitSystem m_current_unit;

    /// <summary>
    /// Converts the current margin units to the new selected value
    /// </summary>
    void UpdateMarginUnits()
    {
      // When the units match, the scale stays 1 and the margins keep their values.
      if (m_current_unit == MarginUnits)
      {
        return;
      }

      // Any pair not handled below, including a change from pixels, keeps a scale of 1, so the
      // values are not changed.
      double scale = 1;

      if (m_current_unit == UnitSystem.Inches)
      {
        if (MarginUnits == UnitSystem.Centimeters)
        {
          scale = RhinoMath.UnitScale(UnitSystem.Inches, UnitSystem.Centimeters);
        }
        else if (MarginUnits == UnitSystem.Millimeters)
        {
          scale = RhinoMath.UnitScale(UnitSystem.Inches, UnitSystem.Millimeters);
        }
        else if (MarginUnits == UnitSystem.None)
        {
          // Pixels are inches times dots per inch. For example, 0.5 in at 300 dpi gives 150 px.
          scale = Resolution;
        }
      }
      else if (m_current_unit == UnitSystem.Centimeters)
      {
        if (MarginUnits == UnitSystem.Inches)
        {
          scale = RhinoMath.UnitScale(UnitSystem.Centimeters, UnitSystem.Inches);
        }
        else if (MarginUnits == UnitSystem.Millimeters)
        {
          scale = RhinoMath.UnitScale(UnitSystem.Centimeters, UnitSystem.Millimeters);
        }
        else if (MarginUnits == UnitSystem.None)
        {
          // For example, 1 cm is about 0.3937 in, and this multiplies by that factor. At 300 dpi it
          // gives about 118. Compare with the inches branch above before reusing this.
          var temp_scale = RhinoMath.UnitScale(UnitSystem.Centimeters, UnitSystem.Inches);
          scale = Resolution * temp_scale;
        }
      }
      else if (m_current_unit == UnitSystem.Millimeters)
      {
        if (MarginUnits == UnitSystem.Inches)
        {
          scale = RhinoMath.UnitScale(UnitSystem.Millimeters, UnitSystem.Inches);
        }
        else if (MarginUnits == UnitSystem.Centimeters)
        {
          scale = RhinoMath.UnitScale(UnitSystem.Millimeters, UnitSystem.Centimeters);
        }
        else if (MarginUnits == UnitSystem.None)
        {
          var temp_scale = RhinoMath.UnitScale(UnitSystem.Millimeters, UnitSystem.Inches);
          scale = Resolution * temp_scale;
        }
      }

      // All six values are scaled together, including any that are hidden, so they stay in the
      // same units.
      MarginBottomValue = MarginBottomValue * scale;
      MarginTopValue = MarginTopValue * scale;
      MarginLeftValue = MarginLeftValue * scale;
      MarginRightValue = MarginRightValue * scale;
      MarginHeightValue = MarginHeightValue * scale;
      MarginWidthValue = MarginWidthValue * scale;
    }

    /// <summary>
    /// The currently selected unit system as a string value
    /// </summary>
    public string UnitSelectionText
    {
      get
      {
        // Reading this updates the cached text from the index. An index outside 0 to 3 throws.
        m_unit_selected_value = UnitSelectionList[m_unit_selected_index];
        return m_unit_selected_value;
      }
      private set
      {
        SetProperty(value, ref m_unit_selected_value);
        RaisePropertyChanged(nameof(Vcs));
      }
    }
    string m_unit_selected_value;

    /// <summary>
    /// Unit system of the margin values
    /// </summary>
    UnitSystem MarginUnits
    {
      get { return m_margin_units; }
      set
      {
        m_margin_units = value;
      }
    }
    UnitSystem m_margin_units;

    /// <summary>
    /// Gets the margin units list.
    /// </summary>
    public List<string> UnitSelectionList { get; } = new List<string> { Localization.LocalizeString("inches", 1709), Localization.LocalizeString("centimeters", 1710), Localization.LocalizeString("millimeters", 1711), Localization.LocalizeString("pixels", 1712) };

    /// <summary>
    /// Gets or sets the margin top value.
    /// </summary>
    /// <value>The top value.</value>
    public double MarginTopValue
    {
      get
      {
        return m_margin_top_value;
      }
      private set
      {
        if (!SetProperty(value, ref m_margin_top_value))
        {
          return;
        }
        RaisePropertyChanged(nameof(Vcs));
      }
    }
    double m_margin_top_value;

    /// <summary>
    /// Gets or sets the margin left value.
    /// </summary>
    /// <value>The left value.</value>
    public double MarginLeftValue
    {
      get
      {
        return m_margin_left_value;
      }
      private set
      {
        if (!SetProperty(value, ref m_margin_left_value))
        {
          return;
        }

        RaisePropertyChanged(nameof(Vcs));
      }
    }
    double m_margin_left_value;

    /// <summary>
    /// Gets or sets the margin bottom value.
    /// </summary>
    /// <value>The bottom value.</value>
    public double MarginBottomValue
    {
      get
      {
        return m_margin_bottom_value;
      }
      private set
      {
        if (!SetProperty(value, ref m_margin_bottom_value))
        {
          return;
        }

        RaisePropertyChanged(nameof(Vcs));
      }
    }
    double m_margin_bottom_value;

    /// <summary>
    /// Gets or sets the margin right value.
    /// </summary>
    /// <value>The right value.</value>
    public double MarginRightValue
    {
      get
      {
        return m_margin_right_value;
      }
      private set
      {
        if (!SetProperty(value, ref m_margin_right_value))

        {
          return;
        }

        RaisePropertyChanged(nameof(Vcs));
      }
    }
    double m_margin_right_value;

    /// <summary>
    /// Gets or sets a value indicating whether [margin top value visible].
    /// </summary>
    public bool MarginTopValueVisible { get; set; } = true;

    /// <summary>
    /// Gets or sets a value indicating whether [margin left value visible].
    /// </summary>
    public bool MarginLeftValueVisible { get; set; } = true;

    /// <summary>
    /// Gets or sets a value indicating whether [margin bottom value visible].
    /// </summary>
    public bool MarginBottomValueVisible { get; set; } = true;

    /// <summary>
    /// Gets or sets a value indicating whether [margin width value visible].
    /// </summary>
    public bool MarginWidthValueVisible { get; set; } = true;

    /// <summary>
    /// Gets or sets a value indicating whether [margin right value visible].
    /// </summary>
    /// <value><c>true</c> if [margin right value visible]; otherwise, <c>false</c>.</value>
    public bool MarginRightValueVisible { get; set; } = false;

    /// <summary>
    /// Gets or sets the width of the margin.
    /// </summary>
    /// <value>The width of the margin.</value>
    public double MarginWidthValue { get; set; }

    /// <summary>
    /// Gets or sets the height of the margin.
    /// </summary>
    /// <value>The height of the margin.</value>
    public double MarginHeightValue { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether [margin height value visible].
    /// </summary>
    /// <value><c>true</c> if [margin height value visible]; otherwise, <c>false</c>.</value>
    public bool MarginHeightValueVisible { get; set; } = false;

    /// <summary>
    /// Gets the table contianing all of the controls displaying the margin values as part of page setup
    /// </summary>
    public TableLayout GetMarginTable
    {
      get
      {
        // Fresh controls are built on every read, so the table follows the current visibility
        // flags and selected index.
        var dd_margins = new DropDown();
        dd_margins
          .BindDataContext(c => c.DataStore, (PrintOptionsViewModel m) => m.MarginsSelectionList);
        dd_margins.SelectedIndexBinding
          .BindDataContext((PrintOptionsViewModel m) => m.MarginsListSelectedIndex);

        // Top, Left, Right, Bottom
        var lbl_top = new Label
        {
          Text = Localization.LocalizeString("Top", 1713),
          VerticalAlignment = VerticalAlignment.Center,
        };
        var dd_top_units = new DropDown();
        
        dd_top_units.BindDataContext(c => c.DataStore, (PrintOptionsViewModel m) => m.UnitSelectionList);
        dd_top_units.SelectedIndexBinding
          .BindDataContext((PrintOptionsViewModel m) => m.UnitSelectedIndex);
        dd_top_units.SelectedValueBinding
          .BindDataContext((PrintOptionsViewModel m) => m.UnitSelectionText);

        // One unit drop down is created and placed in only one row, which depends on the chosen
        // margin layout.
        dd_top_units.DropDownOpening += Dd_top_units_DropDownOpening;
        dd_top_units.SelectedIndexChanged += Dd_top_units_SelectedIndexChanged;

        // Edge margins allow two decimals. Width and height below are whole numbers.
        var num_top = new NumericStepper { DecimalPlaces = 2, MinValue = 0 };
        num_top.BindDataContext(c => c.Visible,
          (PrintOptionsViewModel m) => m.MarginTopValueVisible);
        num_top.ValueBinding
          .BindDataContext((PrintOptionsViewModel m) => m.MarginTopValue);


        var lbl_left = new Label
        {
          Text = Localization.LocalizeString("Left", 1714),
          VerticalAlignment = VerticalAlignment.Center,
        };
        lbl_left.BindDataContext(c => c.Visible,
          (PrintOptionsViewModel m) => m.MarginLeftValueVisible);
        var num_left = new NumericStepper { DecimalPlaces = 2, MinValue = 0 };
        num_left.BindDataContext(c => c.Visible,
          (PrintOptionsViewModel m) => m.MarginLeftValueVisible);
        num_left.ValueBinding
          .BindDataContext((PrintOptionsViewModel m) => m.MarginLeftValue);

        var lbl_left_units = new Label { VerticalAlignment = VerticalAlignment.Center };
        lbl_left_units.BindDataContext(c => c.Visible,
          (PrintOptionsViewModel m) => m.MarginLeftValueVisible);
        lbl_left_units.TextBinding
          .BindDataContext((PrintOptionsViewModel m) => m.UnitSelectionText);

        var lbl_bottom = new Label
        {
          Text = Localization.LocalizeString("Bottom", 1715),
          VerticalAlignment = VerticalAlignment.Center,
        };
        lbl_bottom.BindDataContext(c => c.Visible,
          (PrintOptionsViewModel m) => m.MarginBottomValueVisible);
        var num_bottom = new NumericStepper { DecimalPlaces = 2, MinValue = 0 };
        num_bottom.BindDataContext(c => c.Visible,
          (PrintOptionsViewModel m) => m.MarginBottomValueVisible);
        num_bottom.ValueBinding
          .BindDataContext((PrintOptionsViewModel m) => m.MarginBottomValue);

        var lbl_bottom_units = new Label { VerticalAlignment = VerticalAlignment.Center };
        lbl_bottom_units.BindDataContext(c => c.Visible,
          (PrintOptionsViewModel m) => m.MarginBottomValueVisible);
        lbl_bottom_units.BindDataContext(c => c.Text,
          (PrintOptionsViewModel m) => m.UnitSelectionText);

        var lbl_right = new Label
        {
          Text = Localization.LocalizeString("Right", 1716),
          VerticalAlignment = VerticalAlignment.Center,
        };
        lbl_right.BindDataContext(c => c.Visible,
          (PrintOptionsViewModel m) => m.MarginRightValueVisible);
        var num_right = new NumericStepper { DecimalPlaces = 2, MinValue = 0 };
        num_right.ValueBinding
          .BindDataContext((PrintOptionsViewModel m) => m.MarginRightValue);
        num_right.BindDataContext(c => c.Visible,
          (PrintOptionsViewModel m) => m.MarginRightValueVisible);

        var lbl_right_units = new Label { VerticalAlignment = VerticalAlignment.Center };
        lbl_right_units.BindDataContext(c => c.Visible,
          (PrintOptionsViewModel m) => m.MarginRightValueVisible);
        lbl_right_units.BindDataContext(c => c.Text,
          (PrintOptionsViewModel m) => m.UnitSelectionText);

        // Width, Height
        var lbl_width = new Label
        {
          Text = Localization.LocalizeString("Width", 1717),
          VerticalAlignment = VerticalAlignment.Center,
        };
        lbl_width.BindDataContext(c => c.Visible,
          (PrintOptionsViewModel m) => m.MarginWidthValueVisible);
        var num_width = new NumericStepper { DecimalPlaces = 0, MinValue = 0 };
        num_width.BindDataContext(c => c.Visible,
          (PrintOptionsViewModel m) => m.MarginWidthValueVisible);
        num_width.ValueBinding
          .BindDataContext((PrintOptionsViewModel m) => m.MarginWidthValue);
        var lbl_width_units = new Label { VerticalAlignment = VerticalAlignment.Center };
        lbl_width_units.BindDataContext(c => c.Visible,
          (PrintOptionsViewModel m) => m.MarginWidthValueVisible);
        lbl_width_units.BindDataContext(c => c.Text,
          (PrintOptionsViewModel m) => m.UnitSelectionText);

        var lbl_height = new Label
        {
          Text = Localization.LocalizeString("Height", 1718),
          VerticalAlignment = VerticalAlignment.Center,
        };
        lbl_height.BindDataContext(c => c.Visible,
          (PrintOptionsViewModel m) => m.MarginHeightValueVisible);
        var num_height = new NumericStepper { DecimalPlaces = 0, MinValue = 0 };
        num_height.ValueBinding
          .BindDataContext((PrintOptionsViewModel m) => m.MarginHeightValue);
        num_height.BindDataContext(c => c.Visible,
          (PrintOptionsViewModel m) => m.MarginHeightValueVisible);
        var lbl_height_units = new Label { VerticalAlignment = VerticalAlignment.Center };
        lbl_height_units.BindDataContext(c => c.Text,
          (PrintOptionsViewModel m) => m.UnitSelectionText);
        lbl_height_units.BindDataContext(c => c.Visible,
          (PrintOptionsViewModel m) => m.MarginHeightValueVisible);
        var layout_table = new TableLayout { Spacing = new Size(10, 10) };

        // The top row shows only for layouts 0 to 2, the ones that include a top edge.
        if (MarginTopValueVisible & MarginsListSelectedIndex < 3)  // 3 is bottom only
          layout_table.Rows.Add(new TableRow(
            new TableCell(lbl_top),
            new TableCell(num_top),
            new TableCell(dd_top_units)
            ));

        if (MarginLeftValueVisible)
        {
          // In layout 3 there is no top row, so the left row carries the unit drop down.
          if (MarginsListSelectedIndex == 3)
          {
            layout_table.Rows.Add(new TableRow(
              new TableCell(lbl_left),
              new TableCell(num_left),
              new TableCell(dd_top_units)
            ));
          }
          else
          {
            layout_table.Rows.Add(new TableRow(
              new TableCell(lbl_left),
              new TableCell(num_left),
              new TableCell(lbl_left_units)
            ));
          }
        }

        if (MarginRightValueVisible)
        {
          // In layout 4 the right row carries the unit drop down, since neither top nor left is
          // shown.
          if (MarginsListSelectedIndex == 4)
          {
            layout_table.Rows.Add(new TableRow(
              new TableCell(lbl_right),
              new TableCell(num_right),
              new TableCell(dd_top_units)
            ));
          }
          else
          {
            layout_table.Rows.Add(new TableRow(
              new TableCell(lbl_right),
              new TableCell(num_right),
              new TableCell(lbl_right_units)
            ));
          }
        }

        if (MarginBottomValueVisible)
        {
          layout_table.Rows.Add(new TableRow(
            new TableCell(lbl_bottom),
            new TableCell(num_bottom),
            new TableCell(lbl_bottom_units)
          ));
        }
        if (MarginWidthValueVisible)
        {
          // In layout 5 only width and height are shown, so the width row carries the unit drop
          // down.
          if (MarginsListSelectedIndex == 5)
          {
            layout_table.Rows.Add(new TableRow(
              new TableCell(lbl_width),
              new TableCell(num_width),
              new TableCell(dd_top_units)
            ));
          }
          else
          {
            layout_table.Rows.Add(new TableRow(
              new TableCell(lbl_width),
              new TableCell(num_width),
              new TableCell(lbl_width_units)
            ));
          }
        }
        if (MarginHeightValueVisible)
        {
          layout_table.Rows.Add(new TableRow(
            new TableCell(lbl_height),
            new TableCell(num_height),
            new TableCell(lbl_height_units)
            ));
        }

        return layout_table;
      }
      set
      {
        SetProperty(value, ref m_get_margin_table);
      }
    }
    TableLayout m_get_margin_table;

    /// <summary>
    /// Handles clicking on the margin drop downs
    /// </summary>
    private void Dd_top_units_SelectedIndexChanged(object sender, EventArgs e)
    {
      var drop_down_sender = sender as DropDown;
      if (drop_down_sender == null) return;

      // Drop down indexes 0 to 3 map to inches, centimeters, millimeters and pixels, in the same
      // order as UnitSelectionList.
      switch (drop_down_sender.SelectedIndex)
      {
        case 0:
          MarginUnits = UnitSystem.Inches;
          break;
        case 1:
          MarginUnits = UnitSystem.Centimeters;
          break;
        case 2:
          MarginUnits = UnitSystem.Millimeters;
          break;
        case 3:
          MarginUnits = UnitSystem.None;
          break;
      }

      RhinoApp.WriteLine($"New: {MarginUnits}");
      UpdateMarginUnits();
      m_current_unit = MarginUnits;
    }

    /// <summary>
    /// Updates the current margin units prior to change.
    /// </summary>
    private void Dd_top_units_DropDownOpening(object sender, EventArgs e)
    {
      var drop_down_sender = sender as DropDown;
      if (drop_down_sender == null) return;

      // The selection is recorded before the list opens, so the unit in use before the change
      // stays known to UpdateMarginUnits.
      switch (drop_down_sender.SelectedIndex)
      {
        case 0:
          m_current_unit = UnitSystem.Inches;
          break;
        case 1:
          m_current_unit = UnitSystem.Centimeters;
          break;
        case 2:
          m_current_unit = UnitSystem.Millimeters;
          break;
        case 3:
          m_current_unit = UnitSystem.None;
          break;
      }
      RhinoApp.WriteLine($"Current: {m_current_unit}");

    }

    void UpdateMargins(out double left, out double top, out double right, out double bottom)
    {
      // The outputs start at zero, so every layout except 0 yields no margins.
      left = 0;
      top = 0;
      right = 0;
      bottom = 0;

      // Default margins
      if (MarginsListSelectedIndex == 0)
      {
        left = MarginLeftValue;
        top = MarginTopValue;
        right = MarginRightValue;
        bottom = MarginBottomValue;
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether [centered check box].
    /// </summary>
    /// <value><c>true</c> if [centered check box]; otherwise, <c>false</c>.</value>
    public bool CenteredCheckBox
    {
      get { return m_centered_chk_box; }
      private set
      {
        if (!SetProperty(value, ref m_centered_chk_box))
        {
          return;
        }
        RaisePropertyChanged(nameof(CenteredCheckBox));

        RaisePropertyChanged(nameof(OffsetValuesEnabled));
      }
      //Opposite of CenteredCheckBox
    }
    bool m_centered_chk_box;

    /// <summary>
    /// Gets a value indicating whether [offset values enabled].
    /// </summary>
    /// <value><c>true</c> if [offset values enabled]; otherwise, <c>false</c>.</value>
    public bool OffsetValuesEnabled
    {
      // Offsets can be edited only when the centred box is unchecked.
      get { return !m_centered_chk_box; }
    }


    /// <summary>
    /// Gets or sets the index of the offset from the selected System.
    /// </summary>
    /// <value>The offset selected index.</value>
    public int OffsetXyFromSelectedIndex { get; set; }
    /// <summary>
    /// Gets the offset from selection System.
    /// </summary>
    public IEnumerable<string> OffsetXyFromSelectionList { get; } = new List<string> { Localization.LocalizeString("Lower Left", 1719), Localization.LocalizeString("Upper Left", 1720), Localization.LocalizeString("Lower Right", 1721), Localization.LocalizeString("Upper Right", 1722) };

    /// <summary>
    /// Gets or sets the offset x.
    /// </summary>
    /// <value>The offset x.</value>
    public double OffsetX { get; set; }
    /// <summary>
    /// Gets or sets the offset y.
    /// </summary>
    /// <value>The offset y.</value>
    public double OffsetY { get; set; }

    /// <summary>
    /// Gets or sets offset xy unit System index.
    /// </summary>
    /// <value>The offset xy unit selected index.</value>
    public int OffsetXyUnitSelectedIndex { get; set; }
    /// <summary>
    /// Gets the offset xy unit System.
    /// </summary>
    public IEnumerable<string> OffsetXyUnitSelectionList { get; } = new List<string> { Localization.LocalizeString("Inch", 1723), Localization.LocalizeString("Centimeter", 1724), Localization.LocalizeString("Millimeter", 1725) };

    /// <summary>
    /// Gets the match view port aspect ratio CMD.
    /// </summary>
    /// <value>The match view port aspect ratio CMD.</value>
    public ICommand MatchViewPortAspectRatioCmd { get; }

    /// <summary>
    /// Matches the view port aspect ratio event.
    /// </summary>
    private static void MatchViewPortAspectRatioEvent()
    {
      MessageBox.Show("Hi there", MessageBoxType.Information);
    }

    /// <summary>
    /// Gets the match maximum printable area CMD.
    /// </summary>
    /// <value>The match maximum printable area CMD.</value>
    public ICommand MatchMaximumPrintableAreaCmd { get; }
    private static void MatchMaximumPrintableAreaEvent()
    {
      MessageBox.Show("Hi there", MessageBoxType.Information);
    }
    #endregion
    #region Destination Panel

    /// <summary>
    /// Constructs a list containnning readable strings for rhino's built in paper sizes
    /// </summary>
    private static List<RcPageSize> InitializePageSizes()
    {
      // The order here fixes PageSizeSelectedIndex. The default 7 is Letter, and the last entry,
      // 14, is Custom. Both Vcs and the custom size checks depend on Custom staying last.
      var page_sizes = new List<RcPageSize>
      {
        new RcPageSize(Localization.LocalizeString("A0 (841mm x 1189mm)", 1647),  841,        1189,      UnitSystem.Millimeters),
        new RcPageSize(Localization.LocalizeString("A1 (594mm x 841mm)", 1648),   594,        841,       UnitSystem.Millimeters),
        new RcPageSize(Localization.LocalizeString("A2 (420mm x 594mm)", 1649),   420,        594,       UnitSystem.Millimeters),
        new RcPageSize(Localization.LocalizeString("A3 (297mm x 420mm)", 1650),   297,        420,       UnitSystem.Millimeters),
        new RcPageSize(Localization.LocalizeString("A4 (210mm x 297mm)", 1651),   210,        297,       UnitSystem.Millimeters),
        new RcPageSize(Localization.LocalizeString("A5 (148mm x 210mm)", 1652),   148,        210,       UnitSystem.Millimeters),
        new RcPageSize(Localization.LocalizeString("Legal (8.5\" x 14\")", 1653),             8.5,        14,       UnitSystem.Inches),
        new RcPageSize(Localization.LocalizeString("Letter (8.5\" x 11\")", 1654),             8.5,        11,       UnitSystem.Inches),
        new RcPageSize(Localization.LocalizeString("Tabloid (11\" x 17\")", 1655),            11,         17,       UnitSystem.Inches),
        new RcPageSize(Localization.LocalizeString("Arch A (9\" x 12\")", 1656),              9,          12,       UnitSystem.Inches),
        new RcPageSize(Localization.LocalizeString("Arch B (12\" x 18\")", 1657),             12,         18,       UnitSystem.Inches),
        new RcPageSize(Localization.LocalizeString("Arch C (18\" x 24\")", 1658),             18,         24,       UnitSystem.Inches),
        new RcPageSize(Localization.LocalizeString("Arch D (24\" x 36\")", 1659),             24,         36,       UnitSystem.Inches),
        new RcPageSize(Localization.LocalizeString("Arch E (36\" x 48\")", 1660),             36,         48,       UnitSystem.Inches),

        // Custom To be modified from UI
        new RcPageSize(Localization.LocalizeString("Custom", 1661),                0,          0,       UnitSystem.Millimeters),
      };
      return page_sizes;
    }

    /// <summary>
    /// Gets the page size.
    /// </summary>
    /// <value>The page size.</value>
    public SizeF PaperSize
    {
      get
      {
        // The page size list is rebuilt on each read. An index outside 0 to 14 throws.
        var ps = InitializePageSizes()[PageSizeSelectedIndex];

        m_page_size = new SizeF((float)ps.Width, (float)ps.Height);
        // The paper size decides PaperUnits, which is kept apart from the unit chosen for the
        // margins.
        PaperUnits = ps.Units;

        RaisePropertyChanged(nameof(ShowCustomPaperSizeControls));
        RaisePropertyChanged(nameof(ShowPortraitOrLandscapeControls));
        RaisePropertyChanged(nameof(PaperUnits));

        RaisePropertyChanged(nameof(Vcs));

        return m_page_size;
      }
      private set { SetProperty(value, ref m_page_size); }
    }
    SizeF m_page_size;

    /// <summary>
    /// Gets or sets the paper units.
    /// </summary>
    /// <value>The paper units.</value>
    public UnitSystem PaperUnits
    {
      // Paper units have their own field, so changing them leaves the margin units alone.
      get { return m_paper_units; }
      private set { m_paper_units = value; }
    }
    UnitSystem m_paper_units;

    /// <summary>
    /// Gets or sets the page sizes as a list of strings.
    /// </summary>
    /// <value>The page sizes.</value>
    public List<string> PageSizes
    {
      get
      {
        m_page_sizes = InitializePageSizes().Select(s => s.Name).ToList();
        return m_page_sizes;
      }
      set { SetProperty(value, ref m_page_sizes); }
    }
    List<string> m_page_sizes = new List<string>();

    /// <summary>
    /// Gets or sets the index of the page size selected.
    /// </summary>
    /// <value>The index of the page size selected.</value>
    public int PageSizeSelectedIndex
    {
      get
      {
        return m_page_size_selected_index;
      }
      private set
      {
        // Notifications are raised only when the index really changes. Custom size visibility
        // depends on this index.
        if (!SetProperty(value, ref m_page_size_selected_index))
        {
          return;
        }

        RaisePropertyChanged(nameof(PaperSize));
        RaisePropertyChanged(nameof(UseCustomPaperSize));
      }
    }
    int m_page_size_selected_index;

    /// <summary>
    /// Gets or sets a value indicating whether this <see cref="PrintOptionsViewModel"/> is portrait.
    /// </summary>
    /// <value><c>true</c> if portrait; otherwise, <c>false</c>.</value>
    public bool Portrait
    {
      get { return m_portrait; }
      private set
      {
        SetProperty(value, ref m_portrait);

        RaisePropertyChanged(nameof(Vcs));
      }

    }
    bool m_portrait = true;

    /// <summary>
    /// Gets or sets a value indicating whether this <see cref="PrintOptionsViewModel"/> is landscape.
    /// </summary>
    /// <value><c>true</c> if landscape; otherwise, <c>false</c>.</value>
    public bool Landscape
    {
      get { return m_landscape; }
      private set { SetProperty(value, ref m_landscape); }
    }
    bool m_landscape;

    /// <summary>
    /// Gets or sets the Paper resolution
    /// </summary>
    /// <value>The resolution.</value>
    public double Resolution
    {
      get { return m_resolution; }
      private set
      {
        SetProperty(value, ref m_resolution);

        RaisePropertyChanged(nameof(Vcs));
      }

    }
    double m_resolution;

    /// <summary>
    /// Gets or sets the resolution dots.
    /// </summary>
    /// <value>The resolution dots.</value>
    public List<string> ResolutionDots
    {
      get
      {
        m_dots.Clear();
        // The list is replaced each time, so its order fixes what ResolutionDotsSelectedIndex
        // means: 0 is per inch and 1 is per centimeter.
        m_dots = new List<string> { Localization.LocalizeString("dots / inch", 1645), Localization.LocalizeString("dots / centimeter", 1646) };
        return m_dots;
      }
      set { m_dots = value; }
    }
    List<string> m_dots = new List<string>();

    /// <summary>
    /// Gets or sets index of the resolution dots selected.
    /// </summary>
    /// <value>The index of the resolution dots selection.</value>
    public int ResolutionDotsSelectedIndex { get; private set; }

    /// <summary>
    /// Gets or sets whether to use vector output
    /// </summary>
    /// <value><c>true</c> if vector output; otherwise, <c>false</c>.</value>
    public bool VectorOutput { get; private set; } = true;

    /// <summary>
    /// Gets or sets a value indicating whether [raster output].
    /// </summary>
    /// <value><c>true</c> if [raster output]; otherwise, <c>false</c>.</value>
    public bool RasterOutput { get; private set; }

    public bool PrintColor
    {
      get { return m_print_color; }
      private set
      {
        if (!SetProperty(value, ref m_print_color))
        {
          return;
        }

        // Only turning the mode on changes the capture. Turning it off leaves the previous colour
        // mode set.
        if (!m_print_color)
        {
          return;
        }

        // There is no null check here, unlike the other colour setters. LoadSettings reaches this
        // before any Vcs has been built, but the default true value makes the early return above
        // fire.
        m_vcs.OutputColor = ViewCaptureSettings.ColorMode.PrintColor;
        RaisePropertyChanged(nameof(Vcs));
      }

    }
    bool m_print_color = true;
    /// <summary>
    /// Display color mode on property change
    /// </summary>
    public bool DisplayColor
    {
      get { return m_display_color; }
      private set
      {
        if (!SetProperty(value, ref m_display_color))
        {
          return;
        }

        if (!m_display_color)
        {
          return;
        }

        // Settings can be loaded before any capture settings exist, so in that case only the flag
        // is stored.
        if (m_vcs == null)
        {
          return;
        }

        m_vcs.OutputColor = ViewCaptureSettings.ColorMode.DisplayColor;
        RaisePropertyChanged(nameof(Vcs));      
      }

    }
    bool m_display_color;

    /// <summary>
    /// Black n white mode color on property change
    /// </summary>
    public bool BlackAndWhite
    {
      get { return m_black_and_white; }
      private set
      {
        if (!SetProperty(value, ref m_black_and_white))
        {
          return;
        }

        if (!m_black_and_white)
        {
          return;
        }

        if (m_vcs == null)
        {
          return;
        }

        m_vcs.OutputColor = ViewCaptureSettings.ColorMode.BlackAndWhite;
        RaisePropertyChanged(nameof(Vcs));
      }
    }
    bool m_black_and_white;

    /// <summary>
    /// Gets the custom paper size display visible.
    /// </summary>
    /// <value><c>true</c> if [custom paper size display visible]; otherwise, <c>false</c>.</value>
    public bool ShowCustomPaperSizeControls
    {
      get
      {
        // Custom is the last page size, so this is true only when that entry is selected.
        m_show_custom_paper_size_controls = PageSizeSelectedIndex == InitializePageSizes().Count - 1;
        return m_show_custom_paper_size_controls;
      }
      private set
      {
        SetProperty(value, ref m_show_custom_paper_size_controls);
      }

    }

    /// <summary>
    /// Stores the current value of show_custom_paper_size_controls
    /// </summary>
    bool m_show_custom_paper_size_controls = false;

    /// <summary>
    /// Gets a value indicating whether [radio button print size portrait].
    /// </summary>
    /// <value><c>true</c> if [radio button print size portrait]; otherwise, <c>false</c>.</value>
    public bool ShowPortraitOrLandscapeControls
    {
      get
      {
        // This is the inverse of the last value ShowCustomPaperSizeControls computed. Read that
        // property first, or this may be stale.
        m_show_portraitor_landscape_controls = !m_show_custom_paper_size_controls;
        return m_show_portraitor_landscape_controls;
      }
      private set { SetProperty(value, ref m_show_portraitor_landscape_controls); }
    }
    bool m_show_portraitor_landscape_controls = true;

    /// <summary>
    /// Gets a value indicating whether [use custom paper size].
    /// </summary>
    /// <value><c>true</c> if [use custom paper size]; otherwise, <c>false</c>.</value>
    public bool UseCustomPaperSize
    {
      get
      {
        m_use_custom_paper_size = PageSizeSelectedIndex == InitializePageSizes().Count - 1;

        return m_use_custom_paper_size;

      }
      private set { SetProperty(value, ref m_use_custom_paper_size); }
    }
    bool m_use_custom_paper_size = false;

    /// <summary>
    /// Gets or sets the custom paper width.
    /// </summary>
    /// <value>The width of the custom paper.</value>
    public double CustomPaperWidth
    {
      get
      {
        return m_custom_paper_width;
      }
      private set
      {
        SetProperty(value, ref m_custom_paper_width);
        RaisePropertyChanged(nameof(CustomPaperSize));
        // Print callback must fire off after vcs has been updated
        RaisePropertyChanged(nameof(Vcs));
      }
    }
    double m_custom_paper_width = 8.5;

    /// <summary>
    /// Gets or sets the custom paper height.
    /// </summary>
    /// <value>The height of the custom paper.</value>
    public double CustomPaperHeight
    {
      get { return m_custom_paper_height; }
      private set
      {
        SetProperty(value, ref m_custom_paper_height);
        RaisePropertyChanged(nameof(CustomPaperSize));
        // Print callback must fire off after vcs has been updated
        RaisePropertyChanged(nameof(Vcs));
      }
    }
    double m_custom_paper_height = 11;

    public SizeF CustomPaperSize
    {
      get { return new SizeF((float)m_custom_paper_width, (float)m_custom_paper_height); }
    }

    /// <summary>
    /// Gets the custom paper size unit list.
    /// </summary>
    /// <value>The custom paper size unit list.</value>
    public IEnumerable<string> CustomPaperSizeUnitList
    {
      get
      {
        m_custom_paper_size_units = new List<string>
        {
          Localization.LocalizeString("inches", 1641),
          Localization.LocalizeString("centimeters", 1642),
          Localization.LocalizeString("millimeters", 1643),
          Localization.LocalizeString("pixels", 1644)
        };
        return m_custom_paper_size_units;
      }
    }
    List<string> m_custom_paper_size_units;

    /// <summary>
    /// Gets or sets the index of the custom paper size units selected.
    /// </summary>
    /// <value>The index of the custom paper size units selected.</value>
    public int CustomPaperSizeUnitsSelectedIndex
    {
      get
      {
        return m_custom_paper_size_units_selected_index;
      }
      private set
      {
        // This compares a unit index with the page size count, so the controls are set only when
        // the value is 14.
        if (value == InitializePageSizes().Count - 1)
        {
          m_show_custom_paper_size_controls = true;
          m_show_portraitor_landscape_controls = false;
        }
        else
        {
          m_show_custom_paper_size_controls = false;
          m_show_portraitor_landscape_controls = true;
        }
        SetProperty(value, ref m_custom_paper_size_units_selected_index);
      }
    }
    int m_custom_paper_size_units_selected_index;

    /// <summary>
    /// Gets the view capture settings corresponding to the current destination settings
    /// </summary>
    /// <value>The vcs.</value>
    public ViewCaptureSettings Vcs
    {
      get
      {
        // In window mode the settings already filled in by GetPrintWindow are kept as they are.
        // Only the preview notification below is raised.
        if (!Window)
        {
          var doc = RhinoDoc.FromRuntimeSerialNumber(DocumentSerialNumber);

          // SelectedViewIndex must point into the current list from ViewAndLayoutNames; if it
          // falls outside the list, indexing throws.
          var vp_view = FindSelectedViewport();
          var vp = new RhinoViewport(vp_view.ActiveViewport);

          System.Drawing.Size size;

          // Reading PaperSize also sets PaperUnits and raises several change notifications,
          // including one for Vcs, from inside this getter.
          SizeF paper_size = PaperSize;

          // Hack, use the viewport size for plan views
          if (vp.IsPlanView)
          {
            PaperSize = new SizeF(vp.Size.Width, vp.Size.Height);
          }

          // Metric page sizes are changed to inches so that multiplying by Resolution gives
          // pixels. For example, A4 is 210 x 297 mm, which becomes about 8.27 x 11.69 in, or 2480
          // x 3507 px at 300 dpi.
          if (PaperUnits == UnitSystem.Millimeters)
          {
            // This reads PaperSize again, which rebuilds it from the page list. The plan view size
            // assigned just above is therefore not what gets divided here.
            double width = PaperSize.Width / 25.4;
            double height = PaperSize.Height / 25.4;

            paper_size = new SizeF((float)width, (float)height);
          }

          if (UseCustomPaperSize)
          {
            paper_size = CustomPaperSize;
          }

          // Index 14 is the last entry in InitializePageSizes, the "Custom" size. Only that entry
          // ignores orientation and uses the custom width and height directly.
          if (PageSizeSelectedIndex != 14)
          {
            // The pixel size is paper inches times dots per inch, truncated to int. For example,
            // Letter 8.5 x 11 at 300 gives 2550 x 3300 in portrait and 3300 x 2550 in landscape.
            size = Portrait ? new System.Drawing.Size((int)(paper_size.Width * Resolution), (int)(paper_size.Height * Resolution)) : //Portrait
              new System.Drawing.Size((int)(paper_size.Height * Resolution), (int)(paper_size.Width * Resolution)); // Landscape;
          }
          else
          {
            size = new System.Drawing.Size((int)(CustomPaperWidth * Resolution), (int)(CustomPaperHeight * Resolution));
          }

          // Zoom extents changes the real view in the document and redraws it before the capture
          // settings are built from it.
          if (Extents)
          {
            vp.ZoomExtents();
            vp.ParentView.Redraw();
          }

          // Capture settings are rebuilt from scratch on every read of Vcs, so each visibility
          // flag, the colour mode and the margins must be reapplied below; anything set on the
          // previous m_vcs is lost.
          m_vcs = new ViewCaptureSettings(vp.ParentView, size, Resolution)
          {
            DrawBackgroundBitmap = BackgroundBitmap,
            DrawWallpaper = Wallpaper,
            DrawBackground = BackgroundColor,
            DrawGrid = Grid,
            DrawAxis = GridAxes,
            DrawLights = Lights,
            DrawClippingPlanes = ClippingPlanes,
            DrawLockedObjects = LockedObjects,
            DrawSelectedObjectsOnly = OnlySelectedObjects,
            DrawMargins = Margins,
          };

          // Only one colour mode is applied, checked in the order black and white, display colour,
          // print colour. If several flags are true at once, black and white wins. If none is
          // true, the capture keeps its default colour mode.
          if (m_black_and_white)
          {
            m_vcs.OutputColor = ViewCaptureSettings.ColorMode.BlackAndWhite;
          }
          else if (m_display_color)
          {
            m_vcs.OutputColor = ViewCaptureSettings.ColorMode.DisplayColor;
          }
          else if (m_print_color)
          {
            m_vcs.OutputColor = ViewCaptureSettings.ColorMode.PrintColor;
          }

          // Setup margins
          m_vcs.OffsetAnchor = ViewCaptureSettings.AnchorLocation.Center;
          // The margins are passed in MarginUnits, the unit picked in the margin drop down.
          m_vcs.SetMargins(MarginUnits, MarginLeftValue, MarginTopValue, MarginRightValue, MarginBottomValue);
        }

        // Every read of Vcs asks for the preview to refresh. PrintPreviewImage reads m_vcs, so
        // that field must be set before the preview is drawn.
        RaisePropertyChanged(nameof(PrintPreviewImage));

        return m_vcs;
      }
      private set
      {
        SetProperty(value, ref m_vcs);
        RaisePropertyChanged(nameof(PrintPreviewImage));
      }
    }


    /// <summary>
    /// Lets the user pick a window area to print.
    /// </summary>
    public void GetPrintWindow()
    {
      // Choosing a window turns off the viewport and extents modes so that Vcs keeps the settings
      // this window pick produces.
      if (!Window)
      {
        Window = true;
        Viewport = false;
        Extents = false;
      }
      // The pick writes straight into m_vcs, and Vcs does not rebuild them while Window is true.
      RhinoGet.GetPrintWindow(ref m_vcs);
      // The pick may happen in another view, so the selection follows the document's active view.
      SelectedViewIndex = GetCurrentActiveView(DocumentSerialNumber);
    }
    #endregion

    #region Line types and line widths
    /// <summary>
    /// Gets or sets a value indicating whether [line types landmarks lengths expander expanded state].
    /// </summary>
    /// <value><c>true</c> if [line types landmarks lengths expander expanded state]; otherwise, <c>false</c>.</value>
    public bool LinetypesAndLineWidthsExpanderExpandedState { get; set; }
    /// <summary>
    /// The user has chosen to match the saved pattern definition.
    /// </summary>
    public bool MatchPaternDefinition { get; set; } = true;
    /// <summary>
    /// The user has chosen to match the viewport display
    /// </summary>
    public bool MatchViewportDisplay { get; set; }
    /// <summary>
    /// Gets or sets the line type scale.
    /// </summary>
    /// <value>The line type scale.</value>
    public double Scale { get; set; }
    /// <summary>
    /// Gets line weight items
    /// </summary>
    private static Dictionary<string, double> GetDefaultLineWidths()
    {
      // Hairline goes first with width 0, and "no print" goes last with -1, around the default
      // widths. DefaultLineWidthSelectedIndex indexes this order. A duplicate text would make Add
      // throw.
      var result = new Dictionary<string, double> { { PlotWidth.HairlineString, 0.0 } };
      List<PlotWidth> default_weights_list;
      PlotWidth.GetPlotWidths(RhinoGetPlotWidthArgs.DefaultLineWidths, true, out default_weights_list);
      foreach (var item in default_weights_list)
      {
        result.Add(item.Text, item.Width);
      }
      result.Add(PlotWidth.NoPrintString, -1);
      return result;
    }
    /// <summary>
    /// Gets or sets the default line width.
    /// </summary>
    /// <value>The default line width.</value>
    public Dictionary<string, double> DefaultLineWidth { get; set; } = GetDefaultLineWidths();
    public int DefaultLineWidthSelectedIndex { get; set; }
    /// <summary>
    /// Gets or sets the point objects.
    /// </summary>
    /// <value>The point objects.</value>
    public double PointObjects { get; set; }

    /// <summary>
    /// Gets or sets the arrow head size.
    /// </summary>
    /// <value>The size of the arrow head.</value>
    public double ArrowHeadSize { get; set; }

    /// <summary>
    /// Gets or sets the font dot size of the text dot objects
    /// </summary>
    public IEnumerable<string> TextDotFontSize { get; set; } = new List<string>()
    {
      Localization.LocalizeString("5 pt",1727),
      Localization.LocalizeString("6 pt",1728),
      Localization.LocalizeString("7 pt",1729),
      Localization.LocalizeString("8 pt",1730),
      Localization.LocalizeString("9 pt",1731),
      Localization.LocalizeString("10 pt",1732),
      Localization.LocalizeString("11 pt",1733),
      Localization.LocalizeString("12 pt",1734),
      Localization.LocalizeString("13 pt",1735),
      Localization.LocalizeString("14 pt",1736),
      Localization.LocalizeString("15 pt",1737),
      Localization.LocalizeString("20 pt",1738),
      Localization.LocalizeString("25 pt",1739),
      Localization.LocalizeString("30 pt",1740),
      Localization.LocalizeString("35 pt",1741),
      Localization.LocalizeString("40 pt",1742),
      Localization.LocalizeString("45 pt",1743),
      Localization.LocalizeString("50 pt",1744)
    };
    /// <summary>
    /// Index of the selected text dot
    /// </summary>
    public int TextDotFontSizeSelectedIndex { get; set; } = 5;
    #endregion

    #region Visibility Panel

    /// <summary>
    /// Gets or sets a value indicating whether [visibility expander expanded state].
    /// </summary>
    /// <value><c>true</c> if [visibility expander expanded state]; otherwise, <c>false</c>.</value>
    public bool VisibilityExpanderExpandedState { get; set; }
    /// <summary>
    /// Gets or sets a value indicating whether [background color].
    /// </summary>
    /// <value><c>true</c> if [background color]; otherwise, <c>false</c>.</value>
    public bool BackgroundColor
    {
      get { return m_background_color; }
      set
      {
        SetProperty(value, ref m_background_color);
        RaisePropertyChanged(nameof(Vcs));
      }
    }
    bool m_background_color;
    /// <summary>
    /// Gets or sets a value indicating whether [background bitmap].
    /// </summary>
    /// <value><c>true</c> if [background bitmap]; otherwise, <c>false</c>.</value>
    public bool BackgroundBitmap
    {
      get { return m_background_bitmap; }
      private set
      {
        SetProperty(value, ref m_background_bitmap);
        RaisePropertyChanged(nameof(Vcs));
      }
    }
    bool m_background_bitmap;

    /// <summary>
    /// Gets or sets a value indicating whether [wall paper].
    /// </summary>
    /// <value><c>true</c> if [wall paper]; otherwise, <c>false</c>.</value>
    public bool Wallpaper
    {
      get { return m_wallpaper; }
      set
      {
        SetProperty(value, ref m_wallpaper);
        RaisePropertyChanged(nameof(Vcs));
      }
    }
    bool m_wallpaper;
    /// <summary>
    /// Gets or sets a value indicating whether [lights].
    /// </summary>
    /// <value><c>true</c> if [lights]; otherwise, <c>false</c>.</value>
    public bool Lights
    {
      get { return m_lights; }
      set
      {
        SetProperty(value, ref m_lights);
        RaisePropertyChanged(nameof(Vcs));
      }
    }
    bool m_lights;
    /// <summary>
    /// Gets or sets a value indicating whether [clipping planes].
    /// </summary>
    /// <value><c>true</c> if [clipping planes]; otherwise, <c>false</c>.</value>
    public bool ClippingPlanes
    {
      get { return m_clipping_planes; }
      set
      {
        SetProperty(value, ref m_clipping_planes);
        RaisePropertyChanged(nameof(Vcs));
      }
    }
    bool m_clipping_planes;
    /// <summary>
    /// Gets or sets a value indicating whether [only selected objects].
    /// </summary>
    /// <value><c>true</c> if [only selected objects]; otherwise, <c>false</c>.</value>
    public bool OnlySelectedObjects
    {
      get { return m_only_selected_objects; }
      set
      {
        SetProperty(value, ref m_only_selected_objects);
        RaisePropertyChanged(nameof(Vcs));
      }
    }
    bool m_only_selected_objects;
    /// <summary>
    /// Gets or sets a value indicating whether [locked objects].
    /// </summary>
    /// <value><c>true</c> if [locked objects]; otherwise, <c>false</c>.</value>
    public bool LockedObjects
    {
      get { return m_locked_objects; }
      set
      {
        SetProperty(value, ref m_locked_objects);
        RaisePropertyChanged(nameof(Vcs));
      }
    }
    bool m_locked_objects;
    /// <summary>
    /// Gets or sets a value indicating whether [grid].
    /// </summary>
    /// <value><c>true</c> if [grid]; otherwise, <c>false</c>.</value>
    public bool Grid
    {
      get { return m_grid; }
      private set
      {
        SetProperty(value, ref m_grid);
        RaisePropertyChanged(nameof(Vcs));
      }
    }
    bool m_grid;

    /// <summary>
    /// Gets or sets a value indicating whether [grid axes].
    /// </summary>
    /// <value><c>true</c> if [grid axes]; otherwise, <c>false</c>.</value>
    public bool GridAxes
    {
      get { return m_grid_axes; }
      private set
      {
        SetProperty(value, ref m_grid_axes);
        RaisePropertyChanged(nameof(Vcs));
      }
    }
    bool m_grid_axes;
    /// <summary>
    /// Gets or sets a value indicating whether [margins].
    /// </summary>
    /// <value><c>true</c> if [margins]; otherwise, <c>false</c>.</value>
    public bool Margins
    {
      get { return m_margins; }
      private set
      {
        SetProperty(value, ref m_margins);
        RaisePropertyChanged(nameof(Vcs));
      }
    }
    bool m_margins;
    /// <summary>
    /// Gets or sets index of the notes text options selected.
    /// </summary>
    /// <value>The notes text options selected index.</value>
    public int NotesTextOptionsSelectedIndex
    {
      get { return m_notes_text_options_selected_index; }
      private set { SetProperty(value, ref m_notes_text_options_selected_index); }
    }
    int m_notes_text_options_selected_index;
    /// <summary>
    /// Gets or sets the filename text options.
    /// </summary>
    /// <value>The filename text options.</value>
    public IEnumerable<string> TextOptions { get; } = new List<string>()
    {
      Localization.LocalizeString("None", 1745),
      Localization.LocalizeString("Top", 1746),
      Localization.LocalizeString("Bottom", 1747),
    };

    /// <summary>
    /// Gets or sets index of the filename text option selected.
    /// </summary>
    /// <value>The name of the filename text option selected index.</value>
    public int FilenameTextOptionsSelectedIndex
    {
      get { return m_filename_text_options_selected_index; }
      private set
      {
        SetProperty(value, ref m_filename_text_options_selected_index);
        RaisePropertyChanged(nameof(PrintPreviewImage));
      }
    }
    int m_filename_text_options_selected_index;

    /// <summary>
    /// Stores the contents of the textbox to work with "show previews in title" option
    /// </summary>
    private string m_filename_txt = string.Empty;
    #endregion

    /// <summary>
    /// Gets or sets the multiple layouts text.
    /// </summary>
    /// <value>The multiple layouts text.</value>
    public string MultipleLayoutsText { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the scale expander text.
    /// </summary>
    /// <value>The scale expander text.</value>
    public string ScaleExpanderText { get; set; } = string.Concat(g_scale_text, " 100%");

    public bool DestinationSettingsExpanderExpandedState { get; private set; } = true;

    /// <summary>
    /// Gets or sets a value indicating whether [use view port].
    /// </summary>
    /// <value><c>true</c> if [use view port]; otherwise, <c>false</c>.</value>
    public bool UseViewport { get; set; } = true;



    public PrintOptionsViewModel(uint documentSerialNumber, PersistentSettings settings)
    {
      {
        DocumentSerialNumber = documentSerialNumber;

        ConstructPlotScaleList();
        ConstructModelUnitsList();
        ConstructPaperUnitsList();

        // Sets the model units combo box to current doc's unit system
        var doc_units = Localization.UnitSystemName(RhinoDoc.FromRuntimeSerialNumber(DocumentSerialNumber).ModelUnitSystem, true, true, false);
        // This is -1 if the document's unit name is not in the list, for example when the document
        // has no units set.
        CurrentUnitSystem = ModelUnitSystemVm.FindIndex(c => c.Equals(doc_units));
        ModelUnitSystemSelectedIndex = CurrentUnitSystem;

        MatchMaximumPrintableAreaCmd = new RelayCommand<object>(obj => MatchMaximumPrintableAreaEvent());

        MatchViewPortAspectRatioCmd = new RelayCommand<object>(obj => MatchViewPortAspectRatioEvent());
      }
      // This must run after DocumentSerialNumber is set, since both the view list and the active
      // view read the document.
      SelectedViewIndex = GetCurrentActiveView(documentSerialNumber);
      // Settings load last, after the lists they index into are built.
      LoadSettings(settings);
    }

    /// <summary>
    /// Gets a index of the the view the current active view corresponds to.
    /// </summary>
    private int GetCurrentActiveView(uint documentSerialNumber)
    {
      var doc = RhinoDoc.FromRuntimeSerialNumber(documentSerialNumber);
      var view = doc.Views.ActiveView;
      // The view list is read first so it is up to date before the active view is matched against
      // it.
      var views = ViewAndLayoutNames; // I am not sure why, but doc.Views.Any() is stale here and needs to be called before we it.
      var count = 0;
      foreach (var v in views)
      {
        if (v.Key == view.ActiveViewportID.ToString())
        {
          return count;
        }

        count += 1;
      }

      // If the active view is not found, the first view is used.
      return 0;
    }

    /// <summary>
    /// Returns the current viewport that matches the selected index
    /// </summary>
    private RhinoView FindSelectedViewport()
    {
      var doc = RhinoDoc.FromRuntimeSerialNumber(DocumentSerialNumber);
      var element = ViewAndLayoutNames[SelectedViewIndex];
      // If the key fails to parse, the guid stays empty and Find is given that empty guid.
      Guid.TryParse(element.Key, out var guid);

      var vp_view = doc.Views.Find(guid);

      return vp_view;
    }

    /// <summary>
    /// Loads the saved settings based on the key and default
    /// </summary>
    /// <param name="settings"></param>
    void LoadSettings(PersistentSettings settings)
    {
      LoadDestinationPanelSettings(settings);
      LoadViewandOutputScalePanelSettings(settings);
      LoadMarginsandPositionPanelSettings(settings);
      LoadLinetypesandLineWidthsPanelSettings(settings);
      LoadVisibilityPanelSettings(settings);
    }

    public void SaveSettings(PersistentSettings settings)
    {
      SaveDestinationPanelSettings(settings);
      SaveViewandOutputScalePanelSettings(settings);
      SaveMarginsandPositionPanelSettings(settings);
      SaveLineTypesandLineWidthsPanelSettings(settings);
      SaveVisibilityPanelSettings(settings);
    }

    void LoadDestinationPanelSettings(PersistentSettings settings)
    {
      DestinationSettingsExpanderExpandedState = settings.GetBool(nameof(DestinationSettingsExpanderExpandedState), true);
      // 7 is Letter in InitializePageSizes.
      PageSizeSelectedIndex = settings.GetInteger(nameof(PageSizeSelectedIndex), 7);
      // The defaults match Letter, 8.5 by 11.
      CustomPaperHeight = settings.GetDouble(nameof(CustomPaperHeight), 11.0);
      CustomPaperWidth = settings.GetDouble(nameof(CustomPaperWidth), 8.5);
      // This setter also sets the custom and orientation visibility flags from the stored value.
      CustomPaperSizeUnitsSelectedIndex = settings.GetInteger(nameof(CustomPaperSizeUnitsSelectedIndex), 0);
      Portrait = settings.GetBool(nameof(Portrait), true);
      Landscape = settings.GetBool(nameof(Landscape), false);
      Resolution = settings.GetDouble(nameof(Resolution), 300.0);
      ResolutionDotsSelectedIndex = settings.GetInteger(nameof(ResolutionDotsSelectedIndex), 0);
      VectorOutput = settings.GetBool(nameof(VectorOutput), true);
      RasterOutput = settings.GetBool(nameof(RasterOutput), false);
      // The colour flags load after Resolution and before any Vcs exists; their setters only store
      // the flag while m_vcs is null.
      PrintColor = settings.GetBool(nameof(PrintColor), true);
      DisplayColor = settings.GetBool(nameof(DisplayColor), false);
      BlackAndWhite = settings.GetBool(nameof(BlackAndWhite), false);
    }

    void LoadViewandOutputScalePanelSettings(PersistentSettings settings)
    {
      ViewAndOutputScaleExpanderExpandedState = settings.GetBool(nameof(ViewAndOutputScaleExpanderExpandedState), false);
      // The print area mode is not loaded from settings, even though
      // SaveViewandOutputScalePanelSettings saves it. It always starts as Viewport.
      Extents = false; Window = false; Viewport = true;
      MultipleLayoutsText = settings.GetString(nameof(MultipleLayoutsText), string.Empty);
      PlotScaleSelectedIndex = settings.GetInteger(nameof(PlotScaleSelectedIndex), 0);
      AllLayouts = settings.GetBool(nameof(AllLayouts), false);
      ModelUnitSystemSelectedIndex = settings.GetInteger(nameof(ModelUnitSystemSelectedIndex), 0);
      PaperUnitsSelectedIndex = settings.GetInteger(nameof(PaperUnitsSelectedIndex), 0);
      OnPaperValue = settings.GetDouble(nameof(OnPaperValue), 1.0);
      // 25.4 in the model to 1.0 on paper gives a 1:1 scale for millimetres against inches.
      InModelValue = settings.GetDouble(nameof(InModelValue), 25.4);
    }

    void LoadMarginsandPositionPanelSettings(PersistentSettings settings)
    {
      MarginsandPositionExpanderExpandedState = settings.GetBool(nameof(MarginsandPositionExpanderExpandedState), false);
      // This must come before the values, because the setter decides which margin fields are
      // visible.
      MarginsListSelectedIndex = settings.GetInteger(nameof(MarginsListSelectedIndex), 0);
      // These margin keys are plain strings, not nameof, and must match the names used in
      // SaveMarginsandPositionPanelSettings.
      MarginTopValue = settings.GetDouble("TopValue", 0.0f);
      MarginLeftValue = settings.GetDouble("LeftValue", 0.0f);
      MarginBottomValue = settings.GetDouble("Bottom", 0.0f);
      MarginRightValue = settings.GetDouble("Right", 0.0f);
      // The unit index loads after the margin values. Its setter maps the new index to units and
      // does not rescale the values.
      UnitSelectedIndex = settings.GetInteger(nameof(UnitSelectedIndex), 0);
      CenteredCheckBox = settings.GetBool(nameof(CenteredCheckBox), true);
      OffsetXyFromSelectedIndex = settings.GetInteger(nameof(OffsetXyFromSelectedIndex), 0);
      OffsetX = settings.GetDouble(nameof(OffsetX), 0.0f);
      OffsetY = settings.GetDouble(nameof(OffsetY), 0.0f);
      OffsetXyUnitSelectedIndex = settings.GetInteger(nameof(OffsetXyUnitSelectedIndex), 0);
    }

    void LoadLinetypesandLineWidthsPanelSettings(PersistentSettings settings)
    {
      LinetypesAndLineWidthsExpanderExpandedState = settings.GetBool(nameof(LinetypesAndLineWidthsExpanderExpandedState), false);
      MatchPaternDefinition = settings.GetBool(nameof(MatchPaternDefinition), true);
      MatchViewportDisplay = settings.GetBool(nameof(MatchViewportDisplay), false);
      Scale = settings.GetDouble(nameof(Scale), 1.0f);
      DefaultLineWidthSelectedIndex = settings.GetInteger(nameof(DefaultLineWidthSelectedIndex), 0);
      PointObjects = settings.GetDouble(nameof(PointObjects), 0.5f);
      ArrowHeadSize = settings.GetDouble(nameof(ArrowHeadSize), 2.0f);
      TextDotFontSizeSelectedIndex = settings.GetInteger(nameof(TextDotFontSizeSelectedIndex), 5);
    }

    void LoadVisibilityPanelSettings(PersistentSettings settings)
    {
      VisibilityExpanderExpandedState = settings.GetBool(nameof(VisibilityExpanderExpandedState), false);
      BackgroundColor = settings.GetBool(nameof(BackgroundColor), false);
      BackgroundBitmap = settings.GetBool(nameof(BackgroundBitmap), false);
      Wallpaper = settings.GetBool(nameof(Wallpaper), false);
      Lights = settings.GetBool(nameof(Lights), false);
      ClippingPlanes = settings.GetBool(nameof(ClippingPlanes), false);
      OnlySelectedObjects = settings.GetBool(nameof(OnlySelectedObjects), false);
      LockedObjects = settings.GetBool(nameof(LockedObjects), false);
      Grid = settings.GetBool(nameof(Grid), false);
      GridAxes = settings.GetBool(nameof(GridAxes), false);
      Margins = settings.GetBool(nameof(Margins), false);
      // The key is spelt "NoteText…", not the property name, and must match the save.
      NotesTextOptionsSelectedIndex = settings.GetInteger("NoteTextOptionsSelectedIndex", 0);
      FilenameTextOptionsSelectedIndex = settings.GetInteger(nameof(FilenameTextOptionsSelectedIndex), 0);
    }

    void SaveDestinationPanelSettings(PersistentSettings settings)
    {
      settings.SetBool(nameof(DestinationSettingsExpanderExpandedState), DestinationSettingsExpanderExpandedState);
      settings.SetDouble(nameof(CustomPaperHeight), CustomPaperHeight);
      settings.SetDouble(nameof(CustomPaperWidth), CustomPaperWidth);
      settings.SetInteger(nameof(CustomPaperSizeUnitsSelectedIndex), CustomPaperSizeUnitsSelectedIndex);
      settings.SetInteger(nameof(PageSizeSelectedIndex), PageSizeSelectedIndex);
      settings.SetBool(nameof(Portrait), Portrait);
      settings.SetBool(nameof(Landscape), Landscape);
      settings.SetDouble(nameof(Resolution), Resolution);
      settings.SetInteger(nameof(ResolutionDotsSelectedIndex), ResolutionDotsSelectedIndex);
      settings.SetBool(nameof(VectorOutput), VectorOutput);
      settings.SetBool(nameof(RasterOutput), RasterOutput);
      settings.SetBool(nameof(PrintColor), PrintColor);
      settings.SetBool(nameof(DisplayColor), DisplayColor);
      settings.SetBool(nameof(BlackAndWhite), BlackAndWhite);
    }

    void SaveViewandOutputScalePanelSettings(PersistentSettings settings)
    {
      settings.SetBool(nameof(ViewAndOutputScaleExpanderExpandedState), ViewAndOutputScaleExpanderExpandedState);
      // SelectedViewIndex is saved but not loaded. At start it is taken from the active view
      // instead.
      settings.SetInteger(nameof(SelectedViewIndex), SelectedViewIndex);
      settings.SetBool(nameof(Viewport), Viewport);
      settings.SetBool(nameof(Extents), Extents);
      settings.SetBool(nameof(Window), Window);
      settings.SetString(nameof(MultipleLayoutsText), MultipleLayoutsText);
      settings.SetInteger(nameof(PlotScaleSelectedIndex), PlotScaleSelectedIndex);
      settings.SetBool(nameof(AllLayouts), AllLayouts);
      settings.SetInteger(nameof(PaperUnitsSelectedIndex), PaperUnitsSelectedIndex);
      settings.SetInteger(nameof(ModelUnitSystemSelectedIndex), ModelUnitSystemSelectedIndex);
      settings.SetDouble(nameof(InModelValue), InModelValue);
      settings.SetDouble(nameof(OnPaperValue), OnPaperValue);
    }

    void SaveMarginsandPositionPanelSettings(PersistentSettings settings)
    {
      settings.SetBool(nameof(MarginsandPositionExpanderExpandedState), MarginsandPositionExpanderExpandedState);
      settings.SetInteger(nameof(MarginsListSelectedIndex), MarginsListSelectedIndex);
      // These keys must match the strings read in LoadMarginsandPositionPanelSettings.
      settings.SetDouble("TopValue", MarginTopValue);
      settings.SetDouble("LeftValue", MarginLeftValue);
      settings.SetDouble("Bottom", MarginBottomValue);
      settings.SetDouble("Right", MarginRightValue);
      settings.SetInteger(nameof(UnitSelectedIndex), UnitSelectedIndex);
      settings.SetBool(nameof(CenteredCheckBox), CenteredCheckBox);
      settings.SetInteger(nameof(OffsetXyFromSelectedIndex), OffsetXyFromSelectedIndex);
      // The values are stored under the same text that nameof would give, so
      // LoadMarginsandPositionPanelSettings reads them back.
      settings.SetDouble("OffsetX", OffsetX);
      settings.SetDouble("OffsetY", OffsetY);
      settings.SetInteger(nameof(OffsetXyUnitSelectedIndex), OffsetXyUnitSelectedIndex);
    }

    void SaveLineTypesandLineWidthsPanelSettings(PersistentSettings settings)
    {
      settings.SetBool(nameof(LinetypesAndLineWidthsExpanderExpandedState), LinetypesAndLineWidthsExpanderExpandedState);
      settings.SetBool(nameof(MatchPaternDefinition), MatchPaternDefinition);
      settings.SetBool(nameof(MatchViewportDisplay), MatchViewportDisplay);
      settings.SetDouble(nameof(Scale), Scale);
      settings.SetInteger(nameof(DefaultLineWidthSelectedIndex), DefaultLineWidthSelectedIndex);
      settings.SetDouble(nameof(PointObjects), PointObjects);
      settings.SetDouble(nameof(ArrowHeadSize), ArrowHeadSize);
      settings.SetInteger(nameof(TextDotFontSizeSelectedIndex), TextDotFontSizeSelectedIndex);
    }

    void SaveVisibilityPanelSettings(PersistentSettings settings)
    {
      settings.SetBool(nameof(VisibilityExpanderExpandedState), VisibilityExpanderExpandedState);
      settings.SetBool(nameof(BackgroundColor), BackgroundColor);
      settings.SetBool(nameof(BackgroundBitmap), BackgroundBitmap);
      settings.SetBool(nameof(Wallpaper), Wallpaper);
      settings.SetBool(nameof(Lights), Lights);
      settings.SetBool(nameof(ClippingPlanes), ClippingPlanes);
      settings.SetBool(nameof(OnlySelectedObjects), OnlySelectedObjects);
      settings.SetBool(nameof(LockedObjects), LockedObjects);
      settings.SetBool(nameof(Grid), Grid);
      settings.SetBool(nameof(GridAxes), GridAxes);
      settings.SetBool(nameof(Margins), Margins);
      settings.SetInteger("NoteTextOptionsSelectedIndex", NotesTextOptionsSelectedIndex);
      settings.SetInteger(nameof(FilenameTextOptionsSelectedIndex), FilenameTextOptionsSelectedIndex);
    }
  }
}
