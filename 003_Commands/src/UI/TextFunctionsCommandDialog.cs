/*
 * Builds and shows a modal dialog listing text-field functions, called from the constructor. Each
 * entry pairs a localized display name with a %<...>% field string. Entries are added in the same
 * order to the list box and to m_function_list, so a selected index maps to its pair. Selecting an
 * entry swaps the right-hand panel's content: the first two entries get their own panels and the
 * rest leave it empty. Since ShowModal blocks, constructing the class returns only after the
 * dialog closes.
 */
using System.Collections.Generic;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;
using Rhino.UI.Forms;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using System;

namespace Commands.UI
{
  public class TextFunctionsCommandDialog
  {
    private uint DocumentRuntimeSerialNumber { get; }
    public RhinoDoc Document => RhinoDoc.FromRuntimeSerialNumber(DocumentRuntimeSerialNumber);

    /// <summary>
    /// Stays -1 until an item is picked; after that it indexes m_function_list.
    /// </summary>
    int m_selectedlistindex = -1;

    //This is all the function options
    KeyValuePair<string, string> m_area = new KeyValuePair<string, string>(
      Rhino.UI.Localization.LocalizeString("Area", 1366),
    "%<Area>%");

    KeyValuePair<string, string> m_block_count = new KeyValuePair<string, string>(
      Rhino.UI.Localization.LocalizeString("Block Instance Count", 1376),
    "%<BlockInstanceCount>%");

    KeyValuePair<string, string> m_crv_length = new KeyValuePair<string, string>(
      Rhino.UI.Localization.LocalizeString("Curve Length", 1378),
    "%<CurveLength>%");

    KeyValuePair<string, string> m_date = new KeyValuePair<string, string>(
      Rhino.UI.Localization.LocalizeString("Date", 1379),
    "%<Date>%");

    KeyValuePair<string, string> m_date_modified = new KeyValuePair<string, string>(
      Rhino.UI.Localization.LocalizeString("Date Modified", 1388),
    "%<DateModified>%");

    KeyValuePair<string, string> m_documenttext = new KeyValuePair<string, string>(
      Rhino.UI.Localization.LocalizeString("Document Text", 1389),
    "%<DocumentText>%");

    KeyValuePair<string, string> m_file_name = new KeyValuePair<string, string>(
      Rhino.UI.Localization.LocalizeString("File Name", 1390),
    "%<FileName>%");

    KeyValuePair<string, string> m_model_units = new KeyValuePair<string, string>(
      Rhino.UI.Localization.LocalizeString("Model Units", 1391),
    "%<ModelUnits>%");

    KeyValuePair<string, string> m_notes = new KeyValuePair<string, string>(
      Rhino.UI.Localization.LocalizeString("Notes", 1392),
    "%<Notes>%");

    KeyValuePair<string, string> m_num_pages = new KeyValuePair<string, string>(
      Rhino.UI.Localization.LocalizeString("NumPages", 1393),
    "%<NumPages>%");

    KeyValuePair<string, string> m_obj_name = new KeyValuePair<string, string>(
      Rhino.UI.Localization.LocalizeString("Object Name", 1394),
    "%<ObjectName>%");

    KeyValuePair<string, string> m_pg_name = new KeyValuePair<string, string>(
      Rhino.UI.Localization.LocalizeString("Page Name", 1395),
    "%<PageName>%");

    KeyValuePair<string, string> m_pg_number = new KeyValuePair<string, string>(
      Rhino.UI.Localization.LocalizeString("Page Number", 1396),
    "%<PageNumber>%");

    /// <summary>
    /// Filled by CreateFunctionsListBox in list-box order, so a list-box index addresses the
    /// matching pair.
    /// </summary>
    List<KeyValuePair<string, string>> m_function_list = new List<KeyValuePair<string, string>>();

    private readonly Panel m_body_panel = new Panel();

    CommandDialog m_command_dialog = new CommandDialog();

    private readonly Button m_btn_hello = new Button();

    public TextFunctionsCommandDialog()
    {
      m_btn_hello.Click += M_btn_hello_Click;
      ShowFormulaCommandDialog(true);
    }

    private void M_btn_hello_Click(object sender, EventArgs e)
    {
    }
    private ListBox CreateFunctionsListBox()
    {
      // Cleared first so that building the list again doesn't append every pair a second time.
      m_function_list.Clear();

      ListBox m_lst_box = new ListBox();
      m_lst_box.SelectedIndexChanged += Lst_box_SelectedIndexChanged;
      var functionlistbox = m_lst_box;

      // Each Items.Add is paired with an m_function_list.Add. Adding, removing or reordering
      // entries must change both together, or indices stop matching.
      functionlistbox.Items.Add(m_area.Key);
      m_function_list.Add(m_area);

      functionlistbox.Items.Add(m_block_count.Key);
      m_function_list.Add(m_block_count);

      functionlistbox.Items.Add(m_crv_length.Key);
      m_function_list.Add(m_crv_length);

      functionlistbox.Items.Add(m_date.Key);
      m_function_list.Add(m_date);

      functionlistbox.Items.Add(m_date_modified.Key);
      m_function_list.Add(m_date_modified);

      functionlistbox.Items.Add(m_documenttext.Key);
      m_function_list.Add(m_documenttext);

      functionlistbox.Items.Add(m_file_name.Key);
      m_function_list.Add(m_file_name);

      functionlistbox.Items.Add(m_model_units.Key);
      m_function_list.Add(m_model_units);

      functionlistbox.Items.Add(m_notes.Key);
      m_function_list.Add(m_notes);

      functionlistbox.Items.Add(m_num_pages.Key);
      m_function_list.Add(m_num_pages);

      functionlistbox.Items.Add(m_obj_name.Key);
      m_function_list.Add(m_obj_name);

      functionlistbox.Items.Add(m_pg_name.Key);
      m_function_list.Add(m_pg_name);

      functionlistbox.Items.Add(m_pg_number.Key);
      m_function_list.Add(m_pg_number);

      return functionlistbox;
    }


    #region This is the event for an item being selected in the listbox

    private void Lst_box_SelectedIndexChanged(object sender, EventArgs e)
    {
      //Selected value is an index number
      var lstbox = sender as ListBox;
      if (lstbox == null) { return;}

      m_selectedlistindex = lstbox.SelectedIndex;


      // Index 0 is Area and 1 is Block Instance Count, in the order built above. Any other index,
      // including -1 when the selection clears, empties the panel.
      switch (lstbox.SelectedIndex)
      {
        case 0:
          ShowAreaPanel();
          break;

        case 1:
          ShowBlockPanel();
          break;

        default:
          ShowEmptyPanel();
          break;
      }
    }

    private void ShowEmptyPanel()
    {
      m_body_panel.Content = null;
    }

    /// <summary>
    /// Replaces whatever the shared body panel held; the same panel object stays in the layout, so
    /// only its content changes.
    /// </summary>
    private void ShowAreaPanel()
    {
      var panel = m_body_panel;
      panel.Content = new StackLayout
      {
        Spacing = 5,
        Padding = new Padding(20, 0),
        HorizontalContentAlignment = HorizontalAlignment.Stretch,
        Items =
        {
          new Label { Text = "Let's asign some Area functions" },
          new Button {Text = "pick the area object" }
        }
      };
    }

    private void ShowBlockPanel()
    {
      var panel = m_body_panel;
      panel.Content = new StackLayout
      {
        Spacing = 5,
        Padding = new Padding(20, 0),
        HorizontalContentAlignment = HorizontalAlignment.Stretch,
        Items =
        {
          new Label { Text = "Lets Show some block counts" },
        }
      };
    }
    #endregion

    void ShowFormulaCommandDialog(bool requireObjectSelection)
    {
    
      var functionlistbox = CreateFunctionsListBox();
      // The body starts empty until an entry is chosen.
      ShowEmptyPanel();

        

      // Replaces the instance made by the field initializer, so each call shows a new dialog.
      m_command_dialog = new CommandDialog
      {
        Width = 400,
        Height = 500,
        Minimizable = false,
        MinimumSize = new Size(550, 400),
        Resizable = true
      };

      // The list box sits on the left and the body panel on the right, in a horizontal stack
      // inside a borderless Scrollable.
      var main_layout = new Scrollable
      {
        Border = BorderType.None,
        Padding = new Padding(0, 0),
        Content = new StackLayout
        {
          Orientation = Orientation.Horizontal,
          HorizontalContentAlignment = HorizontalAlignment.Stretch,
          VerticalContentAlignment = VerticalAlignment.Stretch,
          Padding = new Padding(10, 10),
         

          Items =
          {
            functionlistbox,
            m_body_panel,
          }
        },
      };



      m_command_dialog.Content = main_layout;

      // Blocks until the user closes the dialog, which is owned by Rhino's main Eto window.
      var result = m_command_dialog.ShowModal(RhinoEtoApp.MainWindow);
    }
   
  }
}
