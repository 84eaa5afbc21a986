/*
 * Builds and drives the ground-plane settings panel: an on/off switch, an underside option,
 * automatic or manual height, shadow-only or material effect, a material picker with its in-place
 * editor, and texture offset, size and rotation controls. User edits flow from control event
 * handlers straight into GroundPlaneViewModel properties. The view model's DataChanged event flows
 * back through DisplayData, which copies every value into the controls with the handlers detached
 * so nothing echoes back. The constructor creates controls and wires handlers, but the layout and
 * material picker exist only after ViewModelActivated, which must run before HookViewModel or
 * EnableDisableControls. Active-view changes are debounced through a timer before the display-mode
 * tip is refreshed.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Eto.Drawing;
using Eto.Forms;
using RDK;
using RDK.Controls;
using static RDK.Controls.GenericController;
using RDK.Controls.NewContentControl;
using RDK.Utilities;
using Rhino;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.PlugIns;
using Rhino.Render;
using Rhino.Render.Controls.Definitions;
using Rhino.Render.DataSources;
using Rhino.Runtime;
using Rhino.UI.Controls;
using static Rhino.UI.Controls.DataSource;
using EventArgs = System.EventArgs;
using Rhino.UI;
using RDK_EtoUI;

namespace RDK.Panels.GroundPlane
{
	using RenderContent = Rhino.Render.RenderContent;
	using ContentUI = Rhino.Render.DataSources.ContentUI;
	/// <summary>
	/// Panel whose controls mirror one GroundPlaneViewModel; it holds no ground-plane state of its
	/// own beyond control values, lock flags and cached visibility decisions.
	/// </summary>
	internal class GroundPlaneView : Panel
	{
		/// <summary>
		/// The shadow and material radio buttons form one choice: both handlers write
		/// ViewModel.ShadowOnly, one directly and one negated, so either firing yields the same
		/// value.
		/// </summary>
		private RadioButton m_effect_shadow_rb;
		private RadioButton m_effect_material_rb;
		internal const string GroundPlaneHelpUrl = "commands/groundplane.htm";
		/// <summary>
		/// On/off switch; its IsOn value, not the view model's, decides which branch
		/// EnableDisableControls takes, so DisplayData must sync it first.
		/// </summary>
		private ToggleSwitch m_groundplane_on_rb;
		private ImageButton m_help_btn;
		private TableLayout m_groundplane_on_table;
		private CheckBox m_show_underside_rb;
		/// <summary>
		/// Automatic and manual height buttons both write ViewModel.AutoAltitude, the manual one
		/// negated; the manual button has no text because its row carries the height stepper and
		/// pick button.
		/// </summary>
		private RadioButton m_automatic_rb;
		private RadioButton m_manual_rb;
		/// <summary>
		/// Hosts the in-place editor control fetched for the shown content UI; it starts hidden and
		/// only appears when the ground plane is on and the material effect is chosen.
		/// </summary>
		private Panel m_holder_panel;
		private TableLayout m_main_table;
		private PanelSeparator m_main_title_sep;
		private LabelSeparator m_height_label;
		private LabelSeparator m_effect_label;
		private NumericUpDownWithUnitParsing m_height_stepper;
		/// <summary>
		/// Offset sliders span -1 to 1 and size sliders span up to 10; each X/Y pair can be locked
		/// so moving one moves the other through SetLockedValue.
		/// </summary>
		private SliderLocked m_offset_x_stepper;
		private SliderLocked m_offset_y_stepper;
		private SliderLocked m_size_x_stepper;
		private SliderLocked m_size_y_stepper;
		private RotationDial m_rotation_stepper;
		private PanelSeparator m_texture_mapping_title_sep;
		private Label m_x_label;
		private Label m_y_label;
		private Label m_empty_label;
		private Label m_offset_label;
		private Label m_size_label;
		private Label m_rotation_label;
		private TwoLockButton m_offset_btn;
		private TwoLockButton m_size_btn;
		private TableLayout m_texture_mapping_table;
		/// <summary>
		/// Material picker; null until ViewModelActivated creates it and null again after CleanNCC
		/// or Dispose, hence the null checks wherever it is touched outside hooking.
		/// </summary>
		private NewContentCtrl m_ncc;
		private TipCtrl m_tip1;
		private TipCtrl m_tip2;
		/// <summary>
		/// Guards for HookViewModel, the RhinoView static event subscriptions and the control event
		/// subscriptions, so each hook and unhook pair is idempotent and handlers are never added
		/// twice.
		/// </summary>
		private bool m_hook;
		private bool m_view_hook;
		/// <summary>
		/// Debounce timer for active-view events; each event restarts it, so only the last event in
		/// a burst triggers a tip refresh.
		/// </summary>
		private UITimer m_view_change_timer;
		private bool m_control_hook;
		/// <summary>
		/// Both flags are recomputed in EnableDisableControls each time it runs with the ground
		/// plane on; together they decide whether the shared-material tip shows.
		/// </summary>
		private bool m_bSharedMaterial;
		private bool m_bInPlaceEditorVisible;
		/// <summary>
		/// When the panel is modal the pick-position button is hidden, since EnableDisableControls
		/// checks this value on every call.
		/// </summary>
		private RhRdkUiModalities m_modality;
		private Button m_pick_position_btn;
		private TipCtrl m_switch_to_custom_hyperlink;
		/// <summary>
		/// Undo records opened on a slider's OnBeginChange and disposed on OnEndChanged, bracketing
		/// every value change made during one slider interaction.
		/// </summary>
		private NewUndoRecord m_offset_undo;
		private NewUndoRecord m_size_undo;

		/// <summary>
		/// Fetches the content-UI provider non-thread-safely and returns null rather than raising
		/// when it is missing or of another type.
		/// </summary>
		public RdkContentUIs RdkContentUisReader => ViewModel.GetData(ProviderIds.ContentUIs, fThreadSafeFetching: false, fErrorIfNull: false) as RdkContentUIs;

		public GroundPlaneViewModel ViewModel { get; }

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
		}

		/// <summary>
		/// Creates controls and attaches their handlers right away; the layout is not built here
		/// because it embeds the material picker, which needs the view model's native pointer and
		/// is made in ViewModelActivated.
		/// </summary>
		public GroundPlaneView(RhRdkUiModalities modality)
		{
			m_bSharedMaterial = false;
			m_bInPlaceEditorVisible = false;
			m_modality = modality;
			ViewModel = new GroundPlaneViewModel();
			InitializeControls();
			RegisterControls();
			// A 0.3 second interval means the display-mode tip updates 0.3 seconds after the last
			// view event in a burst.
			m_view_change_timer = new UITimer
			{
				Interval = 0.3
			};
			m_view_change_timer.Elapsed += OnViewChangeTimer;
		}

		private void InitializeControls()
		{
			m_effect_shadow_rb = new RadioButton
			{
				Text = Localization.LocalizeString("Show shadows only", 241)
			};
			m_effect_material_rb = new RadioButton
			{
				Text = Localization.LocalizeString("Use a material", 242)
			};
			m_groundplane_on_rb = new ToggleSwitch
			{
				ToolTip = Localization.LocalizeString("Show Ground Plane", 243)
			};
			// The help button opens the ground-plane help page through RhinoHelp using the
			// relative topic path held in GroundPlaneHelpUrl.
			m_help_btn = new ImageButton(Rhino.Resources.ResourceIds.Svg_namedItemHelpSvg, Localization.LocalizeString("Help", 1057));
			m_help_btn.Click += (sender, args) =>
			{
				RhinoHelp.Show(GroundPlaneHelpUrl);
			};
			TopRowButtonLayout topRowButtonLayout = new TopRowButtonLayout
			{
				ItemPadding = new Padding(0)
			};
			topRowButtonLayout.Items.Add(m_help_btn);

			// Top row: the help button stretches in the first cell, and the switch sits in a
			// nested table whose null rows above and below centre it vertically.
			m_groundplane_on_table = new TableLayout
			{
				Spacing = new Size(5, 0),
				Rows =
				{
					new TableRow(new TableCell(topRowButtonLayout, true),
						new TableCell(
							new TableLayout
							{
								Rows =
								{
									null,
									new TableRow(new TableCell(m_groundplane_on_rb)),
									null
								}
							})),
				}
			};
			
			m_show_underside_rb = new CheckBox
			{
				Text = Localization.LocalizeString("Show underside", 769),
				ThreeState = false
			};
			m_automatic_rb = new RadioButton
			{
				Text = Localization.LocalizeString("Automatic", 245)
			};
			m_manual_rb = new RadioButton
			{
				Text = ""
			};
			// Height stepper shows one decimal place and steps by 1; its ValueChanged feeds
			// ViewModel.Altitude, and it is disabled while automatic height is chosen.
			m_height_stepper = new NumericUpDownWithUnitParsing(fKeepValue100Times: true)
			{
				EscKeyDeletesValue = false,
				Increment = 1.0,
				DecimalPlaces = 1,
				TextAlignment = TextAlignment.Left,
				ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.Both
			};
			m_main_title_sep = new PanelSeparator(Localization.LocalizeString("Ground Plane Settings", 246), PanelSeparator.SeparatorStyle.Default);
			m_height_label = new LabelSeparator
			{
				Text = Localization.LocalizeString("Height above world XY", 247)
			};
			m_effect_label = new LabelSeparator
			{
				Text = Localization.LocalizeString("Effect", 248)
			};
			m_rotation_stepper = new RotationDial();
			m_rotation_stepper.DrawValue = true;
			// Each SliderLocked receives this panel as its first constructor argument; X size has
			// a tiny positive minimum while Y size starts at zero.
			m_offset_x_stepper = new SliderLocked(this, false);
			m_offset_x_stepper.SetMinMax(-1.0, 1.0);
			m_offset_x_stepper.AllowValuesToCrossRange = true;
			m_offset_y_stepper = new SliderLocked(this, false);
			m_offset_y_stepper.SetMinMax(-1.0, 1.0);
			m_offset_y_stepper.AllowValuesToCrossRange = true;
			m_size_x_stepper = new SliderLocked(this, false);
			m_size_x_stepper.SetMinMax(0.00001, 10.0);
			m_size_x_stepper.AllowValuesToCrossRange = true;
			m_size_y_stepper = new SliderLocked(this, false);
			m_size_y_stepper.SetMinMax(0.0, 10.0);
			m_size_y_stepper.AllowValuesToCrossRange = true;
			m_texture_mapping_title_sep = new PanelSeparator(Localization.LocalizeString("Texture mapping", 249), PanelSeparator.SeparatorStyle.Default);
			m_x_label = new Label
			{
				Text = "X",
				TextAlignment = TextAlignment.Left,
				Width = 12
			};
			m_y_label = new Label
			{
				Text = "Y",
				TextAlignment = TextAlignment.Left,
				Width = 12
			};
			m_empty_label = new Label
			{
				Text = " ",
				Width = 12
			};
			m_offset_label = RhinoLayout.NewLabelSeparator(Localization.LocalizeString("Offset (units)", 250), WrapMode.None);
			m_size_label = RhinoLayout.NewLabelSeparator(Localization.LocalizeString("Size (units)", 251), WrapMode.None);
			m_rotation_label = RhinoLayout.NewLabelSeparator(Localization.LocalizeString("Rotation", 252), WrapMode.None);
			m_offset_btn = new TwoLockButton();
			m_size_btn = new TwoLockButton();
			m_holder_panel = new Panel
			{
				Visible = false
			};
			// Shared-material tip; its hyperlink asks the material picker to duplicate the
			// content, and it shows only when the material is used elsewhere and the in-place
			// editor is visible.
			m_tip1 = new TipCtrl
			{
				LabelText = Localization.LocalizeString("This material is also used by one or more objects or layers.", 20),
				HyperlinkText = Localization.LocalizeString("Create a unique editable copy", 22)
			};
			// Display-mode tip; its hyperlink text is rewritten in ShowDisplayModeToolTip with the
			// active display mode's local name.
			m_tip2 = new TipCtrl
			{
				LabelText = Localization.LocalizeString("The display mode for the current viewport is set to hide the ground plane.", 21)
			};
			m_pick_position_btn = new Button
			{
				Image = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.Svg_pickSvg, new Size(18, 18)),
				Width = 22
			};
			m_switch_to_custom_hyperlink = new TipCtrl
			{
				LabelText = Localization.LocalizeString("Ground plane is not available when Studio render preset is active.", 1241),
				HyperlinkText = Localization.LocalizeString("Click here to switch to custom render preset", 1326)
			};
		}

		/// <summary>
		/// Assembles all controls into m_main_table and sets it as Content; it reads m_ncc, so it
		/// must run after the picker exists, which ViewModelActivated guarantees by calling it
		/// last.
		/// </summary>
		private void InitializeLayout()
		{
			Size size = RhinoLayout.Spacing(RhinoLayout.SpacingType.Default);
			TableLayout tableLayout = new TableLayout
			{
				Spacing = size,
				Rows =
				{
					m_main_title_sep
				}
			};
			// The manual radio button, height stepper and pick button share one row; only the
			// stepper cell scales to take extra width.
			TableLayout tableLayout2 = new TableLayout
			{
				Spacing = size,
				Rows =
				{
					new TableRow(new TableCell(m_manual_rb, false), new TableCell(m_height_stepper, true), new TableCell(m_pick_position_btn, false))
				}
			};
			TableLayout tableLayout3 = new TableLayout
			{
				Spacing = size,
				Rows =
				{
					new TableRow(new TableCell(m_height_label)),
					new TableRow(new TableCell(new TableLayout
					{
						Padding = RhinoLayout.Padding(RhinoLayout.PaddingType.Small),
						Spacing = size,
						Rows =
						{
							new TableRow(new TableCell(m_automatic_rb)),
							new TableRow(new TableCell(tableLayout2))
						}
					}, false)),
					new TableRow(new TableCell(m_effect_label)),
					new TableRow(new TableCell(new TableLayout
					{
						Padding = RhinoLayout.Padding(RhinoLayout.PaddingType.Small),
						Spacing = size,
						Rows =
						{
							new TableRow(new TableCell(m_effect_shadow_rb)),
							new TableRow(new TableCell(m_effect_material_rb))
						}
					}, false))
				}
			};
			TableLayout tableLayout15 = new TableLayout
			{
				Padding = Padding.Empty,
				Spacing = new Size(5, 5),
				Rows =
				{
					m_texture_mapping_title_sep
				}
			};
			TableLayout tableLayout16 = new TableLayout
			{
				Spacing = new Size(5, 5),
				Rows =
				{
					new TableRow(new TableCell(m_offset_btn), new TableCell(m_offset_label), null)
				}
			};
			TableLayout tableLayout17 = new TableLayout
			{
				Spacing = new Size(5, 5),
				Rows =
				{
					new TableRow(new TableCell(m_size_btn), new TableCell(m_size_label), null)
				}
			};
			// Grid with X and Y labels in the first column, offset sliders in the second and size
			// sliders in the third; the header row puts each lock button beside its caption.
			TableLayout tableLayout18 = new TableLayout
			{
				Spacing = size,
				Rows =
				{
					new TableRow(new TableCell(null, false), new TableCell(tableLayout16, false), new TableCell(tableLayout17, false)),
					new TableRow(new TableCell(m_x_label, false), new TableCell(m_offset_x_stepper, true), new TableCell(m_size_x_stepper, true)),
					new TableRow(new TableCell(m_y_label, false), new TableCell(m_offset_y_stepper, true), new TableCell(m_size_y_stepper, true))
				}
			};
			TableLayout tableLayout19 = new TableLayout
			{
				Spacing = size,
				Rows =
				{
					new TableRow(new TableCell(m_empty_label, false), new TableCell(m_rotation_label, false), new TableCell(m_rotation_stepper, false))
				}
			};
			m_texture_mapping_table = new TableLayout
			{
				Rows =
				{
					new TableRow(new TableCell(m_texture_mapping_title_sep, false)),
					new TableRow(new TableCell(tableLayout18, false)),
					new TableRow(new TableCell(tableLayout19, false))
				}
			};
			// Texture mapping stays hidden until EnableDisableControls finds the ground plane on
			// and the material effect chosen.
			m_texture_mapping_table.Visible = false;
			// This is the only main-table row with ScaleHeight true, so the in-place editor holder
			// absorbs all spare vertical space while every other row keeps its natural height.
			TableRow holderRow = new TableRow
			{
				ScaleHeight = true
			};
			holderRow.Cells.Add(m_holder_panel);
			TableLayout tableLayout20 = new TableLayout
			{
				Spacing = new Size(5, 5),
				Rows =
				{
					new TableRow(new TableCell(m_tip1)),
					null
				}
			};
			m_tip1.Visible = false;
			TableLayout tableLayout21 = new TableLayout
			{
				Spacing = new Size(5, 5),
				Rows =
				{
					new TableRow(new TableCell(m_tip2)),
					null
				}
			};
			// Main column order: switch row, underside box, height and effect group, material
			// picker, the two tips, editor holder, then texture mapping.
			m_main_table = new TableLayout
			{
				Padding = RhinoLayout.Padding(RhinoLayout.PaddingType.Medium),
				Spacing = RhinoLayout.Spacing(RhinoLayout.SpacingType.ExtraSmall),
				Rows =
				{
					new TableRow(new TableCell(m_groundplane_on_table))
					{
						ScaleHeight = false
					},
					new TableRow(new TableCell(m_show_underside_rb))
					{
						ScaleHeight = false
					},
					new TableRow(new TableCell(tableLayout3))
					{
						ScaleHeight = false
					},
					new TableRow(new TableCell(m_ncc))
					{
						ScaleHeight = false
					},
					new TableRow(new TableCell(tableLayout20))
					{
						ScaleHeight = false
					},
					new TableRow(new TableCell(tableLayout21))
					{
						ScaleHeight = false
					},
					holderRow,
					new TableRow(new TableCell(m_texture_mapping_table))
					{
						ScaleHeight = false
					}
				}
			};
			Content = m_main_table;
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
		}

		/// <summary>
		/// Attaches every control handler once; the flag makes repeated calls harmless, which
		/// matters because DisplayData and SetLockedValue pair unregister and register calls around
		/// programmatic updates.
		/// </summary>
		private void RegisterControls()
		{
			if (!m_control_hook)
			{
				m_effect_shadow_rb.CheckedChanged += OnEffectShadowChanged;
				m_effect_material_rb.CheckedChanged += OnEffectMaterialChanged;
				m_groundplane_on_rb.PropertyChanged += OnGroundPlaneOnChanged;
				m_show_underside_rb.CheckedChanged += OnShowUndersideChanged;
				m_automatic_rb.CheckedChanged += OnAutomaticChanged;
				m_manual_rb.CheckedChanged += OnManualChanged;
				m_height_stepper.ValueChanged += OnAltitudeChanged;
				m_offset_btn.Click += OnOffsetClicked;
				m_size_btn.Click += OnSizeClicked;
				m_offset_x_stepper.PropertyChanged += OnOffset_X_Changed;
				m_offset_y_stepper.PropertyChanged += OnOffset_Y_Changed;
				m_size_x_stepper.PropertyChanged += OnSize_X_Changed;
				m_size_y_stepper.PropertyChanged += OnSize_Y_Changed;
				m_rotation_stepper.AngleChanged += OnRotationChanged;
				m_pick_position_btn.Click += OnPickPositionClick;
				m_tip1.OnClickHyperlink += OnHyperlinkClickTip1;
				m_tip2.OnClickHyperlink += OnHyperlinkClickTip2;
				m_control_hook = true;
			}
		}

		/// <summary>
		/// Detaches the same handlers so code can set control values without those changes being
		/// written back into the view model.
		/// </summary>
		private void UnRegisterControls()
		{
			if (m_control_hook)
			{
				m_effect_shadow_rb.CheckedChanged -= OnEffectShadowChanged;
				m_effect_material_rb.CheckedChanged -= OnEffectMaterialChanged;
				m_groundplane_on_rb.PropertyChanged -= OnGroundPlaneOnChanged;
				m_show_underside_rb.CheckedChanged -= OnShowUndersideChanged;
				m_automatic_rb.CheckedChanged -= OnAutomaticChanged;
				m_manual_rb.CheckedChanged -= OnManualChanged;
				m_height_stepper.ValueChanged -= OnAltitudeChanged;
				m_offset_btn.Click -= OnOffsetClicked;
				m_size_btn.Click -= OnSizeClicked;
				m_offset_x_stepper.PropertyChanged -= OnOffset_X_Changed;
				m_offset_y_stepper.PropertyChanged -= OnOffset_Y_Changed;
				m_size_x_stepper.PropertyChanged -= OnSize_X_Changed;
				m_size_y_stepper.PropertyChanged -= OnSize_Y_Changed;
				m_rotation_stepper.AngleChanged -= OnRotationChanged;
				m_pick_position_btn.Click -= OnPickPositionClick;
				m_tip1.OnClickHyperlink -= OnHyperlinkClickTip1;
				m_tip2.OnClickHyperlink -= OnHyperlinkClickTip2;
				m_control_hook = false;
			}
		}

		/// <summary>
		/// Wraps an undo record labelled with the given description around the view model; callers
		/// own its lifetime.
		/// </summary>
		internal NewUndoRecord NewUndoHelper(string description)
		{
			return new NewUndoRecord(description, ViewModel);
		}

		private void OnHyperlinkClickTip1(object sender, EventArgs e)
		{
			if (m_ncc != null)
			{
				m_ncc.NCCCDuplicate();
			}
		}

		private void OnHyperlinkClickTip2(object sender, EventArgs e)
		{
			// Turns the ground plane on in the active view's display mode, then commits the Rhino
			// settings provider even if no settings or view were found.
			if (ViewModel.GetData(ProviderIds.RhinoSettings, fThreadSafeFetching: true, fErrorIfNull: true) is RhinoSettings rhinoSettings)
			{
				RhinoView rhinoView = rhinoSettings.ActiveView();
				if (rhinoView != null)
				{
					rhinoSettings.SetGroundPlaneOnInViewDisplayMode(rhinoView, fOn: true);
				}
			}
			ViewModel.Commit(ProviderIds.RhinoSettings);
		}

		/// <summary>
		/// Runs an interactive point pick and uses only the picked point's Z as the manual
		/// altitude; cancelling or any non-point result leaves the altitude unchanged.
		/// </summary>
		private void OnPickPositionClick(object sender, EventArgs e)
		{
			GetPoint getPoint = new GetPoint();
			getPoint.SetCommandPrompt(Localization.LocalizeString("Altitude", 1803));
			getPoint.ClearCommandOptions();
			if (getPoint.Get() == GetResult.Point)
			{
				Point3d point = getPoint.Point();
				ViewModel.Altitude = point.Z;
			}
		}

		/// <summary>
		/// Slider notifications arrive as property names: Value1 for a value change, OnBeginChange
		/// and OnEndChanged around an interaction; one call can match at most one branch.
		/// </summary>
		private void OnOffset_X_Changed(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName.CompareTo("Value1") == 0)
			{
				// Starts from the view model's current offset so a component whose slider has no
				// value keeps its stored value.
				Vector2d offset = ViewModel.TextureOffset;
				// When locked, the partner slider is moved first with handlers off, so both slider
				// values are read below and written as one vector.
				if (m_offset_btn.Locked)
				{
					SetLockedValue(m_offset_x_stepper, m_offset_y_stepper);
				}
				if (m_offset_y_stepper.Value1.HasValue)
				{
					offset.Y = m_offset_y_stepper.Value1.Value;
				}
				if (m_offset_x_stepper.Value1.HasValue)
				{
					offset.X = m_offset_x_stepper.Value1.Value;
				}
				ViewModel.TextureOffset = offset;
			}
			if (e.PropertyName.Equals("OnBeginChange"))
			{
				m_offset_undo = new NewUndoRecord(Localization.LocalizeString("Ground Plane texture offset changed", 1971), ViewModel);
			}
			// At the end of a locked drag the partner is recomputed, range-checked and assigned
			// again with handlers detached, so its final value matches the lock rule without
			// firing its own handler.
			if (e.PropertyName.Equals("OnEndChanged"))
			{
				if (m_offset_x_stepper.IsLocked)
				{
					double lockedValue = SetLockedValue(m_offset_x_stepper, m_offset_y_stepper);
					m_offset_y_stepper.CheckMinMaxRangesAndAdjust(m_offset_y_stepper.Value1);
					UnRegisterControls();
					m_offset_y_stepper.UpdateRange = false;
					m_offset_y_stepper.Value1 = lockedValue;
					m_offset_y_stepper.UpdateRange = true;
					RegisterControls();
				}
				// Closing the undo record finishes the interaction's undo step; a missing
				// OnBeginChange leaves it null and this is skipped.
				if (m_offset_undo != null)
				{
					m_offset_undo.Dispose();
				}
			}
		}

		/// <summary>
		/// Mirror of the X handler with the roles of the two sliders swapped; the same ordering and
		/// undo bracketing apply.
		/// </summary>
		private void OnOffset_Y_Changed(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName.CompareTo("Value1") == 0)
			{
				Vector2d offset = ViewModel.TextureOffset;
				if (m_offset_btn.Locked)
				{
					SetLockedValue(m_offset_y_stepper, m_offset_x_stepper);
				}
				if (m_offset_y_stepper.Value1.HasValue)
				{
					offset.Y = m_offset_y_stepper.Value1.Value;
				}
				if (m_offset_x_stepper.Value1.HasValue)
				{
					offset.X = m_offset_x_stepper.Value1.Value;
				}
				ViewModel.TextureOffset = offset;
			}
			if (e.PropertyName.Equals("OnBeginChange"))
			{
				m_offset_undo = new NewUndoRecord(Localization.LocalizeString("Ground Plane texture offset changed", 1972), ViewModel);
			}
			if (e.PropertyName.Equals("OnEndChanged"))
			{
				if (m_offset_y_stepper.IsLocked)
				{
					double lockedValue = SetLockedValue(m_offset_y_stepper, m_offset_x_stepper);
					m_offset_x_stepper.CheckMinMaxRangesAndAdjust(m_offset_x_stepper.Value1);
					UnRegisterControls();
					m_offset_x_stepper.UpdateRange = false;
					m_offset_x_stepper.Value1 = lockedValue;
					m_offset_x_stepper.UpdateRange = true;
					RegisterControls();
				}
				if (m_offset_undo != null)
				{
					m_offset_undo.Dispose();
				}
			}
		}

		/// <summary>
		/// Same flow as the offset handlers but for texture size, locked by m_size_btn and recorded
		/// in m_size_undo.
		/// </summary>
		private void OnSize_X_Changed(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName.CompareTo("Value1") == 0)
			{
				Vector2d textureSize = ViewModel.TextureSize;
				if (m_size_btn.Locked)
				{
					SetLockedValue(m_size_x_stepper, m_size_y_stepper);
				}
				if (m_size_y_stepper.Value1.HasValue)
				{
					textureSize.Y = m_size_y_stepper.Value1.Value;
				}
				if (m_size_x_stepper.Value1.HasValue)
				{
					textureSize.X = m_size_x_stepper.Value1.Value;
				}
				ViewModel.TextureSize = textureSize;
			}
			if (e.PropertyName.Equals("OnBeginChange"))
			{
				m_size_undo = new NewUndoRecord(Localization.LocalizeString("Ground Plane texture size changed", 1973), ViewModel);
			}
			if (e.PropertyName.Equals("OnEndChanged"))
			{
				if (m_size_x_stepper.IsLocked)
				{
					double lockedValue = SetLockedValue(m_size_x_stepper, m_size_y_stepper);
					m_size_y_stepper.CheckMinMaxRangesAndAdjust(m_size_y_stepper.Value1);
					UnRegisterControls();
					m_size_y_stepper.UpdateRange = false;
					m_size_y_stepper.Value1 = lockedValue;
					m_size_y_stepper.UpdateRange = true;
					RegisterControls();
				}
				if (m_size_undo != null)
				{
					m_size_undo.Dispose();
				}
			}
		}

		/// <summary>
		/// Y counterpart of the size handler; the Y slider drives the X slider when locked.
		/// </summary>
		private void OnSize_Y_Changed(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName.CompareTo("Value1") == 0)
			{
				Vector2d textureSize = ViewModel.TextureSize;
				if (m_size_btn.Locked)
				{
					SetLockedValue(m_size_y_stepper, m_size_x_stepper);
				}
				if (m_size_y_stepper.Value1.HasValue)
				{
					textureSize.Y = m_size_y_stepper.Value1.Value;
				}
				if (m_size_x_stepper.Value1.HasValue)
				{
					textureSize.X = m_size_x_stepper.Value1.Value;
				}
				ViewModel.TextureSize = textureSize;
			}
			if (e.PropertyName.Equals("OnBeginChange"))
			{
				m_size_undo = new NewUndoRecord(Localization.LocalizeString("Ground Plane texture size changed", 1974), ViewModel);
			}
			if (e.PropertyName.Equals("OnEndChanged"))
			{
				if (m_size_y_stepper.IsLocked)
				{
					double lockedValue = SetLockedValue(m_size_y_stepper, m_size_x_stepper);
					m_size_x_stepper.CheckMinMaxRangesAndAdjust(m_size_x_stepper.Value1);
					UnRegisterControls();
					m_size_x_stepper.UpdateRange = false;
					m_size_x_stepper.Value1 = lockedValue;
					m_size_x_stepper.UpdateRange = true;
					RegisterControls();
				}
				if (m_size_undo != null)
				{
					m_size_undo.Dispose();
				}
			}
		}

		private void OnRotationChanged(object sender, EventArgs e)
		{
			// Copies the dial angle into the view model on every change; no undo bracketing is
			// applied here.
			ViewModel.TextureRoatation = m_rotation_stepper.Angle;
		}

		/// <summary>
		/// Toggles the offset lock, applies it to both sliders, and stores it in the view model so
		/// DisplayData later restores the same state.
		/// </summary>
		private void OnOffsetClicked(object sender, EventArgs e)
		{
			m_offset_btn.Locked = !m_offset_btn.Locked;
			m_offset_x_stepper.SetLock(m_offset_btn.Locked);
			m_offset_y_stepper.SetLock(m_offset_btn.Locked);
			ViewModel.TextureOffsetLocked = m_offset_btn.Locked;
		}

		private void OnSizeClicked(object sender, EventArgs e)
		{
			m_size_btn.Locked = !m_size_btn.Locked;
			m_size_x_stepper.SetLock(m_size_btn.Locked);
			m_size_y_stepper.SetLock(m_size_btn.Locked);
			ViewModel.TextureSizeLocked = m_size_btn.Locked;
		}

		private void OnEffectShadowChanged(object sender, EventArgs e)
		{
			ViewModel.ShadowOnly = m_effect_shadow_rb.Checked;
		}

		private void OnEffectMaterialChanged(object sender, EventArgs e)
		{
			ViewModel.ShadowOnly = !m_effect_material_rb.Checked;
		}

		private void OnGroundPlaneOnChanged(object sender, PropertyChangedEventArgs e)
		{
			// The switch raises PropertyChanged for several properties; only IsOn changes are
			// forwarded.
			if (!(e.PropertyName != "IsOn"))
			{
				ViewModel.GroundPlaneOn = m_groundplane_on_rb.IsOn;
			}
		}

		private void OnShowUndersideChanged(object sender, EventArgs e)
		{
			// ThreeState is false, so Checked always carries a value and .Value is read directly.
			ViewModel.ShowUnderside = m_show_underside_rb.Checked.Value;
		}

		private void OnAutomaticChanged(object sender, EventArgs e)
		{
			ViewModel.AutoAltitude = m_automatic_rb.Checked;
		}

		private void OnManualChanged(object sender, EventArgs e)
		{
			ViewModel.AutoAltitude = !m_manual_rb.Checked;
		}

		private void OnAltitudeChanged(object sender, EventArgs e)
		{
			ViewModel.Altitude = m_height_stepper.Value;
		}

		/// <summary>
		/// Routes view-model notifications by provider id: ground-plane and Rhino-settings changes
		/// refresh all controls, content-UI changes reload the embedded editor, and
		/// content-selection changes reassign the ground-plane material.
		/// </summary>
		private void OnDataChanged(object sender, EventInfoArgs args)
		{
			if (args.DataType == ProviderIds.GroundPlane)
			{
				DisplayData();
			}
			if (args.DataType == ProviderIds.RhinoSettings)
			{
				DisplayData();
			}
			if (args.DataType == ProviderIds.ContentUIs)
			{
				GetContentUIs();
			}
			if (args.DataType == ProviderIds.ContentSelection)
			{
				SetGroundPlaneMaterial();
			}
		}

		/// <summary>
		/// For each content UI reported as shown, queues a UI-thread task that swaps that UI's
		/// editor control into the holder panel inside a suspended layout.
		/// </summary>
		private void GetContentUIs()
		{
			RdkContentUIs rdkContentUis = RdkContentUisReader;
			ContentUIArray uIs = rdkContentUis.GetUIs();
			int count = uIs.Count();
			for (int i = 0; i < count; i++)
			{
				ContentUI contentUI = uIs.At(i);
				if (contentUI.IsShown())
				{
					Guid content_ui_uuid = contentUI.Uuid();
					Guid content_ui_editor_uuid = contentUI.EditorUuid();
					// The ids are copied into locals before the deferred delegate so it captures
					// values rather than the loop's UI object.
					Application.Instance.AsyncInvoke((Action)delegate
					{
						SuspendLayout();
						Control control = RDK_EtoUI.ContentUI.GetControl(content_ui_uuid, content_ui_editor_uuid);
						m_holder_panel.Content = control;
						ResumeLayout();
					});
				}
			}
		}

		/// <summary>
		/// Creates the material picker with a large square preview height, hides it until
		/// EnableDisableControls decides otherwise, hooks it to the view model, and only then
		/// builds the layout that contains it.
		/// </summary>
		public void ViewModelActivated()
		{
			if (ViewModel != null)
			{
				int previewHeight = RDK.Controls.ThumbnailUI.InternalThumbData.GetPreviewHeigth(Sizes.Large, Shapes.Square, 10);
				m_ncc = new NewContentCtrl(ViewModel.CppPointer, RenderContentKind.Material, Usage.kAny, previewHeight, 0, bIncludeAssignBy: false);
				m_ncc.Visible = false;
				m_ncc.SetAssignBy(AssignBys.PlugIn);
				m_ncc.HookViewModel();
				InitializeLayout();
			}
		}

		/// <summary>
		/// True only when the ground plane is supported and on, and not in shadow-only mode; e.g.
		/// with ShadowOnly set but a renderer lacking the shadow-only feature, shadowOnly is false
		/// and the result follows the first test alone.
		/// </summary>
		private bool IsMaterialEnabled()
		{
			bool groundPlaneEnabled = RenderPlugIn.CurrentRendererSupportsFeature(RenderPlugIn.RenderFeature.GroundPlane) && ViewModel.GroundPlaneOn;
			bool shadowOnly = RenderPlugIn.CurrentRendererSupportsFeature(RenderPlugIn.RenderFeature.ShadowOnlyGroundPlane) && ViewModel.ShadowOnly;
			return groundPlaneEnabled && !shadowOnly;
		}

		/// <summary>
		/// Subscribes to view-model and view events and then fills the controls; it calls m_ncc
		/// without a null check, so ViewModelActivated must have run.
		/// </summary>
		public void HookViewModel()
		{
			if (!m_hook)
			{
				m_ncc.HookViewModel();
				ViewModel.DataChanged += OnDataChanged;
				HookViewListeners();
				DisplayData();
				m_hook = true;
			}
		}

		/// <summary>
		/// Reverses HookViewModel; UnHookViewListeners also stops the debounce timer so no pending
		/// tip refresh fires after unhooking.
		/// </summary>
		public void UnHookViewModel()
		{
			if (m_hook)
			{
				m_ncc.UnHookViewModel();
				ViewModel.DataChanged -= OnDataChanged;
				UnHookViewListeners();
				m_hook = false;
			}
		}

		/// <summary>
		/// RhinoView events are static, so the subscription outlives this panel unless
		/// UnHookViewListeners or Dispose removes it.
		/// </summary>
		private void HookViewListeners()
		{
			if (!m_view_hook)
			{
				RhinoView.SetActive += OnRhinoViewChanged;
				RhinoView.Modified += OnRhinoViewChanged;
				m_view_hook = true;
			}
		}

		private void UnHookViewListeners()
		{
			if (m_view_hook)
			{
				RhinoView.SetActive -= OnRhinoViewChanged;
				RhinoView.Modified -= OnRhinoViewChanged;
				m_view_hook = false;
			}
			m_view_change_timer?.Stop();
		}

		/// <summary>
		/// Restarting rather than only starting the timer pushes the refresh back 0.3 seconds on
		/// every view activation or modification.
		/// </summary>
		private void OnRhinoViewChanged(object sender, ViewEventArgs e)
		{
			if (m_view_change_timer != null)
			{
				m_view_change_timer.Stop();
				m_view_change_timer.Start();
			}
		}

		/// <summary>
		/// Stops the timer so it fires once per burst, and skips the refresh if the panel was
		/// disposed in the meantime.
		/// </summary>
		private void OnViewChangeTimer(object sender, EventArgs e)
		{
			m_view_change_timer.Stop();
			if (!IsDisposed)
			{
				UpdateDisplayModeTip();
			}
		}

		private void UpdateDisplayModeTip()
		{
			// The tip needs both the switch on and the display-mode check, though
			// ShowDisplayModeToolTip also tests the view model's on state.
			m_tip2.Visible = m_groundplane_on_rb.IsOn && ShowDisplayModeToolTip();
		}

		private void SetGroundPlaneMaterial()
		{
			ViewModel.SetGroundPlaneMaterial();
		}

		/// <summary>
		/// Copies every view-model value into its control with handlers detached, writing only
		/// differing values; it ends with EnableDisableControls, which reads the freshly synced
		/// controls, and then reattaches handlers.
		/// </summary>
		public void DisplayData()
		{
			UnRegisterControls();
			if (m_groundplane_on_rb.IsOn != ViewModel.GroundPlaneOn)
			{
				m_groundplane_on_rb.IsOn = ViewModel.GroundPlaneOn;
			}
			if (m_show_underside_rb.Checked != ViewModel.ShowUnderside)
			{
				m_show_underside_rb.Checked = ViewModel.ShowUnderside;
			}
			if (m_automatic_rb.Checked != ViewModel.AutoAltitude)
			{
				m_automatic_rb.Checked = ViewModel.AutoAltitude;
			}
			if (m_manual_rb.Checked != !ViewModel.AutoAltitude)
			{
				m_manual_rb.Checked = !ViewModel.AutoAltitude;
			}
			if (m_effect_shadow_rb.Checked != ViewModel.ShadowOnly)
			{
				m_effect_shadow_rb.Checked = ViewModel.ShadowOnly;
			}
			if (m_effect_material_rb.Checked != !ViewModel.ShadowOnly)
			{
				m_effect_material_rb.Checked = !ViewModel.ShadowOnly;
			}
			// Altitude uses Equals on doubles, so any difference at all, even in the last digit,
			// triggers a write.
			double altitude = m_height_stepper.Value;
			if (!altitude.Equals(ViewModel.Altitude))
			{
				m_height_stepper.Value = ViewModel.Altitude;
			}
			// Lock state is restored before slider values so the sliders already know their lock
			// when their values change.
			if (m_offset_btn.Locked != ViewModel.TextureOffsetLocked)
			{
				m_offset_btn.Locked = ViewModel.TextureOffsetLocked;
				m_offset_x_stepper.SetLock(m_offset_btn.Locked);
				m_offset_y_stepper.SetLock(m_offset_btn.Locked);
			}
			if (m_size_btn.Locked != ViewModel.TextureSizeLocked)
			{
				m_size_btn.Locked = ViewModel.TextureSizeLocked;
				m_size_x_stepper.SetLock(m_size_btn.Locked);
				m_size_y_stepper.SetLock(m_size_btn.Locked);
			}
			if (m_offset_x_stepper.Value1 != ViewModel.TextureOffset.X)
			{
				m_offset_x_stepper.Value1 = ViewModel.TextureOffset.X;
			}
			if (m_offset_y_stepper.Value1 != ViewModel.TextureOffset.Y)
			{
				m_offset_y_stepper.Value1 = ViewModel.TextureOffset.Y;
			}
			if (m_size_x_stepper.Value1 != ViewModel.TextureSize.X)
			{
				m_size_x_stepper.Value1 = ViewModel.TextureSize.X;
			}
			if (m_size_y_stepper.Value1 != ViewModel.TextureSize.Y)
			{
				m_size_y_stepper.Value1 = ViewModel.TextureSize.Y;
			}
			if (m_rotation_stepper.Angle != ViewModel.TextureRoatation)
			{
				// The dial stores a float, so the view model's double rotation is narrowed here.
				m_rotation_stepper.Angle = (float)ViewModel.TextureRoatation;
			}
			ViewModel.SelectContent();
			EnableDisableControls();
			RegisterControls();
		}

		protected override void OnLoadComplete(EventArgs e)
		{
			base.OnLoadComplete(e);
			EnableDisableControls();
		}

		/// <summary>
		/// Recomputes enabled state, visibility and tip visibility from the current control values;
		/// it dereferences the texture-mapping table, so the layout must already exist.
		/// </summary>
		public void EnableDisableControls()
		{
			m_tip1.SetCustomColors();
			m_tip1.AlwaysUseHoverColor = true;
			m_tip2.SetCustomColors();
			m_tip2.AlwaysUseHoverColor = true;
			m_switch_to_custom_hyperlink.SetCustomColors();
			m_switch_to_custom_hyperlink.AlwaysUseHoverColor = true;
			if (m_modality == RhRdkUiModalities.Modal)
			{
				m_pick_position_btn.Visible = false;
			}
			// With the ground plane on, everything is first enabled and shown, then the height and
			// material sections are narrowed by the radio choices below.
			if (m_groundplane_on_rb.IsOn)
			{
				m_main_title_sep.Enabled = true;
				m_height_label.Enabled = true;
				m_height_stepper.Enabled = true;
				m_groundplane_on_table.Enabled = true;
				m_show_underside_rb.Enabled = true;
				m_automatic_rb.Enabled = true;
				m_manual_rb.Enabled = true;
				m_holder_panel.Enabled = true;
				m_texture_mapping_table.Enabled = true;
				if (m_ncc != null)
				{
					m_ncc.Enabled = true;
				}
				m_effect_shadow_rb.Enabled = true;
				m_effect_material_rb.Enabled = true;
				m_effect_label.Enabled = true;
				m_holder_panel.Visible = true;
				m_texture_mapping_table.Visible = true;
				if (m_ncc != null)
				{
					m_ncc.Visible = true;
				}
				m_effect_shadow_rb.Visible = true;
				m_effect_material_rb.Visible = true;
				m_effect_label.Visible = true;
				// Automatic height disables both manual inputs; manual height enables them.
				if (m_automatic_rb.Checked)
				{
					m_height_stepper.Enabled = false;
					m_pick_position_btn.Enabled = false;
				}
				else
				{
					m_height_stepper.Enabled = true;
					m_pick_position_btn.Enabled = true;
				}
				// Material effect shows the picker, editor holder and texture mapping; shadow-only
				// hides all three.
				if (m_effect_material_rb.Checked)
				{
					m_holder_panel.Visible = true;
					m_texture_mapping_table.Visible = true;
					if (m_ncc != null)
					{
						m_ncc.Visible = true;
					}
				}
				else
				{
					m_holder_panel.Visible = false;
					m_texture_mapping_table.Visible = false;
					if (m_ncc != null)
					{
						m_ncc.Visible = false;
					}
				}

				RenderContent content = null;
				if (ViewModel.GetData(ProviderIds.ContentLookup, fThreadSafeFetching: false, fErrorIfNull: false) is RdkContentLookup rdkContentLookup)
				{
					content = rdkContentLookup.LookUpContent(ViewModel.MaterialInstanceId) as RenderContent;
				}
				if (content != null)
				{
					// A material counts as shared when it is not a default instance and has a use
					// count above one, e.g. a material also assigned to a layer gives 2.
					m_bSharedMaterial = !content.IsDefaultInstance && content.UseCount() > 1;
				}
				else
				{
					m_bSharedMaterial = false;
				}
				m_bInPlaceEditorVisible = IsMaterialEnabled();
				m_tip1.Visible = m_bSharedMaterial && m_bSharedMaterial && m_bInPlaceEditorVisible;
				m_tip2.Visible = ShowDisplayModeToolTip();
			}
			else
			{
				// Off state keeps the title and switch row usable so the plane can be turned back
				// on, and disables or hides every other control; the underside box stays visible
				// but disabled.
				m_main_title_sep.Enabled = true;
				m_groundplane_on_table.Enabled = true;
				m_height_label.Enabled = false;
				m_height_stepper.Enabled = false;
				m_show_underside_rb.Enabled = false;
				m_automatic_rb.Enabled = false;
				m_manual_rb.Enabled = false;
				m_pick_position_btn.Enabled = false;
				m_holder_panel.Enabled = false;
				m_texture_mapping_table.Enabled = false;
				if (m_ncc != null)
				{
					m_ncc.Enabled = false;
				}
				m_effect_shadow_rb.Enabled = false;
				m_effect_material_rb.Enabled = false;
				m_effect_label.Enabled = false;
				m_effect_shadow_rb.Visible = false;
				m_effect_material_rb.Visible = false;
				m_effect_label.Visible = false;
				m_holder_panel.Visible = false;
				m_texture_mapping_table.Visible = false;
				if (m_ncc != null)
				{
					m_ncc.Visible = false;
				}
				m_tip1.Visible = false;
				m_tip2.Visible = false;
			}
		}

		/// <summary>
		/// Returns true when the ground plane is on, the active view supports shading, and its
		/// display mode hides the plane; as a side effect it writes the display mode's name into
		/// the tip's hyperlink text.
		/// </summary>
		private bool ShowDisplayModeToolTip()
		{
			bool supportsShading = false;
			bool groundPlaneOnInDisplayMode = false;
			string displayModeName = Localization.LocalizeString("Unknown", 23);
			RhinoSettings rhinoSettings = ViewModel.GetData(ProviderIds.RhinoSettings, fThreadSafeFetching: false, fErrorIfNull: false) as RhinoSettings;
			if (rhinoSettings != null)
			{
				RhinoView rhinoView = rhinoSettings.ActiveView();
				if (rhinoView != null)
				{
					supportsShading = rhinoSettings.ViewSupportsShading(rhinoView);
					groundPlaneOnInDisplayMode = rhinoSettings.GroundPlaneOnInViewDisplayMode(rhinoView);
					DisplayPipelineAttributes displayPipelineAttributes = rhinoView.DisplayPipeline.DisplayPipelineAttributes;
					if (displayPipelineAttributes != null)
					{
						displayModeName = displayPipelineAttributes.LocalName;
						// A formatting failure is swallowed, leaving the hyperlink text as it was.
						try
						{
							m_tip2.HyperlinkText = string.Format(Localization.LocalizeString("Show the ground plane in {0} viewports", 1338), displayModeName);
						}
						catch
						{
						}
					}
				}
			}
			// Without settings or an active view both flags stay false, so the result is false.
			return ViewModel.GroundPlaneOn && supportsShading && !groundPlaneOnInDisplayMode;
		}

		/// <summary>
		/// Moves the partner slider to follow the source under the lock rule, with handlers
		/// detached, and returns the value written, or 0 when the source has no value and the
		/// partner is left untouched.
		/// </summary>
		private double SetLockedValue(SliderLocked from, SliderLocked to)
		{
			UnRegisterControls();
			double toLockedValue = to.LockedValue;
			double result = 0.0;
			if (from.Value1.HasValue)
			{
				double newValue = from.Value1.Value;
				// If the partner's locked value is zero to four digits, the partner gets only the
				// source's change; e.g. source locked 2, now 3, gives 1.
				if (!RdkUtilities.Equals4DigitPrecision(0.0, toLockedValue))
				{
					double fromLockedValue = from.LockedValue;
					// A near-zero source lock cannot serve as a divisor, so the change is added
					// instead; e.g. partner locked 4, source 0 moving to 3, gives 7.
					if (Math.Abs(fromLockedValue) < 1E-12)
					{
						newValue = to.LockedValue + from.Value1.Value - from.LockedValue;
					}
					else
					{
						// Otherwise the ratio is kept; e.g. source locked 2 now 3 and partner
						// locked 4 gives 3 / 2 * 4 = 6.
						newValue = from.Value1.Value / fromLockedValue * toLockedValue;
					}
				}
				else
				{
					newValue = from.Value1.Value - from.LockedValue;
				}
				// UpdateRange is switched off only while the new value is written and restored
				// afterwards.
				to.UpdateRange = false;
				to.Value1 = newValue;
				result = newValue;
				to.UpdateRange = true;
			}
			RegisterControls();
			return result;
		}

		/// <summary>
		/// Disposes the material picker and clears the field, so later code sees null and skips it.
		/// </summary>
		public void CleanNCC()
		{
			if (m_ncc != null && !m_ncc.IsDisposed)
			{
				m_ncc.Dispose();
				m_ncc = null;
			}
		}

		/// <summary>
		/// Detaches the static view events and the timer before disposing them, so no callback can
		/// reach a disposed panel, then disposes the picker if still live.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				UnHookViewListeners();
				if (m_view_change_timer != null)
				{
					m_view_change_timer.Elapsed -= OnViewChangeTimer;
					m_view_change_timer.Dispose();
					m_view_change_timer = null;
				}
				if (m_ncc != null && !m_ncc.IsDisposed)
				{
					m_ncc.Dispose();
					m_ncc = null;
				}
			}
			base.Dispose(disposing);
		}
	}
}
