/*
 * Builds a collapsible panel that plots one colour channel of a texture along the U, V or W axis.
 * The panel has five toggle buttons for red, blue, green, alpha and luminance, three axis radio
 * buttons, and three sliders from 0 to 1 that hold the other coordinates. A user edit changes the
 * view model's TextureGraphInfo in place, stores it back, and calls SetTextureGraphInfo. That
 * method unhooks the control events, makes every control match the info, hooks the events again
 * and redraws. View model notifications arrive through ViewModelChanged and feed
 * GraphSectionFunction, which the graph control samples through CalculateV. A slider drag between
 * its begin and end notifications is wrapped in one undo record.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.Geometry;
using Rhino.Render;
using Rhino.Runtime;
using Rhino.UI;
using Rhino.UI.Controls;
using RDK;
using RDK.Controls;
using RDK.Utilities;
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using DocObjects = Rhino.DocObjects;
using Rhino.Collections;

namespace RDK.RenderContent
{
    /// <summary>
    /// Section paired with RdkGraphViewModel through ViewModelId; it starts collapsed.
    /// </summary>
    [System.Runtime.InteropServices.Guid("E854980D-D2CB-4328-85B8-FFBCA636C8A8")]

    class RdkGraphSection : GraphSection
    {
        RDK.Controls.GraphControl m_graph_control;
        GraphSectionFunction m_graph_funtion;
        ToggleColorButton m_r_btn;
        ToggleColorButton m_g_btn;
        ToggleColorButton m_b_btn;
        ToggleColorButton m_a_btn;
        ToggleColorButton m_l_btn;
        RadioButton m_u_rb;
        RadioButton m_v_rb;
        RadioButton m_w_rb;
        RDK.Controls.Slider m_edit_u;
        RDK.Controls.Slider m_edit_v;
        RDK.Controls.Slider m_edit_w;
        /// <summary>
        /// Undo record opened when a slider drag begins and disposed when the drag ends, so the
        /// whole drag counts as one undo step.
        /// </summary>
        InternalRdkViewModel.NewUndoRecord m_graph_undo;

        public override LocalizeStringPair Caption
        {
            get
            {
                return new LocalizeStringPair("Graph", Localization.LocalizeString("Graph", 417));
            }
        }

        public override bool InitiallyExpanded
        {
            get
            {
                return false;
            }
        }

        public override int SectionHeight
        {
            get
            {
                // Adds padding above and below the content. For example, content 150 high with a
                // padding value of 5 reports 160.
                return (Content.Height + (2 * Section.m_table_padding_int_value));
            }
        }


        public RdkGraphSection()
        {
            // Controls must exist before the layout places them and before RegisterControlEvents
            // subscribes to them.
            InitializeComponents();
            InitializeLayout();
            RegisterControlEvents();
        }

        public override System.Guid ViewModelId
        {
            get
            {
                // Type.GUID returns the value of the Guid attribute on RdkGraphViewModel, which
                // ties this section to that view model.
                return typeof(RdkGraphViewModel).GUID;
            }
        }

        private void InitializeComponents()
        {
            m_graph_funtion = new GraphSectionFunction();
            m_graph_control= new RDK.Controls.GraphControl();
            m_graph_control.Height = 90;
            m_graph_control.Width = 250;
            // The function is attached here once. Later graph info and evaluator updates go into
            // the same object, and the control is then invalidated.
            m_graph_control.SetGraphFunction(m_graph_funtion);

            m_r_btn = new ToggleColorButton {ToolTip = Localization.LocalizeString("Red", 334), Color1 = Colors.Red};
            m_b_btn = new ToggleColorButton {ToolTip = Localization.LocalizeString("Blue", 418), Color1 = Colors.Blue};
            m_g_btn = new ToggleColorButton {ToolTip = Localization.LocalizeString("Green",419), Color1 = Colors.Green};
            m_a_btn = new ToggleColorButton {ToolTip = Localization.LocalizeString("Alpha",420), Alpha = true};
            m_l_btn = new ToggleColorButton {ToolTip = Localization.LocalizeString("Luminance", 421), Color1 = Colors.LightCyan, Luminocity = true };
            m_u_rb = new RadioButton {Text = Localization.LocalizeString("U", 423) };
            m_v_rb = new RadioButton { Text = Localization.LocalizeString("V", 424) };
            m_w_rb = new RadioButton { Text = Localization.LocalizeString("W", 425) };
            m_edit_u = new RDK.Controls.Slider("GraphEditUSlider");
            m_edit_u.UsePercentageSign = false;
            // Each slider holds a coordinate in the range 0 to 1 with two decimals, matching the
            // range CalculateV clamps to.
            m_edit_u.MinValue = 0.0f;
            m_edit_u.MaxValue = 1;
            m_edit_u.Decimals = 2;
            m_edit_v = new RDK.Controls.Slider("GraphEditVSlider");
            m_edit_v.UsePercentageSign = false;
            m_edit_v.MinValue = 0.0f;
            m_edit_v.MaxValue = 1;
            m_edit_v.Decimals = 2;
            m_edit_w = new RDK.Controls.Slider("GraphEditWSlider");
            m_edit_w.UsePercentageSign = false;
            m_edit_w.MinValue = 0.0f;
            m_edit_w.MaxValue = 1;
            m_edit_w.Decimals = 2;
        }

        /// <summary>
        /// Lays out the controls in this section.
        /// </summary>
        private void InitializeLayout()
        {
            // Channel buttons stack in one column beside the graph. The trailing null row absorbs
            // extra height so the buttons stay packed at the top.
            TableLayout channel_table = new TableLayout
            {
                Spacing = new Size(4, 4),
                Rows =
                {
                    new TableRow(m_r_btn),
                    new TableRow(m_b_btn),
                    new TableRow(m_g_btn),
                    new TableRow(m_a_btn),
                    new TableRow(m_l_btn),
                    null
                }
            };

            // Radio cells keep their natural width, while the three sliders share the remaining
            // width.
            TableLayout uv_table = new TableLayout
            {
                Spacing = new Size(0, 0),
                Rows =
                {
                    new TableRow(
                        new TableCell(m_u_rb,false),
                        new TableCell(m_edit_u, true),
                        new TableCell(m_v_rb,false),
                        new TableCell(m_edit_v, true),
                        new TableCell(m_w_rb,false),
                        new TableCell(m_edit_w, true)
                        ),
                    null
                }
            };
            // The graph cell scales with the panel width while the button column keeps its size.
            TableLayout horisontal_table = new TableLayout
            {
                Padding = m_table_padding,
                Spacing = new Size(5, 5),
                Rows =
                {
                        new TableRow(
                            new TableCell { Control = m_graph_control, ScaleWidth = true },
                            new TableCell { Control = channel_table, ScaleWidth = false }),
                    null
                }
            };

            TableLayout panel_layout = new TableLayout
            {
                Padding = m_table_padding,
                Spacing = new Size(5, 0),
                Rows =
                {
                    new TableRow
                    {
                        Cells =
                        {
                            new TableCell { Control = horisontal_table }
                        }
                    },
                    new TableRow
                    {
                        Cells =
                        {
                            new TableCell { Control = uv_table }
                        }
                    },
                    null
                }
            };
            m_edit_v.LostFocus += edit_lost_focus;
            Content = panel_layout;
        }

        private void edit_lost_focus(object ender, System.EventArgs e)
        {

        }

        private void OnLoading(object sender, System.EventArgs e)
        {
        }

        private void OnUnLoad(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Records that the UI has event hooks.
        /// </summary>
        public override void RegisterControlEvents()
        {
            

            // m_control_hook keeps each handler from being subscribed twice when this is called
            // repeatedly, for example by SetTextureGraphInfo.
            if (!(m_control_hook))
            {
                m_r_btn.MouseDown += OnRClicked;
                m_g_btn.MouseDown += OnGClicked;
                m_b_btn.MouseDown += OnBClicked;
                m_a_btn.MouseDown += OnAClicked;
                m_l_btn.MouseDown += OnLClicked;
                m_u_rb.CheckedChanged += OnUCheckedChanged;
                m_v_rb.CheckedChanged += OnVCheckedChanged;
                m_w_rb.CheckedChanged += OnWCheckedChanged;
                m_edit_u.PropertyChanged += OnUChanged;
                m_edit_v.PropertyChanged += OnVChanged;
                m_edit_w.PropertyChanged += OnWChanged;
                m_control_hook = true;
            }
        }
        /// <summary>
        /// Records that the UI no longer has event hooks.
        /// </summary>
        public override void UnRegisterControlEvents()
        {
            if (m_control_hook)
            {
                m_r_btn.MouseDown -= OnRClicked;
                m_g_btn.MouseDown -= OnGClicked;
                m_b_btn.MouseDown -= OnBClicked;
                m_a_btn.MouseDown -= OnAClicked;
                m_l_btn.MouseDown -= OnLClicked;
                m_u_rb.CheckedChanged -= OnUCheckedChanged;
                m_v_rb.CheckedChanged -= OnVCheckedChanged;
                m_w_rb.CheckedChanged -= OnWCheckedChanged;
                m_edit_u.PropertyChanged -= OnUChanged;
                m_edit_v.PropertyChanged -= OnVChanged;
                m_edit_w.PropertyChanged -= OnWChanged;
                m_control_hook = false;
            }
        }

        /// <summary>
        /// Handles every property change from the U slider. Only "Value", "OnBeginChange" and
        /// "OnEndChanged" are acted on here.
        /// </summary>
        void OnUChanged(object sender, PropertyChangedEventArgs e)
        {
            if (ViewModel == null) return;
            ViewPortUpdate(e);


            if (e.PropertyName.CompareTo("Value") == 0)
            {
                // The view model's event priority is raised to RefreshNow around the write, and
                // the previous priority is passed back afterwards.
                InternalRdkViewModel.EventPriority priority = ViewModel.SetEventPriority(InternalRdkViewModel.EventPriority.RefreshNow);
                TextureGraphInfo tgi = ViewModel.TextureGraphInfo;
                if (tgi != null)
                {
                    // The slider value becomes the fixed U coordinate. SetTextureGraphInfo then
                    // resyncs the controls and redraws the graph.
                    tgi.SetAmountU(m_edit_u.Value);
                    ViewModel.TextureGraphInfo = tgi;
                    ViewModel.SetEventPriority(priority);
                    SetTextureGraphInfo(tgi);
                }
            }
            if (e.PropertyName.Equals("OnBeginChange"))
            {
                // Opens the undo record at the start of a drag, so the value changes that follow
                // are grouped under one caption.
                m_graph_undo = new InternalRdkViewModel.NewUndoRecord(Localization.LocalizeString("Texture graph changed", 429), ViewModel);
            }

            if (e.PropertyName.Equals("OnEndChanged"))
            {
                if (m_graph_undo != null)
                    m_graph_undo.Dispose();
            }


        }
        /// <summary>
        /// Same flow as OnUChanged, applied to the V coordinate.
        /// </summary>
        void OnVChanged(object sender, PropertyChangedEventArgs e)
        {
            if (ViewModel == null) return;
            ViewPortUpdate(e);


            if (e.PropertyName.CompareTo("Value") == 0)
            {
                InternalRdkViewModel.EventPriority priority = ViewModel.SetEventPriority(InternalRdkViewModel.EventPriority.RefreshNow);
                TextureGraphInfo tgi = ViewModel.TextureGraphInfo;
                if (tgi != null)
                {
                    tgi.SetAmountV(m_edit_v.Value);
                    ViewModel.TextureGraphInfo = tgi;
                    ViewModel.SetEventPriority(priority);
                    SetTextureGraphInfo(tgi);
                }
            }
            if (e.PropertyName.Equals("OnBeginChange"))
            {
                m_graph_undo = new InternalRdkViewModel.NewUndoRecord(Localization.LocalizeString("Texture graph changed", 429), ViewModel);
            }

            if (e.PropertyName.Equals("OnEndChanged"))
            {
                if (m_graph_undo != null)
                    m_graph_undo.Dispose();
            }
        }

        /// <summary>
        /// Same flow as OnUChanged, applied to the W coordinate.
        /// </summary>
        void OnWChanged(object sender, PropertyChangedEventArgs e)
        {
            if (ViewModel == null) return;
            ViewPortUpdate(e);


            if (e.PropertyName.CompareTo("Value") == 0)
            {
                InternalRdkViewModel.EventPriority priority = ViewModel.SetEventPriority(InternalRdkViewModel.EventPriority.RefreshNow);
                TextureGraphInfo tgi = ViewModel.TextureGraphInfo;
                if (tgi != null)
                {
                    tgi.SetAmountW(m_edit_w.Value);
                    ViewModel.TextureGraphInfo = tgi;
                    ViewModel.SetEventPriority(priority);
                    SetTextureGraphInfo(tgi);
                }
            }

            if (e.PropertyName.Equals("OnBeginChange"))
            {
                m_graph_undo = new InternalRdkViewModel.NewUndoRecord(Localization.LocalizeString("Texture graph changed", 429), ViewModel);
            }

            if (e.PropertyName.Equals("OnEndChanged"))
            {
                if (m_graph_undo != null)
                    m_graph_undo.Dispose();
            }
        }
        void OnUCheckedChanged(object sender, EventArgs e)
        {
            // CheckedChanged also fires when a button is unchecked. Only a check changes the
            // active axis.
            if (m_u_rb.Checked== true)
            {
                TextureGraphInfo tgi = ViewModel.TextureGraphInfo;
                if (tgi != null)
                {
                    tgi.SetActiveAxis(TextureGraphInfo.Axis.kU);
                    ViewModel.TextureGraphInfo = tgi;
                    SetTextureGraphInfo(tgi);
                }
            }
        }

        void OnVCheckedChanged(object sender, EventArgs e)
        {
            if (m_v_rb.Checked == true)
            {
                TextureGraphInfo tgi = ViewModel.TextureGraphInfo;
                if (tgi != null)
                {
                    tgi.SetActiveAxis(TextureGraphInfo.Axis.kV);
                    ViewModel.TextureGraphInfo = tgi;
                    SetTextureGraphInfo(tgi);
                }
            }
        }

        void OnWCheckedChanged(object sender, EventArgs e)
        {
            if (m_w_rb.Checked == true)
            {
                TextureGraphInfo tgi = ViewModel.TextureGraphInfo;
                if (tgi != null)
                {
                    tgi.SetActiveAxis(TextureGraphInfo.Axis.kW);
                    ViewModel.TextureGraphInfo = tgi;
                    SetTextureGraphInfo(tgi);
                }
            }
        }


        /// <summary>
        /// Makes red the plotted channel and sets the five toggle buttons exclusively.
        /// SetTextureGraphInfo then sets the same states again from the info.
        /// </summary>
        void OnRClicked(object sender, EventArgs e)
        {
            TextureGraphInfo tgi = ViewModel.TextureGraphInfo;
            if (tgi != null)
            {
                tgi.SetActiveChannel(TextureGraphInfo.Channel.kRed);
                ViewModel.TextureGraphInfo = tgi;
                m_r_btn.Checked = true;
                m_b_btn.Checked = false;
                m_g_btn.Checked = false;
                m_a_btn.Checked = false;
                m_l_btn.Checked = false;

                SetTextureGraphInfo(tgi);
            }
        }
        void OnBClicked(object sender, EventArgs e)
        {
            TextureGraphInfo tgi = ViewModel.TextureGraphInfo;
            if (tgi != null)
            {
                tgi.SetActiveChannel(TextureGraphInfo.Channel.kBlue);
                ViewModel.TextureGraphInfo = tgi;
                m_r_btn.Checked = false;
                m_b_btn.Checked = true;
                m_g_btn.Checked = false;
                m_a_btn.Checked = false;
                m_l_btn.Checked = false;
                SetTextureGraphInfo(tgi);
            }
        }
        void OnGClicked(object sender, EventArgs e)
        {
            TextureGraphInfo tgi = ViewModel.TextureGraphInfo;
            if (tgi != null)
            {
                tgi.SetActiveChannel(TextureGraphInfo.Channel.kGreen);
                ViewModel.TextureGraphInfo = tgi;
                m_r_btn.Checked = false;
                m_b_btn.Checked = false;
                m_g_btn.Checked = true;
                m_a_btn.Checked = false;
                m_l_btn.Checked = false;
                SetTextureGraphInfo(tgi);
            }
        }
        void OnAClicked(object sender, EventArgs e)
        {
            TextureGraphInfo tgi = ViewModel.TextureGraphInfo;
            if (tgi != null)
            {
                tgi.SetActiveChannel(TextureGraphInfo.Channel.kAlpha);
                ViewModel.TextureGraphInfo = tgi;
                m_r_btn.Checked = false;
                m_b_btn.Checked = false;
                m_g_btn.Checked = false;
                m_a_btn.Checked = true;
                m_l_btn.Checked = false;
                SetTextureGraphInfo(tgi);
            }
        }
        void OnLClicked(object sender, EventArgs e)
        {
            TextureGraphInfo tgi = ViewModel.TextureGraphInfo;
            if (tgi != null)
            {
                tgi.SetActiveChannel(TextureGraphInfo.Channel.kLum);
                ViewModel.TextureGraphInfo = tgi;
                m_r_btn.Checked = false;
                m_b_btn.Checked = false;
                m_g_btn.Checked = false;
                m_a_btn.Checked = false;
                m_l_btn.Checked = true;
                SetTextureGraphInfo(tgi);
            }
        }


        /// <summary>
        /// Adds nothing beyond the base activation behaviour.
        /// </summary>
        public override void OnViewModelActivated(object sender, System.EventArgs e)
        {
            base.OnViewModelActivated(sender, e);
        }

        /// <summary>
        /// Pushes the info into the graph function and then makes every control match it.
        /// </summary>
        private void SetTextureGraphInfo(TextureGraphInfo tgi)
        {
            if (tgi == null)
                return;

            m_graph_funtion.SetGraphInfo(tgi);


            // Events are unhooked so the Checked and Value assignments below don't re-enter the
            // handlers and write back into the view model.
            UnRegisterControlEvents();

            m_u_rb.Checked = false;
            m_v_rb.Checked = false;
            m_w_rb.Checked = false;

            // The slider for the active axis is disabled because the graph varies along that axis.
            // With axis V, the U and W sliders stay enabled and fix the other two coordinates.
            switch (tgi.ActiveAxis())
            {
                case TextureGraphInfo.Axis.kU:
                    {
                        m_u_rb.Checked = true;

                        m_edit_v.Enabled = true;
                        m_edit_w.Enabled = true;
                        m_edit_u.Enabled = false;
                    }
                    break;
                case TextureGraphInfo.Axis.kV:
                    {
                        m_v_rb.Checked = true;

                        m_edit_u.Enabled = true;
                        m_edit_w.Enabled = true;
                        m_edit_v.Enabled = false;
                    }
                    break;
                case TextureGraphInfo.Axis.kW:
                    {
                        m_w_rb.Checked = true;

                        m_edit_u.Enabled = true;
                        m_edit_v.Enabled = true;
                        m_edit_w.Enabled = false;
                    }
                    break;
            }
                Eto.Drawing.Color color = SystemColors.Control;
                if (HostUtils.RunningOnWindows)
                {
                    color = Utilities.RdkUtilities.PanelBackgroundColor();
                }
                Eto.Drawing.Color active_color = Colors.Aquamarine;
                if (HostUtils.RunningOnWindows)
                {
                    active_color = Utilities.RdkUtilities.SelectedBackgroundColor();
                }
                // All five buttons are cleared first so exactly one is checked afterwards,
                // provided the channel matches a case.
                m_r_btn.Checked = false;
                m_g_btn.Checked = false;
                m_b_btn.Checked = false;
                m_a_btn.Checked = false;
                m_l_btn.Checked = false;

                switch (tgi.ActiveChannel())
                {
                    case TextureGraphInfo.Channel.kRed:
                        {
                            m_r_btn.Checked = true;
                        }
                        break;
                    case TextureGraphInfo.Channel.kGreen:
                        {
                            m_g_btn.Checked = true;
                        }
                        break;
                    case TextureGraphInfo.Channel.kBlue:
                        {
                            m_b_btn.Checked = true;
                        }
                        break;
                    case TextureGraphInfo.Channel.kAlpha:
                        {
                            m_a_btn.Checked = true;
                        }
                        break;
                    case TextureGraphInfo.Channel.kLum:
                        {
                            m_l_btn.Checked = true;
                        }
                        break;
                }
                // Sliders hold floats, so each amount is narrowed. It is assigned only when it
                // differs from the slider's current value.
                double u = tgi.AmountU();
                if (m_edit_u.Value != u)
                {
                    m_edit_u.Value = (float)tgi.AmountU();
                }
                double v = tgi.AmountV();
                if (m_edit_v.Value != v)
                {
                    m_edit_v.Value = (float)tgi.AmountV();
                }
                double w = tgi.AmountW();
                if (m_edit_w.Value != w)
                {
                    m_edit_w.Value = (float)tgi.AmountW();
                }






            RegisterControlEvents();

            // Redraws the graph so it samples the updated function.
            m_graph_control.Invalidate();

        }
        private void SetTextureEvaluator(TextureEvaluator te)
        {
            m_graph_funtion.SetTextureEvaluator(te);
        }


        /// <summary>
        /// Routes view model notifications by property name: new graph info resyncs the controls,
        /// and a new evaluator goes to the graph function.
        /// </summary>
        public override void ViewModelChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("TextureGraphInfo"))
            {
                TextureGraphInfo tgi = ViewModel.TextureGraphInfo;
                SetTextureGraphInfo(tgi);
            }
            else if (e.PropertyName.Equals("TextureEvaluator"))
            {
                TextureEvaluator te = ViewModel.TextureEvaluator;
                SetTextureEvaluator(te);
            }
        }


        /// <summary>
        /// Called to say whether or not a control or controls have a varying amount.
        /// </summary>
        public override void CanVaries(bool can)
        {
        }

        public override void DisplayData()
        {
            // Passes the request to the view model, which debounces it with its timer.
            ViewModel.DisplayData();
        }
    }

    /// <summary>
    /// Supplies the y value that the graph control plots for each position along the active axis.
    /// </summary>
    class GraphSectionFunction : RDK.Controls.GraphFunction
    {
        /// <summary>
        /// Upper clamp for each coordinate, so an input of 1.0 is sampled just below 1.
        /// </summary>
        double dAlmostOne = 0.999999999999;
        /// <summary>
        /// Zero vector passed as both ray differentials to GetColor.
        /// </summary>
        Vector3d vecRayDiff = new Vector3d(0.0, 0.0, 0.0);

        public GraphSectionFunction() : base()
        {
        }
        /// <summary>
        /// Returns the active channel's value at the point where the active axis equals d and the
        /// other two coordinates come from the slider amounts. It returns 0 when the graph info or
        /// evaluator is missing or the evaluator has no native pointer.
        /// </summary>
        public override double CalculateV(double d)
        {
            if (m_texture_graph_info != null && m_texture_evaluator != null)
            {
                Point3d uvw = new Point3d();
                uvw.X = m_texture_graph_info.AmountU();
                uvw.Y = m_texture_graph_info.AmountV();
                uvw.Z = m_texture_graph_info.AmountW();
                // Only the active axis coordinate is replaced by d. With axis V, U = 0.3, W = 0.5
                // and d = 1.0, the point becomes (0.3, 1.0, 0.5) before clamping.
                switch (m_texture_graph_info.ActiveAxis())
                {
                    case TextureGraphInfo.Axis.kU:
                        {
                            uvw.X = d;
                        }
                        break;
                    case TextureGraphInfo.Axis.kV:
                        {
                            uvw.Y = d;
                        }
                        break;
                    case TextureGraphInfo.Axis.kW:
                        {
                            uvw.Z = d;
                        }
                        break;
                }
                // Clamps each coordinate to the range 0 to dAlmostOne. The example point becomes
                // (0.3, 0.999999999999, 0.5), and a negative value becomes 0.
                uvw.X = Math.Min(dAlmostOne, Math.Max(0.0, uvw.X));
                uvw.Y = Math.Min(dAlmostOne, Math.Max(0.0, uvw.Y));
                uvw.Z = Math.Min(dAlmostOne, Math.Max(0.0, uvw.Z));
                // A zero native pointer means there is nothing to sample, so the method falls
                // through and returns 0.
                if (m_texture_evaluator.CppPointer != IntPtr.Zero)
                {
                    Rhino.Display.Color4f rgba = m_texture_evaluator.GetColor(uvw, vecRayDiff, vecRayDiff);                    
                    switch (m_texture_graph_info.ActiveChannel())
                    {
                        case TextureGraphInfo.Channel.kRed:
                            {
                                return rgba.R;
                            }
                        case TextureGraphInfo.Channel.kGreen:
                            {
                                return rgba.G;
                            }
                        case TextureGraphInfo.Channel.kBlue:
                            {
                                return rgba.B;
                            }
                        case TextureGraphInfo.Channel.kAlpha:
                            {
                                return rgba.A;
                            }
                        case TextureGraphInfo.Channel.kLum:
                            {
                                return rgba.L;
                            }
                    }
                }
            }
            return (0);
        }
    }
}
