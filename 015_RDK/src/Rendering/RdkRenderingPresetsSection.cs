/*
 * A render panel section that holds one drop-down of presets: Custom, a Studio heading with four
 * studio types, and an Exterior heading with three exterior types. When the user picks an item,
 * its key is mapped to a preset Guid, that preset and the matching studio or exterior type are
 * saved on the view model, and the view model is asked to apply them. In the other direction,
 * SetDropDownPresets reads the saved preset and type back and selects the matching row. It
 * detaches the selection handler while doing so, so the refresh does not trigger another save. The
 * refresh runs when the view model is activated, from DisplayData, and on a "PresetChanged"
 * property change once HookListeners has subscribed.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino.Render.Studio;
using Rhino.UI;
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace RDK.Rendering
{
	[Guid("3873FD2E-2348-4B8D-A891-3202C840B6C1")]
	class RdkRenderingPresetsSection : RenderSection
	{
		private DropDown m_drop_down;
		private bool m_control_hook;
		/// <summary>
		/// Guards HookListeners and UnHookListeners so the PropertyChanged subscription is added
		/// once and removed once; repeated calls do nothing.
		/// </summary>
		private bool m_viewmodel_hook;

		/// <summary>Sets the caption text that is displayed in the panel section </summary>
		public override LocalizeStringPair Caption
		{
			get
			{
				return new LocalizeStringPair("Presets", Localization.LocalizeString("Presets", 1244));
			}
		}

		/// <summary>Sets the command option name that is displayed in the drop down of panels  </summary>
		public override LocalizeStringPair CommandOptionName
		{
			get
			{
				return new LocalizeStringPair("Presets", Localization.LocalizeString("Presets", 1245));
			}
		}

		public override bool Hidden
		{
			get
			{
				// The section is shown only while the plug-in's render presets flag is true.
				if (RDK_EtoUI.RDK_EtoUIPlugIn.g_render_presets == true)
				{
					return false;
				}
				else
				{
					return true;
				}
			}
		}

		/// <summary>Sets the section display height</summary>
		public override int SectionHeight
		{
			get
			{
				// Reports the height of the table holding the drop-down.
				return Content.Height;
			}
		}

		public RdkRenderingPresetsSection ()
		{
			// InitializeComponents must run first because it creates the drop-down that the layout
			// places and PopulateDropDown fills.
			InitializeComponents();
			InitializeLayout();
			PopulateDropDown();

			LoadComplete += OnLoadComplete;
			UnLoad += OnUnLoad;
		}

		#region Set up controls

		private void InitializeComponents()
		{
			m_control_hook = false;
			m_drop_down = new DropDown();
			m_drop_down.SelectedIndexChanged += this.DropDownPresetsChanged;
		}

		private void InitializeLayout()
		{
			// The trailing null row takes up any spare vertical space, so the drop-down stays at
			// the top.
			var layout = new TableLayout
			{
				Spacing = new Size(5, 5),
				Rows =
					{
						new TableRow(
						new TableCell(m_drop_down, true)),
						null
					}
			};

			Content = layout;
		}

		private void PopulateDropDown()
		{
			// This prefix indents the sub-presets under their Studio and Exterior headings; Custom
			// and the two headings have no prefix.
			string space = "   ";

			ListItem custom = new ListItem();
			custom.Text = Localization.LocalizeString("Custom", 1273);
			custom.Key = "0";

			ListItem studio = new ListItem();
			studio.Text = Localization.LocalizeString("Studio", 1272);
			studio.Key = "1";

			ListItem industrial_neutral = new ListItem();
			industrial_neutral.Text = space + Localization.LocalizeString("Industrial Design Neutral", 1821);
			industrial_neutral.Key = "2";

			ListItem industrial_colorful = new ListItem();
			industrial_colorful.Text = space + Localization.LocalizeString("Industrial Design Colorful", 1848);
			industrial_colorful.Key = "3";

			ListItem jewelry = new ListItem();
			jewelry.Text = space + Localization.LocalizeString("Jewelry", 1917);
			jewelry.Key = "4";

			ListItem automotive = new ListItem();
			automotive.Text = space + Localization.LocalizeString("Automotive", 1922);
			automotive.Key = "5";

			ListItem exterior = new ListItem();
			exterior.Text = Localization.LocalizeString("Exterior", 1736);
			exterior.Key = "6";

			ListItem urban = new ListItem();
			urban.Text = space + Localization.LocalizeString("Urban", 1923);
			urban.Key = "7";

			ListItem rural = new ListItem();
			rural.Text = space + Localization.LocalizeString("Rural", 1924);
			rural.Key = "8";

			ListItem sunset = new ListItem();
			sunset.Text = space + Localization.LocalizeString("Sunset", 1995);
			sunset.Key = "9";

			// The order of adds sets each row's index, and every key equals its index, e.g.
			// Jewelry is key "4" at index 4. The index checks in DropDownPresetsChanged and
			// SetDropDownPresets depend on this order.
			m_drop_down.Items.Add(custom);
			m_drop_down.Items.Add(studio);
			m_drop_down.Items.Add(industrial_neutral);
			m_drop_down.Items.Add(industrial_colorful);
			m_drop_down.Items.Add(jewelry);
			m_drop_down.Items.Add(automotive);
			m_drop_down.Items.Add(exterior);
			m_drop_down.Items.Add(urban);
			m_drop_down.Items.Add(rural);
			m_drop_down.Items.Add(sunset);
		}

		/// <summary>
		/// Key "0" gives the Custom preset Guid. The heading keys "1" and "6" give the markers
		/// "Studio" and "Exterior". Sub-items give their parent's Guid, e.g. "8" gives the Exterior
		/// Guid. Any other key gives "".
		/// </summary>
		private string GetPresetUuidAsString(string value)
		{
			if (value == "0")
				return RdkUUIDs.uuidRenderPreset_Custom.ToString();

			if (value == "1")
				return "Studio";

			if (value == "2" || value == "3" || value == "4" || value == "5")
				return RdkUUIDs.uuidRenderPreset_Studio.ToString();

			if (value == "6")
				return "Exterior";

			if (value == "7" || value == "8" || value == "9")
				return RdkUUIDs.uuidRenderPreset_Exterior.ToString();

			return "";
		}

		/// <summary>
		/// Sets the dropdown to to the values stored in the settings file
		/// </summary>
		private void SetDropDownPresets()
		{
			// Detaching the handler keeps the SelectedIndex writes below from running
			// DropDownPresetsChanged and saving the preset again.
			m_drop_down.SelectedIndexChanged -= this.DropDownPresetsChanged;

			Guid uuid = Guid.Empty;
			ViewModel.LoadPreset(out uuid);

			// If the loaded Guid matches none of the three presets, the selection is left
			// unchanged.
			if (uuid == RdkUUIDs.uuidRenderPreset_Custom)
			{
				m_drop_down.SelectedIndex = 0;
			}

			else if (uuid == RdkUUIDs.uuidRenderPreset_Studio)
			{
				//  Populates the drop down with the values stored in the Rhino settings file
				StudioType studio_type = ViewModel.StudioType;

				// A heading row is never selected here, and a studio type outside these four
				// leaves the previous selection in place.
				if (studio_type == StudioType.IndustrialDesignNeutral)
					m_drop_down.SelectedIndex = 2;
				else if (studio_type == StudioType.IndustrialDesignColors)
					m_drop_down.SelectedIndex = 3;
				else if (studio_type == StudioType.Jewelry)
					m_drop_down.SelectedIndex = 4;
				else if (studio_type == StudioType.Automotive)
					m_drop_down.SelectedIndex = 5;
			}
			else if (uuid == RdkUUIDs.uuidRenderPreset_Exterior)
			{
				//  Populates the drop down with the values stored in the Rhino settings file
				ExteriorType exterior_type = ViewModel.ExteriorType;

				if (exterior_type == ExteriorType.Urban)
					m_drop_down.SelectedIndex = 7;
				else if (exterior_type == ExteriorType.Rural)
					m_drop_down.SelectedIndex = 8;
				else if (exterior_type == ExteriorType.Sunset)
					m_drop_down.SelectedIndex = 9;
			}

			// The handler is reattached only after the selection is settled.
			m_drop_down.SelectedIndexChanged += this.DropDownPresetsChanged;
		}

		#endregion Set up controls

		#region Control events

		private void OnLoadComplete(object sender, EventArgs e)
		{
			RegisterControlEvents();
		}

		private void OnUnLoad(object sender, EventArgs e)
		{
			UnRegisterControlEvents();
		}

		private void RegisterControlEvents()
		{
			if (m_control_hook == false)
			{
				m_control_hook = true;
			}
		}

		private void UnRegisterControlEvents()
		{
			if (m_control_hook == true)
			{
				m_control_hook = false;
			}
		}

		/// <summary>
		/// Event triggered when the user changes an option from the dropdown menu items
		/// </summary>
		private void DropDownPresetsChanged(object sender, EventArgs e)
		{
			// SelectedIndex is -1 when no row is selected, and then nothing is saved.
			if (m_drop_down.SelectedIndex >= 0)
			{
				string uuid = GetPresetUuidAsString(m_drop_down.SelectedKey);

				// This branch handles Custom and every sub-item. For example, Rural (key "8")
				// saves the Exterior Guid, sets ExteriorType.Rural and then applies the change.
				// Custom (index 0) saves its Guid but sets no studio or exterior type.
				if (uuid != "" && uuid != "Studio" && uuid != "Exterior")
				{
					this.ViewModel.SavePreset(new Guid(uuid));

					if (m_drop_down.SelectedIndex == 2)
						this.ViewModel.SetStudioType(StudioType.IndustrialDesignNeutral);
					else if (m_drop_down.SelectedIndex == 3)
						this.ViewModel.SetStudioType(StudioType.IndustrialDesignColors);
					else if (m_drop_down.SelectedIndex == 4)
						this.ViewModel.SetStudioType(StudioType.Jewelry);
					else if (m_drop_down.SelectedIndex == 5)
						this.ViewModel.SetStudioType(StudioType.Automotive);
					else if (m_drop_down.SelectedIndex == 7)
						this.ViewModel.SetExteriorType(ExteriorType.Urban);
					else if (m_drop_down.SelectedIndex == 8)
						this.ViewModel.SetExteriorType(ExteriorType.Rural);
					else if (m_drop_down.SelectedIndex == 9)
						this.ViewModel.SetExteriorType(ExteriorType.Sunset);

					// Only this branch reloads the environments after applying the preset.
					ViewModel.HandlePresetChanges();
					ViewModel.HandlePresetChangesData();
					ViewModel.LoadEnvironemnts();
				}
				else if (uuid == "Studio")
				{
					// Choosing a heading saves no preset. The selection moves to the row of the
					// view model's current studio type while the handler is detached. If the type
					// matches none of the four, the selection stays on the heading.
					m_drop_down.SelectedIndexChanged -= this.DropDownPresetsChanged;

					// These calls are here to override the overriding of the selected index change in the viewmodel
					StudioType studio_type = ViewModel.StudioType;
					if (studio_type == StudioType.IndustrialDesignNeutral)
						m_drop_down.SelectedIndex = 2;
					else if (studio_type == StudioType.IndustrialDesignColors)
						m_drop_down.SelectedIndex = 3;
					else if (studio_type == StudioType.Jewelry)
						m_drop_down.SelectedIndex = 4;
					else if (studio_type == StudioType.Automotive)
						m_drop_down.SelectedIndex = 5;

					m_drop_down.SelectedIndexChanged += this.DropDownPresetsChanged;
					// End of overriding calls

					this.ViewModel.SetStudioType(studio_type);
					// Unlike the branch above, this one applies the studio type without SavePreset
					// or LoadEnvironemnts.
					ViewModel.HandlePresetChanges();
					ViewModel.HandlePresetChangesData();
				}
				else if (uuid == "Exterior")
				{
					// Same pattern for the Exterior heading; e.g. with ExteriorType.Sunset the
					// selection moves from index 6 to index 9.
					m_drop_down.SelectedIndexChanged -= this.DropDownPresetsChanged;

					// These calls are here to override the overriding of the selected index change in the viewmodel
					ExteriorType exterior_type = ViewModel.ExteriorType;
					if (exterior_type == ExteriorType.Urban)
						m_drop_down.SelectedIndex = 7;
					else if (exterior_type == ExteriorType.Rural)
						m_drop_down.SelectedIndex = 8;
					else if (exterior_type == ExteriorType.Sunset)
						m_drop_down.SelectedIndex = 9;

					m_drop_down.SelectedIndexChanged += this.DropDownPresetsChanged;
					// End of overriding calls

					this.ViewModel.SetExteriorType(exterior_type);
					// The exterior type is applied without saving a preset or reloading
					// environments.
					ViewModel.HandlePresetChanges();
					ViewModel.HandlePresetChangesData();
				}
			}
		}

		private void ViewModelChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// Other property names are ignored; only a preset change refreshes the drop-down.
			if (e.PropertyName.Equals("PresetChanged"))
			{
				SetDropDownPresets();
			}
		}

		#endregion Control events

		#region Overrides

		public void DisplayData()
		{
			// Refreshes the selection from the saved preset and type.
			SetDropDownPresets();
		}

		public void HookListeners()
		{
			// Subscribes this section first, so a "PresetChanged" raised once the view model's own
			// listeners are hooked already reaches ViewModelChanged.
			if (m_viewmodel_hook == false)
			{
				// Associates editor control with VM and temple event handlers 
				this.ViewModel.PropertyChanged += this.ViewModelChanged;
				RegisterControlEvents();
				this.ViewModel.HookListeners();

				m_viewmodel_hook = true;
			}
		}

		public void UnHookListeners()
		{
			// Reverses HookListeners. After this call, preset changes in the view model no longer
			// update the drop-down.
			if (m_viewmodel_hook == true)
			{
				// Dissociates editor control with VM and temple event handlers 
				this.ViewModel.PropertyChanged -= this.ViewModelChanged;
				UnRegisterControlEvents();
				this.ViewModel.UnHookListeners();

				m_viewmodel_hook = false;
			}
		}

		public override void OnViewModelActivated(object sender, EventArgs e)
		{
			// Reloads the selection whenever the view model becomes active, so the drop-down
			// matches the stored preset.
			SetDropDownPresets();
		}

		/// <summary>
		/// Left empty, so the drop-down is never enabled or disabled by this section.
		/// </summary>
		public override void EnableDisableControls()
		{
		}

		#endregion Overrides
	}
}
