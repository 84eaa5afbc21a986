// Stand-in for the node editor's base of every canvas object.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GH_IO.Serialization;
using Grasshopper.GUI;

namespace Grasshopper.Kernel
{
  public abstract class GH_DocumentObject : GH_InstanceDescription, IGH_DocumentObject
  {
    protected GH_DocumentObject(string name, string nickname, string description, string category, string subCategory)
      : base(name, nickname, description, category, subCategory) { }

    public abstract Guid ComponentGuid { get; }

    public Guid InstanceGuid { get; } = Guid.NewGuid();

    public virtual GH_Exposure Exposure => GH_Exposure.primary;

    /// <summary>Further words the editor's search finds the object by.</summary>
    public virtual System.Collections.Generic.IEnumerable<string> Keywords => null;

    protected GH_DocumentObject(IGH_InstanceDescription tag)
      : this(tag.Name, tag.NickName, tag.Description, tag.Category, tag.SubCategory) { }

    protected virtual Bitmap Internal_Icon_24x24 => null;

    protected virtual Bitmap Icon => Internal_Icon_24x24;

    public Bitmap Icon_24x24 => Icon;

    protected IGH_Attributes m_attributes;

    public IGH_Attributes Attributes
    {
      get => m_attributes;
      set => m_attributes = value;
    }

    /// <summary>Makes the object's canvas attributes.</summary>
    public virtual void CreateAttributes() { }

    /// <summary>Raised when the object is expired (a solution of it is due).</summary>
    public event EventHandler SolutionExpired;

    public virtual void ExpireSolution(bool recompute) => SolutionExpired?.Invoke(this, EventArgs.Empty);

    public virtual void ExpirePreview(bool redraw) { }

    /// <summary>Asks the canvas to draw the object again (nothing is drawn here).</summary>
    public void OnDisplayExpired(bool redraw) { }

    internal GH_Document m_document;

    /// <summary>The document this object belongs to (a document of its own when none holds it).</summary>
    public GH_Document OnPingDocument() => m_document ?? (m_document = Instances.DocumentServer.AllDocuments.FirstOrDefault(d => d.Objects.Contains(this)) ?? new GH_Document());

    /// <summary>Names the undo records made (the stand-in keeps no undo states).</summary>
    public void RecordUndoEvent(string name) => OnPingDocument().UndoRecords.Add(name);

    public void TriggerAutoSave() { }

    public void TriggerAutoSave(GH_AutoSaveTrigger trigger) { }

    public delegate void ObjectChangedEventHandler(IGH_DocumentObject sender, GH_ObjectChangedEventArgs e);

    /// <summary>Raised when the object changes (nickname, hint, …).</summary>
    public event ObjectChangedEventHandler ObjectChanged;

    /// <summary>Drops cached icons so the next draw asks Icon again.</summary>
    protected void DestroyIconCache() { }

    readonly Dictionary<string, object> m_values = new Dictionary<string, object>();

    /// <summary>A named setting of this object (saved with it), or the default.</summary>
    protected T GetValue<T>(string name, T @default) => m_values.TryGetValue(name, out var v) && v is T t ? t : @default;

    protected bool GetValue(string name, bool @default) => GetValue<bool>(name, @default);

    protected void SetValue<T>(string name, T value)
    {
      m_values[name] = value;
      ValuesChanged();
    }

    protected void SetValue(string name, bool value) => SetValue<bool>(name, value);

    protected virtual void ValuesChanged() { }

    public virtual bool Write(GH_IWriter writer)
    {
      writer.SetString("Name", Name);
      writer.SetString("NickName", NickName);
      return true;
    }

    public virtual bool Read(GH_IReader reader)
    {
      if (reader.ItemExists("NickName"))
        NickName = reader.GetString("NickName");
      return true;
    }

    /// <summary>The text shown as the object's description.</summary>
    public virtual string InstanceDescription => Description;

    /// <summary>Called when the object is placed into a document.</summary>
    public virtual void AddedToDocument(GH_Document document) { }

    /// <summary>Called when the object is taken out of a document.</summary>
    public virtual void RemovedFromDocument(GH_Document document) { }

    /// <summary>The object's help page (HTML).</summary>
    protected virtual string HtmlHelp_Source() => null;

    /// <summary>Fills the object's context menu.</summary>
    public virtual bool AppendMenuItems(ToolStripDropDown menu)
    {
      Menu_AppendObjectName(menu);
      return true;
    }

    public static ToolStripMenuItem Menu_AppendItem(ToolStrip menu, string text) => Menu_AppendItem(menu, text, null, null, true, false);
    public static ToolStripMenuItem Menu_AppendItem(ToolStrip menu, string text, EventHandler click) => Menu_AppendItem(menu, text, click, null, true, false);
    public static ToolStripMenuItem Menu_AppendItem(ToolStrip menu, string text, EventHandler click, bool enabled) => Menu_AppendItem(menu, text, click, null, enabled, false);
    public static ToolStripMenuItem Menu_AppendItem(ToolStrip menu, string text, EventHandler click, bool enabled, bool @checked) => Menu_AppendItem(menu, text, click, null, enabled, @checked);
    public static ToolStripMenuItem Menu_AppendItem(ToolStrip menu, string text, EventHandler click, Image icon, bool enabled, bool @checked)
    {
      var item = new ToolStripMenuItem(text, icon);
      if (click != null)
        item.Click += click;
      item.Enabled = enabled;
      item.Checked = @checked;
      menu?.Items.Add(item);
      return item;
    }

    public static ToolStripSeparator Menu_AppendSeparator(ToolStrip menu)
    {
      var item = new ToolStripSeparator();
      menu?.Items.Add(item);
      return item;
    }

    public static GH_MenuTextBox Menu_AppendTextItem(ToolStrip menu, string text, GH_MenuTextBox.KeyDownEventHandler keydown, GH_MenuTextBox.TextChangedEventHandler textchanged, bool enabled)
    {
      var item = new GH_MenuTextBox { Text = text, Enabled = enabled };
      if (keydown != null) item.KeyDown += (s, e) => keydown(item, e);
      if (textchanged != null) item.TextChanged += (s, e) => textchanged(item, item.Text);
      menu?.Items.Add(item);
      return item;
    }

    public static GH_MenuTextBox Menu_AppendTextItem(ToolStrip menu, string text, GH_MenuTextBox.KeyDownEventHandler keydown, GH_MenuTextBox.TextChangedEventHandler textchanged, bool enabled, int width, bool lockOnFocus)
    {
      var item = Menu_AppendTextItem(menu, text, keydown, textchanged, enabled);
      item.Width = width;
      return item;
    }

    /// <summary>Hosts a control as a menu item.</summary>
    public static ToolStripControlHost Menu_AppendCustomItem(ToolStrip menu, Control control)
    {
      var item = new ToolStripControlHost(control);
      menu?.Items.Add(item);
      return item;
    }

    public void Menu_AppendObjectName(ToolStripDropDown menu) => Menu_AppendTextItem(menu, NickName, null, null, true);

    /// <summary>Shows or hides a previewing object's preview.</summary>
    public void Menu_AppendPreviewItem(ToolStripDropDown menu)
    {
      if (this is IGH_PreviewObject preview)
        Menu_AppendItem(menu, "Preview", (s, e) => preview.Hidden = !preview.Hidden, true, !preview.Hidden);
    }

    /// <summary>Turns an active object on or off (locked).</summary>
    public void Menu_AppendEnableItem(ToolStripDropDown menu)
    {
      if (this is GH_ActiveObject active)
        Menu_AppendItem(menu, "Enabled", (s, e) => active.Locked = !active.Locked, true, !active.Locked);
    }

    /// <summary>The object's help; this host shows no help pages.</summary>
    public void Menu_AppendObjectHelp(ToolStripDropDown menu) => Menu_AppendItem(menu, "Help…", null, false);

    public override string ToString() => $"{Name} ({NickName})";
  }
}
