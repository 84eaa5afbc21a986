/*
 * Builds the first registration page. It is a validating table of text rows bound to the
 * Registration1 view model's Registration record, plus zip, country and phone rows, wrapped in a
 * scrollable stack with a required-field note. When the user picks a country, the drop-down stores
 * the new CountryId and calls UpdateContent. UpdateContent relabels the address, city and state
 * rows and shows or hides the phonetic-name row and the second zip box, based on the selected
 * country's flags. Validate hands off to the table, which also holds the validator added for the
 * country drop-down.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValidationClient.UI.ViewModels;
using Eto.Forms;
using Eto.Drawing;
using EtoUI.Model;
using Rhino.UI;

namespace ValidationClient.UI.Views
{
  class Registration1View : Panel
  {
    private readonly Registration1 reg;
    /// <summary>
    /// Background colours the country validator switches between: InvalidColor when no country is
    /// chosen, ValidColor to restore the system default.
    /// </summary>
    static Color InvalidColor = Color.FromArgb(255, 128, 128, 255);
    static Color ValidColor = SystemColors.ControlBackground;

    static string str_address = Localization.LocalizeString("Address*:", 26);
    static string str_address1 = Localization.LocalizeString("Address 1:", 43);
    static string str_address2 = Localization.LocalizeString("Address 2:", 47);
    static string str_city = Localization.LocalizeString("City*:", 56);
    static string str_state = Localization.LocalizeString("State:", 438);
    static string str_municipality = Localization.LocalizeString("Municipality:", 439);
    static string str_prefecture = Localization.LocalizeString("Prefecture:", 440);
    static string str_phonetic_name = Localization.LocalizeString("Phonetic Name:", 449);

    /// <summary>
    /// Null when no country's Id matches the registration's CountryId, so every caller checks for
    /// null before reading its flags.
    /// </summary>
    Country SelectedCountry
    {
      get { return reg.DbContext.Countries.FirstOrDefault(r => r.Id == reg.Registration.CountryId); }
    }

    TableRow phoneticName;
    TableLayout zip2Row;
    ValidatingTableLayout m_table;

    /// <summary>
    /// These labels start empty; UpdateContent gives them text so the same row can read differently
    /// per country.
    /// </summary>
    Label address1_label = new Label();
    Label address2_label = new Label();
    Label city_label = new Label();
    Label state_label = new Label();

    public Registration1View(Registration1 reg)
    {
      this.reg = reg;

      // The chained assignment gives all four labels the same style.
      address2_label.Style = address1_label.Style = state_label.Style = city_label.Style = "heading justified";

      m_table = new ValidatingTableLayout
      {
        Padding = 5,
        Spacing = new Size(5, 5)
      };

      var stack = new StackLayout
      {
        Orientation = Orientation.Vertical,
        HorizontalContentAlignment = HorizontalAlignment.Right,
        Spacing= 10
      };
      stack.Items.Add(m_table);
      stack.Items.Add(Localization.LocalizeString("* Indicates required field",7));

      Content = new Scrollable { Border=BorderType.None, Content = stack };

      // The row is kept so UpdateContent can toggle visibility of its controls.
      phoneticName = m_table.AddTextRow(str_phonetic_name, r => r.Registration.PhoneticName,
        (r, val) => r.Registration.PhoneticName = val);

      m_table.AddTextRow(Localization.LocalizeString("Name*:", 436), r => r.Registration.Name, (r, val) => r.Registration.Name = val, () => true);
      m_table.AddTextRow(Localization.LocalizeString("Organization:", 437), r => r.Registration.Organization, (r, val) => r.Registration.Organization = val);
      m_table.AddTextRow(address1_label, r => r.Registration.Address1, (r, val) => r.Registration.Address1 = val, () => true);
      m_table.AddTextRow(address2_label, r => r.Registration.Address2, (r, val) => r.Registration.Address2 = val);
      m_table.AddTextRow(city_label, r => r.Registration.City, (r, val) => r.Registration.City = val, () => true);
      // For the state row the last argument yields true only when a country is selected and its
      // RequireState is set; the other rows here pass a constant true.
      m_table.AddTextRow(state_label, r => r.Registration.State, (r, val) => r.Registration.State = val, () => { var c = SelectedCountry; return c != null && c.RequireState; });

      // The second cell is a nested layout holding a dash and the Zip2 box, kept in zip2Row so
      // both can be hidden together.
      m_table.AddRow(Localization.LocalizeString("Zip/Postal Code:", 441), new TableRow(
        new TableCell(m_table.TextBox(r => r.Registration.Zip, (r, val) => r.Registration.Zip = val), true),
        new TableCell(zip2Row = new TableLayout(new TableRow(new TableCell(new Label { Text = "-" }), new TableCell(m_table.TextBox(r => r.Registration.Zip2, (r, val) => r.Registration.Zip2 = val))))
        {
          Spacing = new Size(5, 5), Padding = new Padding(5, 0, 0, 0)
        }, true)
      ));

      AddCountryRow();

      m_table.AddTextRow(Localization.LocalizeString("Phone*:", 442), r => r.Registration.Phone, (r, val) => r.Registration.Phone = val, () => true);
      m_table.Rows.Add(null);

      // Called last because the labels are still empty and phoneticName and zip2Row must already
      // exist.
      UpdateContent();
    }

    void UpdateContent()
    {
      var country = SelectedCountry;

      // With no country selected, every control in the phonetic row is hidden.
      phoneticName.Cells.Select(r => r.Control).ToList().ForEach(r => r.Visible = country != null && country.ShowPhoneticName);

      // For example, a country with ShowPhoneticName shows Address 1, Address 2, Municipality and
      // Prefecture; any other shows Address*, a blank second label, City* and State.
      if (country != null && country.ShowPhoneticName)
      {
        address1_label.Text = str_address1;
        address2_label.Text = str_address2;
        city_label.Text = str_municipality;
        state_label.Text = str_prefecture;
      }
      else
      {
        address1_label.Text = str_address;
        address2_label.Text = "";
        city_label.Text = str_city;
        state_label.Text = str_state;
      }

      // Flattens the nested zip layout's rows to cells to controls, so the dash and the Zip2 box
      // share one visibility.
      zip2Row.Rows.SelectMany(r => r.Cells).Select(r => r.Control).ToList().ForEach(r => r.Visible = country != null && country.ShowZip2);
    }

    public bool Validate()
    {
      return m_table.Validate();
    }

    TableRow AddCountryRow()
    {
      // A height of -1 leaves the height automatic.
      var dropDown = new DropDown
      {
        Size = new Size(10, -1)
      };

      dropDown.ItemTextBinding = Binding.Delegate<Country, string>(c => c.Name);
      // Keys are country Ids as strings, so the selected key maps directly onto CountryId.
      dropDown.ItemKeyBinding = Binding.Delegate<Country, string>(c => c.Id.ToString());
      dropDown.DataStore = (IEnumerable<object>)reg.DbContext.Countries;

      // The getter formats CountryId to match the item keys, and the setter parses the key back.
      // The setter then refreshes labels and visibility for the new country.
      dropDown.SelectedKeyBinding.BindDataContext<Registration1>(r => r.Registration.CountryId.ToString(), (r, val) =>
      {
        r.Registration.CountryId = int.Parse(val);
        UpdateContent();
      });

      // A key of "0" counts as no selection and turns the drop-down's background to InvalidColor.
      m_table.AddValidator(new ControlValidator
      {
        Target = dropDown,
        Validate = () => dropDown.SelectedKey != "0",
        Valid = () => dropDown.BackgroundColor = ValidColor,
        Invalid = () => dropDown.BackgroundColor = InvalidColor
      });

      // Returns the added row to the caller.
      return m_table.AddRow(Localization.LocalizeString("Country*:", 448), dropDown);
    }
  }
}
