/*
 * Builds an Eto panel with two sliders that edit the cell count and font thickness of grid
 * textures through RdkGridTextureViewModel. Slider notifications flow into CellsChanged and
 * FontThicknessChanged, which write the value into the view model and open or close an undo record
 * around a drag. Changes from the view model come back through ViewModelChanged to SetCells and
 * SetFontThickness. Those unhook the slider handlers while they write, so a refresh does not loop
 * back as an edit. DisplayData reloads the view model first and then both sliders.
 */
using System;
using System.ComponentModel;

using Eto.Forms;
using Eto.Drawing;

using RDK.Utilities;
using RDK.Controls;

using Rhino;
using Rhino.Render;
using Rhino.UI;
using Rhino.UI.Controls;

using Slider = RDK.Controls.Slider;

namespace RDK.RenderContent
{
    [System.Runtime.InteropServices.Guid("54A0D64A-98C2-427A-A354-E3442E10A151")]
    class RdkGridTextureSection : GridTextureSection
    {
        #region --- members ---

        private Label m_cells_text;
        private Label m_font_thickness_text;

        private Slider m_cells_ud;
        private Slider m_font_thickness_ud;

        /// <summary>
        /// Undo record shared by both slider handlers: created when a drag begins and disposed when
        /// it ends, so one drag makes a single undo step.
        /// </summary>
        private InternalRdkViewModel.NewUndoRecord m_grid_undo = null;
        #endregion

        public override LocalizeStringPair Caption => new LocalizeStringPair("Grid Texture Settings",
                                                                      Localization.LocalizeString("Grid Texture Settings", 95));

        public override int SectionHeight => 70;

        #region --- constructor ---

        public RdkGridTextureSection()
        {
            InitializeComponents();
            InitializeLayout();

            LoadComplete += OnLoadComplete;
            UnLoad += OnUnLoad;
        }

        #endregion

        #region --- required overrides ---

        /// <summary>
        /// Links this section to its view model through the Guid attribute on
        /// RdkGridTextureViewModel, which typeof(...).GUID returns.
        /// </summary>
        public override Guid ViewModelId => typeof(RdkGridTextureViewModel).GUID;

        #endregion

        #region --- protected overrides ---

        /// <summary>
        /// Initialize all child controls and views in this method.
        /// </summary>
        private void InitializeComponents()
        {
            m_cells_text = new Label { Text = Localization.LocalizeString("Cells: ", 380), Wrap = WrapMode.None };
            m_font_thickness_text = new Label { Text = Localization.LocalizeString("Font thickness: ", 381), Wrap = WrapMode.None };

            // Decimals 0 keeps the cell slider on whole numbers, matching the integer "cells"
            // parameter the view model writes.
            m_cells_ud =
              new Slider("GridTextureCellsSlider")
              {
                  AllowValuesToCrossRange = true,
                  UsePercentageSign = false,
                  MinValue = 0,
                  MaxValue = 100,
                  MaxValue2 = 360,
                  Decimals = 0
              };

            // Font thickness runs from 0 to 1 with one decimal place.
            m_font_thickness_ud =
              new Slider("GridTextureFontThicknessSlider")
              {
                  UsePercentageSign = false,
                  MinValue = 0,
                  MaxValue = 1,
                  Decimals = 1
              };
        }

        /// <summary>
        /// Layout all child controls and views in this method.
        /// </summary>
        private void InitializeLayout()
        {
            var layout = new TableLayout
            {
                Padding = m_table_padding,
                Spacing = new Size(5, 5)
            };

            // The label cell keeps its natural width while the slider cell takes the remaining
            // horizontal space.
            layout.Rows.Add(new TableRow(new TableCell(m_cells_text, false), new TableCell(m_cells_ud, true)));
            layout.Rows.Add(new TableRow(new TableCell(m_font_thickness_text, false), new TableCell(m_font_thickness_ud, true)));
            // Add an empty row that can be stretched vertically to keep all the above
            // rows together at the top of the layout.
            layout.Rows.Add(null);
            Content = layout;

        }

        #endregion

        #region --- private methods ---

        private void OnLoadComplete(object sender, EventArgs e)
        {
        }

        private void OnUnLoad(object sender, EventArgs e)
        {
        }
        #endregion

        #region --- public methods ---

        /// <summary>
        /// m_control_hook guards against subscribing twice, since SetCells and SetFontThickness
        /// call this pair on every refresh.
        /// </summary>
        public override void RegisterControlEvents()
        {
            if (!m_control_hook)
            {
                m_cells_ud.PropertyChanged += CellsChanged;
                m_font_thickness_ud.PropertyChanged += FontThicknessChanged;
                m_control_hook = true;
            }
        }

        public override void UnRegisterControlEvents()
        {
            if (m_control_hook)
            {
                m_cells_ud.PropertyChanged -= CellsChanged;
                m_font_thickness_ud.PropertyChanged -= FontThicknessChanged;
                m_control_hook = false;
            }
        }

        public override void OnViewModelActivated(object sender, EventArgs e)
        {
            base.OnViewModelActivated(sender, e);
            DisplayData();
        }

        /// <summary>
        /// Every slider notification first goes to ViewPortUpdate; then the property name picks the
        /// action. "Value" writes the cell count, "OnBeginChange" opens an undo record and
        /// "OnEndChanged" closes it.
        /// </summary>
        private void CellsChanged(object sender, PropertyChangedEventArgs e)
        {
            if (ViewModel == null)
                return;

            ViewPortUpdate(e);

            if (e.PropertyName.CompareTo("Value") == 0)
            {
                // SetEventPriority returns the previous priority, which is restored right after
                // the write, so DataChanged applies only to this assignment.
                var eventPriority = ViewModel.SetEventPriority(InternalRdkViewModel.EventPriority.DataChanged);
                ViewModel.Cells = m_cells_ud.Value;
                ViewModel.SetEventPriority(eventPriority);
            }
            // Create copy of changes.
            if (e.PropertyName.Equals("OnBeginChange"))
            {
                m_grid_undo = new InternalRdkViewModel.NewUndoRecord(Localization.LocalizeString("Grid Cells value changed", 1981), ViewModel);
            }
            // Commit changes to render content
            if (e.PropertyName.Equals("OnEndChanged") && m_grid_undo != null)
            {
                m_grid_undo.Dispose();
            }
        }

        /// <summary>
        /// Same flow as CellsChanged, applied to font thickness and sharing the same undo field.
        /// </summary>
        private void FontThicknessChanged(object sender, PropertyChangedEventArgs e)
        {
            if (ViewModel == null)
                return;

            ViewPortUpdate(e);

            if (e.PropertyName.CompareTo("Value") == 0)
            {
                var eventPriority = ViewModel.SetEventPriority(InternalRdkViewModel.EventPriority.DataChanged);
                ViewModel.FontThickness = m_font_thickness_ud.Value;
                ViewModel.SetEventPriority(eventPriority);
            }
            // Create copy of changes.
            if (e.PropertyName.Equals("OnBeginChange"))
            {
                m_grid_undo = new InternalRdkViewModel.NewUndoRecord(Localization.LocalizeString("Grid font thickness value changed", 1982), ViewModel);
            }
            // Commit changes to render content
            if (e.PropertyName.Equals("OnEndChanged") && m_grid_undo != null)
            {
                m_grid_undo.Dispose();
            }
        }

        /// <summary>
        /// Slider handlers are unhooked while the value is set, or setting Value would fire
        /// CellsChanged and write the same number back to the view model.
        /// </summary>
        private void SetCells()
        {
            UnRegisterControlEvents();

            // A null Cells value puts the slider in its varies state instead of showing a number.
            if (!ViewModel.Cells.HasValue)
                m_cells_ud.Varies = true;
            else
            {
                m_cells_ud.Varies = false;
                // The view model holds a double and the slider a float, so the value is narrowed
                // here.
                m_cells_ud.Value = (float)ViewModel.Cells.Value;
            }

            RegisterControlEvents();
        }

        private void SetFontThickness()
        {
            UnRegisterControlEvents();

            if (!ViewModel.FontThickness.HasValue)
                m_font_thickness_ud.Varies = true;
            else
            {
                m_font_thickness_ud.Varies = false;
                m_font_thickness_ud.Value = (float)ViewModel.FontThickness.Value;
            }

            RegisterControlEvents();
        }

        /// <summary>
        /// Only the two grid properties are routed to the sliders; any other name is left to the
        /// base class.
        /// </summary>
        public override void ViewModelChanged(object sender, PropertyChangedEventArgs e)
        {
            base.ViewModelChanged(sender, e);

            if (e.PropertyName.CompareTo("Cells") == 0)
                SetCells();

            if(e.PropertyName.CompareTo("FontThickness") == 0)
                SetFontThickness();
        }

        public override void CanVaries(bool can)
        {
        }

        /// <summary>
        /// The view model must reload from the content before the sliders read it, so this order
        /// matters.
        /// </summary>
        public override void DisplayData()
        {
            ViewModel.DisplayData();
            SetCells();
            SetFontThickness();
        }

        #endregion
    }
}
