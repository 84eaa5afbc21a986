/*
 * Shows and edits the material assignment of the objects shown on the object properties page.
 * DisplayData stores the document and objects, creates the native back end and the new-content
 * control on first use or when the document changes, and then refreshes. RefreshUICallback works
 * out the assign-by source, gathers the materials of non-reference objects (sub-object materials
 * included), selects them in the content control and decides whether the material is shared with
 * other objects. Selection and assign-by changes then run the assign-material script unless
 * m_InternalCall is nonzero. EnableDisableControls switches between the hosted content editor
 * (assign by object) and a label-and-link row (layer, parent or multiple).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Render;
using Rhino.Render.Controls.Definitions;
using Rhino.Render.DataSources;
using Rhino.Runtime;
using Rhino.Runtime.InteropWrappers;
using Rhino.UI;
using Rhino.UI.Controls;
using Eto.Forms;
using Eto.Drawing;
using RDK.Controls.NewContentControl;
using RDK.Controls.Thumbnaillist;
using RDK.DataSources;
using RDK.Utilities;
using System.ComponentModel;
using Rhino.Render.Controls.Definitions;
using RDK.Controls;
using static Rhino.UI.Controls.DataSource;
using EventArgs = System.EventArgs;
using static Rhino.UI.Localization;
using RDK.Controls.Definitions;

namespace RDK.Panels.ObjectMaterialPropertiesPage
{
  /// <summary>
  /// Material Properties panel
  /// </summary>
  class ObjectMaterialSection : RdkPropertiesPanel
  {
    /// <summary>
    /// Created in the constructor, and created again in CreateBackEnd if it is null.
    /// </summary>
    ObjectMaterialViewModel m_view_model;

    /// <summary>
    /// Cast with "as", so this is null if the provider returns another type.
    /// </summary>
    public RdkContentUIs RdkContentUisReader => ViewModel.GetData(ProviderIds.ContentUIs, false, false) as RdkContentUIs;

    /// <summary>
    /// Differs from RenderContentLookupReader only in passing true for both GetData flags.
    /// </summary>
    protected RdkContentLookup RenderContentLookupWriter
    {
      get
      {
        return ViewModel.GetData(ProviderIds.ContentLookup, true, true) as RdkContentLookup;
      }
    }

    protected RdkContentLookup RenderContentLookupReader
    {
      get
      {
        return ViewModel.GetData(ProviderIds.ContentLookup, false, false) as RdkContentLookup;
      }
    }

    /// <summary>
    /// Holds the array fetched by the latest GetContentUI call.
    /// </summary>
    ContentUIArray m_contentUIs;
    /// <summary>
    /// True while the handlers are attached, so repeated HookViewModel or UnHookViewModel calls
    /// from RefreshUICallback, PageOpening and CleanUp never subscribe or unsubscribe twice.
    /// </summary>
    bool m_hook;
    /// <summary>
    /// Disposed when objects arrive from another document, and in CleanUp.
    /// </summary>
    RdkBackEnd m_back_end;
    readonly ObjectMaterialPropertiesPage m_page;
    readonly TipCtrl m_TipCtrl;
    readonly Panel m_uicontent_panel;
    readonly Panel m_ncc_panel;
    readonly TableLayout m_assignby_material_table;
    readonly Label m_assignby_material_label;
    /// <summary>
    /// Null until the first DisplayData with a document, and reset to null in CleanUp.
    /// </summary>
    NewContentCtrl m_ncc;

    //Content block
    bool m_contentui_visible;
    readonly HyperLink m_content_hyperlink;
    readonly Button m_match_btn;

    /// <summary>
    /// Replaced on each DisplayData call; entries may be null, and most loops skip null entries.
    /// </summary>
    private RhinoObject[] m_objects;
    /// <summary>
    /// Sentinel stored in m_uuidInstance when the listed materials do not all share one instance
    /// id; RefreshUICallback skips the shared-material test when it is set.
    /// </summary>
    static Guid VariesUUID = new Guid(0xdeba7ab1,0xedeb,0xA7AB,0x1E,0xDE,0xBA,0x7A,0xB1,0xED,0xEB,0xA7);

    /// <summary>
    /// The first material listed by DisplayData_ProcessMaterials; later material names are compared
    /// with its name.
    /// </summary>
    Rhino.DocObjects.Material m_PlugInMaterial;
    AssignBys m_MatSource;
    ///True when the current object uses a material that is used by at least one other (external) object.
    bool m_bSharedMaterial;
    ///Counts the number of times the current material is used by objects in page space layouts. Used when m_bSharedMaterial is true.
    int m_PageSpaceCount = 0;
    ///Saves the UUID of the current native content instance. When RdkSelectionChanged is called with a wrapped instance, it compares it to
    ///the saved guid. If they are the same, then the wrapped material has just been updated from the native material instance, not by the user.
    Guid m_uuidInstance = Guid.Empty;
    int m_InternalCall = 0;//increased when alocally execute RunScript.. functions to NOT get notified about ->DataChanged events, only to the view -> DataChanged events
    /// <summary>
    /// Counts listed materials, not objects: one object with two sub-object materials plus its
    /// object material adds three.
    /// </summary>
    int m_iNonReferenceObjCount = 0;

    /// <summary>
    /// Passed by ref to the native back-end initializer; once it is non-empty, GetContentUI only
    /// hosts content UIs whose editor id matches it.
    /// </summary>
    Guid m_editor_uuid = Guid.Empty;

    /// <summary>
    /// Only builds the layout: no events are hooked here, and the new-content control is added
    /// later by CreateBackEnd.
    /// </summary>
    public ObjectMaterialSection(ObjectMaterialPropertiesPage page)
    {
      m_page = page;

      m_view_model = new ObjectMaterialViewModel();

      // Button
      m_match_btn = new Button { Text = LocalizeString("Match", 956) };

      // A click opens the layer material dialog for the layers of the displayed objects.
      m_content_hyperlink = new HyperLink
      {
        Width = 20,
        Height = 20,
        TextColor = SystemColors.LinkText, // to make it look like a link        
      };

      // Hidden until EnableDisableControls finds a shared material; its link runs the duplicate
      // task.
      m_TipCtrl = new TipCtrl { Visible = false, HyperlinkText = LocalizeString("Create a unique editable copy", 565) };

      m_uicontent_panel = new Panel();
      m_ncc_panel = new Panel { Padding = 2 };

      m_assignby_material_label = new Label { TextAlignment = TextAlignment.Left };
      // Shown for the layer, parent and multiple assign-by modes; the null row acts as a spacer.
      m_assignby_material_table = new TableLayout
      {
        Padding = 10,
        Spacing = new Size(5, 5),
        Visible = false,
        Rows =
        {
          new TableRow(m_assignby_material_label, m_content_hyperlink) { ScaleHeight=false},
          null // spacer
        }
      };

      // Table layout
      Content = new RhinoPropertiesPageTableLayout
      {
        Rows =
        {
          new TableRow(m_ncc_panel) { ScaleHeight = false },
          new TableRow(m_assignby_material_table) { ScaleHeight = false },
          new TableRow(m_TipCtrl) { ScaleHeight = false },
          new TableRow(m_uicontent_panel) { ScaleHeight = true },
          new TableRow(m_match_btn)
        }
      };
    }

    /// <summary>
    /// m_ncc is null before CreateBackEnd runs, so its own hooking is skipped on those early calls.
    /// </summary>
    public void HookViewModel()
    {
      if (m_hook) return;

      // hook events
      if (m_view_model != null)
        m_view_model.DataChanged += OnDataChanged;

      m_ncc?.HookViewModel();
      m_content_hyperlink.MouseUp += OnContentHyperLinkClick;
      m_TipCtrl.OnClickHyperlink += OnHyperLinkClick;
      m_match_btn.Click += OnMatchButton;

      m_hook = true;
    }

    /// <summary>
    /// Mirrors HookViewModel, detaching the same handlers only while m_hook is true.
    /// </summary>
    public void UnHookViewModel()
    {
      if(m_hook)
      {
        m_ncc?.UnHookViewModel();
        // unhook events
        if (m_view_model != null)
          m_view_model.DataChanged -= OnDataChanged;
        m_content_hyperlink.MouseUp -= OnContentHyperLinkClick;
        m_TipCtrl.OnClickHyperlink -= OnHyperLinkClick;
        m_match_btn.Click -= OnMatchButton;
        m_hook = false;
      }
    }

    /// <summary>
    /// Gets all displayable content UIs
    /// </summary>
    public void GetContentUI()
    {
      // Hosts the first content UI with an Eto collapsible-section holder that is shown and, if
      // m_editor_uuid is set, belongs to that editor.
      if (ViewModel == null) 
        return;

      var ui_reader = RdkContentUisReader;
      var content_uis = ui_reader.GetUIs();
      m_contentUIs = content_uis;

      var hosted = false;

      for (var i = 0; i < m_contentUIs.Count(); i++)
      {
        var contentUI = m_contentUIs.At(i);

        if (contentUI.ContentUIHolder() is EtoCollapsibleSectionHolder section)
        {
          if(!m_editor_uuid.Equals(Guid.Empty))
          {
            if (!contentUI.EditorUuid().Equals(m_editor_uuid))
              continue;
          }

          if (contentUI.IsShown())
          {
            var content_ui_uuid = contentUI.Uuid();
            var content_ui_editor_uuid = contentUI.EditorUuid();

            // The control is fetched by the captured ids when the deferred callback runs; the
            // panel then takes m_contentui_visible as it stands at that moment.
            Application.Instance.AsyncInvoke(() =>
            {
              // Always bail-out if we are already disposed!
              if (IsDisposed || m_uicontent_panel.IsDisposed) return;

              SuspendLayout();

              var ctrl = RDK_EtoUI.ContentUI.GetControl(content_ui_uuid, content_ui_editor_uuid);
              m_uicontent_panel.Content = ctrl;
              m_uicontent_panel.Visible = m_contentui_visible;

              if (ctrl is EtoCollapsibleSectionHolder section)
              {
                // Scrollbars are turned off inside the hosted section; the panel's row is the one
                // that scales in height.
                section.UseScrollbars = false;
              }
              ResumeLayout();
            });
            hosted = true;
            break;
          }
        }
      }

      // No content UI qualified, so the panel is emptied at once.
      if (!hosted)
      {
        m_uicontent_panel.Content = null;
      }
    }

    /// <summary>
    /// Collects distinct layer indices of the displayed objects; for objects on layers 2, 2 and 5,
    /// the list is [2, 5].
    /// </summary>
    void OnContentHyperLinkClick(object sender, EventArgs e)
    {
      if(m_doc == null)
      {
        return;
      }

      var layer_indices = new List<int>();
      foreach (var ro in m_objects)
      {
        if (ro != null)
        {
          int li = ro.Attributes.LayerIndex;
          if (!layer_indices.Contains(li))
            layer_indices.Add(li);
        }
      }

      // Wraps the indices in a native int array so they can be passed by pointer.
      var simple_array_layer_indices = new SimpleArrayInt(layer_indices.ToArray());
      UnsafeNativeMethods.RdkShowLayerMaterialDialog(m_doc.RuntimeSerialNumber, simple_array_layer_indices.ConstPointer());
    }

    /// <summary>
    /// The whole pick-and-match is recorded as one undo step.
    /// </summary>
    void OnMatchButton(object sender, EventArgs e)
    {
      // Match button, create new undo block and use that to match properties
      // we need to create a new undo block here due to deselection and galaxy changes
      using (ViewModel.NewUndoHelper(LocalizeString("Match material", 2081)))
      {
        GetObjectAndMatch();
      }
    }

    /// <summary>
    /// Runs inside the page's ModifyPage call and asks the user to pick one object to match the
    /// displayed objects to.
    /// </summary>
    void GetObjectAndMatch()
    {
      m_page.ModifyPage(args =>
        {
          // Select the object to match
          using (var go = new Rhino.Input.Custom.GetObject())
          {
            go.SetCommandPrompt(LocalizeString("Select object to match", 1349));
            go.AcceptNothing(true);
            // Allows the pick to be made inside inactive layout details.
            go.InactiveDetailPickEnabled = true;
            go.SubObjectSelect = false;
            // Pre-selection is turned off, so the objects already selected are not taken as the
            // pick.
            go.DisablePreSelect();
            go.Get();
            // Any result other than Success, such as a cancel, ends without changes.
            if (go.CommandResult() != Rhino.Commands.Result.Success)
              return;

            var obj_ref = go.Object(0);
            var object_matched_to = obj_ref.Object();
            obj_ref.Dispose();
            if (object_matched_to == null) 
              return;

            if(m_objects == null)
              return;

            var arr_all_objects = new InternalRhinoObjectArray(m_objects);
            var matchIds = arr_all_objects.NonConstPointer();

            // The native call matches all displayed objects, passed as one array, to the picked
            // object.
            UnsafeNativeMethods.RdkMatchObjects(object_matched_to.ConstPointer(), matchIds);
            for (int i = 0; i < m_objects.Length; i++)
            {
              // Select objects to update areas that (may) need changing
              var obj = m_objects[i];
              obj?.Select(true);
            }

            // Redraw pretty much everything
            m_doc?.Views.Redraw();
          }
        }
      );
    }

    /// <summary>
    /// Runs the duplicate task on the content selected in the new-content control, which the tip
    /// presents as making a unique editable copy.
    /// </summary>
    void OnHyperLinkClick(object sender, EventArgs e)
    {
      var lookup = RenderContentLookupReader;
      if (lookup == null)
        return;

      if (ViewModel == null)
        return;

      // Popup the context menu for the instance
      var mtfact = new MenuTaskOriginFactory
      {
        UserControl = Rhino.Render.UICommands.RenderUICommandContext.ObjProps // Done this way to get the right context header
      };
      // Ties the menu origin to this view model's native controller.
      mtfact.SetController(ViewModel.CppPointer);

      // Give the menu task an instance id collection
      var ids = new InstanceIdArray();
      var seleciton = m_ncc.GetSelection();

      if(seleciton != null)
      {
        // With a selection present, anything other than exactly one selected content stops here.
        if (1 != seleciton.Count())
          return;

        var iterator = seleciton.Iterator();
        if (iterator != null)
        {
          var content = iterator.First();
          while (content != null)
          {
            ids.Append(content.Id);
            content = iterator.Next();
          }
          iterator?.Dispose();
        }
        
      }
      
      mtfact.SetInstanceIdArray(ids);
      var origin = mtfact.Origin();

      if (origin == null)
        return;
      
      // Find the duplicate task and execute it
      var rm = new TaskManager();
      var t = rm.Find(RdkUUIDs.uuidTaskDuplicate);
      t?.UserExecute(origin);
      // Keeps the origin object alive until the task call has returned.
      GC.KeepAlive(origin);
    }

    /// <summary>
    /// A content-UI change re-hosts the editor; a selection or assign-by change assigns the
    /// material unless RefreshUICallback is updating the control itself.
    /// </summary>
    void OnDataChanged(object sender, EventInfoArgs args)
    {
      if (args.DataType == ProviderIds.ContentUIs)
      {
        GetContentUI();
      }
      else if (args.DataType == ProviderIds.ContentSelection || args.DataType == ProviderIds.NewContentControlAssignBy)
      {
        if (m_InternalCall == 0)
        {
          AssignMaterialToObject();
        }
      }
    }

    /// <summary>
    /// Only acts when exactly one content is selected. If its id equals m_uuidInstance, the objects
    /// already show it and no script runs. Example: the objects show A, the user picks B, so
    /// m_uuidInstance becomes B and the script runs; a second notification for B does nothing.
    /// </summary>
    void AssignMaterialToObject()
    {
      m_page.ModifyPage(updateargs => {
        if (m_ncc != null)
        {
          var selection = m_ncc.GetSelection();
          if (selection != null && selection.Count() == 1)
          {
            var iterator = selection.Iterator();

            if (iterator != null)
            {
              var content = iterator.First();

              if (content != null)
              {
                var guid = content.Id;

                bool bSetAssignByMaterial = false;

                if (m_uuidInstance.Equals(guid))
                {
                  bSetAssignByMaterial = true;
                }

                if (!bSetAssignByMaterial)
                {
                  m_uuidInstance = guid;
                  // Assigns the picked material to the objects through a command script, with no
                  // echo to the command line.
                  RhinoApp.RunScript("_RenderAssignMaterialToObjects _Pause " + guid.ToString(), false);
                }
              }
              iterator?.Dispose();
            }
          }
          // Controls are updated even when nothing was assigned.
          EnableDisableControls();
          m_ncc.Focus();
        }
      });      
    }

    /// <summary>
    /// Sets the RhinoObjects the panel displays
    /// </summary>
    /// <param name="doc">Rhinodoc the objects belongs to</param>
    /// <param name="objects">Displayed objects</param>
    public override void DisplayData(RhinoDoc doc, RhinoObject[] objects)
    {
      // Three cases: the first document creates the back end, a different document (compared by
      // runtime serial number) replaces it, and the same document only refreshes.
      if (doc == null) 
        return;

      m_objects = objects;
      if (m_doc == null)
      {
        m_doc = doc;
        // create view model, back end, and UI
        CreateBackEnd();
        RefreshUI();
        HookViewModel();
      }
      else if(m_doc.RuntimeSerialNumber != doc.RuntimeSerialNumber)
      {
        // Need to re-init when we get objects from a different doc
        m_doc = doc;
        if (m_back_end != null)
        {
          // Handlers are detached before the old back end is disposed, then attached again to the
          // new one.
          UnHookViewModel();
          m_back_end.Dispose();
        }
        CreateBackEnd();
        RefreshUI();
        HookViewModel();
      }
      else
      {
        RefreshUI();
      }
    }

    // True if every face of a surface/polysurface/subd has a subobject material, in which case
    // the non-reference object can show as fully override material.
    private static bool AllFacesHaveSubobjectMaterials(RhinoObject obj, int subobjectMaterialCount)
    {
      // Example: a box brep with 6 faces and 6 sub-object materials returns true, with 5 it
      // returns false, and a mesh always returns false.
      if (subobjectMaterialCount <= 0)
        return false;

      int faceCount;
      switch (obj.Geometry)
      {
        case Brep brep: faceCount = brep.Faces.Count; break;
        case SubD sub: faceCount = sub.Faces.Count; break;
        default: return false;
      }

      return faceCount > 0 && subobjectMaterialCount >= faceCount;
    }

    /// <summary>
    /// For each non-null, non-reference render object, lists its sub-object materials, its object
    /// material, or both.
    /// </summary>
    List<Material> DisplayData_GetMaterialsUsedByNonReferenceObjects()
    {
      var mat_ens = new List<Material>();

      if (m_objects == null)
        return mat_ens;

      foreach (var obj in m_objects)
      {
        if (obj is not null && !obj.IsReference && ObjectMaterialPropertiesPage.IsRenderObject(obj))
        {
          var need_object_material = true;

          if (obj.HasSubobjectMaterials)
          {
            ComponentIndex[] comp_indices;
            // IsSelected(true) returns 3 when sub-objects are selected; then only those
            // sub-objects' materials are listed, without the object material.
            if (3 == obj.IsSelected(true))
            {
              comp_indices = obj.GetSelectedSubObjects();
              need_object_material = false;
            }
            else
            {
              comp_indices = obj.SubobjectMaterialComponents;

              // Don't show the object material "fallback" when every natural face of the
              // geometry already has its own subobject material.
              if (AllFacesHaveSubobjectMaterials(obj, comp_indices.Length))
                need_object_material = false;
            }

            // Each component's material is added, so one object can add several entries.
            for (var i = 0; i < comp_indices.Count(); i++)
            {
              var matcom = obj.GetMaterial(comp_indices[i]);
              mat_ens.Add(matcom);
            }
          }

          if (need_object_material)
          {
            var mat = obj.GetMaterial(true);
            mat_ens.Add(mat);
          }
        }
      }

      // Update non reference object count. It is used by the shared material stuff
      m_iNonReferenceObjCount = mat_ens.Count();
      return mat_ens;
    }

    /// <summary>
    /// Resolves each material to a render content, appends the contents found, and records the
    /// first material and its instance id. For later materials, sets bVaries on a name mismatch and
    /// sets m_uuidInstance to VariesUUID on an id mismatch; ids A, A, B end as VariesUUID. An empty
    /// list leaves both fields as they were.
    /// </summary>
    void DisplayData_ProcessMaterials(ref List<Material> material_list, ref RenderContentCollection content_collection, ref bool bVaries)
    {
      int idx = 0;
      var lookup = RenderContentLookupReader;

      for(var material_idx = 0; material_idx < material_list.Count(); material_idx++)
      {
        var material = material_list[material_idx];

        var i_id = material.RenderMaterialInstanceId;

        // Materials without an instance id get one from the native UI helper.
        if (i_id == Guid.Empty)
        {
          i_id = UnsafeNativeMethods.RhRdkUiMaterialInstanceId(ViewModel.CppPointer, material.ConstPointer(), 2);
        }

        var c = lookup.LookUpContent(i_id);
        if (c != null)
        {
          content_collection.Append(c);
        }

        if (idx++ == 0)
        {
          m_PlugInMaterial = material;
          m_uuidInstance = i_id;
        }
        else
        {
          if (!bVaries)
          {
            // Non-null names use Equals; otherwise a null name differs from any non-null name,
            // while two null names match.
            if(m_PlugInMaterial.Name != null && material.Name != null)
            {
              if (!m_PlugInMaterial.Name.Equals(material.Name))
              {
                bVaries = true;
              }
            }
            else
            {
              if (m_PlugInMaterial.Name != material.Name)
              {
                bVaries = true;
              }
            }
          }

          if (m_uuidInstance != i_id)
            m_uuidInstance = VariesUUID;
        }
      }
    }

    /// <summary>
    /// Scans all render objects, reference ones included, using each object's own material. The
    /// first object sets the name, source and non-RDK flag, and later objects set the varies flags.
    /// A differing name is replaced by "(varies)" at the end.
    /// </summary>
    private void DisplayData_WorkOutNonRDKPlugInAndAssignBy(ref bool nonRDKPlugInOut, ref bool nonRDKPlugInVariesOut, ref RhRdkMaterialSource matSourceOut, ref bool matSourceVariesOut, ref string matNameOut)
    {
      int idx = 0;

      if (m_objects == null)
        return;

      var arr_count = m_objects.Length;

      bool bMatNameVaries = false;

      for (var i = 0; i < arr_count; i++)
      {
        var obj = m_objects[i];

        if ((null != obj) && ObjectMaterialPropertiesPage.IsRenderObject(obj))
        {
          var mat = obj.GetMaterial(true);
          if (mat != null)
          {
            var material_name = "";
            if (mat != null && mat.Name != null)
              material_name = mat.Name;

            // The system default material is shown as the localized "Default".
            if(mat.IsSystemComponent)
              material_name = LocalizeString("Default", 415);

            var bNonRDKPlugIn = InternalUtilities.RdkIsNonRDKPlugInMaterial(mat);
            var material_source = default(RhRdkMaterialSource);
            if (null != obj.Attributes)
              material_source = MaterialSourceFromObjectMaterialSource(obj.Attributes.MaterialSource);

            if (idx++ == 0)
            {
              matNameOut = material_name;
              // we need to set the usualized flag for the non inherit settings
              matSourceOut = material_source;
              // The non-RDK flag only holds when the material is assigned by object.
              nonRDKPlugInOut = (RhRdkMaterialSource.FromObject == material_source) && bNonRDKPlugIn;
            }
            else
            {
              if (!bMatNameVaries && matNameOut != material_name)
              {
                bMatNameVaries = true;
              }

              // Differing non-RDK flags are only counted when the sources agree and are by object.
              if(matSourceOut != material_source)
              {
                matSourceVariesOut = true;
              }
              else if((material_source == RhRdkMaterialSource.FromObject) && nonRDKPlugInOut != bNonRDKPlugIn)
              {
                nonRDKPlugInVariesOut = true;
              }              
            }
          }
        }
      }
      if (bMatNameVaries)
      {
        matNameOut = LocalizeString("(varies)", 416);
      }
    }

    /// <summary>
    /// Unlisted sources map to the enum's default value.
    /// </summary>
    RhRdkMaterialSource MaterialSourceFromObjectMaterialSource(ObjectMaterialSource s)
    {
      switch (s)
      {
        case ObjectMaterialSource.MaterialFromLayer:
          return RhRdkMaterialSource.FromLayer;

        case ObjectMaterialSource.MaterialFromParent:
          return RhRdkMaterialSource.FromParent;

        case ObjectMaterialSource.MaterialFromObject:
          return RhRdkMaterialSource.FromObject;
      }
      return default(RhRdkMaterialSource);
    }

    /// <summary>
    /// Needs m_doc to be set. The native initializer receives the document serial number and the
    /// view model pointer, and may write m_editor_uuid.
    /// </summary>
    void CreateBackEnd()
    {
      if (m_view_model == null)
      {
        // sanity check
        m_view_model = new ObjectMaterialViewModel();
      }

      m_back_end = new RdkBackEnd(UnsafeNativeMethods.RdkInitializeObjectMaterialBackEnd(m_doc.RuntimeSerialNumber, ref m_editor_uuid, ViewModel.CppPointer));

      m_ncc = new NewContentCtrl(ViewModel.CppPointer, RenderContentKind.Material, Usage.kAny, 50, 50, true);
      // These two handlers are attached here, not in HookViewModel, so they stay attached through
      // hook and unhook cycles.
      m_ncc.OnAssignByClick += AssignByClick;
      m_ncc.PropertyChanged += NCCPropertyChanged;
      m_ncc_panel.Content = m_ncc;
    }

    void RefreshUI()
    {
      RefreshUICallback();
    }

    /// <summary>
    /// Order matters: DisplayData_GetMaterialsUsedByNonReferenceObjects sets
    /// m_iNonReferenceObjCount and DisplayData_ProcessMaterials sets m_uuidInstance, and the
    /// shared-material test needs both.
    /// </summary>
    void RefreshUICallback()
    {
      UnHookViewModel();

      // presume it is not a shared material
      m_bSharedMaterial = false;
      // presume no object is using it
      m_iNonReferenceObjCount = 0;

      var matSource = default(RhRdkMaterialSource);

      bool nonRDKPlugIn = false;
      bool nonRDKPlugInVaries = false;
      bool matSourceVaries = false;

      string material_name = "";

      DisplayData_WorkOutNonRDKPlugInAndAssignBy(ref nonRDKPlugIn, ref nonRDKPlugInVaries, ref matSource, ref matSourceVaries, ref material_name);

      // Get a list of non reference objects.
      var mats = DisplayData_GetMaterialsUsedByNonReferenceObjects();

      // Gets a collection of materials belonging to non reference objects.
      // The varies flag is set in case there is more than one material
      // NOTE : There can be more than one material because a non reference object
      //        can also have sub object materials.
      bool variesFlag = false;
      var material_collection = new RenderContentCollection();
      DisplayData_ProcessMaterials(ref mats, ref material_collection, ref variesFlag);

      #region What assignBy does the object use.

      // What assignBy does the object use.
      if (!matSourceVaries)
      {
        if (matSource == RhRdkMaterialSource.FromLayer)
          m_MatSource = AssignBys.Layer;
        else if (matSource == RhRdkMaterialSource.FromParent)
          m_MatSource = AssignBys.Parent;
        else if (matSource == RhRdkMaterialSource.FromObject)
          m_MatSource = AssignBys.Document;
      }
      else
      {
        // A mix of layer, parent and object sources shows as Multiple.
        m_MatSource = AssignBys.Multiple;
      }

      #endregion

      #region Is shared material??

      // Is shared material??
      if (matSource == RhRdkMaterialSource.FromObject && !nonRDKPlugIn)
      {
        if (m_uuidInstance != VariesUUID)
        {
          var lookup = RenderContentLookupReader;
          var first = lookup.LookUpContent(m_uuidInstance);
          if (first != null)
          {
            first = first.ForDisplay();
            if (first != null)
            {
              // Shared when the content is not a reference, is not a default instance, and is used
              // more times than the materials counted here; with two listed materials, a use count
              // of 3 is shared and a use count of 2 is not.
              m_bSharedMaterial = !first.IsReference() && !RdkUtilities.IsDefaultContentInstance(m_uuidInstance) && first.UseCount() > m_iNonReferenceObjCount;
              m_PageSpaceCount = UnsafeNativeMethods.Rdk_RenderContent_UseCountPageSpace(first.CppPointer);
            }
          }
        }
      }

      #endregion

      HookViewModel();
      #region Update controls

      if (m_ncc != null)
      {
        // Raised around both calls, after handlers are attached again, so the DataChanged events
        // they cause do not reassign the material.
        m_InternalCall++;
        m_ncc.SetAssignBy(m_MatSource);
        m_ncc.SelectContents(material_collection);
        m_InternalCall--;
      }
      EnableDisableControls();
      #endregion
    }

    void NCCPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // Selection changes here skip the m_InternalCall check; AssignMaterialToObject's comparison
      // with m_uuidInstance prevents a needless reassignment.
      if (e.PropertyName.Equals("SelectionChanged"))
      {
        AssignMaterialToObject();
      }
    }

    /// <summary>
    /// Each choice is one undo step that updates the control and then commits the new source on
    /// every object; redraw and refresh follow for any item.
    /// </summary>
    void AssignByClick(object sender, AssignByEventArgs e)
    {
      if (e.ItemType == ItemType.AssignByLayer)
      {
        using (ViewModel.NewUndoHelper(LocalizeString("Assign material by layer", 2209)))
        {
          m_ncc.SetAssignBy(AssignBys.Layer);
          SetObjectMaterials(AssignBys.Layer);
        }
      }
      else if (e.ItemType == ItemType.AssignByParent)
      {
        using (ViewModel.NewUndoHelper(LocalizeString("Assign material by parent", 2210)))
        {
          m_ncc.SetAssignBy(AssignBys.Parent);
          SetObjectMaterials(AssignBys.Parent);
        }
      }
      m_doc?.Views.Redraw();
      RefreshUI();
    }

    #region RdkPropertiesPanel overrides

    /// <summary>
    /// Called when the control is first displayed.
    /// </summary>
    public void ViewModelActivated()
    {
      // Only the content UI is fetched here; the view model events are hooked elsewhere.
      if (ViewModel == null)
        return;

      // get the content ui
      GetContentUI();
    }

    /// <summary>
    /// Hooks or unhooks the view model events
    /// </summary>
    /// <param name="bOpening">True if opening, false if closing</param>
    public override void PageOpening(bool bOpening)
    {
      if (bOpening)
      {
        HookViewModel(); // subscribe to view model events
      }
      else
      {
        UnHookViewModel(); // unsubscribe to view model events
      }
    }

    /// <summary>
    /// Only the layer and parent choices change the attributes, but every object is committed.
    /// </summary>
    void SetObjectMaterials(AssignBys assignby)
    {
      for (int i = 0, arr_count = m_objects.Length; i < arr_count; i++)
      {
        var obj = m_objects[i];
        var obj_attributes = obj.Attributes;

        if (assignby == AssignBys.Layer)
          obj_attributes.MaterialSource = ObjectMaterialSource.MaterialFromLayer;

        if (assignby == AssignBys.Parent)
          obj_attributes.MaterialSource = ObjectMaterialSource.MaterialFromParent;

        obj.CommitChanges();
      }
    }

    /// <summary>
    /// Control visibility is settled once the page has finished loading.
    /// </summary>
    protected override void OnLoadComplete(EventArgs e)
    {
      base.OnLoadComplete(e);
      EnableDisableControls();
    }

    /// <summary>
    /// Driven by the assign-by value in the new-content control. Layer, parent and multiple hide
    /// the content editor and show the label row; document shows the editor, plus the tip when the
    /// material is shared.
    /// </summary>
    void EnableDisableControls()
    {
      if (m_ncc == null)
        return;

      var assignby = m_ncc.GetAssignBy();
      if (assignby == AssignBys.Layer || assignby == AssignBys.Parent || assignby == AssignBys.Multiple)
      {
        m_contentui_visible = false;

        if (m_uicontent_panel != null) 
          m_uicontent_panel.Visible = m_contentui_visible;

        m_assignby_material_table.Visible = true;
        m_TipCtrl.Visible = false;
      }

      if (assignby == AssignBys.Document)
      {
        m_contentui_visible = true;
        if(m_uicontent_panel != null)
          m_uicontent_panel.Visible = m_contentui_visible;

        m_assignby_material_table.Visible = false;
        m_TipCtrl.Visible = m_bSharedMaterial;
        m_TipCtrl.LabelText = LocalizeString("This material is shared by one or more other objects.", 596);

        // A page-space count of 1 adds the one-object sentence, and a count of 3 adds "This
        // includes 3 objects in page space."
        if (m_PageSpaceCount > 0)
        {
          string sPageSpaceObj = LocalizeString("This includes one object in page space.", 1233);
          if (m_PageSpaceCount > 1)
          {
            sPageSpaceObj = string.Format(LocalizeString("This includes {0} objects in page space.", 1234), m_PageSpaceCount);
          }
          m_TipCtrl.LabelText = m_TipCtrl.LabelText + " " + sPageSpaceObj;
        }

        // NOTE: Need to set these colors because SetCustomColors is not exposed
        // when OnInitialize is called for TipCtrl. That method
        // uses OnPaint to set the colors which is NOT what we want here so that
        // we can show the light bulb on mouse over and/or when IsTipVisible == false
        m_TipCtrl.SetCustomColors();
        m_TipCtrl.AlwaysUseHoverColor = true;
      }

      if (assignby == AssignBys.Layer)
      {
        // Looks up m_uuidInstance; when it holds VariesUUID or nothing is found, the row shows the
        // no-content text, disabled.
        var content = RenderContentLookupReader.LookUpContent(m_uuidInstance);

        if (content == null)
        {
          m_assignby_material_label.Text = LocalizeString("Layer material: ", 1165);
          m_content_hyperlink.Text = LocalizeString("No content found for layer", 1166);

          m_assignby_material_label.Enabled = false;
          m_content_hyperlink.Enabled = false;
          
        }
        else
        {
          m_assignby_material_label.Text = LocalizeString("Layer material: ", 1167);
          m_content_hyperlink.Text = content.DisplayName;

          m_assignby_material_label.Enabled = true;
          m_content_hyperlink.Enabled = true;
        }       
      }

      // In the parent mode, the label and link are disabled whether or not content is found.
      if (assignby == AssignBys.Parent)
      {
        var content = RenderContentLookupReader.LookUpContent(m_uuidInstance);

        if (content == null)
        {
          m_assignby_material_label.Text = LocalizeString("Object Parent material: ", 1168);
          m_content_hyperlink.Text = LocalizeString("No content found for parent", 335);

          m_assignby_material_label.Enabled = false;
          m_content_hyperlink.Enabled = false;

          return;
        }

        m_assignby_material_label.Text = LocalizeString("Object Parent material: ", 1168);
        m_content_hyperlink.Text = content.DisplayName;

        m_assignby_material_label.Enabled = false;
        m_content_hyperlink.Enabled = false;
      }
    }

    /// <summary>
    /// Handlers are detached before the control and back end are disposed, and m_doc is cleared so
    /// the next DisplayData rebuilds everything.
    /// </summary>
    public override void CleanUp()
    {
      UnHookViewModel();
      base.CleanUp();

      // prevent crash on clean up
      if (m_ncc != null)
      {
        m_ncc.Dispose();
        m_ncc = null;
      }

      m_back_end?.Dispose();
      m_doc = null;
    }

    public ObjectMaterialViewModel ViewModel
    {
      get
      {
        return m_view_model;
      }
    }

    #endregion

    /// <summary>
    /// Passes straight through to the base Height.
    /// </summary>
    public override int Height
    {
      get { return base.Height; }
      set { base.Height = value; }
    }
  }
}
