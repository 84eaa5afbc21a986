using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;

using Eto.Drawing;
using Eto.Forms;

using Rhino.UI;
using RDK.Utilities;

namespace RDK.RenderContent
{
  /// <summary>
  /// The content editor's type section: a list showing the selected contents' type (none picked where they differ); a
  /// type picked in it is handed to the view model, which asks the host to change the contents' type.
  /// </summary>
  [Guid("8E4C2A7F-1B93-4D65-9F0A-7D3E5B1C8A24")]
  internal class RdkTypeSection : TypeSection
  {
    DropDown m_type_dd;
    readonly List<Guid> m_uuid_list = new List<Guid>();

    public override LocalizeStringPair Caption => new LocalizeStringPair("Type", Localization.LocalizeString("Type", 34));

    public override int SectionHeight => Content.Height + 2 * Section.m_table_padding_int_value;

    public override Guid ViewModelId => typeof(RdkTypeViewModel).GUID;

    public RdkTypeSection()
    {
      m_type_dd = new DropDown();
      Content = new TableLayout { Padding = m_table_padding, Spacing = new Size(5, 5), Rows = { new TableRow(m_type_dd), null } };
    }

    public override void RegisterControlEvents()
    {
      if (!m_control_hook)
      {
        m_type_dd.SelectedIndexChanged += OnTypeSelectedIndexChanged;
        m_control_hook = true;
      }
    }

    public override void UnRegisterControlEvents()
    {
      if (m_control_hook)
      {
        m_type_dd.SelectedIndexChanged -= OnTypeSelectedIndexChanged;
        m_control_hook = false;
      }
    }

    void OnTypeSelectedIndexChanged(object sender, EventArgs e)
    {
      int selected_idx = m_type_dd.SelectedIndex;
      if (ViewModel != null && selected_idx >= 0 && selected_idx < m_uuid_list.Count)
        ViewModel.ChangeType(m_uuid_list[selected_idx]);
    }

    public override void OnViewModelActivated(object sender, EventArgs e)
    {
      base.OnViewModelActivated(sender, e);
      DisplayData();
    }

    public override void ViewModelChanged(object sender, PropertyChangedEventArgs e)
    {
      base.ViewModelChanged(sender, e);
      if (e.PropertyName.Equals("Type"))
        SetType();
    }

    /// <summary>Picks the selection's type in the list (added to it when it is not there yet); none where types differ.</summary>
    void SetType()
    {
      UnRegisterControlEvents();
      string type = ViewModel.Type;
      int index = -1;
      for (int pos = 0; type != null && pos < m_type_dd.Items.Count && index < 0; pos++)
        if (string.Equals(m_type_dd.Items[pos].Text, type, StringComparison.OrdinalIgnoreCase))
          index = pos;
      if (type != null && index < 0 && ViewModel.RenderContent != null)
      {
        m_type_dd.Items.Add(new ImageListItem { Text = ViewModel.RenderContent.TypeName, Image = RdkUtilities.ContentIcon(ViewModel.RenderContent, 16) });
        m_uuid_list.Add(ViewModel.RenderContent.TypeId);
        index = m_type_dd.Items.Count - 1;
      }
      m_type_dd.SelectedIndex = index;
      RegisterControlEvents();
    }

    public override void CanVaries(bool can) { }

    public override void DisplayData()
    {
      if (ViewModel == null)
        return;
      ViewModel.DisplayData();
      SetType();
    }
  }
}
