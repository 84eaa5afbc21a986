/*
 * Builds a resizable Eto dialog that pairs each given texture file with a parameter choice, then
 * adds a mapping type, a texture size and a preview image, and exposes the user's choices through
 * read-only properties. The constructor stores the file list, document serial and optional
 * material name, then builds every control at once. Button and dropdown handlers are attached on
 * LoadComplete and detached on UnLoad. Each file becomes a TextureItem held in both m_textures and
 * m_texture_items, and OnItemChanged keeps their parameter names distinct while refreshing the
 * preview. FileList, ParamList and Displacement are recomputed from the items on every read, so
 * they reflect the items' state at that moment.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;

using Eto.Drawing;
using Eto.Forms;

using Rhino;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.Runtime;

using System.Threading.Tasks;

using Rhino.Render;
using RDK.Panels;
using RDK.Utilities;
using RDK.Controls;

namespace RDK.RenderContent.PBRMaterial
{
	class TextureSelectionDlg : RdkDialog
	{
		#region Dialog data

		/// <summary>
		/// Reused buffer: each read of FileList clears and refills this same instance, so a
		/// dictionary obtained earlier changes on the next read.
		/// </summary>
		private Dictionary<string, string> m_file_list = new Dictionary<string, string>();
		public Dictionary<string, string> FileList
		{
			get
			{
				m_file_list.Clear();
				foreach (var item in m_textures)
				{
					// Items with an empty parameter name are skipped. Dictionary.Add throws on a
					// repeated key, so this relies on the constructor and OnItemChanged keeping
					// non-empty names apart.
					if (!item.ParamName.Equals(String.Empty))
						m_file_list.Add(item.ParamName, item.FileNameWithPath);
				}
				return m_file_list;
			}
		}

		/// <summary>
		/// Same reuse as m_file_list: the list returned by ParamList is cleared and refilled on
		/// every read.
		/// </summary>
		private List<string> m_param_list = new List<string>();
		public List<string> ParamList
		{
			get 
			{ 
				m_param_list.Clear();
				foreach (var item in m_textures)
				{
					if (!item.ParamName.Equals(String.Empty))
						m_param_list.Add(item.ParamName);
				}
				return m_param_list;
			}
		}
		
		public string MaterialName
		{
			get { return m_material_name_tb.Text; }
		}

		public double Units
		{
			get { return m_units_stepper.Value; }
		}

		public double? Displacement
		{
			get
			{
				// Returns the Value of the first item assigned to the physically based
				// displacement parameter, or null when no item has that assignment.
				foreach (var item in m_textures)
				{
					if (item.ParamName.Equals(Rhino.Render.ParameterNames.PhysicallyBased.Displacement))
						return item.Value;
				}
				return null;
			}
		}

		public int MappingType
		{
			get 
			{ 
				// Index 0 is surface mapping and index 1 is real world size, matching the order
				// the items are added below.
				return Convert.ToInt32(m_mapping_type_dd.SelectedIndex); 
			}
		}

		public bool ShowMaterialNameTextBox
		{
			set
			{
				// Only toggles visibility; the group is placed in the layout solely when a
				// non-empty material name reached the constructor.
				m_name_group.Visible = value;
			}
		}

		public bool ShowAbortButton
		{
			set
			{
				AbortButton.Visible = value;
			}
		}
		#endregion

		private List<string> m_filenames;
		private List<TextureItem> m_textures = new List<TextureItem>();
		private TextBox m_material_name_tb;
		private DropDown m_mapping_type_dd;
		private NumericUpDownWithUnitParsing m_units_stepper;
		private Label m_units_label;
		private TableLayout m_material_name_table;
		private GroupBox m_name_group;
		private PreviewDrawableCtrl m_preview;
		private string m_sMaterialName = "";
		private uint m_doc_serial;

		/// <summary>
		/// Holds the same TextureItem objects as m_textures; this list drives the preview refresh
		/// and m_textures drives name deduplication and the result properties.
		/// </summary>
		private List<TextureItem> m_texture_items = new List<TextureItem>();
		private Label m_preview_lb;

		public TextureSelectionDlg(List<string> filenames, uint doc_serial, string sMaterialName = "")
		{
			m_filenames = filenames;
			m_doc_serial = doc_serial;
			m_sMaterialName = sMaterialName;
			
			InitializeComponents();
			LoadComplete += OnLoadComplete;
			// Handlers are attached per load and removed per unload so that showing the dialog
			// again does not subscribe them twice.
			UnLoad += OnUnLoad;
		}

		private void InitializeComponents()
		{
			WindowState = WindowState.Normal;
			Title = Rhino.UI.Localization.LocalizeString("Texture Selection", 1722/*IDS_RDK_TEXTURE_SELECTION*/);
			Resizable = true;
			// Starts as false, so the dialog reports false unless OnOkClick closes it with true.
			Result = false;

			MinimumSize = new Size(500, 500);
			if (HostUtils.RunningOnOSX)
				MinimumSize = new Size(600, 500);
		
			// The default button reads OK on Windows and Apply elsewhere; both close the dialog
			// with a true result.
			var ok_button = new Button { Text = HostUtils.RunningOnWindows ? Rhino.UI.Localization.LocalizeString("OK", 1723/*IDS_RDK_OK*/) : Rhino.UI.Localization.LocalizeString("Apply", 1724/*IDS_RDK_APPLY*/) };
			DefaultButton = ok_button;

			var cancel_button = new Button { Text = Rhino.UI.Localization.LocalizeString("Cancel", 1725/*IDS_RDK_CANCEL*/) };
			AbortButton = cancel_button;

			m_preview_lb = new Label { TextAlignment = TextAlignment.Center, Text = Rhino.UI.Localization.LocalizeString("Base Color Preview", 998/*IDS_RDK_BASE_COLOR_PREVIEW*/) };

			m_material_name_tb = new TextBox();
			var material_name_lb = new Label { Text = Rhino.UI.Localization.LocalizeString("Material name: ", 324/*IDS_RDK_MATERIALNAME*/) };
			if (HostUtils.RunningOnWindows)
				material_name_lb.TextColor = RdkUtilities.TextColor();
			m_material_name_table = new TableLayout()
			{
				Rows =
						{
							new TableRow(new TableCell[] { material_name_lb, m_material_name_tb}),
							null
						}
			};
			
			m_name_group = new GroupBox
			{
				Text = Rhino.UI.Localization.LocalizeString("Name", 996/*IDS_RDK_NAME*/),
				Content = m_material_name_table
			};
			if (HostUtils.RunningOnWindows)
				m_name_group.TextColor = RdkUtilities.TextColor();

			var button_layout = new TableLayout
			{
				Spacing = new Size(5, 5)
			};

			// Windows places the default button before Cancel; other platforms reverse the order.
			// The empty scaling cell pushes both buttons to the right.
			if (HostUtils.RunningOnWindows)
				button_layout.Rows.Add(new TableRow(new TableCell(null, true), DefaultButton, AbortButton));
			else
				button_layout.Rows.Add(new TableRow(new TableCell(null, true), AbortButton, DefaultButton));

			var panel_layout = new TableLayout { Spacing = new Size(10, 5) };

			// With no name given, the name group never enters the layout and MaterialName returns
			// an empty string.
			if (!m_sMaterialName.Equals(""))
			{
				panel_layout.Rows.Add(m_name_group);
				m_material_name_tb.Text = m_sMaterialName;
			}

			var filenames_tl = new TableLayout { Spacing = new Size(10, 5) };
			var registered_params = new List<string>();

			var doc = Rhino.RhinoDoc.FromRuntimeSerialNumber(m_doc_serial);
			// When no document matches the serial, the active document is used; if that is also
			// null, the unit setup below is skipped and the stepper keeps 1.0.
			if (doc is null)
			{
				doc = RhinoDoc.ActiveDoc;
			}

			foreach (var file in m_filenames)
			{
				var item = new TextureItem(file, doc);
				item.PropertyChanged += OnItemChanged;
				m_texture_items.Add(item);

				bool bFound = false;
				// Earlier files win: if this item's parameter name was already registered, this
				// item is reset to index 0 and its name is not registered again.
				foreach (var param in registered_params)
					// Param name is already used, reset it to None
					if (param.Equals(item.ParamName))
					{
						item.Control.SelectedIndex = 0;
						bFound = true;
					}
				if (!bFound)
					registered_params.Add(item.ParamName);

				m_textures.Add(item);
				filenames_tl.Rows.Add(new TableRow
				{
					Cells =
					{
						new TableCell(new DynamicLabel
									  {
										NormalText = Path.GetFileName(file)
									  }, true),
						new TableCell(item, false)
					}
				});
			}
			// A null row absorbs the spare height so the file rows stay at the top.
			filenames_tl.Rows.Add(null);

			var filenames_group = new GroupBox
			{
				Text = Rhino.UI.Localization.LocalizeString("Texture assignment", 997/*IDS_RDK_TEXTURE_ASSIGNMENT*/),
				Content = filenames_tl
			};
			if (HostUtils.RunningOnWindows)
				filenames_group.TextColor = RdkUtilities.TextColor();
			panel_layout.Rows.Add(new TableRow(filenames_group));

			m_units_stepper = new NumericUpDownWithUnitParsing(true);
			m_units_stepper.DecimalPlaces = 0;
			m_units_stepper.Increment = 1.0;
			m_units_stepper.MinValue = 0.0;
			m_units_stepper.Value = 1.0;
			m_units_stepper.EscKeyDeletesValue = false;

			if (doc != null)
			{
				DistanceDisplayMode d = DistanceDisplayMode.Decimal;

				int tmp_mode = UnsafeNativeMethods.CRhinoDocProperties_GetDistanceDisplayMode(doc.RuntimeSerialNumber, false);
				// Mode 2 maps to feet and inches, 1 to fractional, and 0 or any other value to
				// decimal.
				switch (tmp_mode)
				{
					case 2:
						d = DistanceDisplayMode.FeetInches;
						break;
					case 1:
						d = DistanceDisplayMode.Fractional;
						break;
					case 0:
					default:
						d = DistanceDisplayMode.Decimal;
						break;
				}
				m_units_stepper.SetFormatUnitSystem(doc);

				// Feet-inches and fractional displays use the document's distance formatting;
				// decimal display uses the model's decimal precision instead.
				if (d == DistanceDisplayMode.FeetInches || d == DistanceDisplayMode.Fractional)
				{
					m_units_stepper.UseDistanceDisplayMode = true;
				}
				else
				{
					m_units_stepper.DecimalPlaces = doc.ModelDistanceDisplayPrecision;
				}
				// The stepper starts at 1 / d2, where d2 is the size returned for the model unit
				// against meters. If that call returns 0.001, the stepper starts at 1000.
				double d2 = doc.ModelUnits.Size(ref LengthUnit.Meters);
				m_units_stepper.Value = 1.0 / d2;
			}

			m_units_label = new Label { Text = Rhino.UI.Localization.LocalizeString("Texture size in model units:", 1000/*IDS_RDK_TEXTURE_SIZE_MODEL_UNITS*/) };
			if (HostUtils.RunningOnWindows)
				m_units_label.TextColor = RdkUtilities.TextColor();

			m_mapping_type_dd = new DropDown();
			m_mapping_type_dd.Items.Add(Rhino.UI.Localization.LocalizeString("Surface mapping", 886/*IDS_RDK_MAP_TO_SURFACE*/), "0");
			m_mapping_type_dd.Items.Add(Rhino.UI.Localization.LocalizeString("Real world size", 1783/*KIDS_RDK_REALWORLD_SIZE*/));
			// Real world size is preselected, so the size stepper and preview start visible.
			m_mapping_type_dd.SelectedIndex = 1;

			m_preview = new PreviewDrawableCtrl() { Size = new Size(120, 120) };
			// Items whose selection index is 1 schedule a preview load 100 ms later on a
			// background task. With several such items, whichever load finishes last sets the
			// image.
			foreach(var item in m_texture_items)
			{
				if (item.SelectedIndex == 1)
					Task.Delay(TimeSpan.FromMilliseconds(100)).ContinueWith(task => GetImageTask(item.FileNameWithPath));
			}

			var image_layout = new TableLayout
			{
				Padding = new Padding(15,0,0,0),
				Spacing = new Size(5, 5),
				Rows =
				{
					new TableRow(new TableCell[] { m_preview_lb}),
					new TableRow(new TableCell[] { m_preview }),
					null
				}
			};

			var value_layout = new TableLayout { Padding = new Padding(0,5,0,0), Spacing = new Size(5, 5) };
			value_layout.Rows.Add(new TableRow(new TableCell(m_mapping_type_dd, false), new TableCell("", true)));
			value_layout.Rows.Add(new TableRow(new TableCell(m_units_label, false), new TableCell(m_units_stepper, true)));
			value_layout.Rows.Add(null);

			var mapping_layout = new TableLayout { Spacing = new Size(5, 5) };
			mapping_layout.Rows.Add(new TableRow(new TableCell(value_layout, false), new TableCell("", true), new TableCell(image_layout, false)));
			mapping_layout.Rows.Add(null);

			var mapping_group = new GroupBox
			{
				Text = Rhino.UI.Localization.LocalizeString("Texture mapping", 1001/*IDS_RDK_TEXTURE_MAPPING*/),
				Content = mapping_layout
			};
			if (HostUtils.RunningOnWindows)
				mapping_group.TextColor = RdkUtilities.TextColor();
			panel_layout.Rows.Add(mapping_group);

			panel_layout.Rows.Add(null);

			var panel = new Scrollable
			{
				Content = panel_layout,
				Border = BorderType.None
			};

			Content = new TableLayout
			{
				Padding = new Padding(10),
				Spacing = new Size(5, 5),
				Rows = 
				{
					new TableRow
					{
						ScaleHeight = true,
						Cells =
						{
							panel
						}
					},
					button_layout
				}
			};

			// Runs once here because the SelectedKeyChanged handler is not attached until
			// LoadComplete, so the initial visibility must be applied directly.
			EnableDisableControls();
		}
		/// <summary>
		/// Runs on a background task. The image is assigned through Application.Invoke because
		/// controls belong to the UI thread. Invoke waits for the delegate, so the conversion
		/// finishes before the using block disposes the bitmap.
		/// </summary>
		private void GetImageTask(string file)
		{
			using (var bitmap_tmp = new System.Drawing.Bitmap(file))
			{
				Eto.Forms.Application.Instance.Invoke(() => m_preview.Image = bitmap_tmp.ToEto());
			}
		}

		/// <summary>
		/// Handles any property change on an item, not only a parameter change.
		/// </summary>
		void OnItemChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			var item = sender as TextureItem;
			if (item != null)
			{
				var id = item.Uuid;
				var param_name = item.ParamName;

				// Find any item with the same parameter name and clear it
				foreach (var old_item in m_textures)
				{
					// Items are compared by Uuid so that the item that just changed is not reset.
					if (old_item.Uuid.Equals(id))
						continue;
					// Gives the new assignment priority: any other item holding the same parameter
					// name is set back to index 0.
					if (old_item.ParamName.Equals(param_name))
						old_item.Control.SelectedIndex = 0;
				}

				// Update initialization bitmap
				var bitmap_used = false;
				// The preview is rebuilt from scratch. Each item at index 1 queues a delayed load,
				// and the image is cleared only when no item is at index 1.
				foreach (var t in m_texture_items)
				{
					if (t.SelectedIndex == 1)
					{
						Task.Delay(TimeSpan.FromMilliseconds(100)).ContinueWith(task => GetImageTask(t.FileNameWithPath));
						bitmap_used = true;
					}
				}
				if (!bitmap_used && m_preview != null)
				{
					m_preview.Image = null;
				}
			}
		}

		void OnLoadComplete(object sender, EventArgs e)
		{
			RegisterControlEvents();
		}

		void OnUnLoad(object sender, EventArgs e)
		{
			UnRegisterControlEvents();
		}

		void RegisterControlEvents()
		{
			AbortButton.Click += OnCancelClick;
			DefaultButton.Click += OnOkClick;

			m_mapping_type_dd.SelectedKeyChanged += OnMappingTypeChanged;
		}

		void UnRegisterControlEvents()
		{

			AbortButton.Click -= OnCancelClick;
			DefaultButton.Click -= OnOkClick;

			m_mapping_type_dd.SelectedKeyChanged -= OnMappingTypeChanged;
		}

		void OnMappingTypeChanged(object sender, EventArgs e)
		{
			EnableDisableControls();
		}

		void EnableDisableControls()
		{
			// Surface mapping hides the size stepper, its label and the preview. Real world size
			// shows them. Any other index leaves visibility unchanged.
			if (MappingType == 0) 
			{
				m_units_stepper.Visible = false;
				m_units_label.Visible = false;
				m_preview.Visible = false;
				m_preview_lb.Visible = false;
			}
			else if (MappingType == 1) 
			{
				m_units_stepper.Visible = true;
				m_units_label.Visible = true;
				m_preview.Visible = true;
				m_preview_lb.Visible = true;
			}
		}

		void OnOkClick(object sender, EventArgs e)
		{
			Close(true);
		}

		void OnCancelClick(object sender, EventArgs e)
		{
			Close(false);
		}

		/// <summary>
		/// These overrides only forward to the base class; the dialog's own load and unload work
		/// happens in the OnLoadComplete and OnUnLoad handlers.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
		}

		protected override void OnUnLoad(EventArgs e)
		{
			base.OnUnLoad(e);
		}

		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			base.OnClosing(e);
		}
	}	
}
