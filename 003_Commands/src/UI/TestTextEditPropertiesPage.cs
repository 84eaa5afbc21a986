/*
 * Adds an object-properties page for annotations with a text-height box and a text box, both bound
 * to a view model. On each page update, the view model shows the first annotation's height and
 * plain text. It flags a field as varying when any other selected annotation differs, and passes
 * all ids to an EditAnnotationObjects helper. Typing a value previews the change: the helper edits
 * each found object's geometry and draws it through a display conduit that culls the objects'
 * normal drawing. Losing focus writes the edit back inside one undo record. Turning the helper off
 * cancels any pending preview.
 */
using Eto.Forms;
using Rhino;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.UI;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Commands.Commands.Developer;

namespace Commands.UI
{

  class TestTextEditPropertiesPage : ObjectPropertiesPage
  {
    // note that this also needs to be specified on the panel's UpdatePage
    public override ObjectType SupportedTypes => ObjectType.Annotation;

    #region set page icon and caption
    public override string PageIconEmbeddedResourceString => "Commands.Resources.test-resolution.ico";

    public override Icon PageIcon(Size sizeInPixels)
    {
      return DrawingUtilities.IconFromResource(PageIconEmbeddedResourceString, sizeInPixels, GetType().Assembly);
    }

    public override string EnglishPageTitle => "Test Annotation edit";
    #endregion

    // note that this also needs to be specified on the panel's UpdatePage
    public override bool ShouldDisplay(ObjectPropertiesPageEventArgs e)
    {
      var command = TestShowTestAnnotationPropertiesPanel.Instance;
      if (command.Use && e.IncludesObjectsType(ObjectType.Annotation))
      {
        return true;
      }
      return false;
    }

    TestTextObjectPropertiesPanel m_edit_panel;

    /// <summary>
    /// Created on first access, so PageControl and UpdatePage share one panel built with this page;
    /// EditAnnotationObjects later commits through that page's ModifyPage.
    /// </summary>
    TestTextObjectPropertiesPanel Panel
    {
      get
      {
        if (m_edit_panel == null)
        {
          m_edit_panel = new TestTextObjectPropertiesPanel(this);
        }

        return m_edit_panel;
      }
    }

    public override object PageControl => Panel;

    // note that this also needs to be specified on the panel constructor
    public override void UpdatePage(ObjectPropertiesPageEventArgs e)
    {
      Panel.UpdatePage(e);
    }
  }

  class TestTextObjectPropertiesPanel : Panel
  {
    #region testing

    class PanelViewModel : ViewModel
    {
      readonly EditAnnotationObjects m_edit;
      uint m_doc_sn;

      public PanelViewModel(ObjectPropertiesPage page)
      {
        m_edit = new EditAnnotationObjects(page);
      }
      public void UpdatePage(ObjectPropertiesPageEventArgs e)
      {
        // Disabling first runs Cancel, which drops any pending preview and ids. A refresh with no
        // usable annotations therefore leaves editing off.
        m_edit.Enabled = false;
        var entities = e.GetObjects<AnnotationObjectBase>();
        if (entities == null || entities.Length < 1)
        { return; }

        // build a list of intersected TextEntity objects
        var id_list = new List<Guid>();

        // Finds the first entry with annotation geometry; it seeds the shown height and text.
        // counter keeps that index after the break.
        var count = entities.Length;
        int counter;
        for (counter = 0; counter < count; counter++)
        {
          var obj = entities[counter];
          var entity = obj?.AnnotationGeometry;
          if (entity != null)
          {
            FromAnnotationObjectBase(id_list, obj, entity);
            break;
          }
        }

        // No entry had geometry, so editing stays disabled.
        if (counter >= count) { return; }

        // Visits every remaining entry so all ids join the edit list; comparisons are skipped
        // once a field is known to vary.
        for (int i = counter + 1; i < entities.Length; i++)
        {
          CompareAnnotationObjectBase(id_list, (entities[i] as RhinoObject)?.Id ?? Guid.Empty, entities[i]?.AnnotationGeometry);
        }

        // Ids are tied to the document by runtime serial number; a missing document is stored as
        // 0.
        m_edit.Initialize(e.Document?.RuntimeSerialNumber ?? 0, id_list);

        m_edit.Enabled = true;
      }

      public void CommitChanges()
      {
        m_edit.CommitChanges();
      }

      bool AllFieldsVary => TextHeightVaries && TextVaries;

      void FromAnnotationObjectBase(ICollection<Guid> idList, AnnotationObjectBase obj, AnnotationBase textEntity)
      {
        // These assignments go through the property setters. The Edit calls they trigger return
        // false because m_edit was disabled at the start of UpdatePage, so nothing is previewed.
        TextHeightVaries = false;
        TextVaries = false;
        Text = textEntity.PlainText;
        TextHeight = textEntity.TextHeight;
        m_doc_sn = obj.Document?.RuntimeSerialNumber ?? 0; 
        idList.Add(obj.Id);
      }

      void CompareAnnotationObjectBase(ICollection<Guid> idList, Guid id, AnnotationBase textEntity)
      {

        if (textEntity == null)
        { return; }
        idList.Add(id);

        // Once a field is flagged it stays flagged. For example, heights 2.5 and 2.5000001 differ
        // by 1e-7, which is above RhinoMath.ZeroTolerance, so the height shows as varying.
        if (!TextHeightVaries)
        {
          TextHeightVaries =
            Math.Abs(textEntity.TextHeight - this.TextHeight) > RhinoMath.ZeroTolerance;
        }

        if (!TextVaries)
        {
          // Ordinal comparison, so a change only in letter case also counts as varying.
          TextVaries = !string.Equals(textEntity.PlainText, this.Text, StringComparison.Ordinal);
        }
      }

      public bool TextHeightVaries
      {
        get => m_text_height_varies; 
        set => SetProperty(value, ref m_text_height_varies); 
      }

      public double TextHeight
      {
        get => m_text_height;
        set
        {
          // SetProperty's result tells Edit whether the value changed. The callback runs once per
          // object: first for preview with Commit false, which only sets the geometry, then at
          // commit time, when the object is saved and the vary flag cleared.
          m_edit.Edit(SetProperty(value, ref m_text_height), Localization.LocalizeString("Modify annotation text height", 1399), args =>
          {
            args.Geometry.TextHeight = TextHeight;
            if (!args.Commit)
              return;
           
            args.Object.CommitChanges();
            TextHeightVaries = false;
          });
        }
      }

      public bool TextVaries
      {
        get => m_text_varies; 
        set => SetProperty(value, ref m_text_varies); 
      }

      public string Text
      {
        get => m_text;
        set
        {
          // Same pattern as TextHeight, writing the plain text into each object's geometry and
          // clearing TextVaries after a commit.
          m_edit.Edit(SetProperty(value, ref m_text), Localization.LocalizeString("Modify annotation text string", 1400), args =>
          {
            args.Geometry.PlainText = Text;
            if( ! args.Commit) 
              return;

            args.Object.CommitChanges();
            TextVaries = false;
          });
        }
      }

      private bool m_text_height_varies;
      private double m_text_height = 1;
      private bool m_text_varies;
      private string m_text = string.Empty;
    }

    #endregion

    /// <summary>
    /// The bindings push typed values into the view model setters, which start the preview. Either
    /// control losing focus commits it.
    /// </summary>
    public TestTextObjectPropertiesPanel(ObjectPropertiesPage page)
    {
      DataContext = new PanelViewModel(page);

      var numeric_up_down = new Rhino.UI.Controls.NumericUpDownWithUnitParsing(true) {
        DecimalPlaces=4,
        Increment=0.5,
        AlternateText="(varies)"
      };
      // Shows "(varies)" in place of a number while the selected heights differ.
      numeric_up_down.Bind(c => c.IsAlternateTextVisible, ViewModel, m => m.TextHeightVaries);
      numeric_up_down.Bind(c => c.Value, ViewModel, m => m.TextHeight);
      numeric_up_down.LostFocus += (sender, args) =>
      {
        ViewModel?.CommitChanges();
      };

      var text_box = new RichTextArea();
      text_box.Bind(c => c.Text, ViewModel, m => m.Text);
      text_box.LostFocus += (sender, args) =>
      {
        ViewModel?.CommitChanges();
      };

      var layout = new Rhino.UI.Controls.RhinoPropertiesPageTableLayout();
      layout.Rows.Add(numeric_up_down);
      // ScaleHeight lets the text box take the remaining vertical space, below the fixed-height
      // number box.
      layout.Rows.Add(new TableRow(text_box) { ScaleHeight = true });

      Content = layout;
    }

    PanelViewModel ViewModel => DataContext as PanelViewModel;

    public void UpdatePage(ObjectPropertiesPageEventArgs e)
    {
     ViewModel?.UpdatePage(e);
    }
  }

  /// <summary>
  /// Commit is false while previewing and true when the change is being written back to the
  /// document.
  /// </summary>
  class EditAnnotationObjectsArgs : EventArgs
  {
    public EditAnnotationObjectsArgs(AnnotationObjectBase obj, AnnotationBase geometry, bool commit)
    {
      Commit = commit;
      Object = obj;
      Geometry = geometry;
    }
    public bool Commit { get; }
    public AnnotationObjectBase Object { get; }
    public AnnotationBase Geometry { get; }
  }

  class EditAnnotationObjects
  {
    private bool m_enabled;
    private Action<EditAnnotationObjectsArgs> m_edit_action;
    private string m_undo_string;
    readonly PreviewDisplayConduit m_display_conduit = new PreviewDisplayConduit();
    readonly List<Guid> m_id_list = new List<Guid>();
    /// <summary>
    /// Draws each listed annotation as a red overlay and culls the same objects from normal drawing
    /// by id. While it is enabled, only the edited state is visible.
    /// </summary>
    class PreviewDisplayConduit : DisplayConduit
    {
      public PreviewDisplayConduit()
      {
      }

      protected override void CalculateBoundingBox(CalculateBoundingBoxEventArgs e)
      {
        foreach (var obj in ObjectList)
        {
          // Extends the view's bounding box so the preview geometry isn't clipped.
          e.BoundingBox.Union(obj.Geometry.GetBoundingBox(true));
        }
      }

      protected override void DrawOverlay(DrawEventArgs e)
      {
        foreach (var obj in ObjectList)
        {
          e.Display.DrawAnnotation(obj.AnnotationGeometry, AnnotationDrawColor);
        }
      }
      protected override void ObjectCulling(CullObjectEventArgs e)
      {
        e.CullObject = m_cull_item_list.Contains(e.RhinoObject.Id);
      }


      #region members and methods
      /// <summary>
      /// Stops drawing and empties the object list; the cull id list is replaced on the next Start.
      /// </summary>
      public void Clear()
      {
        Stop();
        m_object_list.Clear();
      }

      Color m_annotation_draw_color = Color.Red;
      Color AnnotationDrawColor
      {
        get => m_annotation_draw_color;
        set
        {
          if (value == m_annotation_draw_color)
            return;

          m_annotation_draw_color = value;

          Update();
        }
      }

      /// <summary>
      /// A null list leaves the conduit unchanged. Otherwise the drawn and culled sets are replaced
      /// and drawing starts.
      /// </summary>
      public void Start(RhinoDoc doc, AnnotationObjectBase[] objectList)
      {
        if (objectList == null) { return; }

        Document = doc;
        m_object_list.Clear();
        m_object_list.AddRange(objectList);

        m_cull_item_list.Clear();
        foreach (var obj in objectList)
        {
          m_cull_item_list.Add(obj.Id);
        }

        Enabled = true;
      }

      RhinoDoc Document { get; set; }

      readonly List<AnnotationObjectBase> m_object_list = new List<AnnotationObjectBase>();

      public IEnumerable<AnnotationObjectBase> ObjectList => m_object_list;

      readonly List<Guid> m_cull_item_list = new List<Guid>();

      public void Update()
      {
        Document?.Views?.Redraw();
      }

      public void Stop()
      {
        Enabled = false;
      }

      #endregion

    }

    public EditAnnotationObjects(ObjectPropertiesPage page)
    {
      PropertiesPage = page;
    }

    /// <summary>
    /// Called from UpdatePage after Enabled was set false, so the pending action and preview are
    /// already cleared.
    /// </summary>
    public void Initialize(uint docRuntimeSerialNumber, IEnumerable<Guid> idList)
    {
      DocumentRuntimeSerialNumber = docRuntimeSerialNumber;
      m_id_list.Clear();
      m_id_list.AddRange(idList);
    }

    public void Cancel()
    {
       m_display_conduit.Clear();
      m_edit_action = null;
      m_id_list.Clear();
      DocumentRuntimeSerialNumber = 0;
    }

    public ObjectPropertiesPage PropertiesPage { get; }

    /// <summary>
    /// Setting false runs Cancel before the flag changes. Assigning the current value does nothing.
    /// </summary>
    public bool Enabled
    {
      get { return m_enabled; }
      set
      {
        if (value == m_enabled)
          return;

        if (!value)
          Cancel();

        m_enabled = value;
      }
    }
    public uint DocumentRuntimeSerialNumber { get; private set; }

    public RhinoDoc Document => RhinoDoc.FromRuntimeSerialNumber(DocumentRuntimeSerialNumber);


    /// <summary>
    /// Ids that no longer resolve, or that aren't annotations, are dropped by OfType. An unknown
    /// document gives an empty array.
    /// </summary>
    AnnotationObjectBase[] GetObjectList(uint documentRuntimeSerialNumber, IEnumerable<Guid> idList)
    {
      var doc = RhinoDoc.FromRuntimeSerialNumber(documentRuntimeSerialNumber);
      return doc != null ? idList.Select(id => doc.Objects.Find(id)).OfType<AnnotationObjectBase>().ToArray() : new AnnotationObjectBase[0];
    }

    /// <summary>
    /// Returns false when nothing changed, the helper is off, or the document is gone. The first
    /// call after a commit or cancel stores its callback and starts the conduit with the current
    /// objects. Every call then reruns the stored callback with Commit false and redraws if any
    /// object was touched.
    /// </summary>
    public bool Edit(bool propertyModified, string undoString, Action<EditAnnotationObjectsArgs> editAction)
    {
      if (!propertyModified || !Enabled)
        return false;

      var doc = Document;
      if (doc == null)
        return false;

      m_undo_string = undoString;
      
      if (m_edit_action == null)
      {
        m_edit_action = editAction;
        m_display_conduit.Start(doc, GetObjectList(doc.RuntimeSerialNumber, m_id_list));
      }
      if (ModifyObjectList(false, m_edit_action))
        m_display_conduit.Update();

      return true;
    }

    bool ModifyObjectList(bool commitChanges, Action<EditAnnotationObjectsArgs> editAction)
    {
      var rc = false;

      // An undo record is opened only when committing, labelled with the last undo string or a
      // default. Without a document the serial is 0, and no record is closed.
      var undo_serial = commitChanges ? Document?.BeginUndoRecord(string.IsNullOrEmpty(m_undo_string) ? Localization.LocalizeString("Modify annotation", this, 1401) : m_undo_string) ?? 0 : 0;

      foreach (var obj in m_display_conduit.ObjectList)
      {
        if (obj?.Geometry is AnnotationBase geometry)
        {
          // The result is true as soon as one object has annotation geometry and was passed to the
          // callback.
          rc = true;
          editAction(new EditAnnotationObjectsArgs(obj, geometry, commitChanges));
        }
      }

      if (undo_serial > 0)
        Document?.EndUndoRecord(undo_serial);

      return rc;
    }

    /// <summary>
    /// Ends the preview display conduit and bakes the pending changes
    /// to the properties page objects
    /// </summary>
    public void CommitChanges()
    {
      // The action is taken and cleared before the document check. A second commit, such as both
      // controls losing focus, then returns at once.
      m_display_conduit.Stop();
      var edit_action = m_edit_action;
      m_edit_action = null;
      if(edit_action==null)
        return;

      var doc = Document;
      if(doc==null)
        return;

      var redraw = false;
      // The write goes through the page's ModifyPage; the stored callback runs with Commit true,
      // which saves each object.
      PropertiesPage.ModifyPage(args =>
      {
        if (ModifyObjectList(true, edit_action))
          redraw = true;
      });

      if(redraw)
        doc.Views.Redraw();
    }

  }
}
