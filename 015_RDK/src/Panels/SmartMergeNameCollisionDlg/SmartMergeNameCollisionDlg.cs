/*
 * Asks the user how to resolve incoming render contents whose names match existing ones: keep the
 * existing item, auto-rename the incoming one, or replace the existing one, and for how long that
 * answer applies. The constructor turns the caller's integer codes into enum values, builds the
 * controls, lays them out and pushes the state into them with DisplayData. Control handlers are
 * attached only after LoadComplete and detached on UnLoad. Each handler detaches them while it
 * sets other controls, so those changes do not call handlers again. After Continue closes the
 * dialog with true, the caller reads Choice, Option and AlwaysForDocument.
 */
using Eto.Drawing;
using Eto.Forms;
using RDK.DataSources;
using Rhino.PlugIns;
using Rhino.UI;

namespace RDK.Panels.SmartMergeNameCollisionDlg
{
	internal class SmartMergeNameCollisionDlg : RdkDialog
	{
		/// <summary>
		/// Taken from the class type's GUID, so every instance reports the same id.
		/// </summary>
		public static System.Guid PanelId => typeof(SmartMergeNameCollisionDlg).GUID;
		public static string DialogName = nameof(SmartMergeNameCollisionDlg);
		/// <summary>
		/// True while the control handlers are attached; it stops Register and UnRegister from
		/// adding or removing them twice.
		/// </summary>
		private bool m_hook;

		/// <summary>
		/// Current answers, set by the constructor and the handlers, and turned back into integer
		/// codes by Choice and Option.
		/// </summary>
		private RhRdkSmartMergeChoice m_choice;
		private RhRdkSmartMergeOption m_option;

		// Data members including UI controls
		private Label m_label_top_text;
		private Label m_label_what_to_do;
		private Label m_label_first_name;
		private CheckBox m_check_show_more;
		private RadioButton m_radio_this_time_only;
		private RadioButton m_radio_for_duration_of_session;
		private RadioButton m_radio_always_do_not_show_again;
		private RadioButton m_radio_always_for_document;
		private ListBox m_list_content;

		private GroupBox m_group;
		private DropDown m_drop_down;
		private Button m_button_continue;

		/// <summary>
		/// Static, so whether the name list is shown is shared by every instance and carries over
		/// to the next time the dialog opens.
		/// </summary>
		private static bool m_show_names = false;

		private readonly bool m_is_paste;
		private readonly SimpleContentArray m_conflicting_contents;

		/// <summary>
		/// Base width; EnableDisableControls widens it by 180 while the name list is visible,
		/// giving 660.
		/// </summary>
		private static int NarrowWidth() { return 480; }

		public SmartMergeNameCollisionDlg(bool is_paste, SimpleContentArray c, int choice, int option)
		{
			WindowState = WindowState.Normal;
			WindowStyle = WindowStyle.Default;
			Title = Localization.LocalizeString("Render Content Name Conflict", 1023);
			Resizable = false;
			Minimizable = false;
			Maximizable = false;
			Closeable = false;
			Width = NarrowWidth();
			AutoSize = true;

			m_conflicting_contents = c;
			m_is_paste = is_paste;

			// Make the strongly typed values from the documents choices.
			m_choice = RhRdkSmartMergeChoice.DiscardIncoming;
			// Any code other than 1 or 2 (for example 0, 3 or -1) keeps DiscardIncoming.
			switch (choice)
			{
				case 1:
					m_choice = RhRdkSmartMergeChoice.AutoRenameIncoming;
					break;
				case 2:
					m_choice = RhRdkSmartMergeChoice.ReplaceExisting;
					break;
			}

			m_option = RhRdkSmartMergeOption.ThisTimeOnly;
			// Codes outside 1 to 3 fall back to ThisTimeOnly.
			switch (option)
			{
				case 1:
					m_option = RhRdkSmartMergeOption.ForDurationOfSession;
					break;
				case 2:
					m_option = RhRdkSmartMergeOption.AlwaysDoNotShowAgain;
					break;
				case 3:
					m_option = RhRdkSmartMergeOption.AlwaysForDocument;
					break;
			}

			// Controls must exist before the layout places them and before DisplayData writes
			// values into them.
			InitializeComponents();
			InitializeLayout();

			DisplayData();

			// Handlers are not yet attached, so the Checked and SelectedKey values DisplayData set
			// above fire nothing.
			LoadComplete += OnLoadComplete;
			UnLoad += OnUnLoad;
		}

		/// <summary>
		/// Inverse of the constructor mapping: DiscardIncoming 0, AutoRenameIncoming 1,
		/// ReplaceExisting 2, UseDialogToAsk 3, any other value 0.
		/// </summary>
		public int Choice
		{
			get
			{
				switch (m_choice)
				{
					case RhRdkSmartMergeChoice.AutoRenameIncoming:
						return 1;
					case RhRdkSmartMergeChoice.ReplaceExisting:
						return 2;
					case RhRdkSmartMergeChoice.UseDialogToAsk:
						return 3;
					default:
						return 0;
				}
			}
		}

		/// <summary>
		/// ThisTimeOnly and any unlisted value give 0; the other three give 1, 2 and 3.
		/// </summary>
		public int Option
		{
			get
			{
				switch (m_option)
				{
					case RhRdkSmartMergeOption.ForDurationOfSession:
						return 1;
					case RhRdkSmartMergeOption.AlwaysDoNotShowAgain:
						return 2;
					case RhRdkSmartMergeOption.AlwaysForDocument:
						return 3;
					default:
						return 0;
				}
			}
		}

		/// <summary>
		/// Set only when Continue is pressed, from the state of the "Always for this document"
		/// radio button.
		/// </summary>
		public bool AlwaysForDocument { get; private set; }
		
		private void InitializeComponents()
		{
			// Stays false unless OnButtonContinue closes the dialog with true.
			Result = false;

			m_list_content = new ListBox();

			m_check_show_more = new CheckBox { Text = Localization.LocalizeString("Show list of all conflicting items", 1537) };

			// The top paragraph is table of content dependent.
			var count = m_conflicting_contents.Count();

			// With three conflicts the text becomes "3 incoming items have the same names as
			// existing items (" plus the content kind description and ")".
			var s = Localization.LocalizeString("One incoming item has the same name as an existing item", 1645);
			if (count > 1)
			{
				s = string.Format(Localization.LocalizeString("{0} incoming items have the same names as existing items", 1647), count);
			}
			s = s + " (";
			s = s + m_conflicting_contents.ContentKindDescription();
			s = s + ")";

			m_label_top_text = new Label
			{
				Text = s,
				TextAlignment = TextAlignment.Left,
				VerticalAlignment = VerticalAlignment.Center
			};

			// With no conflicting contents the name stays empty and the singular sentence is used.
			var name = "";
			if (count > 0)
			{
				name = "'" + m_conflicting_contents.At(0).DisplayName + "'";
			}

			if (count > 1)
			{
				s = string.Format(Localization.LocalizeString("The first conflicting item is {0}.", 2102), name);
			}
			else
			{
				s = string.Format(Localization.LocalizeString("The conflicting item is {0}.", 2103), name);
			}

			m_label_first_name = new Label
			{
				Text = s,
				TextAlignment = TextAlignment.Left,
				VerticalAlignment = VerticalAlignment.Center
			};

			// Restores the checkbox from the shared static flag.
			m_check_show_more.Checked = (m_show_names);

			m_label_what_to_do = new Label
			{
				Text = Localization.LocalizeString("What would you like to do?", 1658),
				TextAlignment = TextAlignment.Left,
				VerticalAlignment = VerticalAlignment.Center
			};

			m_radio_this_time_only = new RadioButton
			{
				Text = Localization.LocalizeString("This time only", 27)
			};

			m_radio_for_duration_of_session = new RadioButton
			{
				Text = Localization.LocalizeString("For the duration of this Rhino session", 28)
			};

			m_radio_always_for_document = new RadioButton
			{
				Text = Localization.LocalizeString("Always for this document", 1638)
			};

			m_radio_always_do_not_show_again = new RadioButton
			{
				Text = Localization.LocalizeString("Always. Do not show me this dialog again", 29)
			};

			m_group = new GroupBox
			{
				Padding = new Padding(5, 10),
				Text = Localization.LocalizeString("Do this:", 31)
			};

			m_drop_down = new DropDown();
			// Each item's key is the enum name, which lets DisplayData select an entry with
			// m_choice.ToString().
			m_drop_down.Items.Add(Localization.LocalizeString("Keep the existing item and discard the incoming item", 1210), RhRdkSmartMergeChoice.DiscardIncoming.ToString());
			m_drop_down.Items.Add(Localization.LocalizeString("Automatically rename the incoming item", 1211), RhRdkSmartMergeChoice.AutoRenameIncoming.ToString());
			m_drop_down.Items.Add(Localization.LocalizeString("Replace the existing item with the incoming item", 1213), RhRdkSmartMergeChoice.ReplaceExisting.ToString());

			m_button_continue = new Button
			{
				Text = Localization.LocalizeString("Continue", 32)
			};
		}

		private void InitializeLayout()
		{
			// Show more names
			var names_layout = new TableLayout
			{
				Spacing = new Size(5, 5),
				Rows = { m_label_first_name }
			};

			// Mixed layout
			var panel_layout = new TableLayout
			{
				Spacing = new Size(5, 3),
				Rows =
				{
					null,
					new TableRow(new TableCell(m_check_show_more, true)),
					null,
					new TableRow(new TableCell(m_label_what_to_do, true)),
					new TableRow(new TableCell(m_drop_down, true))
				}
			};

			// The name list sits in a row that scales in height, so it fills the right-hand
			// column.
			var names_row = new TableRow(m_list_content) { ScaleHeight = true };

			var radio_layout = new TableLayout
			{
				Spacing = new Size(6, 6),
				Rows =
				{
					new TableRow(m_radio_this_time_only, null),
					new TableRow(m_radio_for_duration_of_session, null),
					new TableRow(m_radio_always_for_document, null),
					new TableRow(m_radio_always_do_not_show_again, null),
				}
			};

			m_group.Content = radio_layout;

			var v_main_layout = new TableLayout
			{
				Spacing = new Size(5, 5),
				Rows =
				{
					new TableRow(names_layout),
					new TableRow(panel_layout),
					new TableRow(m_group)
				}
			};

			var button_layout = new TableLayout
			{
				Padding = new Padding(100, 5),
				Rows = { new TableRow(new TableCell(m_button_continue, true)) }
			};

			// Stop the list from growing vertically.
			var ex_layout = new TableRow(new TableCell(null, false)) { ScaleHeight = true };		// Filler

			// The main column is 40 narrower than the base dialog width, leaving room for padding.
			var h_main_layout = new TableLayout
			{
				Width = NarrowWidth() - 40,
				Spacing = new Size(0, 8),
				Rows = { m_label_top_text, v_main_layout, ex_layout, button_layout }
			};

			// The main controls go on the left and the name list on the right; the list is hidden
			// unless names are shown.
			var te = new TableLayout
			{
				Padding = 10,
				Spacing = new Size(5, 5),
				Rows = { new TableRow(new TableCell(h_main_layout, false), new TableCell(names_row, false)) }
			};

			Content = te;
		}

		private void OnLoadComplete(object sender, System.EventArgs e)
		{
			// Size here is the size after the first layout.
			MinimumSize = Size;		// Stop the dialog from getting smaller
			RegisterControlEvents();
		}

		private void OnUnLoad(object sender, System.EventArgs e)
		{
			UnRegisterControlEvents();
		}

		/// <summary>
		/// Called on LoadComplete and after each handler finishes its own control changes.
		/// </summary>
		private void RegisterControlEvents()
		{
			if (!m_hook)
			{
				m_list_content.SelectedIndexChanged += OnListSelection;
				m_radio_this_time_only.CheckedChanged += OnRadioThisTimeOnly;
				m_radio_for_duration_of_session.CheckedChanged += OnRadioForDurationOfSession;
				m_radio_always_for_document.CheckedChanged += OnRadioAlwaysForDocument;
				m_radio_always_do_not_show_again.CheckedChanged += OnRadioAlwaysDoNotShowAgain;
				m_drop_down.SelectedValueChanged += OnChangeDropDown;
				m_button_continue.Click += OnButtonContinue;
				m_check_show_more.CheckedChanged += OnCheckShowNames;
				m_hook = true;
			}
		}

		private void UnRegisterControlEvents()
		{
			if (m_hook)
			{
				m_list_content.SelectedIndexChanged -= OnListSelection;
				m_radio_this_time_only.CheckedChanged -= OnRadioThisTimeOnly;
				m_radio_for_duration_of_session.CheckedChanged -= OnRadioForDurationOfSession;
				m_radio_always_for_document.CheckedChanged -= OnRadioAlwaysForDocument;
				m_radio_always_do_not_show_again.CheckedChanged -= OnRadioAlwaysDoNotShowAgain;
				m_drop_down.SelectedValueChanged -= OnChangeDropDown;
				m_button_continue.Click -= OnButtonContinue;
				m_check_show_more.CheckedChanged -= OnCheckShowNames;
				m_hook = false;
			}
		}

		// The list only shows names, so its selection is reset to -1.
		private void OnListSelection(object sender, System.EventArgs e)
		{
			m_list_content.SelectedIndex = -1;
		}

		private void OnRadioThisTimeOnly(object sender, System.EventArgs e)
		{
			// Handlers are detached so clearing the other radio buttons does not call their
			// handlers. The event also fires when this button is unchecked, and then only the
			// handlers are reattached and the controls refreshed.
			UnRegisterControlEvents();
			if (m_radio_this_time_only.Checked)
			{
				m_option = RhRdkSmartMergeOption.ThisTimeOnly;
				m_radio_for_duration_of_session.Checked = false;
				m_radio_always_for_document.Checked = false;
				m_radio_always_do_not_show_again.Checked = false;
			}
			RegisterControlEvents();
			EnableDisableControls();
		}

		private void OnRadioForDurationOfSession(object sender, System.EventArgs e)
		{
			UnRegisterControlEvents();
			if (m_radio_for_duration_of_session.Checked)
			{
				m_option = RhRdkSmartMergeOption.ForDurationOfSession;
				m_radio_this_time_only.Checked = false;
				m_radio_always_for_document.Checked = false;
				m_radio_always_do_not_show_again.Checked = false;
			}
			RegisterControlEvents();
			EnableDisableControls();
		}

		private void OnRadioAlwaysForDocument(object sender, System.EventArgs e)
		{
			UnRegisterControlEvents();
			if (m_radio_always_for_document.Checked)
			{
				m_option = RhRdkSmartMergeOption.AlwaysForDocument;
				m_radio_this_time_only.Checked = false;
				m_radio_for_duration_of_session.Checked = false;
				m_radio_always_do_not_show_again.Checked = false;
			}
			RegisterControlEvents();
			EnableDisableControls();
		}

		private void OnRadioAlwaysDoNotShowAgain(object sender, System.EventArgs e)
		{
			UnRegisterControlEvents();
			if (m_radio_always_do_not_show_again.Checked)
			{
				m_option = RhRdkSmartMergeOption.AlwaysDoNotShowAgain;
				m_radio_this_time_only.Checked = false;
				m_radio_for_duration_of_session.Checked = false;
				m_radio_always_for_document.Checked = false;
			}
			RegisterControlEvents();
			EnableDisableControls();
		}

		private void OnChangeDropDown(object sender, System.EventArgs e)
		{
			UnRegisterControlEvents();
			// Indexes follow the order the items were added. An index of -1 or beyond 2 leaves
			// m_choice unchanged.
			switch (m_drop_down.SelectedIndex)
			{
				case 0:
					m_choice = RhRdkSmartMergeChoice.DiscardIncoming;
					break;
				case 1:
					m_choice = RhRdkSmartMergeChoice.AutoRenameIncoming;
					break;
				case 2:
					m_choice = RhRdkSmartMergeChoice.ReplaceExisting;
					break;
			}
			RegisterControlEvents();
			EnableDisableControls();
		}

		private void OnButtonContinue(object sender, System.EventArgs e)
		{
			// Read before Close so the caller can check it after the dialog returns.
			AlwaysForDocument = m_radio_always_for_document.Checked;
			Close(true);
		}

		private void OnCheckShowNames(object sender, System.EventArgs e)
		{
			// A null (indeterminate) checkbox state counts as false.
			m_show_names = m_check_show_more.Checked.GetValueOrDefault();
			DisplayData();
		}

		/// <summary>
		/// Writes m_choice and m_option into the controls, rebuilds the name list when names are
		/// shown, then updates width and list visibility.
		/// </summary>
		private void DisplayData()
		{
			m_drop_down.SelectedKey = m_choice.ToString();
			if (m_option == RhRdkSmartMergeOption.ThisTimeOnly)
			{
				m_radio_this_time_only.Checked = true;
				m_radio_for_duration_of_session.Checked = false;
				m_radio_always_do_not_show_again.Checked = false;
			}
			if (m_option == RhRdkSmartMergeOption.ForDurationOfSession)
			{
				m_radio_this_time_only.Checked = false;
				m_radio_for_duration_of_session.Checked = true;
				m_radio_always_do_not_show_again.Checked = false;
			}
			if (m_option == RhRdkSmartMergeOption.AlwaysDoNotShowAgain)
			{
				m_radio_this_time_only.Checked = false;
				m_radio_for_duration_of_session.Checked = false;
				m_radio_always_do_not_show_again.Checked = true;
			}

			// Cleared each time so toggling the checkbox repeatedly does not add the names twice.
			m_list_content.Items.Clear();

			if (m_show_names)
			{
				PopulateList();
			}

			EnableDisableControls();
		}

		private void PopulateList()
		{
			// Adds every conflicting content's display name in array order.
			for (var i = 0; i < m_conflicting_contents.Count(); i++)
			{
				var c = m_conflicting_contents.At(i);
				m_list_content.Items.Add(c.DisplayName);
			}
		}

		private void EnableDisableControls()
		{
			// Handlers are detached while the width and list visibility change, then reattached.
			UnRegisterControlEvents();

			// Example: with names shown, 480 + 150 + 30 = 660; hidden, the width returns to 480.
			var narrow_width = NarrowWidth() + (m_show_names ? (50 * 3) + 30 : 0);
			Width = narrow_width;

			m_list_content.Visible = m_show_names;

			RegisterControlEvents();
		}

		/// <summary>
		/// Defers to the base; handlers are attached by the LoadComplete event, not here.
		/// </summary>
		protected override void OnLoad(System.EventArgs e)
		{
			base.OnLoad(e);
		}

		protected override void OnShown(System.EventArgs e)
		{
			base.OnShown(e);
		}

		protected override void OnUnLoad(System.EventArgs e)
		{
			base.OnUnLoad(e);
		}

		/// <summary>
		/// Closing is not cancelled or changed here; Result keeps whatever value was set before.
		/// </summary>
		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			base.OnClosing(e);
		}
	}
}
