// Stand-in for the host SDK's UnsafeNativeMethods: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

internal static partial class UnsafeNativeMethods
{
  /// <summary>The kinds of named items, as the named item panels number them.</summary>
  public enum NamedItemTypes : uint
  {
    NamedViews,
    NamedCPlanes,
    NamedPositions,
    Snapshots,
    Markups,
  }

  public static Guid RdkContentGroupId(IntPtr content) => default;

  public static bool RdkIsContentInstanced(IntPtr content) => default;

  public static void RdkNewContentCtrl_DeleteDataSources(object cppPointer) { }

  /// <summary>A new-content control's data sources (its preview settings too), held by the controller it is given (made there when it has none yet) and shared with the control.</summary>
  public static void RdkNCCDatasource(int arg0, int arg1, IntPtr controller, object cppPointer)
  {
    var data = DataOf(controller);
    if (data == null)
      return;
    foreach (var id in new[] { Rhino.UI.Controls.DataSource.ProviderIds.ContentSelection, Rhino.UI.Controls.DataSource.ProviderIds.ContentDisplayCollection })
      if (!data.ContainsKey(id))
        data[id] = new Rhino.Render.RenderContentCollection();
    if (!data.ContainsKey(Rhino.UI.Controls.DataSource.ProviderIds.NewContentControlAssignBy))
      data[Rhino.UI.Controls.DataSource.ProviderIds.NewContentControlAssignBy] = new Rhino.UI.Controls.NewContentControlAssignBy();
    if (!data.ContainsKey(Rhino.UI.Controls.DataSource.ProviderIds.ContentLookup))
      data[Rhino.UI.Controls.DataSource.ProviderIds.ContentLookup] = new Rhino.Render.RdkContentLookup();
    if (!data.ContainsKey(Rhino.UI.Controls.DataSource.ProviderIds.PreviewSettings))
      data[Rhino.UI.Controls.DataSource.ProviderIds.PreviewSettings] = new Rhino.Render.DataSources.PreviewSettings();
    CopyData(controller, cppPointer is IntPtr p ? p : IntPtr.Zero);
  }

  public static IntPtr RdkEnvironmentNCCSelectionOverrideDatasource(object cppPointer, object cppPointer1) => default;

  public static IntPtr RdkEnvironmentNCCDatasource(int arg0, int arg1, object cppPointer, object cppPointer3, object cppPointer4) => default;

  /// <summary>The native side gives a new-content control's view model its data sources: here its selection, a
  /// collection the control writes and reads.</summary>
  public static void RdkNewContentCtrl_AddDataSources(uint runtimeSerialNumber, IntPtr cppPointer, uint kind)
  {
    var viewModel = Rhino.UI.Controls.InternalRdkViewModel.Find(cppPointer);
    if (viewModel != null)
      viewModel.Data[Rhino.UI.Controls.DataSource.ProviderIds.ContentSelection] = new Rhino.Render.RenderContentCollection();
  }

  public static void RdkGetText_Colors(IntPtr dataFromClipboard, IntPtr ptrString) { }

  /// <summary>
  /// The delegates are kept in RdkHooks under the table's name, in argument order, for managed code
  /// to call, where Rhino passes them to its native library; a move_proc that is not a Delegate is
  /// kept as null.
  /// </summary>
  public static void Rdk_Thumbnaillist_SetCallbacks(object move_proc, Rhino.RDK.Delegates.SET_BOOL_PROC show_proc, Rhino.RDK.Delegates.VOID_PROC delete_this_proc, Rhino.RDK.Delegates.GET_BOOL_PROC is_shown_proc, Rhino.RDK.Delegates.GET_BOOL_PROC is_enabled_proc, Rhino.RDK.Delegates.SET_BOOL_PROC enable_proc, Rhino.RDK.Delegates.SET_INTPTR_PROC set_parent_proc, Rhino.RDK.Delegates.GET_GUID_PROC idProc, Rhino.RDK.Delegates.SET_MODE_PROC set_mode, Rhino.RDK.Delegates.SET_INTPTR_PROC set_controller_proc, Rhino.RDK.Delegates.SET_GUID_PROC on_event_proc, Rhino.RDK.Delegates.VOID_SET_SELECTION_PROC on_set_selection, Rhino.RDK.Delegates.GET_BOOL_PROC get_mode_proc, Rhino.RDK.Delegates.GET_INT_PTR_PROC get_window_ptr_proc, Rhino.RDK.Delegates.GET_BOOL_PROC is_created_proc, Rhino.RDK.Delegates.SET_BOOL_PROC set_units_proc, Rhino.RDK.Delegates.GET_BOOL_PROC get_units_proc, Rhino.RDK.Delegates.SET_INTPTR_PROC set_thumbnail_proc, Rhino.RDK.Delegates.GET_GUID_PROC controller_id_proc) =>
    RdkHooks["Thumbnaillist"] = new Delegate[] { move_proc as Delegate, show_proc, delete_this_proc, is_shown_proc, is_enabled_proc, enable_proc, set_parent_proc, idProc, set_mode, set_controller_proc, on_event_proc, on_set_selection, get_mode_proc, get_window_ptr_proc, is_created_proc, set_units_proc, get_units_proc, set_thumbnail_proc, controller_id_proc };

  public static void CRdkCmnThumbnailList_SetController(IntPtr cppPointer, object cppPointer1) { }

  public static IntPtr CRdkCmnThumbnailList_Controller(IntPtr cppPointer) => default;

  public static IntPtr CPIDD_GetDataFromClipboard(IntPtr constPointer, ref long bytes) => default;

  public static void CPIDD_GetRenderContentDataId(IntPtr nonConstPointer) { }

  public static void CPIDD_GetColorDataId(IntPtr nonConstPointer) { }

  public static void CPIDD_SetItemsToClipboard(IntPtr cppPointer) { }

  public static void RdkGetColorDragItems(ref Rhino.Display.Color4f value, bool arg1, IntPtr cppPointer) { }

  public static void CRdkCmnThumbnailList_Delete(IntPtr cpp) { }

  /// <summary>
  /// Gives zero and makes nothing, where Rhino creates a native thumbnail list and returns its
  /// pointer.
  /// </summary>
  public static IntPtr CRdkCmnThumbnailList_New(int serial) => default;

  public static IntPtr CRdkCmnThumbnailList_Get(object cppPointer, Guid u) => default;

  public static void Rdk_LocalizedChannelName(object channel_id, IntPtr nonConstPointer) { }

  public static void Rdk_KnownChannels(IntPtr channels) { }

  public static int IRhinoUiController_SetEventPriority(object cppPointer, int arg1) => default;

  public static void AddCustomCurveDataSource(object cppPointer) { }

  /// <summary>A sub-node control's controller gets the data of its section's view model (the contents the section edits)
  /// and their child slot of that name.</summary>
  public static IntPtr RdkSubNodeChildSlotDatasource(object cppPointer, object cppPointer1, IntPtr ptr)
  {
    var section = cppPointer is IntPtr p && p != IntPtr.Zero ? GCHandle.FromIntPtr(p).Target as Rhino.UI.Controls.EtoContentUISection3 : null;
    var controller = cppPointer1 is IntPtr c ? c : IntPtr.Zero;
    if (section?.ViewModel == null || DataOf(controller) is not Dictionary<Guid, object> data)
      return IntPtr.Zero;
    CopyData(section.ViewModel.CppPointer, controller);
    data.TryGetValue(Rhino.UI.Controls.DataSource.ProviderIds.ContentSelection, out var selection);
    data[Rhino.UI.Controls.DataSource.ProviderIds.ContentChildSlot] = new Rhino.UI.RdkContentChildSlot(selection as Rhino.Render.RenderContentCollection, Rhino.Runtime.InteropWrappers.StringWrapper.GetStringFromPointer(ptr));
    return IntPtr.Zero;
  }

  public static void IRhRdkPostEffectRhinoOptionsBackEnd_OnApply(IntPtr back_end) { }

  public static void IRhRdkPostEffectRhinoOptionsBackEnd_Delete(IntPtr back_end) { }

  /// <summary>The document properties' post effects page's view model gets the document's post effects and a side pane for
  /// the document (its pages: the render-window tabs); none for a document that isn't open.</summary>
  public static IntPtr RdkInitializePostEffectRhinoOptionsBackEnd(uint id_doc, object cppPointer)
  {
    var data = DataOf(cppPointer is IntPtr p ? p : IntPtr.Zero);
    if (data != null && Rhino.RhinoDoc.FromRuntimeSerialNumber(id_doc) != null)
    {
      data[Rhino.UI.Controls.DataSource.ProviderIds.RdkRenderingPostEffects] = new Rhino.Render.RenderingPostEffects();
      data[Rhino.UI.Controls.DataSource.ProviderIds.RdkRenderWindowSidePaneUI] = new Rhino.Render.RenderWindowSidePaneUI { DocumentSerial = id_doc };
    }
    return IntPtr.Zero;
  }

  public static void Rdk_Menu_SetCallbacks(Rhino.RDK.Delegates.ADD_SUBMENU_PROC addsubmenu_proc, Rhino.RDK.Delegates.ADD_ITEM_PROC additem_proc, Rhino.RDK.Delegates.ADD_SEPARATOR_PROC addseparator_proc) =>
    RdkHooks["Menu"] = new Delegate[] { addsubmenu_proc, additem_proc, addseparator_proc };

  public static void CRdkCmnMenu_Delete(object cpp) { }

  public static IntPtr CRdkCmnMenu_New(int serialNumber) => default;

  public static void MappingMeshEditor_ResetToSelectedObjects(uint doc_serial) { }

  public static void MappingMeshEditor_SaveAsBitmap(uint doc_serial, IntPtr pStr, int resolution) { }

  public static void MappingMeshEditor_CaptureToClipboard(uint doc_serial) { }

  public static void MappingMeshEditor_ResetZoom(uint doc_serial) { }

  public static Guid MappingMeshEditor_UVEditorViewportUuid(uint doc_serial) => default;

  public static void MappingMeshEditor_SetSecondaryTextureMeshColor(uint doc_serial, ref Rhino.Display.Color4f color4) { }

  public static void RdkColorDatasourceFromSection(object cppPointer, object cppPointer1, object cppPointer2) { }

  public static IntPtr RdkSubNodeDragDropDatasource(object cppPointer, IntPtr pcsname_source) => default;

  public static IntPtr RdkColorChildSlotDatasource(object cppPointer, IntPtr pcsname_source) => default;

  public static IntPtr RdkColorDragDropDatasource(object cppPointer) => default;

  public static void RdkColorDatasourceFromController(IntPtr pController, object cppPointer, object cppPointer2) { }

  public static bool MappingMeshEditor_SecondaryTextureMeshColor(uint doc_serial, ref Rhino.Display.Color4f color4) => default;

  public static void MappingMeshEditor_SetPrimaryTextureMeshColor(uint doc_serial, ref Rhino.Display.Color4f color4) { }

  public static bool MappingMeshEditor_PrimaryTextureMeshColor(uint doc_serial, ref Rhino.Display.Color4f color4) => default;

  public static void Rdk_NewContentCtrl_SetCallbacks(object move_proc, Rhino.RDK.Delegates.SET_BOOL_PROC show_proc, Rhino.RDK.Delegates.VOID_PROC delete_this_proc, Rhino.RDK.Delegates.GET_BOOL_PROC is_shown_proc, Rhino.RDK.Delegates.GET_BOOL_PROC is_enabled_proc, Rhino.RDK.Delegates.SET_BOOL_PROC enable_proc, Rhino.RDK.Delegates.SET_INTPTR_PROC set_parent_proc, Rhino.RDK.Delegates.GET_GUID_PROC id_proc, Rhino.RDK.Delegates.SET_INTPTR_PROC set_controller_proc, Rhino.RDK.Delegates.SET_GUID_PROC on_event_proc, Rhino.RDK.Delegates.GET_INT_PTR_PROC get_window_ptr_proc, Rhino.RDK.Delegates.GET_BOOL_PROC is_created_proc, Rhino.RDK.Delegates.GET_GUID_PROC controller_id_proc, Rhino.RDK.Delegates.SET_SELECTION_PROC set_selection_proc) =>
    RdkHooks["NewContentCtrl"] = new Delegate[] { move_proc as Delegate, show_proc, delete_this_proc, is_shown_proc, is_enabled_proc, enable_proc, set_parent_proc, id_proc, set_controller_proc, on_event_proc, get_window_ptr_proc, is_created_proc, controller_id_proc, set_selection_proc };

  public static IntPtr CRdkCmnNewContentCtrl_Controller(IntPtr cppPointer) => default;

  public static void CRdkCmnNewContentCtrl_Delete(IntPtr cpp) { }

  public static IntPtr CRdkCmnNewContentCtrl_New(int serial) => default;

  public static void MappingMeshEditor_SetAutomaticUnwrapping(uint doc_serial, bool bOn) { }

  public static bool MappingMeshEditor_AutomaticUnwrapping(uint doc_serial) => default;

  public static void MappingMeshEditor_SetSelectedUnwrapMethod(uint doc_serial, Guid method_key) { }

  public static Guid MappingMeshEditor_SelectedUnwrapMethod(uint doc_serial) => default;

  public static void MappingMeshEditor_GetUnwrapMethodName(uint doc_serial, Guid method_key, IntPtr pstr) { }

  public static void MappingMeshEditor_GetUnwrapMethods(uint doc_serial, IntPtr constNonconstpointer) { }

  public static bool MappingMeshEditor_ConstraintsRemovalAvailable(uint doc_serial, IntPtr pStr) => default;

  public static bool MappingMeshEditor_CurveConstraintsAvailable(uint doc_serial, IntPtr pStr) => default;

  public static bool MappingMeshEditor_EdgeConstraintsAvailable(uint doc_serial, IntPtr pStr) => default;

  public static bool MappingMeshEditor_VertexConstraintsAvailable(uint doc_serial, IntPtr pStr) => default;

  public static void MappingMeshEditor_SetSelectedMappingChannel(uint doc_serial, int channel) { }

  public static int MappingMeshEditor_SelectedMappingChannel(uint doc_serial) => default;

  public static void MappingMeshEditor_MappingChannels(uint doc_serial, IntPtr constOrNonconstPointer) { }

  public static bool MappingMeshEditor_GrayOutUnusedTextureMeshes(uint doc_serial) => default;

  public static void MappingMeshEditor_SetAddUnusedTextureMeshes(uint doc_serial, bool bEnable) { }

  public static bool MappingMeshEditor_AddUnusedTextureMeshes(uint doc_serial) => default;

  public static void MappingMeshEditor_SetRepeatTexture(uint doc_serial, bool bEnable) { }

  public static bool MappingMeshEditor_RepeatTexture(uint doc_serial) => default;

  public static void Rdk_UiWithController_SetCallbacks(Rhino.RDK.Delegates.VOID_PROC delete_this_proc, Rhino.RDK.Delegates.SET_INTPTR_PROC set_controller_proc, Rhino.RDK.Delegates.SET_GUID_PROC on_event_proc, Rhino.RDK.Delegates.GET_GUID_PROC controller_id_proc) =>
    RdkHooks["UiWithController"] = new Delegate[] { delete_this_proc, set_controller_proc, on_event_proc, controller_id_proc };

  public static void CRdkCmnUiWithController_Delete(IntPtr cpp) { }

  public static IntPtr CRdkCmnUiWithController_New(int serialNumber) => default;

  public static void IRhinoUiHolder_SetMargin(IntPtr p_cpp, int arg1, int value) { }

  public static int IRhinoUiHolder_GetMargin(IntPtr p_cpp, int arg1) => default;

  public static void IRhinoUiHolder_SetBackgroundColor(IntPtr p_cpp, int arg1) { }

  public static void MappingMeshEditor_SetShowWireframe(uint doc_serial, bool bEnable) { }

  public static bool MappingMeshEditor_ShowWireframe(uint doc_serial) => default;

  public static void MappingMeshEditor_SetHighlightSelected(uint doc_serial, bool bEnable) { }

  public static bool MappingMeshEditor_HighlightSelected(uint doc_serial) => default;

  public static void MappingMeshEditor_SetSelectedMaterialTextureUuid(uint doc_serial, Guid uuidTexture) { }

  public static Guid MappingMeshEditor_GetSelectedMaterialTextureUuid(uint doc_serial) => default;

  public static void MappingMeshEditor_GetMaterialTextureName(uint doc_serial, ref Guid textureUuid, IntPtr pStr) { }

  public static void MappingMeshEditor_GetMaterialTextureUuids(uint doc_serial, IntPtr constNonconstpointer) { }

  public static void MappingMeshEditor_SetUseCustomTexture(uint doc_serial, bool bUseCustomTexture) { }

  public static IntPtr IRhinoUiWindow_GetWindow(object cppPointer) => default;

  public static IntPtr IRhinoUiWindow_GetWindow(IntPtr cppPointer) => default;

  public static void IRhinoUiWindow_SetParent(object cppPointer, IntPtr value) { }

  public static void IRhinoUiWindow_SetParent(IntPtr cppPointer, IntPtr value) { }

  public static void IRhinoUiWindow_Caption(object cppPointer, IntPtr pName, bool arg2) { }

  public static void IRhinoUiWindow_Caption(IntPtr cppPointer, object v_pointer, bool arg2) { }

  public static void IRhinoUiWindow_Caption(IntPtr cppPointer, IntPtr ptr, bool arg2) { }

  public static void IRhinoUiWindow_Enable(object cppPointer, bool value) { }

  public static void IRhinoUiWindow_Enable(IntPtr cppPointer, bool value) { }

  public static bool MappingMeshEditor_UseCustomTexture(uint doc_serial) => default;

  public static void MappingMeshEditor_SetTextureRectangleTransparency(uint doc_serial, int transparency) { }

  public static int MappingMeshEditor_TextureRectangleTransparency(uint doc_serial) => default;

  public static void MappingMeshEditor_SetCustomTextureUuid(uint doc_serial, Guid uuidCustomTexture) { }

  public static Guid MappingMeshEditor_CustomTextureUuid(uint doc_serial) => default;

  public static void CRdkCmnUiWithController_SetController(IntPtr cppPointer, object cppPointer1) { }

  public static bool IRhinoUiWindow_IsEnabled(object cppPointer) => default;

  public static bool IRhinoUiWindow_IsEnabled(IntPtr cppPointer) => default;

  public static void IRhinoUiWindow_Show(object cppPointer, bool value) { }

  public static void IRhinoUiWindow_Show(IntPtr cppPointer, bool value) { }

  public static bool IRhinoUiWindow_IsShown(object cppPointer) => default;

  public static bool IRhinoUiWindow_IsShown(IntPtr cppPointer) => default;

  public static bool IRhinoUiWindow_IsCreated(object cppPointer) => default;

  public static bool IRhinoUiWindow_IsCreated(IntPtr cppPointer) => default;

  public static void IRhinoUiWindow_Move(object cppPointer, int left, int top, int right, int bottom, bool bRepaint, bool bRepaintNC) { }

  public static void IRhinoUiWindow_Move(IntPtr cppPointer, int left, int top, int right, int bottom, bool bRepaint, bool bRepaintNC) { }

  public static bool AutomaticUi_IsSectionHidden(IntPtr cpp, int id) => default;

  public static IntPtr RdkInitializeDateTimeLocationBackEnd(uint ignore_flag, object o, object owning_runtime_context_pointer) => IntPtr.Zero;

  /// <summary>A drop-down's shown names and their parameter keys, paired by index. "BasicEnvironmentProjection": Planar, then
  /// the environment mapping modes, each keyed by its lower-case name (the environment stores its projection in lower case);
  /// any other list is empty.</summary>
  public static void Rdk_Globals_GetDropDownStrings(string id, IntPtr names, IntPtr parms)
  {
    if (id != "BasicEnvironmentProjection")
      return;
    var shown = (List<string>)GCHandle.FromIntPtr(names).Target;
    var keys = (List<string>)GCHandle.FromIntPtr(parms).Target;
    foreach (var name in new[] { "Planar" }.Concat(Enum.GetNames(typeof(Rhino.Render.TextureEnvironmentMappingMode))))
    {
      var words = System.Text.RegularExpressions.Regex.Replace(name, "(?<=.)([A-Z])", " $1").ToLower();
      shown.Add(char.ToUpper(words[0]) + words.Substring(1));
      keys.Add(name.ToLower());
    }
  }

  public static void RdkViewportUpdate_ResetTimer(int arg0) { }

  public static object Rdk_Libraries_RunScript(uint runtimeSerialNumber) => default;

  public static void Rdk_Globals_HandleChangeType(object cppPointer, Guid type_uuid, uint flags) { }

  /// <summary>The decals back end: the controller's decals data source (the decals of the objects it is given); a commit of it tells the view model.</summary>
  public static IntPtr RdkInitializeDecalsBackEnd(object runtimeSerialNumber, ref Guid editor_uuid, object cppPointer)
  {
    var data = DataOf(cppPointer is IntPtr p ? p : IntPtr.Zero);
    if (data != null)
      data[Rhino.UI.Controls.DataSource.ProviderIds.Decals] = new Rhino.Render.DecalDataSource();
    // A change committed tells the view model the decals changed, as the native data source does.
    Rhino.UI.Controls.InternalRdkViewModel.Find(cppPointer is IntPtr vm ? vm : IntPtr.Zero)?.CommitNotifies.Add(Rhino.UI.Controls.DataSource.ProviderIds.Decals);
    return IntPtr.Zero;
  }

  public static void RhinoObjectManager_StopObjectSelectionCounter() { }

  public static void RhinoObjectManager_StartObjectSelectionCounter() { }

  public static IntPtr RdkInitializeContentNewExistingBrowserBackEnd_Eto(IntPtr rdk_doc, object cppPointer, object cppPointer2) => default;

  /// <summary>The host's libraries back end: gives the view model (by its pointer) the libraries data source of its
  /// part (`RDK.DataSources.LibrariesData`, which the part's panels read their folders and files through); a commit of
  /// it tells the view model its data changed, as the native data source does.</summary>
  public static IntPtr RhRdkInitializeLibrariesBackEnd(uint doc_serial, object cppPointer)
  {
    var viewModel = cppPointer is IntPtr pointer ? Rhino.UI.Controls.InternalRdkViewModel.Find(pointer) : null;
    var type = viewModel?.GetType().Assembly.GetType("RDK.DataSources.LibrariesData");
    if (type == null)
      return IntPtr.Zero;
    viewModel.Data[Rhino.UI.Controls.DataSource.ProviderIds.Libraries] = Activator.CreateInstance(type, true);
    viewModel.CommitNotifies.Add(Rhino.UI.Controls.DataSource.ProviderIds.Libraries);
    return IntPtr.Zero;
  }

  public static IntPtr ChildSlotInfoArray_At(IntPtr cpp, int index) => default;

  public static int ChildSlotInfoArray_Count(IntPtr cpp) => default;

  public static void ChildSlotInfo_SetChildSlotName(IntPtr cpp, IntPtr pConstDesc) { }

  public static void ChildSlotInfo_ChildSlotName(IntPtr cpp, IntPtr pConstDesc) { }

  public static void ChildSlotInfo_SetDisplayName(IntPtr cpp, IntPtr pConstDesc) { }

  public static void ChildSlotInfo_DisplayName(IntPtr cpp, IntPtr pConstDesc) { }

  public static void RHC_PurgeBlockDefinitionHelper(uint runtimeSerialNumber, object definition, ref int num) { }

  public static void Rdk_GetBulkReplaceResultString(int numtotal, int numreplaced, IntPtr result) { }

  public static void Rdk_BulkReplaceTextureFiles(uint doc_sn, IntPtr arrayStrings, string directory, ref bool bExtHasChanged, ref int numtotal, ref int numreplaced) { }

  public static bool Rdk_SearchOnline(uint doc_sn, string filename) => default;

  /// <summary>The view's post effects page's side pane makes its pages for the view's document.</summary>
  public static void RdkPostEffectViewSettingsBackEnd_SetView(IntPtr back_end, uint id_view)
  {
    if (DataOf(back_end) is Dictionary<Guid, object> data && data.TryGetValue(Rhino.UI.Controls.DataSource.ProviderIds.RdkRenderWindowSidePaneUI, out var pane))
      ((Rhino.Render.RenderWindowSidePaneUI)pane).DocumentSerial = Rhino.Display.RhinoView.FromRuntimeSerialNumber(id_view)?.Document?.RuntimeSerialNumber ?? 0;
  }

  /// <summary>A view's post effects page's view model gets the post effects and a side pane (its pages: the render-window
  /// tabs); the back end is the view model's own native side here.</summary>
  public static IntPtr RdkInitializePostEffectViewSettingsBackEnd(object cppPointer)
  {
    var data = DataOf(cppPointer is IntPtr p ? p : IntPtr.Zero);
    if (data == null)
      return IntPtr.Zero;
    data[Rhino.UI.Controls.DataSource.ProviderIds.RdkRenderingPostEffects] = new Rhino.Render.RenderingPostEffects();
    data[Rhino.UI.Controls.DataSource.ProviderIds.RdkRenderWindowSidePaneUI] = new Rhino.Render.RenderWindowSidePaneUI();
    return (IntPtr)cppPointer;
  }

  public static void Rdk_ReplaceTexture(uint doc_sn, string arg1, object fileName) { }

  public static void Rdk_ReplaceTexture(uint doc_sn, string file_name, string to_path) { }

  public static void RdkEndSuppressDocumentModificationFlag() { }

  public static void RdkBeginSuppressDocumentModificationFlag() { }

  public static void RdkBeginSuppressDocumentModificationFlag(bool arg0) { }

  public static bool CRhinoFileUtilities_GetMyDocumentsFolder(IntPtr folderName) => default;

  public static bool Rdk_RenderWindow_IsChannelShown(object cppPtr, object id) => default;

  public static object Rdk_RenderWindow_StandardChannelId(int arg0) => default;

  public static void Rdk_RenderWindow_UnlockDib(object constPtr) { }

  public static void CRhinoDib_CopyToBitEtoBitmap(object dib, IntPtr data, int scanWidth, int arg3, bool arg4) { }

  public static IntPtr CRhinoDib_Bitmap(object dib) => default;

  public static int CRhinoDib_ColorDepth(object dib) => default;

  /// <summary>
  /// Leaves width and height as the caller passed them, where Rhino writes the image's size into
  /// them.
  /// </summary>
  public static void CRhinoDib_Size(object dib, ref int width, ref int height) { }

  public static IntPtr Rdk_RenderWindow_LockDib(object constPtr) => default;

  public static void RdkRemoveTextureFileReferences(uint doc_id, object pArr_Guids) { }

  public static void Rdk_Globals_RhRdkLibrariesTexturesFolder(object ptr_folder) { }

  public static void Rdk_Globals_RhRdkLibrariesTexturesFolder(IntPtr strPathInstance) { }

  public static void Rdk_Doc_ReplaceTexture(uint doc_id, string arg1, object fileName) { }

  public static void Rdk_Doc_ReplaceTexture(uint doc_id, string currentson, string fullPath) { }

  public static IntPtr RdkInitializeNamedItemBackEnd(uint doc_serial_number, object cppPointer) => IntPtr.Zero;

  /// <summary>The named item back end: the view model is given the document's named views or construction planes.</summary>
  public static IntPtr RdkInitializeNamedItemBackEnd(uint doc_serial_number, UnsafeNativeMethods.NamedItemTypes eType, object cppPointer) =>
    Rhino.Render.DataSources.NamedItems.InitializeBackEnd(doc_serial_number, eType, cppPointer);

  public static void Rdk_Doc_ListFileUsers(uint doc_id, string file, IntPtr ptr_string_array, IntPtr idArray) { }

  /// <summary>The id of the object manager's own node command of that kind (block definition nodes offer Rename and Delete).</summary>
  public static Guid RhinoObjectManagerNode_GetCommandId(ObjectManager_Node_CommandIds command) => Rhino.ObjectManager.ObjectManager.CommandIds[(int)command];

  public enum ObjectManager_Node_CommandIds
  {
    Rename,
    Delete,
    UserText,
  }

  public static void ON_Decal_OriginOffset(IntPtr decal, ref Rhino.Geometry.Vector3d rc) { }

  public static void IRhinoUiDataSource_DeleteThis(IntPtr dragdrop_datasource) { }

  public static void Rdk_BreadCrumb_SetCallbacks(object move_proc, Rhino.RDK.Delegates.SET_BOOL_PROC show_proc, Rhino.RDK.Delegates.VOID_PROC delete_this_proc, Rhino.RDK.Delegates.GET_BOOL_PROC is_shown_proc, Rhino.RDK.Delegates.GET_BOOL_PROC is_enabled_proc, Rhino.RDK.Delegates.SET_BOOL_PROC enable_proc, Rhino.RDK.Delegates.SET_INTPTR_PROC set_parent_proc, Rhino.RDK.Delegates.GET_GUID_PROC id_proc, Rhino.RDK.Delegates.SET_INTPTR_PROC set_controller_proc, Rhino.RDK.Delegates.SET_GUID_PROC on_event_proc, Rhino.RDK.Delegates.GET_INT_PTR_PROC get_window_ptr_proc, Rhino.RDK.Delegates.GET_BOOL_PROC is_created_proc, Rhino.RDK.Delegates.GET_GUID_PROC controller_id_proc) =>
    RdkHooks["BreadCrumb"] = new Delegate[] { move_proc as Delegate, show_proc, delete_this_proc, is_shown_proc, is_enabled_proc, enable_proc, set_parent_proc, id_proc, set_controller_proc, on_event_proc, get_window_ptr_proc, is_created_proc, controller_id_proc };

  public static void CRdkCmnBreadCrumb_SetController(IntPtr cppPointer, object cppPointer1) { }

  public static IntPtr CRdkCmnBreadCrumb_Controller(IntPtr cppPointer) => default;

  public static void CRdkCmnBreadCrumb_Delete(IntPtr cpp) { }

  public static void CRdkCmnBreadCrumb_Delete(object cppPointer) { }

  public static IntPtr CRdkCmnBreadCrumb_New(int serial) => default;

  /// <summary>Whether the selected objects of the document carry decals: any of them, or all when all must be supported.</summary>
  public static bool RdkDecalsPropertiesPageShouldDisplay(uint runtimeSerialNumber, object allObjectsMustBeSupported)
  {
    var selected = SelectedObjects(runtimeSerialNumber);
    return true.Equals(allObjectsMustBeSupported)
      ? selected.Length > 0 && Array.TrueForAll(selected, o => (o.ObjectType & RenderObjectTypes) != 0)
      : Array.Exists(selected, o => (o.ObjectType & RenderObjectTypes) != 0);
  }

  public static void RdkAddDataSourceToController(object cppPointer, IntPtr dragdrop_datasource) { }

  public static IntPtr RhRdkRenderingPostEffectDragDropDataSource_Create(uint arg0, object cppPointer) => default;

  public static void MappingMeshEditor_OnCloseViewport(uint doc_serial_number) { }

  public static IntPtr RdkInitializeUVEditorBackEnd(uint doc_serial_number, object cppPointer) => IntPtr.Zero;

  public static int Rdk_RenderContent_UseCountPageSpace(object cppPointer) => default;

  /// <summary>The object material back end: the controller shows the document's materials to pick from, and the content UI of the selected objects' material.</summary>
  public static IntPtr RdkInitializeObjectMaterialBackEnd(object runtimeSerialNumber, ref Guid editor_uuid, object cppPointer)
  {
    var data = DataOf(cppPointer is IntPtr p ? p : IntPtr.Zero);
    var doc = runtimeSerialNumber is uint serial ? Rhino.RhinoDoc.FromRuntimeSerialNumber(serial) : null;
    if (data == null || doc == null)
      return IntPtr.Zero;
    var materials = new Rhino.Render.RenderContentCollection();
    foreach (var material in doc.RenderMaterials)
      materials.Append(material);
    data[Rhino.UI.Controls.DataSource.ProviderIds.ContentDisplayCollection] = materials;
    var uis = new Rhino.UI.RdkContentUIs();
    data[Rhino.UI.Controls.DataSource.ProviderIds.ContentUIs] = uis;
    // The editor of the selected objects' material: its content UI, where they all have the one.
    var used = SelectedObjects(doc.RuntimeSerialNumber).Select(o => o.RenderMaterial).Distinct().ToList();
    editor_uuid = Guid.NewGuid(); 
    if (used.Count == 1 && used[0] != null && Rhino.Render.DataSources.ContentEditorBackEnd.NewContentUI(used, editor_uuid) is Rhino.Render.DataSources.ContentUI ui)
      uis.UIs.Add(ui);
    return IntPtr.Zero;
  }

  public static bool RdkContentIsPrivate(object cppPointer) => default;

  public static void Rdk_RenderFrame_SetCallbacks(params Delegate[] procs) => RdkHooks["RenderFrame"] = procs;


  public static bool RhinoObjectManager_INode_BlockDefinitionId(object cppPointer, ref Guid idRhinoDefinition) => default;

  /// <summary>Whether the download of the content's textures failed: a texture file of it that is missing could only be
  /// downloaded, and nothing can be here.</summary>
  public static bool RdkCheckDownloadFailedForContent(IntPtr pContent) =>
    Rhino.Render.RenderContent.FromPointer(pContent)?.SelfAndDescendants().Any(c => !string.IsNullOrEmpty(c.Filename) && !System.IO.File.Exists(c.Filename)) == true;

  /// <summary>The content a file holds, read by the serializer registered for its extension (RenderContent.LoadFromFile);
  /// zero where none reads it (the host reads none of its own content files).</summary>
  public static IntPtr RdkLoadContentFromFile(IntPtr ptr, bool bOverwrite) =>
    Rhino.Render.RenderContent.LoadFromFile(Rhino.Runtime.InteropWrappers.StringWrapper.GetStringFromPointer(ptr))?.CppPointer ?? IntPtr.Zero;

  public static void Rdk_SdkRender_StartRendering(IntPtr renderer) { }

  public static Guid CRhRdkSdkRender_RenderSessionId(IntPtr renderer) => default;

  public static void RdkRenderSession_SetState(IntPtr pSession, object kRdkRenderStatePre) { }

  /// <summary>
  /// Frees the GCHandle that Rdk_RenderFrame_New made and drops its twin from RdkRegistered, where
  /// Rhino deletes a native object.
  /// </summary>
  public static void Rdk_RenderFrame_Delete(IntPtr pCpp) => DeleteTwin(pCpp);

  public static IntPtr IRhRdkCurrentEnvironment_Get360BackdropEnv(IntPtr const_cei_ptr) => default;

  public static void RdkRenderWindowSidePaneUI_DestroyExtraSidePane(IntPtr sidePane, IntPtr handle) { }

  public static IntPtr IRhRdkCurrentEnvironment_GetSkylightingEnv(IntPtr const_cei_ptr) => default;

  /// <summary>A render frame's native twin: the host calls the frame's callbacks with its serial number.</summary>
  public static IntPtr Rdk_RenderFrame_New(uint serial_number)
  {
    // The pointer is a GCHandle to a managed RdkTwin, not a native object. A render frame's twin
    // is registered as soon as it is made, while content UI agents and dynamic UI access are
    // registered only through their own Register calls.
    var cpp = NewTwin("RenderFrame", (int)serial_number);
    RegisterTwin(cpp);
    return cpp;
  }

  public static IntPtr ContentDragItem_New(object cppPointer, Guid uuidDragSource) => default;

  public static void IRhinoUiSection_SetControllerSharedPtr(object cppPointer, object cppPointer1) { }

  public static IntPtr Rdk_Globals_CreateContentByUser(Guid rc_type_id, Guid content_id, string sKind, int flags, uint runtimeSerialNumber) => default;

  public static IntPtr Rdk_Globals_CreateContentByUser(uint runtimeSerialNumber, Guid selected_type, Guid copyFrom, string filter, int level) => default;

  /// <summary>
  /// Gives false and leaves the rectangle unchanged, as if no rectangle were picked, where Rhino
  /// has the user pick one on the image.
  /// </summary>
  public static bool Rdk_Viewport_PickRectangleOnImage(ref int l, ref int t, ref int r, ref int b, ref int w, ref int h) => default;

  public static bool Rdk_RenderFrame_PickRectangleOnImage(uint rhinoDocumentId, ref int l, ref int t, ref int r, ref int b) => default;

  public static void RdkLayerMaterialDlg_CreateNewEditableCopy() { }

  public static Guid RhRdkUiMaterialInstanceId(IntPtr cppPointer, IntPtr material, int arg2) => default;

  public static void Rdk_ContentUIAgent_SetCallbacks(params Delegate[] procs) => RdkHooks["ContentUIAgent"] = procs;


  public static object RdkInitializeContentTypeBrowserRdkDocumentBackEnd_Eto(IntPtr pRdkDoc, object cppPointer, object cppPointer2) => default;

  public static void RhRdkRenderingPostEffect_DeletePostEffectUI(object cppPointer) { }

  public static IntPtr RhRdkRenderingPostEffect_CreatePostEffectUI(IntPtr cppPointer, IntPtr cppPointer1) => default;

  /// <summary>Disposes the side pane's tab control.</summary>
  public static void RdkRenderWindowSidePaneUI_DestroyMainSidePaneTab(object cppPointer, Guid tab_id)
  {
    if (!(Rhino.Render.RenderWindowSidePaneUI.FromPointer(cppPointer) is Rhino.Render.RenderWindowSidePaneUI sidePane))
      return;
    (Rhino.Render.RenderTabs.GetTabControl(sidePane.Id, tab_id) as IDisposable)?.Dispose();
    Rhino.Render.RenderTabs.Controls.Remove((sidePane.Id, tab_id));
  }

  public static bool CPIDD_DragItems_Add(IntPtr cpp, IntPtr cppPointer) => default;

  public static void DragDrop_DragExited(IntPtr cpp) { }

  public static void DragDrop_DragEntered(IntPtr cpp) { }

  public static void DragDrop_NotifyDropCompleted(IntPtr cpp, int arg1) { }

  public static bool DragDrop_GetDragDataArray(IntPtr cpp, IntPtr cppPointer) => default;

  public static bool DragDrop_SetDragDataArray(IntPtr cpp, IntPtr cppPointer, IntPtr pBefore, uint arg3) => default;

  public static IntPtr DragDropDataCollection_At(IntPtr cpp, int index) => default;

  public static void CRdkCmnContentUIAgent_Delete(IntPtr cpp) => DeleteTwin(cpp);

  public static IntPtr CRdkCmnContentUIAgent_New(int serialNumber) => NewTwin("ContentUIAgent", serialNumber);

  public static IntPtr CPIDD_DragItems_New() => default;

  /// <summary>Tells the side pane's tab whether it shows.</summary>
  public static void RdkRenderWindowSidePaneUI_OnTabActivateChange(object cppPointer, Guid tab_id, bool arg2)
  {
    if (Rhino.Render.RenderWindowSidePaneUI.FromPointer(cppPointer) is Rhino.Render.RenderWindowSidePaneUI sidePane)
      Rhino.Render.RenderTabs.Activate(sidePane.Id, tab_id, arg2);
  }

  public static void RdkRenderWindowSidePaneUI_RefreshMainSidePaneTab(object cppPointer, Guid tab_id) { }

  public static int DragDropDataCollection_Count(IntPtr cpp) => default;

  public static void DragDropDataCollection_Add(IntPtr cpp, IntPtr cppPointer) { }

  public static void DragDropDataCollection_Delete(IntPtr cpp) { }

  public static IntPtr DragDropDataCollection_New() => default;

  public static void DragDropData_Buffer(IntPtr cpp, byte[] buffer) { }

  /// <summary>The layer material dialog's view model gets an empty content selection (its dialog selects the layers'
  /// materials), the lookup of the layers' document and no content UIs.</summary>
  public static IntPtr RdkInitializeLayerMaterialEditorBackEnd(object cppPointer, IntPtr pLayerInfo)
  {
    var data = DataOf(cppPointer is IntPtr p ? p : IntPtr.Zero);
    if (data != null)
    {
      var info = pLayerInfo == IntPtr.Zero ? null : GCHandle.FromIntPtr(pLayerInfo).Target as Rhino.UI.LayerInfo.Native;
      data[Rhino.UI.Controls.DataSource.ProviderIds.ContentSelection] = new Rhino.Render.RenderContentCollection();
      data[Rhino.UI.Controls.DataSource.ProviderIds.ContentLookup] = new Rhino.Render.RdkContentLookup(info?.Doc ?? Rhino.RhinoDoc.ActiveDoc);
      data[Rhino.UI.Controls.DataSource.ProviderIds.ContentUIs] = new Rhino.UI.RdkContentUIs();
      data[Rhino.UI.Controls.DataSource.ProviderIds.NewContentControlAssignBy] = new Rhino.UI.Controls.NewContentControlAssignBy();
    }
    return IntPtr.Zero;
  }

  /// <summary>The host's libraries folder, into the caller's string.</summary>
  public static void RhRdkLibrariesFolder(IntPtr str) => Rhino.Runtime.InteropWrappers.StringWrapper.SetStringOnPointer(str, Rhino.Render.Utilities.LibrariesRootFolder);

  /// <summary>
  /// Gives false and leaves x and y unchanged, as if no point were picked, where Rhino has the user
  /// pick a point on the rendered image.
  /// </summary>
  public static bool Rdk_Viewport_PickPointOnImage(RdkRendering_PickTypes type, ref int x, ref int y) => false;

  public static bool Rdk_RenderFrame_PickPointOnImage(uint rhinoDocumentId, RdkRendering_PickTypes type, ref int x, ref int y) => false;

  public enum RdkRendering_PickTypes
  {
    POINT_COLOR,
    POINT_DEPTH,
    Use_distance_only,
  }

  public static uint RdkRenderSession_RhinoDocSerialNumber(IntPtr session) => default;

  public static Guid RdkRenderSession_Id(IntPtr session) => default;

  public static void CRhinoDib_WriteToFile(object pDib, string arg1) { }

  public static void CRhinoDib_SetFromHBitmap(object pDib, object hBITMAP, bool arg2) { }

  public static int DragDropData_BufferSize(IntPtr cpp) => default;

  public static void DragDropData_DataId(IntPtr cpp, IntPtr ptrStr) { }

  public static IntPtr DragDropData_New_Copy(IntPtr cppPointer) => default;

  public static IntPtr DragDropData_New(IntPtr strPtr, byte[] buffer, int size) => default;

  public static void DragDropData_Delete(IntPtr cpp) { }

  public static void RdkShowLayerMaterialDialog(uint runtimeSerialNumber, IntPtr layerIndices) { }

  /// <summary>The ground plane back end: the view model is given the document's ground plane; a commit of it tells the
  /// view model its data changed, as the native data source does.</summary>
  public static IntPtr RdkInitializeGroundPlaneBackEnd(uint rhino_doc_serial, IntPtr renderSettingsPointer, object cppPointer)
  {
    var doc = Rhino.RhinoDoc.FromRuntimeSerialNumber(rhino_doc_serial);
    if (doc != null && DataOf(cppPointer is IntPtr p ? p : IntPtr.Zero) is Dictionary<Guid, object> data)
    {
      data[Rhino.UI.Controls.DataSource.ProviderIds.GroundPlane] = GroundPlanes.GetValue(doc, d => new Rhino.Render.GroundPlane());
      Rhino.UI.Controls.InternalRdkViewModel.Find((IntPtr)cppPointer)?.CommitNotifies.Add(Rhino.UI.Controls.DataSource.ProviderIds.GroundPlane);
    }
    return IntPtr.Zero;
  }

  /// <summary>The documents' ground planes, which the host's native side keeps (off until turned on).</summary>
  static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Rhino.RhinoDoc, Rhino.Render.GroundPlane> GroundPlanes =
    new System.Runtime.CompilerServices.ConditionalWeakTable<Rhino.RhinoDoc, Rhino.Render.GroundPlane>();

  /// <summary>Runs the rendering settings on the command line over the sections; the host asks nothing here (Result.Nothing).</summary>
  public static int RdkScriptRenderingSettings(uint runtimeSerialNumber, IntPtr sections) => (int)Rhino.Commands.Result.Nothing;

  /// <summary>The content instance browser's back end: the content editor's (ContentEditorBackEnd), listing the document's contents of the kinds handed.</summary>
  public static IntPtr RdkInitializeContentInstanceBrowserBackEnd_Eto(uint runtimeSerialNumber, object cppPointer, object cppPointer2)
  {
    var kinds = new Rhino.Render.RenderContentKindList(cppPointer);
    var id = Guid.Empty;
    var kind = new[] { Rhino.Render.RenderContentKind.Material, Rhino.Render.RenderContentKind.Environment, Rhino.Render.RenderContentKind.Texture }.Where(kinds.Contains).Aggregate(0u, (k, c) => k | (uint)c);
    return Rhino.Render.DataSources.ContentEditorBackEnd.Initialize(runtimeSerialNumber, ref id, kind, cppPointer2);
  }

  public enum RdkRenderSession_Status
  {
    kRdkRenderStateDone,
    kRdkRenderStatePre,
    ContentDone,
    Idle,
    Valid,
  }

  public static void RdkRenderSession_GetState(object pSession) { }

  public static UnsafeNativeMethods.RdkRenderSession_Status RdkRenderSession_GetState(IntPtr arg0) => default;

  public static void ON_3dmSettings_GetSpecificViewports(uint doc_serial, IntPtr result) { }

  public static void ON_3dmSettings_GetSnapShots(uint doc_serial, IntPtr result) { }

  public static void ON_3dmSettings_GetNamedViews(uint doc_serial, IntPtr result) { }

  public static uint Rdk_DoubleCRC(uint crc, object d) => default;

  public static void IRhRdkBackEnd_Delete(IntPtr back_end) { }

  public static object RdkScriptObjectMaterialProperties(object rhino_objects_ptr) => default;

  /// <summary>Whether the object (its pointer is the object here) carries a material.</summary>
  public static bool RdkIsRenderObject(object ptr) => ptr is Rhino.DocObjects.RhinoObject obj && (obj.ObjectType & RenderObjectTypes) != 0;

  public static void AnimationTools_PathAnimation_SetDirectionListSelection(IntPtr cpp, int value) { }

  public static int AnimationTools_PathAnimation_DirectionListSelection(IntPtr cpp) => default;

  /// <summary>The kinds of object that carry a render material and decals (meshes, surfaces, polysurfaces, extrusions, SubDs).</summary>
  const Rhino.DocObjects.ObjectType RenderObjectTypes = Rhino.DocObjects.ObjectType.Mesh | Rhino.DocObjects.ObjectType.Surface |
    Rhino.DocObjects.ObjectType.Brep | Rhino.DocObjects.ObjectType.Extrusion | Rhino.DocObjects.ObjectType.SubD;

  static Rhino.DocObjects.RhinoObject[] SelectedObjects(uint runtimeSerialNumber) =>
    Rhino.RhinoDoc.FromRuntimeSerialNumber(runtimeSerialNumber)?.Objects.GetSelectedObjects(false, false) ?? new Rhino.DocObjects.RhinoObject[0];

  /// <summary>Whether any selected object of the document carries a material.</summary>
  public static bool RdkAnySelectedObjectsForMaterialPropertiesPage(uint runtimeSerialNumber) =>
    Array.Exists(SelectedObjects(runtimeSerialNumber), o => (o.ObjectType & RenderObjectTypes) != 0);

  public static void AnimationTools_PathAnimation_SetDirectionList(IntPtr cpp, IntPtr pList) { }

  public static void AnimationTools_PathAnimation_DirectionList(IntPtr cpp, IntPtr pItems) { }

  /// <summary>A render window's view model gets the data sources of its rendering (none runs here: no session, no image),
  /// its side pane, progress and post effects.</summary>
  public static IntPtr RdkInitializeRenderingBackEnd(uint doc_serial, IntPtr back_end, object cppPointer)
  {
    var data = DataOf(cppPointer is IntPtr p ? p : IntPtr.Zero);
    if (data != null)
    {
      var rendering = new Rhino.Render.DataSources.Rendering();
      data[Rhino.UI.Controls.DataSource.ProviderIds.RdkRendering] = rendering;
      data[Rhino.UI.Controls.DataSource.ProviderIds.RdkRenderWindowSidePaneUI] = new Rhino.Render.RenderWindowSidePaneUI { Id = rendering.SessionId(), DocumentSerial = doc_serial };
      data[Rhino.UI.Controls.DataSource.ProviderIds.RdkRenderingProgress] = new Rhino.Render.RenderingProgress();
      data[Rhino.UI.Controls.DataSource.ProviderIds.RdkRenderingPostEffects] = new Rhino.Render.RenderingPostEffects();
    }
    return IntPtr.Zero;
  }

  public static void AnimationTools_PathAnimation_SetViewportListSelection(IntPtr cpp, int value) { }

  public static int AnimationTools_PathAnimation_ViewportListSelection(IntPtr cpp) => default;

  public static void AnimationTools_PathAnimation_SetViewportList(IntPtr cpp, IntPtr pList) { }

  public static IntPtr RdkInitializeContentTypeBrowserSerialBackEnd_Eto(uint runtimeSerialNumber, object cppPointer, object cppPointer2) => default;

  public static void AnimationTools_PathAnimation_ViewportList(IntPtr cpp, IntPtr pItems) { }

  public static void AnimationTools_PathAnimation_SetCaptureListSelection(IntPtr cpp, int value) { }

  public static int AnimationTools_PathAnimation_CaptureListSelection(IntPtr cpp) => default;

  public static void AnimationTools_PathAnimation_SetCaptureList(IntPtr cpp, IntPtr pList) { }

  public static void AnimationTools_PathAnimation_CaptureList(IntPtr cpp, IntPtr pItems) { }

  public static void AnimationTools_PathAnimation_SetFileListSelection(IntPtr cpp, int value) { }

  public static IntPtr RdkSimpleContentArray_At(IntPtr cppPointer, int index) => ContentArray(cppPointer) is List<Rhino.Render.RenderContent> a && index >= 0 && index < a.Count ? a[index].CppPointer : IntPtr.Zero;

  public static int RdkSimpleContentArray_Count(IntPtr cppPointer) => ContentArray(cppPointer)?.Count ?? 0;

  public static void RdkSimpleContentArray_ContentKindDescription(IntPtr cppPointer, IntPtr nonConstPointer) { }

  public static void RdkSimpleContentArray_Add(IntPtr cppPointer, IntPtr pContent) => ContentArray(cppPointer)?.Add(Rhino.Render.RenderContent.FromPointer(pContent));

  /// <summary>The browser's results go back into its parameters: what was picked and the ids picked.</summary>
  public static void ContentNewExistingBrowserParams_SetResults(IntPtr cppPointer, int arg1, object cppPointer2)
  {
    if (BrowserParams(cppPointer) is RdkBrowserParams parameters)
    {
      parameters.Result = arg1;
      parameters.Ids = cppPointer2 is IntPtr ids && ids != IntPtr.Zero ? new List<Guid>((List<Guid>)GCHandle.FromIntPtr(ids).Target) : new List<Guid>();
    }
  }

  public static IntPtr ContentNewExistingBrowserParams_AllowedKinds(IntPtr cppPointer) => BrowserParams(cppPointer)?.Kinds ?? IntPtr.Zero;

  public static void ContentNewExistingBrowserParams_ChildSlotName(IntPtr cppPointer, IntPtr ptrStr) { }

  public static IntPtr ContentNewExistingBrowserParams_ParentContent(IntPtr cppPointer) => default;

  public static void UISectionCopyDataSources(IntPtr pSection, object cppPointer) { }

  public static IntPtr ContentNewExistingBrowserParams_ParentWindow(IntPtr cppPointer) => default;

  public static int ContentNewExistingBrowserParams_AllowNone(IntPtr cppPointer) => default;

  public static int ContentNewExistingBrowserParams_Harvest(IntPtr cppPointer) => default;

  public static void RdkSimpleContentArray_Delete(IntPtr cppPointer) => GCHandle.FromIntPtr(cppPointer).Free();

  /// <summary>
  /// The array is a GCHandle to a managed list. The At, Count and Add members read it through that
  /// handle, and RdkSimpleContentArray_Delete frees it.
  /// </summary>
  public static IntPtr RdkSimpleContentArray_New() => GCHandle.ToIntPtr(GCHandle.Alloc(new List<Rhino.Render.RenderContent>()));

  public static void RdkModalEditContentBucket_SetContentsOut(IntPtr cpp, IntPtr cppPointer) { }

  public static uint ContentNewExistingBrowserParams_CcbuFlags(IntPtr cppPointer) => default;

  /// <summary>The contents the host hands the modal editor (its bucket is the array of them): a new array of them.</summary>
  public static IntPtr RdkModalEditContentBucket_ContentsIn(IntPtr cpp)
  {
    var contents = ContentArray(cpp);
    return contents == null ? IntPtr.Zero : GCHandle.ToIntPtr(GCHandle.Alloc(new List<Rhino.Render.RenderContent>(contents)));
  }

  public static Guid ContentNewExistingBrowserParams_UuidDefInstance(IntPtr cppPointer) => default;

  public static Guid ContentNewExistingBrowserParams_UuidDefType(IntPtr cppPointer) => default;

  public static IntPtr ContentManipulator_ChangeChildContent(IntPtr cppPointer, IntPtr constPointer, object cppPointer2, IntPtr constPointer3, object cppPointer4, uint flags, uint uAcceptable) => default;

  public static IntPtr ContentNewExistingBrowserParams_RdkDocument(IntPtr cppPointer) => default;

  public static void StringArray_Add(IntPtr cpp, IntPtr pString) { }

  public static int AnimationTools_PathAnimation_FileListSelection(IntPtr cpp) => default;

  public static void AnimationTools_PathAnimation_SetFileList(IntPtr cpp, IntPtr pList) { }

  public static bool RdkPromptForSaveImageFileParams(IntPtr pStringOut, ref int index_out, ref int width_out, ref int height_out, uint flags) => default;

  public static void AnimationTools_PathAnimation_FileList(IntPtr cpp, IntPtr pItems) { }

  public static void CRhRdkTask_UserUpdate(IntPtr cpp, IntPtr cppPointer) { }

  public static Guid CRhRdkTask_PlugInId(IntPtr cpp) => default;

  public static IntPtr ContentCreatorLoadRdkDocument_New(IntPtr pRdkDoc, uint arg1) => default;

  public static int CRhRdkTask_SubMenu(IntPtr cpp) => default;

  public static IntPtr ContentCreator_FindChildAddOrChange(IntPtr cppPointer, object cppPointer1, IntPtr constPointer, bool bPreserveOldChild) => default;

  public static int CRhRdkTask_MenuSeparators(IntPtr cpp) => default;

  public static int CRhRdkTask_UserExecute(IntPtr cpp, IntPtr cppPointer) => default;

  public static IntPtr CRhRdkTask_IconIn(IntPtr cpp, uint arg1, int size) => default;

  public static IntPtr ContentCreator_ChangeContentType(IntPtr cppPointer, object cppPointer1, object cppPointer2, IntPtr constPointer, bool bPreserveOldChild) => default;

  public static IntPtr CRhRdkTask_IconOut(IntPtr cpp, uint arg1, int size) => default;

  public static IntPtr ContentCreator_AddContent(IntPtr cppPointer, IntPtr zero, IntPtr constPointer) => default;

  public static IntPtr ContentCreator_AddContent(IntPtr cppPointer, object cppPointer1, IntPtr zero) => default;

  public static void IRhRdkNewContentCtrl_RequiredDatasources(IntPtr requiredDataSources) { }

  public static IntPtr ContentCreatorLoadSerial_New(uint runtimeSerialNumber, uint arg1) => default;

  public static int ContentCreator_AddContentArray(IntPtr cppPointer, object cppPointer1, IntPtr zero, IntPtr constPointer) => default;

  public static int ContentCreator_AddContentArray(IntPtr cppPointer, object cppPointer1, object cppPointer2, IntPtr zero) => default;

  public static void RdkSendCustomEvent(Guid uuidOnCombineSimilarTextures) { }

  public static void StringArray_At(IntPtr cpp, int index, IntPtr pString) { }

  public static bool CRhRdkTask_IsForTopLevelContent(IntPtr cpp) => default;

  public static int CRhRdkTask_MenuOrder(IntPtr cpp, IntPtr cppPointer) => default;

  public static int StringArray_Count(IntPtr cpp) => default;

  public static bool CRhRdkTask_Query(IntPtr cpp, IntPtr cppPointer, bool onItem) => default;

  public static bool CRhRdkTask_IsEnabled(IntPtr cpp, IntPtr cppPointer) => default;

  public static void StringArray_Delete(IntPtr cpp) { }

  public static Guid CRhRdkTask_RenderEngineId(IntPtr cpp) => default;

  public static void CRhRdkTask_MenuString(IntPtr cpp, IntPtr cppPointer, uint arg2, IntPtr pStringBack) { }

  public static IntPtr StringArray_New() => default;

  public static Guid CRhRdkTask_Id(IntPtr cpp) => default;

  public static bool UiMenuTaskUpdate_IsChecked(IntPtr cppPointer) => default;

  public static bool UiMenuTaskUpdate_IsEnabled(IntPtr cppPointer) => default;

  public static IntPtr UiMenuTaskUpdate_New(IntPtr cppPointer) => default;

  public static void UiMenuTaskUpdate_Delete(IntPtr cppPointer) { }

  public static bool Rdk_Globals_RhRdkDibIcon(uint arg0, int width, int height, IntPtr dib) => default;

  public static IntPtr CRhinoDib_New() => default;

  /// <summary>The content editor's back end: its view models are given the document's contents of the kind, the selection, ... (ContentEditorBackEnd).</summary>
  public static IntPtr RdkInitializeContentEditorBackEnd(uint doc_sn, ref Guid uuid, uint arg2, object cppPointer, object cppPointer4, object cppPointer5, object cppPointer6, object cppPointer7, object cppPointer8) =>
    Rhino.Render.DataSources.ContentEditorBackEnd.Initialize(doc_sn, ref uuid, arg2, cppPointer, cppPointer4, cppPointer5, cppPointer6, cppPointer7, cppPointer8);

  /// <summary>The host's tasks at a menu's origin (its content editors' tasks: ContentEditorBackEnd).</summary>
  public static List<Rhino.Render.UICommands.UICommand> Rdk_MenuTaskCollection_Build(Rhino.Render.UICommands.UICommandOrigin origin, bool bOnItem) =>
    Rhino.Render.DataSources.ContentEditorBackEnd.Tasks(origin, bOnItem);

  /// <summary>The modal and floating content editors' back ends: the content editor's (ContentEditorBackEnd), on the active document
  /// (the floating one: its contents' document); the editor hands its view models the contents it edits as their selection.</summary>
  public static IntPtr RdkInitializeModalEditorBackEnd(IntPtr cppPointer, uint arg1, object cppPointer2, object cppPointer3, object cppPointer4, object cppPointer5)
  {
    var id = Guid.Empty;
    return Rhino.Render.DataSources.ContentEditorBackEnd.Initialize(0, ref id, arg1, cppPointer2, cppPointer3, cppPointer4, cppPointer5);
  }

  public static void CRhRdkTask_RhRdkSetFlagsForMoreTypes(uint phase) { }

  public static int Rdk_GetCreateNewMenuOrder() => default;

  public static void Rdk_UiDynamicAccess_SetCallbacks(params Delegate[] procs) => RdkHooks["UiDynamicAccess"] = procs;

  public static void Rdk_DataSource_SetCallbacks(params Delegate[] procs) => RdkHooks["DataSource"] = procs;

  public static void Rdk_ColorDataSource_SetCallbacks(params Delegate[] procs) => RdkHooks["ColorDataSource"] = procs;


  /// <summary>Whether the current renderer supports the feature: the host's own rendering kit keeps the document's materials and environments.</summary>
  public static bool RdkCurrentRendererSupportsFeature(object eLocalMaterial) => true;

  public enum CRhinoRenderPlugInFeatures
  {
    eLocalMaterial,
    eLocalEnvironment,
    kMaterials,
    kEnvironments,
    Materials,
  }

  public static IntPtr IRhRdkContentEditor_Find(Guid uuid) => default;

  public static void CRdCmnUiDynamicUiAccess_Delete(IntPtr cpp) => DeleteTwin(cpp);

  public static IntPtr CRdCmnUiDynamicUiAccess_New(int serialNumber) => NewTwin("UiDynamicAccess", serialNumber);

  public static void RegisterContentUIAgent(IntPtr cppPointer) => RegisterTwin(cppPointer);

  public static void RegisterDynamicUiAccess(IntPtr cppPointer) => RegisterTwin(cppPointer);

  public static void RdkSetupSectionAndController(object cppPointer, IntPtr con_ptr) { }

  public static void RdkSectionSetCurrentRendererDependent(object cppPointer) { }

  public static IntPtr RdkInitializeFloatingEditorBackEnd(uint doc_serial, ref Guid id, uint arg2, object cppPointer, object cppPointer4, object cppPointer5, object cppPointer6, object cppPointer7) =>
    Rhino.Render.DataSources.ContentEditorBackEnd.Initialize(doc_serial, ref id, arg2, cppPointer, cppPointer4, cppPointer5, cppPointer6, cppPointer7);

  /// <summary>Attaches the page (a page pointer the host made) beneath the page host's page; false for none.</summary>
  public static bool IRhinoOptionsPageHost_AddChild(IntPtr pHost, object host)
  {
    var parent = pHost == IntPtr.Zero ? null : GCHandle.FromIntPtr(pHost).Target as Rhino.UI.OptionsDialogPage;
    var page = host is IntPtr p && p != IntPtr.Zero ? GCHandle.FromIntPtr(p).Target as Rhino.UI.OptionsDialogPage : null;
    if (parent == null || page == null)
      return false;
    parent.AddChildPage(page);
    return true;
  }

  /// <summary>The post effect's UI keeps the section handed to it (with its view model), in order.</summary>
  public static void RhRdkPostEffectUI_AddUISections(IntPtr ui, object cppPointer)
  {
    var native = ui == IntPtr.Zero ? null : GCHandle.FromIntPtr(ui).Target as Rhino.UI.Controls.ExpandableContentUI.Native;
    var section = cppPointer is IntPtr p && p != IntPtr.Zero ? GCHandle.FromIntPtr(p).Target : null;
    if (native != null && section != null)
      native.Sections.Add((section, (section as Rhino.UI.Controls.EtoCollapsibleSection)?.ViewModel));
  }

  /// <summary>The host's libraries folder, into the caller's string.</summary>
  public static void Rdk_Globals_RhRdkLibrariesRootFolder(IntPtr pString) => Rhino.Runtime.InteropWrappers.StringWrapper.SetStringOnPointer(pString, Rhino.Render.Utilities.LibrariesRootFolder);


  /// <summary>The render settings back end: the view model is given the document's settings (its render settings), linear
  /// workflow, sun and ground plane, and the dithering and skylight the host keeps for it.</summary>
  public static IntPtr RdkInitializeRenderSettingsBackEnd(uint arg0, uint doc_serial_number, object cppPointer)
  {
    var doc = Rhino.RhinoDoc.FromRuntimeSerialNumber(doc_serial_number);
    if (doc != null && DataOf(cppPointer is IntPtr p ? p : IntPtr.Zero) is Dictionary<Guid, object> data)
    {
      data[Rhino.UI.Controls.DataSource.ProviderIds.RhinoSettings] = Settings.GetValue(doc, d => new Rhino.Render.DataSources.RhinoSettings(d));
      data[Rhino.UI.Controls.DataSource.ProviderIds.LinearWorkflow] = doc.RenderSettings.LinearWorkflow;
      data[Rhino.UI.Controls.DataSource.ProviderIds.Sun] = doc.Lights.Sun;
      data[Rhino.UI.Controls.DataSource.ProviderIds.GroundPlane] = GroundPlanes.GetValue(doc, d => new Rhino.Render.GroundPlane());
      data[Rhino.UI.Controls.DataSource.ProviderIds.Dithering] = Ditherings.GetValue(doc, d => new Rhino.Render.Dithering());
      data[Rhino.UI.Controls.DataSource.ProviderIds.Skylight] = Skylights.GetValue(doc, d => new Rhino.Render.Skylight());
    }
    return IntPtr.Zero;
  }

  /// <summary>The documents' settings (whether a custom image size is a preset one), dithering and skylight, which the
  /// host's native side keeps (off until turned on).</summary>
  static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Rhino.RhinoDoc, Rhino.Render.DataSources.RhinoSettings> Settings =
    new System.Runtime.CompilerServices.ConditionalWeakTable<Rhino.RhinoDoc, Rhino.Render.DataSources.RhinoSettings>();

  static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Rhino.RhinoDoc, Rhino.Render.Dithering> Ditherings =
    new System.Runtime.CompilerServices.ConditionalWeakTable<Rhino.RhinoDoc, Rhino.Render.Dithering>();

  static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Rhino.RhinoDoc, Rhino.Render.Skylight> Skylights =
    new System.Runtime.CompilerServices.ConditionalWeakTable<Rhino.RhinoDoc, Rhino.Render.Skylight>();

  public static void ExpandableContentUI_CopyDataSourcesTo(IntPtr pUI, IntPtr pViewModel) => CopyData(pUI, pViewModel);

  public static double DecimalHoursFromHMS(int iHour, int iMinute, int iSecond) => iHour + iMinute / 60.0 + iSecond / 3600.0;

  /// <summary>Decimal hours into hour, minute and second, whole days past the date moving it on.</summary>
  public static void DecimalHoursToHMSWithDate(double hours, ref int hour, ref int minute, ref int second, ref int year, ref int month, ref int day)
  {
    var time = new DateTime(year, month, day).AddSeconds(Math.Round(hours * 3600.0));
    (hour, minute, second, year, month, day) = (time.Hour, time.Minute, time.Second, time.Year, time.Month, time.Day);
  }

  public static void DecimalHoursToHMS(double dHours, ref int iHour, ref int iMinute, ref int iSecond)
  {
    var seconds = (int)Math.Round(dHours * 3600.0);
    (iHour, iMinute, iSecond) = (seconds / 3600, seconds / 60 % 60, seconds % 60);
  }

  /// <summary>The sun back end: the view models of the sun's sections are given the document's sun; a commit of it tells
  /// each of them its data changed, as the native data source does.</summary>
  public static IntPtr RdkInitializeSunBackEnd(uint doc_serial_number, object cppPointer, object cppPointer2, object cppPointer3, object cppPointer4)
  {
    var doc = Rhino.RhinoDoc.FromRuntimeSerialNumber(doc_serial_number);
    var served = new List<Rhino.UI.Controls.InternalRdkViewModel>();
    foreach (var pointer in new[] { cppPointer, cppPointer2, cppPointer3, cppPointer4 })
      if (doc != null && DataOf(pointer is IntPtr p ? p : IntPtr.Zero) is Dictionary<Guid, object> data)
      {
        data[Rhino.UI.Controls.DataSource.ProviderIds.Sun] = doc.Lights.Sun;
        if (Rhino.UI.Controls.InternalRdkViewModel.Find((IntPtr)pointer) is Rhino.UI.Controls.InternalRdkViewModel viewModel)
        {
          viewModel.CommitNotifies.Add(Rhino.UI.Controls.DataSource.ProviderIds.Sun);
          viewModel.Served = served;
          served.Add(viewModel);
        }
      }
    return IntPtr.Zero;
  }

  public static IntPtr RdkInitializeSunBackEnd(object doc_serial_number, object cppPointer, object cppPointer2, object cppPointer3, object cppPointer4) => IntPtr.Zero;

  public static bool Rdk_Globals_UnpackedFilesCacheFolder(uint doc_serial, IntPtr nonConstPointer, bool arg2) => default;

  public static IntPtr RdkSvgFromRhinoUiId(string res, int size) => default;

  public static void RdkMakeMappingTexturesEditable(object po) { }

  public static int RdkScriptObjectTextureMappingProperties(IntPtr pIRhinoObjectArray) => default;

  public static bool RdkIsCustomRenderMeshForObject(object rhinoObject, uint runtimeSerialNumber) => default;

  public static bool RdkIsMappingWidget(object rhinoObject) => default;

  public static void RdkViewportUpdate_Delete(IntPtr cpp) { }

  public static IntPtr RdkViewportUpdate_New() => default;

  public static IntPtr RdkInitializeTextureMappingBackEnd(uint runtimeSerialNumber, object cppPointer) => IntPtr.Zero;

  public static int CRhinoUiPaintManager_DrawExpanderHeaderDefaultColor(object borderColor) => default;

  public enum PaintManagerExpanderHeaderDefaultColorPart
  {
    BorderColor,
    TabBorder,
    Line_Color,
  }


  public static void ControllerCopyDataSources(IntPtr pFrom, IntPtr pTo) => CopyData(pFrom, pTo);

  public static int CRhinoDocProperties_GetDistanceDisplayMode(uint runtimeSerialNumber, bool arg1) => default;

  public static void Rdk_RegisterExtensions(Guid id) { }

  public static void Rdk_GenericController_SetCallbacks(Rhino.RDK.Delegates.VOID_PROC delete_this_proc, Rhino.RDK.Delegates.SET_GUID_PROC on_event_proc) =>
    RdkHooks["GenericController"] = new Delegate[] { delete_this_proc, on_event_proc };

  public static void RHC_Rdk_UiHolder_SetPlatformCallbacks(Rhino.UI.Controls.CollapsibleSectionHolderImpl.CREATEFROMCPPPROC createUIHolderHook) => RdkUiHolderHook = createUIHolderHook;

  /// <summary>The platform's maker of section holders for content UIs, that the plug-in handed the host.</summary>
  internal static Rhino.UI.Controls.CollapsibleSectionHolderImpl.CREATEFROMCPPPROC RdkUiHolderHook;

  public static void Rdk_Globals_GenerateRenderedContentPreview(object cppPointer, object cppPointer1, int arg2, int arg3, bool arg4, object cppPointer5, object cppPointer6, ref uint pErrorMask) { }

  public static double CRhRdkCurveGraphEvaluator_GetCurveY(IntPtr cpp, int iCurveIndex, double dX) => default;

  public static int CRhRdkCurveGraphEvaluator_CurveCount(IntPtr cpp) => default;

  public static void CRhRdkCurveGraphEvaluator_Delete(IntPtr cpp) { }

  public static IntPtr CRhRdkCurveGraphEvaluator_New(IntPtr pConstString) => default;

  /// <summary>Gives the objects of the array (a handle to them here) the material of the object matched to, and where it comes from.</summary>
  public static void RdkMatchObjects(object objectMatchedTo, IntPtr matchIds)
  {
    if (!(objectMatchedTo is Rhino.DocObjects.RhinoObject source) || matchIds == IntPtr.Zero || !(GCHandle.FromIntPtr(matchIds).Target is List<Rhino.DocObjects.RhinoObject> objects))
      return;
    foreach (var obj in objects)
    {
      if (obj == null || obj == source || !RdkIsRenderObject(obj))
        continue;
      obj.RenderMaterial = source.RenderMaterial;
      obj.Attributes.MaterialSource = source.Attributes.MaterialSource;
      obj.CommitChanges();
    }
  }

  /// <summary>A native twin the host's rendering kit makes for a part's object: its kind and the serial number its callbacks pass back.</summary>
  internal class RdkTwin
  {
    public string Kind;
    public int Serial;
  }

  /// <summary>The callbacks each table hands the native side, by table (the host program calls them as the native side does).</summary>
  internal static readonly Dictionary<string, Delegate[]> RdkHooks = new Dictionary<string, Delegate[]>();

  /// <summary>The twins the part registered with the native side (its dynamic UI access and content UI agents), in order.</summary>
  internal static readonly List<RdkTwin> RdkRegistered = new List<RdkTwin>();

  static IntPtr NewTwin(string kind, int serial) => GCHandle.ToIntPtr(GCHandle.Alloc(new RdkTwin { Kind = kind, Serial = serial }));

  static void RegisterTwin(IntPtr cpp)
  {
    if (cpp != IntPtr.Zero && GCHandle.FromIntPtr(cpp).Target is RdkTwin twin)
      RdkRegistered.Add(twin);
  }

  static void DeleteTwin(IntPtr cpp)
  {
    if (cpp == IntPtr.Zero)
      return;
    var handle = GCHandle.FromIntPtr(cpp);
    RdkRegistered.Remove(handle.Target as RdkTwin);
    handle.Free();
  }

  /// <summary>A content browser's parameters: the kinds it may list, and the results it gave back (-1: none yet).</summary>
  internal class RdkBrowserParams
  {
    public IntPtr Kinds;
    public int Result = -1;
    public List<Guid> Ids = new List<Guid>();
  }

  static RdkBrowserParams BrowserParams(IntPtr cpp) => cpp == IntPtr.Zero ? null : GCHandle.FromIntPtr(cpp).Target as RdkBrowserParams;

  static List<Rhino.Render.RenderContent> ContentArray(IntPtr cpp) => cpp == IntPtr.Zero ? null : GCHandle.FromIntPtr(cpp).Target as List<Rhino.Render.RenderContent>;

  /// <summary>The data a controller, view model or content UI holds, by data provider; null for a pointer to none.</summary>
  static Dictionary<Guid, object> DataOf(IntPtr cpp) =>
    cpp == IntPtr.Zero ? null : GCHandle.FromIntPtr(cpp).Target is Rhino.UI.Controls.InternalRdkViewModel vm ? vm.Data : (GCHandle.FromIntPtr(cpp).Target as Rhino.UI.Controls.ExpandableContentUI.Native)?.Data;

  /// <summary>Gives the second holder the data sources of the first (the same data: a change through one is seen through both).</summary>
  static void CopyData(IntPtr pFrom, IntPtr pTo)
  {
    var from = DataOf(pFrom);
    var to = DataOf(pTo);
    if (from != null && to != null)
      foreach (var data in from)
        to[data.Key] = data.Value;
  }

  /// <summary>The preview properties a content's preview is made with, in this order (a value of each, as a number).</summary>
  public enum PreviewProperty
  {
    Geometry,
    Size,
    RotationType,
    RotationX,
    RotationY,
    Background,
    Lighting,
  }

  /// <summary>The host's preview properties: each content's own (the host's defaults until set), its environment for a
  /// custom background, and the defaults (a sphere of size 1, the camera turned, a checkered background, simple lighting).</summary>
  static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Rhino.Render.RenderContent, PreviewValues> g_preview_values =
    new System.Runtime.CompilerServices.ConditionalWeakTable<Rhino.Render.RenderContent, PreviewValues>();

  static readonly PreviewValues g_preview_defaults = new PreviewValues { Values = new double[] { 6, 1, 0, 0, 0, 2, 0 } };

  class PreviewValues
  {
    public double[] Values;
    public Guid Environment;
    public PreviewValues Copy() => new PreviewValues { Values = (double[])Values.Clone(), Environment = Environment };
  }

  /// <summary>The preview properties data source of the contents edited (a pointer to their selection).</summary>
  internal static IntPtr RdkPreviewProperties_New(Rhino.Render.RenderContentCollection contents) => GCHandle.ToIntPtr(GCHandle.Alloc(contents));

  static List<PreviewValues> PreviewValuesOf(IntPtr p) =>
    (p == IntPtr.Zero ? null : GCHandle.FromIntPtr(p).Target as Rhino.Render.RenderContentCollection)?.Select(c => g_preview_values.GetValue(c, x => g_preview_defaults.Copy())).ToList() ?? new List<PreviewValues>();

  public static int RdkPreviewProperties_ContentCount(IntPtr p) => PreviewValuesOf(p).Count;

  /// <summary>The value the contents share; -1 where they differ (the defaults' for no contents).</summary>
  public static double RdkPreviewProperties_Value(IntPtr p, PreviewProperty property)
  {
    var values = PreviewValuesOf(p).Select(v => v.Values[(int)property]).Distinct().ToList();
    return values.Count == 0 ? g_preview_defaults.Values[(int)property] : values.Count == 1 ? values[0] : -1;
  }

  public static void RdkPreviewProperties_SetValue(IntPtr p, PreviewProperty property, double value)
  {
    foreach (var values in PreviewValuesOf(p))
      values.Values[(int)property] = value;
  }

  /// <summary>The host makes previews of every geometry, background and lighting.</summary>
  public static bool RdkPreviewProperties_IsEnabled(IntPtr p, PreviewProperty property, int value) => true;

  public static void RdkPreviewProperties_SetEnvironment(IntPtr p, Guid id)
  {
    foreach (var values in PreviewValuesOf(p))
      values.Environment = id;
  }

  /// <summary>The environments of the contents' documents their previews show, each once.</summary>
  public static void RdkPreviewProperties_Environments(IntPtr p, Rhino.Render.RenderContentCollection collection)
  {
    var contents = p == IntPtr.Zero ? null : GCHandle.FromIntPtr(p).Target as Rhino.Render.RenderContentCollection;
    foreach (var content in contents ?? Enumerable.Empty<Rhino.Render.RenderContent>())
    {
      var environment = Rhino.Render.RenderContent.FromId(content.DocumentAssoc, g_preview_values.GetValue(content, x => g_preview_defaults.Copy()).Environment);
      if (environment != null && collection.Find_Sel(environment.Id) == null)
        collection.Append(environment);
    }
  }

  /// <summary>The values the contents share become the defaults; false with no contents.</summary>
  public static bool RdkPreviewProperties_SaveAsDefaults(IntPtr p)
  {
    var all = PreviewValuesOf(p);
    if (all.Count == 0)
      return false;
    for (int i = 0; i < g_preview_defaults.Values.Length; i++)
      if (all.Select(v => v.Values[i]).Distinct().Count() == 1)
        g_preview_defaults.Values[i] = all[0].Values[i];
    if (all.Select(v => v.Environment).Distinct().Count() == 1)
      g_preview_defaults.Environment = all[0].Environment;
    return true;
  }

  public static bool RdkPreviewProperties_LoadFromDefaults(IntPtr p)
  {
    foreach (var values in PreviewValuesOf(p))
    {
      values.Values = (double[])g_preview_defaults.Values.Clone();
      values.Environment = g_preview_defaults.Environment;
    }
    return true;
  }
}
