using System.Collections.ObjectModel;
using System.Linq;
using Eto.Forms;
using Rhino;
using Rhino.DocObjects;
using Rhino.UI;

namespace Commands.UI
{
  /// <summary>
  /// The user text page's control, written from its callers: the keys and values of the document's user text, or of
  /// the selected objects' attributes (a key's value shows where all the objects share it). A key and value typed
  /// below the list are added (or changed) with Add and removed with Delete; the objects' user text changes at once,
  /// the document's when the page is applied.
  /// </summary>
  class UserStringsPanelControl : Panel
  {
    readonly RhinoDoc m_doc;
    RhinoObject[] m_objects = new RhinoObject[0];
    readonly ObservableCollection<UserStringItem> m_items = new ObservableCollection<UserStringItem>();
    readonly TextBox m_key = new TextBox { ID = "Key" };
    readonly TextBox m_value = new TextBox { ID = "Value" };

    /// <summary>The user text of the objects the page is updated with.</summary>
    public UserStringsPanelControl()
    {
      var grid = new GridView { DataStore = m_items };
      grid.Columns.Add(new GridColumn { HeaderText = Localization.LocalizeString("Key", 1268), DataCell = new TextBoxCell { Binding = Binding.Property((UserStringItem i) => i.Key) } });
      grid.Columns.Add(new GridColumn { HeaderText = Localization.LocalizeString("Value", 1269), DataCell = new TextBoxCell { Binding = Binding.Property((UserStringItem i) => i.Value) } });
      grid.SelectionChanged += (sender, args) =>
      {
        if (grid.SelectedItem is UserStringItem item)
        {
          m_key.Text = item.Key;
          m_value.Text = item.Value;
        }
      };
      var add = new Button { Text = Localization.LocalizeString("Add", 1270) };
      add.Click += (sender, args) => Set(m_key.Text, m_value.Text ?? "");
      var delete = new Button { Text = Localization.LocalizeString("Delete", 1271) };
      delete.Click += (sender, args) => Set(m_key.Text, null);
      Content = new TableLayout
      {
        Spacing = new Eto.Drawing.Size(5, 5),
        Rows = { new TableRow(grid) { ScaleHeight = true }, new TableLayout(new TableRow(m_key, m_value, add, delete)) }
      };
    }

    /// <summary>The user text of the document.</summary>
    public UserStringsPanelControl(RhinoDoc doc) : this()
    {
      m_doc = doc;
      for (var i = 0; i < doc.Strings.Count; i++)
        m_items.Add(new UserStringItem { Key = doc.Strings.GetKey(i), Value = doc.Strings.GetValue(i) });
    }

    /// <summary>Shows the keys of the objects' user text.</summary>
    public void InitializeControls(RhinoObject[] objects)
    {
      m_objects = objects ?? new RhinoObject[0];
      m_items.Clear();
      foreach (var key in m_objects.SelectMany(o => o.Attributes.GetUserStrings().AllKeys).Distinct())
      {
        var values = m_objects.Select(o => o.Attributes.GetUserString(key)).Distinct().ToList();
        m_items.Add(new UserStringItem { Key = key, Value = values.Count == 1 ? values[0] : Localization.LocalizeString("(varies)", 1272) });
      }
    }

    /// <summary>Adds or changes the key's value (null removes the key); an empty key changes nothing.</summary>
    void Set(string key, string value)
    {
      if (string.IsNullOrWhiteSpace(key))
      {
        RhinoApp.WriteLine(Localization.LocalizeString("A key is needed.", 1273));
        return;
      }
      var item = m_items.FirstOrDefault(i => i.Key == key);
      if (item != null)
        m_items.Remove(item);
      if (value != null)
        m_items.Add(new UserStringItem { Key = key, Value = value });
      foreach (var obj in m_objects)
      {
        var attributes = obj.Attributes.Duplicate();
        attributes.SetUserString(key, value);
        obj.Document?.Objects.ModifyAttributes(obj, attributes, true);
      }
    }

    /// <summary>Puts the keys and values into the document's user text.</summary>
    public bool OnApply()
    {
      if (m_doc == null)
        return true;
      for (var i = m_doc.Strings.Count - 1; i >= 0; i--)
      {
        var key = m_doc.Strings.GetKey(i);
        if (m_items.All(item => item.Key != key))
          m_doc.Strings.Delete(key);
      }
      foreach (var item in m_items)
        m_doc.Strings.SetString(item.Key, item.Value);
      return true;
    }
  }
}
