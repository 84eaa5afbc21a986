/*
 * Builds the arrowhead panel for a dimension style. It holds two dimension arrowheads, each with a
 * block dropdown, the arrow size and fit mode, a checkbox for drawing the dimension line when the
 * arrows sit outside, and then the leader arrowhead and leader size. Every control binds to a
 * StyleViewModel property. All three block dropdowns take their items from ArrowBlockList but keep
 * their own selected index and enabled flag. The six labels are kept in a list so that
 * ResizeArrowLabels can give them one common width after layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.UI;

namespace Commands.UI.AnnotationStyles
{
  class ArrowPanel : StyleBasePanel
  {
    /// <summary>
    /// Holds the six labels in the order given by the index comments, and the layout picks them out
    /// by those indices.
    /// </summary>
    List<Eto.Forms.Label> labels;

    private Rhino.UI.Controls.NumericUpDownWithUnitParsing m_size_up_down;
    private Eto.Forms.DropDown m_arrow_block_dropdown1;
    private Rhino.UI.Controls.AnnotationArrowheadControl m_arrowhead_control_1;
    private Eto.Forms.DropDown m_arrow_block_dropdown2;
    private Rhino.UI.Controls.AnnotationArrowheadControl m_arrowhead_control_2;

    private Eto.Forms.DropDown m_leader_arrow_block_dropdown;
    private Rhino.UI.Controls.AnnotationArrowheadControl m_leader_arrowhead_control;
    private Rhino.UI.Controls.NumericUpDownWithUnitParsing m_leader_size_up_down;

    public ArrowPanel() : base(true)
    {
      InitializeComponents();
    }

    /// <summary>
    /// Gives all three block dropdowns the same fixed width of 175, so they line up in the rows.
    /// </summary>
    Eto.Forms.DropDown CreateArrowDropDown()
    {
      return new Eto.Forms.DropDown { Width = 175 };
    }

    private void InitializeComponents()
    {

      // The stepper is built with length parsing turned on and set to three decimal places.
      m_size_up_down = new Rhino.UI.Controls.NumericUpDownWithUnitParsing(useLengthParsing: true)
      {
        DecimalPlaces = 3,
        Increment = 0.1
      };
      m_size_up_down.BindDataContext(c => c.Value, (StyleViewModel m) => m.ArrowSize);

      m_arrow_block_dropdown1 = CreateArrowDropDown();
      m_arrow_block_dropdown1.BindDataContext(c => c.DataStore, (StyleViewModel m) => m.ArrowBlockList);
      m_arrow_block_dropdown1.SelectedIndexBinding.BindDataContext((StyleViewModel m) => m.ArrowBlockListSelectedIndex1);
      m_arrow_block_dropdown1.BindDataContext(c => c.Enabled, (StyleViewModel m) => m.ArrowBlockList1Enabled);
      // Keep both Block dropdown menu selections synced
      m_arrow_block_dropdown1.SelectedIndexChanged += (object sender, EventArgs args) =>
      {
        // This handler reads m_arrow_block_dropdown2 when it fires, so it depends on that field
        // being assigned further down before any selection change happens. Setting the second
        // index also pushes through that dropdown's own binding, so ArrowBlockListSelectedIndex2
        // follows ArrowBlockListSelectedIndex1.
        m_arrow_block_dropdown2.SelectedIndex = m_arrow_block_dropdown1.SelectedIndex;
      };

      m_arrowhead_control_1 = new Rhino.UI.Controls.AnnotationArrowheadControl();
      m_arrowhead_control_1.SelectedValueBinding.BindDataContext((StyleViewModel m) => m.ArrowheadType1);

      m_arrow_block_dropdown2 = CreateArrowDropDown();
      m_arrow_block_dropdown2.BindDataContext(c => c.DataStore, (StyleViewModel m) => m.ArrowBlockList);
      m_arrow_block_dropdown2.SelectedIndexBinding.BindDataContext((StyleViewModel m) => m.ArrowBlockListSelectedIndex2);
      m_arrow_block_dropdown2.BindDataContext(c => c.Enabled, (StyleViewModel m) => m.ArrowBlockList2Enabled);

      m_arrowhead_control_2 = new Rhino.UI.Controls.AnnotationArrowheadControl();
      m_arrowhead_control_2.SelectedValueBinding.BindDataContext((StyleViewModel m) => m.ArrowheadType2);

      var fit_arrow_drop = new Eto.Forms.EnumDropDown<Rhino.DocObjects.DimensionStyle.ArrowFit>();
      // SingleOrDefault returns a default pair, whose Value is null, for an enum value with no
      // description, and the fallback then shows empty text. A key listed twice in
      // FixArrowDescriptions would make SingleOrDefault throw.
      fit_arrow_drop.GetText = (v) => StyleViewModel.FixArrowDescriptions.SingleOrDefault(kvp => kvp.Key == v).Value ?? "";
      fit_arrow_drop.SelectedValueBinding.BindDataContext((StyleViewModel m) => m.FitArrow);

      var draw_dim_line_check = NewCheckBox(Rhino.UI.Localization.LocalizeString("Draw dimension line between extension lines if arrows are outside", 1120), false);
      draw_dim_line_check.CheckedBinding.BindDataContext((StyleViewModel m) => m.ForceDimensionLineBetweenExtensionLines);

      m_leader_arrow_block_dropdown = CreateArrowDropDown();
      m_leader_arrow_block_dropdown.BindDataContext(c => c.DataStore, (StyleViewModel m) => m.ArrowBlockList);
      m_leader_arrow_block_dropdown.SelectedIndexBinding.BindDataContext((StyleViewModel m) => m.LeaderArrowBlockListSelectedIndex);
      m_leader_arrow_block_dropdown.BindDataContext(c => c.Enabled, (StyleViewModel m) => m.LeaderArrowBlockListEnabled);

      m_leader_arrowhead_control = new Rhino.UI.Controls.AnnotationArrowheadControl();
      m_leader_arrowhead_control.SelectedValueBinding.BindDataContext((StyleViewModel m) => m.LeaderArrowheadType);

      m_leader_size_up_down = NewNumericStepper(3, 0.1);
      // Raises the largest number of decimals the leader size may show to 6, so finer values are
      // still visible beyond the base places set by the helper.
      m_leader_size_up_down.MaximumDecimalPlaces = 6;
      m_leader_size_up_down.ValueBinding.BindDataContext((StyleViewModel m) => m.LeaderArrowSize);

      labels = new List<Eto.Forms.Label>()
      {
        NewEditControlLabel(Rhino.UI.Localization.LocalizeString("Arrowhead 1:", this, 1006)), //0
        NewEditControlLabel(Rhino.UI.Localization.LocalizeString("Arrowhead 2:", this, 1007)), //1
        NewEditControlLabel(Rhino.UI.Localization.LocalizeString("Arrow size:", this, 1008)), //2
        NewEditControlLabel(Rhino.UI.Localization.LocalizeString("Fit arrow:", 1894)), //3
        NewEditControlLabel(Rhino.UI.Localization.LocalizeString("Leader arrowhead:", this, 21)), //4
        NewEditControlLabel(Rhino.UI.Localization.LocalizeString("Leader arrow size:", this, 22))  //5
      };

      foreach (var lbl in labels)
      {
        // Double-clicking a label fixes its width at 90. If that is the widest label, a later
        // ResizeArrowLabels call spreads 90 to all six.
        lbl.MouseDoubleClick += (s, e) =>
        {
          (s as Eto.Forms.Label).Width = 90;
        };
      }

      // The arrows, the checkbox and the leader controls each sit in their own nested table, so
      // each table sizes its label column on its own. That is why ResizeArrowLabels is needed to
      // line the labels up across groups.
      Content = new Eto.Forms.TableLayout() // Entire panel
      {
        Spacing = StandardLayout.Spacing,
        Padding = new Eto.Drawing.Padding(0),

        Rows =
        {
          new Eto.Forms.TableLayout() // Arrow stuff
          {
            Spacing = StandardLayout.Spacing,
            Padding = new Eto.Drawing.Padding(0),
            Rows =
            {
              new Eto.Forms.TableRow(labels[0], m_arrowhead_control_1, m_arrow_block_dropdown1, null),
              new Eto.Forms.TableRow(labels[1], m_arrowhead_control_2, m_arrow_block_dropdown2, null),
              new Eto.Forms.TableRow(labels[2], m_size_up_down, null),
              new Eto.Forms.TableRow(labels[3], fit_arrow_drop, null)
            }
          },

          new Eto.Forms.TableLayout() // fit dimension checkbox
          {
            Spacing = StandardLayout.Spacing,
            Padding = new Eto.Drawing.Padding(0),
            Rows =
            {
              new Eto.Forms.TableRow(draw_dim_line_check, null)
            }
          },

          new Eto.Forms.TableLayout() // Stuff for leader arrowheads
          {
            Spacing = StandardLayout.Spacing,
            Padding = new Eto.Drawing.Padding(0),
            Rows =
            {
              new Eto.Forms.TableRow(new Eto.Forms.Label(){Text = "", Height = 20}),
              new Eto.Forms.TableRow(labels[4], m_leader_arrowhead_control, m_leader_arrow_block_dropdown, null),
              new Eto.Forms.TableRow(labels[5], m_leader_size_up_down, null),
              null //spacer
            }
          }
        }
      };
    }

    /// <summary>
    /// Finds the widest label and gives every label that width. For widths of 80, 95 and 110, all
    /// six become 110. If the largest width is 0 or less, which is the case before layout or while
    /// widths are left to auto sizing, nothing changes.
    /// </summary>
    public void ResizeArrowLabels()
    {
      // Max throws on an empty sequence, but the constructor always fills labels with six entries
      // before this can be called.
      int width = labels.Max(lbl => lbl.Width);
      if (width > 0)
      {
        foreach (var lbl in labels)
        {
          lbl.Width = width;
        }
      }
    }
  }
}
