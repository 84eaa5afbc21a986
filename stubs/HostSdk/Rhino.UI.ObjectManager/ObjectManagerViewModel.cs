// Stand-in for the host SDK's object manager view model: the tree of one document's object manager panel (the
// object manager's head nodes and, asked for through ProvideChildren, their children), its selection, search,
// sort column and quick access columns; its sort column is written to and read from the document's panel data as XML
// (not its search: the panel's box shows only what is typed in it).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using Eto.Forms;
using Rhino.ObjectManager;

namespace Rhino.UI.ObjectManager
{
  public class ObjectManagerViewModel : INotifyPropertyChanged, IDisposable
  {
    public ObjectManagerViewModel(uint documentSerialNumber)
    {
      DocumentId = documentSerialNumber;
      RhinoDoc.InstanceDefinitionTableEvent += OnInstanceDefinitionTableEvent;
      RhinoApp.Idle += OnIdle;
    }

    bool m_blocks_changed;

    void OnInstanceDefinitionTableEvent(object sender, DocObjects.Tables.InstanceDefinitionTableEventArgs e) => m_blocks_changed |= e.Document.RuntimeSerialNumber == DocumentId;

    /// <summary>While it follows the document, a change of its blocks is read once the host is idle, as the native side tells it.</summary>
    void OnIdle(object sender, EventArgs e)
    {
      if (!m_blocks_changed || !Enable)
        return;
      m_blocks_changed = false;
      QueryData(false);
    }

    public uint DocumentId { get; set; }

    public RhinoDoc Document => RhinoDoc.FromRuntimeSerialNumber(DocumentId);

    /// <summary>Whether the view model follows the document (while its panel shows).</summary>
    public bool Enable { get; set; }

    string m_search_pattern = "";

    /// <summary>The search text: the tree shows the items whose names hold it (or whose children's do); while the
    /// view model follows the document, a new text rebuilds the tree.</summary>
    public string SearchPattern
    {
      get => m_search_pattern;
      set
      {
        m_search_pattern = value ?? "";
        if (Enable)
          QueryData(true);
      }
    }

    public string SearchPlaceholder { get; set; } = "Search";

    public int SortColumnIndex { get; set; }

    /// <summary>The rows of the tree.</summary>
    public TreeGridItemCollection TreeGridItems { get; private set; } = new TreeGridItemCollection();

    public ObjectManagerNode[] SelectedNodes { get; private set; } = new ObjectManagerNode[0];

    /// <summary>The columns of node parameters shown beside the names: none here.</summary>
    public QuickAccessPropertyInfo[] QuickAccessPropertyInfo { get; } = new QuickAccessPropertyInfo[0];

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>Asked for the children of a node (null: the head nodes).</summary>
    public event Func<ObjectManagerNode, ObjectManagerNode[]> ProvideChildren;

    public event Action<uint> BeginViewModelChanged;

    public event Action<uint> EndViewModelChanged;

    /// <summary>Rebuilds the tree from the nodes the panel provides, and tells the panel its display data changed.</summary>
    public void QueryData(bool keepSelection)
    {
      BeginViewModelChanged?.Invoke(DocumentId);
      var items = new TreeGridItemCollection();
      foreach (var item in (ProvideChildren?.Invoke(null) ?? new ObjectManagerNode[0]).Select(Item).Where(Matches))
        items.Add(item);
      TreeGridItems = items;
      if (!keepSelection)
        SelectedNodes = new ObjectManagerNode[0];
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("DisplayData"));
      EndViewModelChanged?.Invoke(DocumentId);
    }

    ObjectManagerTreeGridItem Item(ObjectManagerNode node)
    {
      var item = new ObjectManagerTreeGridItem { Node = node, Name = node.LocalizedName };
      foreach (var child in ProvideChildren?.Invoke(node) ?? new ObjectManagerNode[0])
        item.Children.Add(Item(child));
      return item;
    }

    bool Matches(ObjectManagerTreeGridItem item) => (item.Name ?? "").IndexOf(SearchPattern, StringComparison.OrdinalIgnoreCase) >= 0 || item.Children.OfType<ObjectManagerTreeGridItem>().Any(Matches);

    public void SetSelection(ObjectManagerTreeGridItem[] items)
    {
      SelectedNodes = items.Select(i => i.Node).Where(n => n != null).ToArray();
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectedNodes)));
    }

    public void UpdateExapndedNodesCache() { }

    /// <summary>The panel's state as an element of the document's panel data.</summary>
    public XmlNode Write(XmlDocument xmlDoc)
    {
      var element = xmlDoc.CreateElement("view-model");
      element.SetAttribute("sort-column", SortColumnIndex.ToString(System.Globalization.CultureInfo.InvariantCulture));
      return element;
    }

    /// <summary>Reads the state Write wrote under the panel's node; false when there is none.</summary>
    public bool Read(XmlDocument xmlDoc, XmlNode panelNode)
    {
      if (!(panelNode?.SelectSingleNode("view-model") is XmlElement element))
        return false;
      SortColumnIndex = int.TryParse(element.GetAttribute("sort-column"), out var column) ? column : 0;
      return true;
    }

    public void Dispose()
    {
      RhinoDoc.InstanceDefinitionTableEvent -= OnInstanceDefinitionTableEvent;
      RhinoApp.Idle -= OnIdle;
    }
  }

  /// <summary>A quick access column: the node parameter's name, kind and id.</summary>
  public class QuickAccessPropertyInfo
  {
    public string Name { get; set; }

    public Render.Variant.Types Type { get; set; }

    public Guid Id { get; set; }
  }
}
