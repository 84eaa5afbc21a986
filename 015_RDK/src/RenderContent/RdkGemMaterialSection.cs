/*
 * Shows a dropdown of twelve gem types in a material editor section and keeps it in step with the
 * gem view model's Type string. Picking an entry maps the dropdown index to a type string and
 * assigns it to the view model; a Type change or activation maps the string back to an index and
 * selects it. Control events are unhooked while the dropdown is set from code, so a programmatic
 * selection does not feed back into the view model. The item order must match both the switch in
 * OnGemTypeSelectedIndexChanged and the chain in SelectGemType.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Eto.Drawing;
using Eto.Forms;
using Rhino.Render;
using Rhino.UI;
using Rhino.UI.Controls;

namespace RDK.RenderContent
{
	[Guid("C60D3017-3981-4991-BF21-BB942CE28B88")]
	class RdkGemMaterialSection : GemMaterialSection
	{
		Label m_type_text;
		DropDown m_type_dd;

		/// <summary>
		/// These strings are the values the view model writes to and reads from the content's
		/// "type" parameter; their order here follows the dropdown items.
		/// </summary>
		internal static string FS_MAT_GEM_TYPE_AMBER = "amber";
		internal static string FS_MAT_GEM_TYPE_AMETHYST = "amethyst";
		internal static string FS_MAT_GEM_TYPE_AQUAMARINE = "aquamarine";
		internal static string FS_MAT_GEM_TYPE_BLUE_SAPPHIRE = "sapphire";
		internal static string FS_MAT_GEM_TYPE_CARNELIAN = "carnelian";
		internal static string FS_MAT_GEM_TYPE_DIAMOND = "diamond";
		internal static string FS_MAT_GEM_TYPE_EMERALD = "emerald";
		internal static string FS_MAT_GEM_TYPE_PERIDOT = "peridot";
		internal static string FS_MAT_GEM_TYPE_PINK_SAPPHIRE = "pink-sapphire";
		internal static string FS_MAT_GEM_TYPE_RUBY = "ruby";
		internal static string FS_MAT_GEM_TYPE_SMOKEY_QUARTZ = "smoky-quartz";
		internal static string FS_MAT_GEM_TYPE_YELLOW_DIAMOND = "yellow-diamond";

		public override LocalizeStringPair Caption => new LocalizeStringPair("Gems", Localization.LocalizeString("Gems", 86));

		/// <summary>
		/// Content height plus the table padding on both top and bottom.
		/// </summary>
		public override int SectionHeight => Content.Height + (2*m_table_padding_int_value);

		/// <summary>
		/// Items and layout are built before events are registered, because RegisterControlEvents
		/// subscribes to the dropdown created in InitializeComponents.
		/// </summary>
		public RdkGemMaterialSection() : base()
		{
			InitializeComponents();
			InitializeLayout();
			RegisterControlEvents();
		}

		public override Guid ViewModelId => typeof(RdkGemMaterialViewModel).GUID;

		void InitializeComponents()
		{
			m_type_text = new Label { Text = Localization.LocalizeString("Type", 806) + ": ", TextAlignment = TextAlignment.Left, VerticalAlignment = VerticalAlignment.Center };
			// Item positions are the indices used by the mapping methods, 0 for Amber through 11
			// for Yellow Diamond, so adding or reordering entries needs matching edits in both
			// methods.
			m_type_dd = new DropDown();
			m_type_dd.Items.Add(Localization.LocalizeString("Amber", 807));
			m_type_dd.Items.Add(Localization.LocalizeString("Amethyst", 808));
			m_type_dd.Items.Add(Localization.LocalizeString("Aquamarine", 809));
			m_type_dd.Items.Add(Localization.LocalizeString("Blue Sapphire", 813));
			m_type_dd.Items.Add(Localization.LocalizeString("Carnelian", 814));
			m_type_dd.Items.Add(Localization.LocalizeString("Diamond", 810));
			m_type_dd.Items.Add(Localization.LocalizeString("Emerald", 811));
			m_type_dd.Items.Add(Localization.LocalizeString("Peridot", 815));
			m_type_dd.Items.Add(Localization.LocalizeString("Pink Sapphire", 816));
			m_type_dd.Items.Add(Localization.LocalizeString("Ruby", 812));
			m_type_dd.Items.Add(Localization.LocalizeString("Smokey Quartz", 817));
			m_type_dd.Items.Add(Localization.LocalizeString("Yellow Diamond", 818));
		}

		void InitializeLayout()
		{
			var table = new TableLayout
			{
				Padding = m_table_padding,
				Spacing = new Size(5, 5),
				Rows =
				{
					new TableRow(m_type_text, m_type_dd),
					null
				}
			};

			Content = table;
		}

		void OnLoading(object sender, EventArgs e)
		{

		}

		void OnUnLoad(object sender, EventArgs e)
		{

		}

		public override void RegisterControlEvents()
		{
			// m_control_hook makes registering idempotent, so nested pairs such as SetGemType
			// calling SelectGemType never subscribe the handler twice.
			if (!m_control_hook)
			{
				m_type_dd.SelectedIndexChanged += OnGemTypeSelectedIndexChanged;

				m_control_hook = true;
			}
		}

		public override void UnRegisterControlEvents()
		{
			if (m_control_hook)
			{
				m_type_dd.SelectedIndexChanged -= OnGemTypeSelectedIndexChanged;

				m_control_hook = false;
			}
		}

		void OnGemTypeSelectedIndexChanged(object sender, EventArgs e)
		{
			// Any index outside 0 to 11, such as -1 for no selection, falls back to amber.
			string type = FS_MAT_GEM_TYPE_AMBER;

			switch (m_type_dd.SelectedIndex)
			{
				case 0:
					type = FS_MAT_GEM_TYPE_AMBER;
					break;
				case 1:
					type = FS_MAT_GEM_TYPE_AMETHYST;
					break;
				case 2:
					type = FS_MAT_GEM_TYPE_AQUAMARINE;
					break;
				case 3:
					type = FS_MAT_GEM_TYPE_BLUE_SAPPHIRE;
					break;
				case 4:
					type = FS_MAT_GEM_TYPE_CARNELIAN;
					break;
				case 5:
					type = FS_MAT_GEM_TYPE_DIAMOND;
					break;
				case 6:
					type = FS_MAT_GEM_TYPE_EMERALD;
					break;
				case 7:
					type = FS_MAT_GEM_TYPE_PERIDOT;
					break;
				case 8:
					type = FS_MAT_GEM_TYPE_PINK_SAPPHIRE;
					break;
				case 9:
					type = FS_MAT_GEM_TYPE_RUBY;
					break;
				case 10:
					type = FS_MAT_GEM_TYPE_SMOKEY_QUARTZ;
					break;
				case 11:
					type = FS_MAT_GEM_TYPE_YELLOW_DIAMOND;
					break;
			}

			// The view model raises a "Type" change only when this string differs from its current
			// value.
			ViewModel.Type = type;
		}

		public override void OnViewModelActivated(object sender, EventArgs e)
		{
			base.OnViewModelActivated(sender, e);

			DisplayData();
		}

		void SetGemType()
		{
			// Events are unhooked so setting SelectedIndex does not run
			// OnGemTypeSelectedIndexChanged and write the value straight back.
			UnRegisterControlEvents();

			if (ViewModel.Type == null)
			{
				// A null type clears the selection.
				m_type_dd.SelectedIndex = -1;
			}
			else
			{
				SelectGemType(ViewModel.Type);
			}

			RegisterControlEvents();
		}

		void SelectGemType(string type)
		{
			UnRegisterControlEvents();
			// An unrecognized string leaves idx at -1, so nothing is shown selected; for example
			// "opal" gives -1.
			var idx = -1;

			if (type == FS_MAT_GEM_TYPE_AMBER)
				idx = 0;
			else if (type == FS_MAT_GEM_TYPE_AMETHYST)
				idx = 1;
			else if (type == FS_MAT_GEM_TYPE_AQUAMARINE)
				idx = 2;
			else if (type == FS_MAT_GEM_TYPE_BLUE_SAPPHIRE)
				idx = 3;
			else if (type == FS_MAT_GEM_TYPE_CARNELIAN)
				idx = 4;
			else if (type == FS_MAT_GEM_TYPE_DIAMOND)
				idx = 5;
			else if (type == FS_MAT_GEM_TYPE_EMERALD)
				idx = 6;
			else if (type == FS_MAT_GEM_TYPE_PERIDOT)
				idx = 7;
			else if (type == FS_MAT_GEM_TYPE_PINK_SAPPHIRE)
				idx = 8;
			else if (type == FS_MAT_GEM_TYPE_RUBY)
				idx = 9;
			else if (type == FS_MAT_GEM_TYPE_SMOKEY_QUARTZ)
				idx = 10;
			else if (type == FS_MAT_GEM_TYPE_YELLOW_DIAMOND)
				idx = 11;

			m_type_dd.SelectedIndex = idx;

			RegisterControlEvents();
		}

		public override void ViewModelChanged(object sender, PropertyChangedEventArgs e)
		{
			base.ViewModelChanged(sender, e);

			// Only Type changes touch the dropdown; other properties go to the base class only.
			if (e.PropertyName.CompareTo("Type") == 0)
			{
				SetGemType();
			}
		}

		public override void CanVaries(bool can)
		{

		}

		public override void DisplayData()
		{
			// The view model reloads Type from the content; SetGemType then shows it even when the
			// value was unchanged and so raised no change event.
			ViewModel.DisplayData();
			SetGemType();
		}
	}
}
