/*
 * Bridges native UI requests to managed code. Each instance creates a native counterpart tagged
 * with a serial number and registers itself in the shared UiDynamicAccessBaseList. Native code
 * then calls back through static delegates that carry that serial. Each static callback finds the
 * instance with FromSerialNumber, converts native ints, string pointers and array pointers into
 * managed types, and calls the matching abstract member that a derived class implements; it then
 * converts the result back for native code. SetCppHooks(true) must run before instances are
 * created, because it installs a new shared list and hands the delegates to native code.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Rhino;
using Rhino.Runtime.InteropWrappers;

namespace RDK.UiDynamicAccess
{
  using RenderContent = Rhino.Render.RenderContent;
  /// <summary>
  /// Internal implementation class so handling of the native pointer and the
  /// native callbacks is simplified. This class should never be visible to any
  /// user code. It only lives so that all the tedious details about wrapping
  /// pointers, etc. are not scattered throughout the View code.
  ///
  /// Derived classes implement the abstract members that the native callbacks
  /// are routed to.
  /// </summary>
  abstract class UiDynamicAccessBase : IDisposable
  {
    /// <summary>
    /// Native counterpart created in the constructor. Dispose resets it to IntPtr.Zero so the
    /// native delete runs at most once.
    /// </summary>
    private IntPtr m_cpp;
    /// <summary>
    /// Key that FromSerialNumber matches when a native callback arrives. The constructor fills it
    /// from the shared counter in UiDynamicAccessBaseList.
    /// </summary>
    private int m_sn;
    /// <summary>
    /// Set on the first Dispose call, so later calls do nothing.
    /// </summary>
    private bool disposed = false;


    //////////////////////////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// Constructor for the RDK.UiDynamicAccess.UiDynamicAccessBase class.
    /// </summary>
    public UiDynamicAccessBase()
    {
      // The serial is read and used for the native object, and only then is the shared counter
      // advanced. With the counter at 5, this instance and its native object get 5, and the next
      // instance gets 6.
      SerialNumber = UiDynamicAccessBaseList.serial_number;
      // The native object is given the same serial, so native code can name this instance in later
      // callbacks; FromSerialNumber resolves that value back to the object.
      m_cpp = UnsafeNativeMethods.CRdCmnUiDynamicUiAccess_New(SerialNumber);
      UiDynamicAccessBaseList.serial_number++;
      // Adding to the list last means lookups find the instance only once its native object
      // exists. An instance added before a later SetCppHooks(true) call drops out of lookup,
      // because that call installs a new empty list.
      UiDynamicAccessBaseList.UiDynamicAccessList.Add(this);
    }


    //////////////////////////////////////////////////////////////////////////////////////////////////
    public abstract void AddSectionsPre(IntPtr pContent, IntPtr pUI);
    public abstract void AddSectionsPost(IntPtr pUI);
    public abstract bool ShowContentNewExistingBrowser(IntPtr p);
    /// <summary>
    /// The static callback passes Texture, Material or Environment, mapped from the native tab id,
    /// or None for any other id. The Guid returned here goes straight back to native code.
    /// </summary>
    public abstract Guid ContentEditorTabId(Rhino.Render.RenderContentKind kind);
    public abstract void AddTextureAdjustmentSection(IntPtr pUI);
    public abstract void AddTwoColorSection(IntPtr pUI);
    public abstract void AddLocalMapping2DSection(IntPtr pUI);
    public abstract void AddLocalMapping3DSection(IntPtr pUI);
    public abstract void AddGraphSection(IntPtr pUI);
    /// <summary>
    /// The collection wraps a native array and is disposed as soon as this method returns, so an
    /// implementation should not keep it past the call. A true result reaches native code as 1.
    /// </summary>
    public abstract bool OpenFloatingContentEditorDialog(RDK.DataSources.SimpleContentArray collection, IntPtr parent);
    public abstract bool GetTagsWindow(IntPtr pController, RDK.DataSources.SimpleContentArray collection);
    /// <summary>
    /// These refs alias the native caller's variables directly, so anything written here reaches
    /// native code whether the method returns true or false.
    /// </summary>
    public abstract bool ShowDecalMappingStyleDialog(ref int mapping, ref int projection, ref int bMapToInside, ref int kind, ref Guid content_type);
    /// <summary>
    /// bIgnoreOn arrives from native code as an int, where any nonzero value becomes true. The
    /// caption stays a raw native pointer.
    /// </summary>
    public abstract bool ShowModalSunDialog(IntPtr pController, IntPtr caption, uint uShowingSections, uint uSectionOptions, bool bIgnoreOn);
    public abstract bool ShowModalContentEditorDialog(IntPtr pBucket);
    public abstract bool ShowChooseLayersDlg(uint doc_serial, Guid instance_uuid);
    /// <summary>
    /// The returned pointer goes to native code unchanged. For an unknown serial the callback
    /// returns IntPtr.Zero without calling this.
    /// </summary>
    public abstract IntPtr NewRenderFrame(IntPtr pSdkRender, IntPtr pBackEnd, IntPtr wszRenderer, bool bCreateWindow, bool bIsClone);
    public abstract void ShowTtMappingMeshEditorDockBar(bool bShow, uint doc_serial);
    public abstract void UpdateTtMappingMeshEditorDockBar(int hint, uint doc_serial);
    /// <summary>
    /// The string starts as the native text and is copied back only when this returns true. On
    /// false, native code keeps its original text.
    /// </summary>
    public abstract bool ShowRenderingOpenFileDialog(ref string sFilenameInOut);
    /// <summary>
    /// bAlphaOut always starts as false rather than the native value. Both it and the filename are
    /// copied back to native code only when this returns true.
    /// </summary>
    public abstract bool ShowRenderingSaveFileDialog(ref string sFilenameInOut, ref bool bAlphaOut, Guid uuidRenderEngine);
    public abstract bool ShowNamedItemEditDlg(string wszCaption, string wszPrompt, ref string sFilenameInOut);
    public abstract bool PromptForSaveImageSizeParams(ref int depthOut, ref int widthOut, ref int heightOut);
    /// <summary>
    /// choice and option alias native variables, so values set here reach native code. There is no
    /// success result to report.
    /// </summary>
    public abstract void ShowSmartMergeNameCollisionDlg(bool is_paste, IntPtr contents, ref int choice, ref int option);
    public abstract bool ShowPreviewPropertiesDlg(IntPtr pController);
    public abstract bool ShowContentInstanceBrowser(uint doc_serial, ref Guid instanceId, IntPtr kinds, uint cceFlags);
    public abstract bool PepPickPointOnImage(Guid session, int type, ref int x, ref int y);
    public abstract bool PepPickRectangleOnImage(Guid session, ref int left, ref int top, ref int right, ref int bottom);
    public abstract bool ShowLayerMaterialDialog(IntPtr l);
    public abstract bool PromptForImageDragOptionsDlg(ref int choice, bool bMultipleFiles, bool bbIsLDRBitmap);
    public abstract bool PromptForOpenActionsDlg(ref int choice);
    /// <summary>
    /// The int returned here goes to native code as it is; goodReturn is forwarded unchanged. For
    /// an unknown serial the callback returns 0 without calling this.
    /// </summary>
    public abstract int DisplayMissingImagesDialog(uint doc_serial, int initialFilter, bool bAllowAbort, bool bForceDisplayIfEmpty, int goodReturn);
    /// <summary>
    /// The two bool flags are copied back only on true. frames, unitsPerFrame and delay alias
    /// native variables and are updated whatever the result.
    /// </summary>
    public abstract bool OpenNamedViewAnimationSettingsDlg(ref bool bAnimate, ref bool bConstantSpeed, ref int frames, ref double unitsPerFrame, ref int delay);
    /// <summary>
    /// All five variants are built from native pointers just before this is called, and the three
    /// show flags are converted from native ints.
    /// </summary>
    public abstract bool ShowContentCtrlPropDlg(bool bShowOn, bool bShowAmount, bool bShowChannel, ref Rhino.Render.Variant vOn, ref Rhino.Render.Variant vAmount, ref Rhino.Render.Variant vMode, ref Rhino.Render.Variant vCustom, ref Rhino.Render.Variant vStrings);
    public abstract void CreateInPlaceRenderView(IntPtr pBackEnd, Guid session_id, uint doc_serial, int x, int y, int w, int h, IntPtr parent_wnd);
    public abstract void AddContentAutomaticUISection(IntPtr pUI, Guid uuidPlugIn, IntPtr localCaption, IntPtr englishCaption, int identifier, IntPtr pCon, IntPtr pDS);
    /// <summary>
    /// m is a direct cast of a native uint, so values with no named enum member still arrive
    /// unchanged.
    /// </summary>
    public abstract IntPtr NewRenderChannelsSection(Rhino.Render.Controls.Definitions.RhRdkUiModalities m);
    public abstract bool ShowNamedViewPropertiesDlg(uint doc_serial, IntPtr view);
    public abstract void OnPlugInLoaded(Guid uuidPlugIn);
    public abstract void AddPostEffectUISectionsFog(IntPtr ui);
    public abstract void AddPostEffectUISectionsGlow(IntPtr ui);
    public abstract void AddPostEffectUISectionsBloom(IntPtr ui);
    public abstract void AddPostEffectUISectionsDOF(IntPtr ui);
    public abstract void AddPostEffectUISectionsGamma(IntPtr ui);
    public abstract void AddPostEffectUISectionsNoise(IntPtr ui);
    public abstract void AddPostEffectUISectionsGaussianBlur(IntPtr ui);
    public abstract void AddPostEffectUISectionsDithering(IntPtr ui);
    public abstract void AddPostEffectUISectionsWatermark(IntPtr ui);
    public abstract void AddPostEffectUISectionsHueSatLum(IntPtr ui);
    public abstract void AddPostEffectUISectionsBriCon(IntPtr ui);
    public abstract void AddPostEffectUISectionsMultiplier(IntPtr ui);
    public abstract void AddPostEffectUISectionsDespeckle(IntPtr ui);
    public abstract void AddPostEffectUISectionsToneMappingNone(IntPtr ui);
    public abstract void AddPostEffectUISectionsToneMappingBlackWhitePoint(IntPtr ui);
    public abstract void AddPostEffectUISectionsToneMappingLogarithmic(IntPtr ui);
    public abstract void AddPostEffectUISectionsToneMappingFilmic(IntPtr ui);
    public abstract void AddPostEffectUISectionsToneMappingFilmicAdvanced(IntPtr ui);
    public abstract IntPtr NewRenderSettingsPage(uint doc_serial);
    public abstract bool AttachRenderPostEffectsPage(uint doc_serial, IntPtr pHost);
    /// <summary>
    /// When this is reached through the native callback, aContents is null and aFiles is disposed
    /// right after the method returns.
    /// </summary>
    public abstract IntPtr CreatePBRFromFiles( uint doc_serial, RDK.DataSources.StringArray aFiles, Rhino.Render.RenderContentCollection aContents);
    public abstract IntPtr AddTextureSummarySection(IntPtr pIRhRdkExpandableContentUI, Guid uuidPlugIn, IntPtr pController, IntPtr pDS);
    public abstract bool ShowUnpackEmbeddedFilesDialog(ref string sFolderOut);
    /// <summary>
    /// Both captions arrive already converted from native string pointers. The other pointers stay
    /// raw.
    /// </summary>
    public abstract IntPtr NewAutomaticSection(IntPtr pAutoUI, Guid uuidPlugIn, uint flags, int id, string sLocalCaption, string sEnglishCaption, IntPtr pHBH);
    public abstract IntPtr NewPlainAutomaticHolder();
    /// <summary>
    /// sChildSlotNameOut starts with the text currently held by the native string and is written
    /// back only when this returns true.
    /// </summary>
    public abstract bool AskUserForChildSlot(RDK.Panels.AskUserForChildSlot.ChildSlotInfoArray array, Rhino.Render.RenderContent newContent, Rhino.Render.RenderContent oldContent, ref string sChildSlotNameOut);


    /// <summary>
    /// Any nonzero value maps to true, so 1, -1 and 2 are all true and only 0 is false.
    /// </summary>
    internal static bool BoolFromInt(int b)
    {
      return (0 != b);
    }

    /// <summary>
    /// Produces exactly 1 or 0, which the callbacks hand back to native code as their success flag.
    /// </summary>
    internal static int IntFromBool(bool b)
    {
      return (b ? 1 : 0);
    }

    //////////////////////////////////////////////////////////////////////////////////////////////////
    public IntPtr CppPointer
    {
      // Pointer to the native counterpart; it is IntPtr.Zero after Dispose.
      get { return m_cpp; }
    }

    //////////////////////////////////////////////////////////////////////////////////////////////////
    public int SerialNumber
    {
      // FromSerialNumber matches on this value. If the setter changes it, callbacks carrying the
      // old serial no longer reach this instance; if another instance already holds the new value,
      // the one earlier in the list wins.
      get { return m_sn; }
      set { m_sn = value; }
    }

    //////////////////////////////////////////////////////////////////////////////////////////////////
    public void Dispose()
    {
      // disposed is set before the native delete, so repeated calls skip the delete. The zero
      // check also skips it when no native object is held.
      if (!disposed)
      {
        disposed = true;
        if (m_cpp != IntPtr.Zero)
        {
          UnsafeNativeMethods.CRdCmnUiDynamicUiAccess_Delete(m_cpp);
          // Zeroing the field after the delete makes CppPointer show that the native object is
          // gone.
          m_cpp = IntPtr.Zero;
        }
      }
    }

    /// <summary>
    /// Linear search in list order, so the cost grows with the number of registered instances. With
    /// duplicate serials the first one added wins. An unmatched serial gives null, and every
    /// callback then does nothing and returns 0, IntPtr.Zero or Guid.Empty.
    /// </summary>
    private static UiDynamicAccessBase FromSerialNumber(int serial)
    {
      foreach (UiDynamicAccessBase uda in UiDynamicAccessBaseList.UiDynamicAccessList)
      {
        if (uda.SerialNumber == serial)
          return uda;
      }
      return null;
    }

    #region CallBacks
    /// <summary>
    /// Each static delegate field holds a managed target that SetCppHooks hands to native code.
    /// Keeping it in a static field keeps the delegate reachable by the garbage collector for as
    /// long as native code may call it.
    /// </summary>
    internal static Rhino.RDK.Delegates.CONTENT_EDITOR_TAB_ID_PROC contenteditortabid_proc;
    /// <summary>
    /// Maps the native tab id to a RenderContentKind. For example, k equal to the MATERIAL id
    /// yields Material, while an id not listed leaves kind as None and the derived class is still
    /// called. An unknown serial returns Guid.Empty.
    /// </summary>
    private static Guid ContentEditorTabId(int serial, int k)
    {
      UiDynamicAccessBase b = FromSerialNumber(serial);
      if (b != null)
      {
        Rhino.Render.RenderContentKind kind = Rhino.Render.RenderContentKind.None;

        switch ((RDK_AV_CONTENT_EDITOR_TAB_IDS)k)
        {
          case RDK_AV_CONTENT_EDITOR_TAB_IDS.TEXTURE:
            kind = Rhino.Render.RenderContentKind.Texture;
            break;
          case RDK_AV_CONTENT_EDITOR_TAB_IDS.MATERIAL:
            kind = Rhino.Render.RenderContentKind.Material;
            break;
          case RDK_AV_CONTENT_EDITOR_TAB_IDS.ENVIRONMENT:
            kind = Rhino.Render.RenderContentKind.Environment;
            break;
        }
        return b.ContentEditorTabId(kind);
      }
      return Guid.Empty;
    }

    internal static Rhino.RDK.Delegates.SHOW_CONTENT_NEW_EXISTING_BROWSER_PROC show_content_new_existing_browser_proc;
    /// <summary>
    /// This is the pattern most flag-returning callbacks follow: resolve the serial, call the
    /// abstract member, convert its bool to 1 or 0. Native code gets 0 both when the derived method
    /// fails and when no instance matches the serial, so it cannot tell the two apart.
    /// </summary>
    private static int ShowContentNewExistingBrowser(int serial, IntPtr parms)
    {
      UiDynamicAccessBase b = FromSerialNumber(serial);
      if (b != null)
        return IntFromBool(b.ShowContentNewExistingBrowser(parms));
      return 0;
    }

    internal static Rhino.RDK.Delegates.ADD_SECTIONS_PRE_PROC addsectionspre_proc;
    /// <summary>
    /// The void callbacks do nothing at all when the serial matches no registered instance.
    /// </summary>
    private static void AddSectionsPre(int serial, IntPtr pContent, IntPtr pUI)
    {
      UiDynamicAccessBase b = FromSerialNumber(serial);
      if (b != null)
        b.AddSectionsPre(pContent, pUI);
    }
    internal static Rhino.RDK.Delegates.SET_INTPTR_PROC addsectionspost_proc;
    private static void AddSectionsPost(int serial, IntPtr pUI)
    {
      UiDynamicAccessBase b = FromSerialNumber(serial);
      if (b != null)
        b.AddSectionsPost(pUI);
    }

    internal static Rhino.RDK.Delegates.SET_INTPTR_PROC addtextureadjustmentsection_proc;
    private static void AddTextureAdjustmentSection(int serial, IntPtr pUI)
    {
      UiDynamicAccessBase b = FromSerialNumber(serial);
      if (b != null)
        b.AddTextureAdjustmentSection(pUI);
    }
    internal static Rhino.RDK.Delegates.SET_INTPTR_PROC addtwocolorsection_proc;
    private static void AddTwoColorSection(int serial, IntPtr pUI)
    {
      UiDynamicAccessBase b = FromSerialNumber(serial);
      if (b != null)
        b.AddTwoColorSection(pUI);
    }

    internal static Rhino.RDK.Delegates.SET_INTPTR_PROC addlocalmapping2dsection_proc;
    private static void AddLocalMapping2DSection(int serial, IntPtr pUI)
    {
      UiDynamicAccessBase b = FromSerialNumber(serial);
      if (b != null)
        b.AddLocalMapping2DSection(pUI);
    }

    internal static Rhino.RDK.Delegates.SET_INTPTR_PROC addlocalmapping3dsection_proc;
    private static void AddLocalMapping3DSection(int serial, IntPtr pUI)
    {
      UiDynamicAccessBase b = FromSerialNumber(serial);
      if (b != null)
        b.AddLocalMapping3DSection(pUI);
    }

    internal static Rhino.RDK.Delegates.SET_INTPTR_PROC addgraphsection_proc;
    private static void AddGraphSection(int serial, IntPtr pUI)
    {
      UiDynamicAccessBase b = FromSerialNumber(serial);
      if (b != null)
        b.AddGraphSection(pUI);
    }

    internal static Rhino.RDK.Delegates.OPEN_FLOATING_CONTENT_EDITOR_DIALOG_PROC openfloatingcontenteditordlg_proc;
    /// <summary>
    /// With return inside using, the result is computed first, then the array wrapper is disposed
    /// before control goes back to native code. The wrapper therefore lives only for the duration
    /// of the derived call.
    /// </summary>
    private static int OpenFloatingContentEditorDialog(int serial, IntPtr pContentArray, IntPtr parent)
    {
      UiDynamicAccessBase b = FromSerialNumber(serial);
      if (b != null)
        using (var collection = new RDK.DataSources.SimpleContentArray(pContentArray))
        {
          return IntFromBool(b.OpenFloatingContentEditorDialog(collection, parent));
        }
      return 0;
    }

    internal static Rhino.RDK.Delegates.GET_TAGS_WINDOW_PROC gettagswindow_proc;
    /// <summary>
    /// Same wrapping as the floating editor callback. pController is passed through as a raw
    /// pointer, while the content array is wrapped and disposed after the call.
    /// </summary>
    private static int GetTagsWindow(int serial, IntPtr pController, IntPtr pContentArray)
    {
      UiDynamicAccessBase b = FromSerialNumber(serial);
      if (b != null)
        using (var collection = new RDK.DataSources.SimpleContentArray(pContentArray))
        {
          return IntFromBool(b.GetTagsWindow(pController, collection));
        }
      return 0;
    }

    internal static Rhino.RDK.Delegates.SHOW_DECAL_MAPPING_STYLE_DLG_PROC showdecalmappingstyledialog_proc;
    /// <summary>
    /// The refs pass straight through to the derived method, so the native caller sees any writes
    /// whatever the result.
    /// </summary>
    private static int ShowDecalMappingStyleDialog(int serial, ref int mapping, ref int projection, ref int bMapToInside, ref int kind, ref Guid content_type)
    {
      UiDynamicAccessBase b = FromSerialNumber(serial);
      if (b != null)
        return IntFromBool(b.ShowDecalMappingStyleDialog(ref mapping, ref projection, ref bMapToInside, ref kind, ref content_type));
      return 0;
    }

    internal static Rhino.RDK.Delegates.SHOW_MODAL_SUN_DIALOG_PROC showmodalsundialog_proc;
    /// <summary>
    /// Only bIgnoreOn is converted with BoolFromInt. The caption and the section bit fields are
    /// forwarded untouched.
    /// </summary>
    private static int ShowModalSunDialog(int serial, IntPtr pController, IntPtr caption, uint uShowingSections, uint uSectionOptions, int bIgnoreOn)
    {
      UiDynamicAccessBase b = FromSerialNumber(serial);
      if (b != null)
        return IntFromBool(b.ShowModalSunDialog(pController, caption, uShowingSections, uSectionOptions, BoolFromInt(bIgnoreOn)));
      return 0;
    }

    internal static Rhino.RDK.Delegates.SHOW_MODAL_CONTENT_EDITOR_DIALOG_PROC showmodalcontenteditordialog_proc;
    private static int ShowModalContentEditorDialog(int serial, IntPtr pBucket)
    {
      UiDynamicAccessBase b = FromSerialNumber(serial);
      if (b != null)
        return IntFromBool(b.ShowModalContentEditorDialog(pBucket));
      return 0;
    }
    internal static Rhino.RDK.Delegates.SHOW_CHOOSE_LAYERS_DLG_PROC showchooselayersdlg_proc;
    private static int ShowChooseLayersDlg(int serial, uint doc_serial, Guid instance_uuid)
    {
      UiDynamicAccessBase b = FromSerialNumber(serial);
      if (b != null)
        return IntFromBool(b.ShowChooseLayersDlg(doc_serial, instance_uuid));
      return 0;
    }
    internal static Rhino.RDK.Delegates.NEW_RENDER_FRAME_PROC newrenderframe_proc;
    /// <summary>
    /// Both int flags go through BoolFromInt before the call. The conditional operator yields
    /// IntPtr.Zero when no instance matches.
    /// </summary>
    private static IntPtr NewRenderFrame(int serial, IntPtr pSdkRender, IntPtr pBackEnd, IntPtr wszRenderer, int bCreateWindow, int bIsClone)
    {
      UiDynamicAccessBase b = FromSerialNumber(serial);
      return (b != null) ? b.NewRenderFrame (pSdkRender, pBackEnd, wszRenderer, BoolFromInt (bCreateWindow), BoolFromInt (bIsClone)) : IntPtr.Zero;
    }
    internal static Rhino.RDK.Delegates.NEW_RENDER_CHANNELS_SECTION_PROC newrenderchannelssection_proc;
    /// <summary>
    /// The uint is cast straight to the modalities enum without a range check. Unknown serials
    /// return IntPtr.Zero.
    /// </summary>
    private static IntPtr NewRenderChannelsSection(int serial, uint modality )
    {
      UiDynamicAccessBase b = FromSerialNumber(serial);
      if (b != null)
      {
        var modalities = (Rhino.Render.Controls.Definitions.RhRdkUiModalities)modality;
        return b.NewRenderChannelsSection(modalities);
      }
      return IntPtr.Zero;
    }

    internal static Rhino.RDK.Delegates.SHOW_TT_MAPPING_MESH_EDITOR_DOCKBAR showttmappingmesheditordockbar_proc;
    /// <summary>
    /// A nonzero bShow becomes true; doc_serial is forwarded unchanged.
    /// </summary>
    private static void ShowTtMappingMeshEditorDockBar(int serial, int bShow, uint doc_serial)
    {
      UiDynamicAccessBase b = FromSerialNumber(serial);
      if (b != null)
        b.ShowTtMappingMeshEditorDockBar(BoolFromInt(bShow), doc_serial);
    }
    internal static Rhino.RDK.Delegates.UPDATE_TT_MAPPING_MESH_EDITOR_DOCKBAR updatettmappingmesheditordockbar_proc;
    /// <summary>
    /// hint is forwarded as a raw int without conversion.
    /// </summary>
    private static void UpdateTtMappingMeshEditorDockBar(int serial, int hint, uint doc_serial)
    {
      UiDynamicAccessBase b = FromSerialNumber(serial);
      if (b != null)
        b.UpdateTtMappingMeshEditorDockBar(hint, doc_serial);
    }
    internal static Rhino.RDK.Delegates.SHOW_RENDER_OPEN_FILE_DLG_PROC showrenderingopenfiledlg_proc;
    /// <summary>
    /// Round trip for a native string buffer. For example, if native code holds "a.png" and the
    /// user picks "b.png" with a true result, the pointer is set to "b.png" and 1 is returned. On
    /// false the pointer still holds "a.png" and 0 is returned.
    /// </summary>
    private static int OnShowRenderingOpenFileDialog(int serial, IntPtr sFilenameInOut)
    {
      UiDynamicAccessBase b = FromSerialNumber(serial);
      if (b != null)
      {
        string filename = StringWrapper.GetStringFromPointer(sFilenameInOut);

        if (b.ShowRenderingOpenFileDialog(ref filename))
        {
          StringWrapper.SetStringOnPointer(sFilenameInOut, filename);
          return 1;
        }
      }
      return 0;
    }

    internal static Rhino.RDK.Delegates.SHOW_RENDER_SAVE_FILE_DLG_PROC showrenderingsavefiledlg_proc;
    /// <summary>
    /// iAlphaOut is never read; the local flag starts false, so the derived method does not see the
    /// native input value. On failure, iAlphaOut and the filename are left as they were.
    /// </summary>
    private static int OnShowRenderingSaveFileDialog(int serial, IntPtr sFilenameInOut, ref int iAlphaOut, Guid uuidRenderEngine)
    {
      UiDynamicAccessBase b = FromSerialNumber(serial);
      if (b != null)
      {
        string filename = StringWrapper.GetStringFromPointer(sFilenameInOut);
        bool bAlphaOut = false;

        if (b.ShowRenderingSaveFileDialog(ref filename, ref bAlphaOut, uuidRenderEngine))
        {
          StringWrapper.SetStringOnPointer(sFilenameInOut, filename);
          iAlphaOut = IntFromBool(bAlphaOut);
          return 1;
        }
      }
      return 0;
    }

    internal static Rhino.RDK.Delegates.PROMPT_FOR_IMAGE_FILE_PARAMS_PROC promptforsaveimagefileparams_proc;
    /// <summary>
    /// All three dimensions alias native variables and are written through regardless of the
    /// result.
    /// </summary>
    private static int PromptForSaveImageSizeParams(int serial, ref int depthOut, ref int widthOut, ref int heightOut)
    {
      UiDynamicAccessBase b = FromSerialNumber(serial);
      if (b != null)
        return IntFromBool(b.PromptForSaveImageSizeParams(ref depthOut, ref widthOut, ref heightOut));
      return 0;
    }

    internal static Rhino.RDK.Delegates.SHOW_NAMED_ITEM_EDIT_DLG_PROC shownameditemeditdlg_proc;
    /// <summary>
    /// caption and prompt are converted for reading only. Only the third string is copied back, and
    /// only on true.
    /// </summary>
    private static int ShowNamedItemEditDlg(int serial, IntPtr wszCaption, IntPtr wszPrompt, IntPtr sFilenameInOut)
    {
      UiDynamicAccessBase b = FromSerialNumber(serial);
      if (b != null)
      {
        string caption = StringWrapper.GetStringFromPointer(wszCaption);
        string prompt = StringWrapper.GetStringFromPointer(wszPrompt);
        string filename = StringWrapper.GetStringFromPointer(sFilenameInOut);

        if (b.ShowNamedItemEditDlg (caption, prompt, ref filename))
        {
          StringWrapper.SetStringOnPointer(sFilenameInOut, filename);
          return 1;
        }
      }
      return 0;
    }

    internal static Rhino.RDK.Delegates.SHOW_SMART_MERGE_NAME_COLLISION_DLG_PROC showsmartmergenamecollisiondialog_proc;
    /// <summary>
    /// is_paste != 0 is the same test BoolFromInt applies. choice and option alias the native
    /// values.
    /// </summary>
    private static void ShowSmartMergeNameCollisionDlg(int serial, int is_paste, IntPtr contents, ref int choice, ref int option)
    {
      UiDynamicAccessBase b = FromSerialNumber(serial);
      if (b != null)
        b.ShowSmartMergeNameCollisionDlg(is_paste != 0, contents, ref choice, ref option);
    }

    internal static Rhino.RDK.Delegates.SHOW_PREVIEW_PROPERTIES_DLG_PROC showpreviewpropertiesdlg_proc;
    private static int ShowPreviewPropertiesDlg(int serial, IntPtr pController)
    {
      UiDynamicAccessBase b = FromSerialNumber(serial);
      if (b != null)
        return IntFromBool(b.ShowPreviewPropertiesDlg(pController));
      return 0;
    }
    internal static Rhino.RDK.Delegates.SHOW_CONTENT_INSTANCE_BROWSER_PROC choosecontent_proc;
    /// <summary>
    /// instanceId aliases the native Guid, so a chosen instance is written straight through. kinds
    /// stays a raw pointer.
    /// </summary>
    private static int ShowContentInstanceBrowser(int serial, uint doc_serial, ref Guid instanceId, IntPtr kinds, uint cceFlags)
    {
      UiDynamicAccessBase b = FromSerialNumber(serial);
      if (b != null)
        return IntFromBool(b.ShowContentInstanceBrowser(doc_serial, ref instanceId, kinds, cceFlags));
      return 0;
    }

    internal static Rhino.RDK.Delegates.SHOW_LAYER_MATERIAL_DIALOG_PROC showlayermaterialdialog_proc;
    private static int ShowLayerMaterialDialog(int serial, IntPtr l)
    {
      UiDynamicAccessBase b = FromSerialNumber(serial);
      if (b != null)
        return IntFromBool(b.ShowLayerMaterialDialog(l));
      return 0;
    }

    internal static Rhino.RDK.Delegates.PEP_PICK_POINT_ON_IMAGE_PROC peppickpointonimage_proc;
    /// <summary>
    /// x and y alias native variables; the success flag is converted to 1 or 0.
    /// </summary>
    private static int PepPickPointOnImage(int serial, Guid session, int type, ref int x, ref int y)
    {
      UiDynamicAccessBase b = FromSerialNumber(serial);
      if (b != null)
        return IntFromBool(b.PepPickPointOnImage(session, type, ref x, ref y));
      return 0;
    }

    internal static Rhino.RDK.Delegates.PEP_PICK_RECTANGLE_ON_IMAGE_PROC peppickrectangleonimage_proc;
    /// <summary>
    /// The inline conditional produces the same 1 or 0 that IntFromBool would.
    /// </summary>
    private static int PepPickRectangleOnImage(int serial, Guid session, ref int left, ref int top, ref int right, ref int bottom)
    {
      UiDynamicAccessBase b = FromSerialNumber(serial);
      if (b != null)
        return (b.PepPickRectangleOnImage(session, ref left, ref top, ref right, ref bottom))?1:0;
      return 0;
    }

    internal static Rhino.RDK.Delegates.PROMPT_FOR_IMAGE_DRAG_OPTIONS_DLG_PROC promptforimagedragoptionsdlg_proc;
    /// <summary>
    /// Both int flags are tested against 0 inline, so any nonzero value counts as true.
    /// </summary>
    private static int PromptForImageDragOptionsDlg(int serial, ref int choice, int bMultipleFiles, int bIsLDRBitmap)
    {
      UiDynamicAccessBase b = FromSerialNumber(serial);
      if (b != null)
        return (b.PromptForImageDragOptionsDlg(ref choice, (0 != bMultipleFiles), (0 != bIsLDRBitmap)))?1:0;
      return 0;
    }

    internal static Rhino.RDK.Delegates.PROMPT_FOR_OPEN_ACTIONS_DLG_PROC promptforopenactionsdlg_proc;
    /// <summary>
    /// choice aliases the native variable and is written through whatever the result.
    /// </summary>
    private static int PromptForOpenActionsDlg(int serial, ref int choice)
    {
      UiDynamicAccessBase b = FromSerialNumber(serial);
      if (b != null)
        return (b.PromptForOpenActionsDlg(ref choice)) ? 1 : 0;
      return 0;
    }

    internal static Rhino.RDK.Delegates.DISPLAY_MISSING_IMAGES_DIALOG display_missing_images_dialog_proc;
    /// <summary>
    /// The derived int result is returned as it is rather than turned into a flag. An unknown
    /// serial returns 0.
    /// </summary>
    private static int DisplayMissingImagesDialog(int serial, uint doc_serial, int initialFilter, int bAllowAbort, int bForceDisplayIfEmpty, int goodReturn)
    {
      UiDynamicAccessBase b = FromSerialNumber(serial);
      if (b != null)
        return b.DisplayMissingImagesDialog(doc_serial, initialFilter, (bAllowAbort != 0), (bForceDisplayIfEmpty != 0), goodReturn);
      return 0;
    }

    internal static Rhino.RDK.Delegates.OPEN_NAMED_VIEW_ANIMATION_SETTINGS_DLG_PROC opennamedviewanimationsettingsdlg_proc;
    /// <summary>
    /// The flags are converted into locals and copied back only on success. For example, with
    /// bAnimate = 1, if the derived method clears _bAnimate and returns true, bAnimate becomes 0;
    /// if it returns false, bAnimate stays 1, though frames, unitsPerFrame and delay may still have
    /// changed through their refs.
    /// </summary>
    private static int OpenNamedViewAnimationSettingsDlg(int serial, ref int bAnimate, ref int bConstantSpeed, ref int frames, ref double unitsPerFrame, ref int delay)
    {
      UiDynamicAccessBase b = FromSerialNumber(serial);
      if (b != null)
      {
        bool _bAnimate = BoolFromInt(bAnimate);
        bool _bConstantSpeed = BoolFromInt(bConstantSpeed);
        if (b.OpenNamedViewAnimationSettingsDlg(ref _bAnimate, ref _bConstantSpeed, ref frames, ref unitsPerFrame, ref delay))
        {
          bAnimate = IntFromBool(_bAnimate);
          bConstantSpeed = IntFromBool(_bConstantSpeed);
          return 1;
        }
      }
      return 0;
    }

    internal static Rhino.RDK.Delegates.SHOW_CONTENT_CTRL_PROP_DLG_PROC showcontentctrlpropdlg_proc;
    /// <summary>
    /// Each native pointer is wrapped in a Variant before the call, and the three show flags are
    /// converted from ints. Only the success flag is returned to native code.
    /// </summary>
    private static int ShowContentCtrlPropDlg(int serial, int bShowOn, int bShowAmount, int bShowChannel, IntPtr pvOn, IntPtr pvAmount, IntPtr pvMode, IntPtr pvCustom, IntPtr pvStrings)
    {
      UiDynamicAccessBase b = FromSerialNumber(serial);
      if (b != null)
      {
        Rhino.Render.Variant vOn = new Rhino.Render.Variant (pvOn);
        Rhino.Render.Variant vAmount = new Rhino.Render.Variant (pvAmount);
        Rhino.Render.Variant vMode = new Rhino.Render.Variant (pvMode);
        Rhino.Render.Variant vCustom = new Rhino.Render.Variant (pvCustom);
        Rhino.Render.Variant vStrings = new Rhino.Render.Variant (pvStrings);

        return IntFromBool(b.ShowContentCtrlPropDlg(BoolFromInt(bShowOn), BoolFromInt(bShowAmount), BoolFromInt(bShowChannel), ref vOn, ref vAmount, ref vMode, ref vCustom, ref vStrings));
      }
      return 0;
    }
    internal static Rhino.RDK.Delegates.CREATE_IN_PLACE_RENDER_VIEW_PROC createinplacerenderview_proc;
    /// <summary>
    /// The view's position and size arrive as x, y, w, h and go to the derived method unchanged,
    /// together with the parent window pointer.
    /// </summary>
    private static void CreateInPlaceRenderView(int serial, IntPtr pBackEnd, Guid session_id, uint doc_serial, int x, int y, int w, int h, IntPtr parent_wnd)
    {
      UiDynamicAccessBase b = FromSerialNumber(serial);
      if (b != null)
        b.CreateInPlaceRenderView(pBackEnd, session_id, doc_serial, x, y, w, h, parent_wnd);
    }
    internal static Rhino.RDK.Delegates.ADD_CONTENT_AUTOMATIC_UI_SECTION_PROC addcontentautomaticuisection_proc;
    /// <summary>
    /// Captions stay raw native pointers here, unlike NewAutomaticSection, which converts them to
    /// strings first.
    /// </summary>
    private static void AddContentAutomaticUISection(int serial, IntPtr pUI, Guid uuidPlugIn, IntPtr localCaption, IntPtr englishCaption, int identifier, IntPtr pCon, IntPtr pDS)
    {
      UiDynamicAccessBase b = FromSerialNumber(serial);
      if (b != null)
        b.AddContentAutomaticUISection(pUI, uuidPlugIn, localCaption, englishCaption, identifier, pCon, pDS);
    }
    internal static Rhino.RDK.Delegates.SHOW_NAMED_VIEW_PROPERTIES_DLG shownamedviewpropertiesdlg_proc;
    private static int ShowNamedViewPropertiesDlg(int serial, uint doc_serial, IntPtr view)
    {
      UiDynamicAccessBase b = FromSerialNumber(serial);
      if (b != null)
        return IntFromBool(b.ShowNamedViewPropertiesDlg(doc_serial, view));
      return 0;
    }
    internal static Rhino.RDK.Delegates.ON_PLUGIN_LOADED_PROC onpluginloaded_proc;
    /// <summary>
    /// Forwards the plug-in id; nothing is returned to native code.
    /// </summary>
    private static void OnPlugInLoaded(int serial, Guid uuidPlugIn)
    {
      UiDynamicAccessBase b = FromSerialNumber(serial);
      if (b != null)
        b.OnPlugInLoaded(uuidPlugIn);
    }

    /// <summary>
    /// The post-effect callbacks share one delegate type and differ only in which abstract member
    /// they call. Each still needs its own field and its own slot in the SetCppHooks call.
    /// </summary>
    internal static Rhino.RDK.Delegates.PEP_UI_ADD_SECTIONS_PROC addposteffectuisectionsfog_proc;
    private static void AddPostEffectUISectionsFog(int serial, IntPtr pPostEffectUI)
    {
      UiDynamicAccessBase b = FromSerialNumber(serial);
      if (b != null)
        b.AddPostEffectUISectionsFog(pPostEffectUI);
    }
    internal static Rhino.RDK.Delegates.PEP_UI_ADD_SECTIONS_PROC addposteffectuisectionsglow_proc;
    private static void AddPostEffectUISectionsGlow(int serial, IntPtr pPostEffectUI)
    {
      UiDynamicAccessBase b = FromSerialNumber(serial);
      if (b != null)
        b.AddPostEffectUISectionsGlow(pPostEffectUI);
    }
    internal static Rhino.RDK.Delegates.PEP_UI_ADD_SECTIONS_PROC addposteffectuisectionsbloom_proc;
    private static void AddPostEffectUISectionsBloom(int serial, IntPtr pPostEffectUI)
    {
      UiDynamicAccessBase b = FromSerialNumber(serial);
      if (b != null)
        b.AddPostEffectUISectionsBloom(pPostEffectUI);
    }
    internal static Rhino.RDK.Delegates.PEP_UI_ADD_SECTIONS_PROC addposteffectuisectionsdof_proc;
    private static void AddPostEffectUISectionsDOF(int serial, IntPtr pPostEffectUI)
    {
      UiDynamicAccessBase b = FromSerialNumber(serial);
      if (b != null)
        b.AddPostEffectUISectionsDOF(pPostEffectUI);
    }
    internal static Rhino.RDK.Delegates.PEP_UI_ADD_SECTIONS_PROC addposteffectuisectionsgamma_proc;
    private static void AddPostEffectUISectionsGamma(int serial, IntPtr pPostEffectUI)
    {
      UiDynamicAccessBase b = FromSerialNumber(serial);
      if (b != null)
        b.AddPostEffectUISectionsGamma(pPostEffectUI);
    }
    internal static Rhino.RDK.Delegates.PEP_UI_ADD_SECTIONS_PROC addposteffectuisectionsnoise_proc;
    private static void AddPostEffectUISectionsNoise(int serial, IntPtr pPostEffectUI)
    {
      UiDynamicAccessBase b = FromSerialNumber(serial);
      if (b != null)
        b.AddPostEffectUISectionsNoise(pPostEffectUI);
    }
    internal static Rhino.RDK.Delegates.PEP_UI_ADD_SECTIONS_PROC addposteffectuisectionsgaussianblur_proc;
    private static void AddPostEffectUISectionsGaussianBlur(int serial, IntPtr pPostEffectUI)
    {
      UiDynamicAccessBase b = FromSerialNumber(serial);
      if (b != null)
        b.AddPostEffectUISectionsGaussianBlur(pPostEffectUI);
    }
    internal static Rhino.RDK.Delegates.PEP_UI_ADD_SECTIONS_PROC addposteffectuisectionsdithering_proc;
    private static void AddPostEffectUISectionsDithering(int serial, IntPtr pPostEffectUI)
    {
      UiDynamicAccessBase b = FromSerialNumber(serial);
      if (b != null)
        b.AddPostEffectUISectionsDithering(pPostEffectUI);
    }
    internal static Rhino.RDK.Delegates.PEP_UI_ADD_SECTIONS_PROC addposteffectuisectionswatermark_proc;
    private static void AddPostEffectUISectionsWatermark(int serial, IntPtr pPostEffectUI)
    {
      UiDynamicAccessBase b = FromSerialNumber(serial);
      if (b != null)
        b.AddPostEffectUISectionsWatermark(pPostEffectUI);
    }
    internal static Rhino.RDK.Delegates.PEP_UI_ADD_SECTIONS_PROC addposteffectuisectionshuesatlum_proc;
    private static void AddPostEffectUISectionsHueSatLum(int serial, IntPtr pPostEffectUI)
    {
      UiDynamicAccessBase b = FromSerialNumber(serial);
      if (b != null)
        b.AddPostEffectUISectionsHueSatLum(pPostEffectUI);
    }
    internal static Rhino.RDK.Delegates.PEP_UI_ADD_SECTIONS_PROC addposteffectuisectionsbricon_proc;
    private static void AddPostEffectUISectionsBriCon(int serial, IntPtr pPostEffectUI)
    {
      UiDynamicAccessBase b = FromSerialNumber(serial);
      if (b != null)
        b.AddPostEffectUISectionsBriCon(pPostEffectUI);
    }
    internal static Rhino.RDK.Delegates.PEP_UI_ADD_SECTIONS_PROC addposteffectuisectionsmultiplier_proc;
    private static void AddPostEffectUISectionsMultiplier(int serial, IntPtr pPostEffectUI)
    {
      UiDynamicAccessBase b = FromSerialNumber(serial);
      if (b != null)
        b.AddPostEffectUISectionsMultiplier(pPostEffectUI);
    }
    internal static Rhino.RDK.Delegates.PEP_UI_ADD_SECTIONS_PROC addposteffectuisectionsdespeckle_proc;
    private static void AddPostEffectUISectionsDespeckle(int serial, IntPtr pPostEffectUI)
    {
      UiDynamicAccessBase b = FromSerialNumber(serial);
      if (b != null)
        b.AddPostEffectUISectionsDespeckle(pPostEffectUI);
    }
    internal static Rhino.RDK.Delegates.PEP_UI_ADD_SECTIONS_PROC addposteffectuisectionstonemappingnone_proc;
    private static void AddPostEffectUISectionsToneMappingNone(int serial, IntPtr pPostEffectUI)
    {
      UiDynamicAccessBase b = FromSerialNumber(serial);
      if (b != null)
        b.AddPostEffectUISectionsToneMappingNone(pPostEffectUI);
    }
    internal static Rhino.RDK.Delegates.PEP_UI_ADD_SECTIONS_PROC addposteffectuisectionstonemappingblackwhitepoint_proc;
    private static void AddPostEffectUISectionsToneMappingBlackWhitePoint(int serial, IntPtr pPostEffectUI)
    {
      UiDynamicAccessBase b = FromSerialNumber(serial);
      if (b != null)
        b.AddPostEffectUISectionsToneMappingBlackWhitePoint(pPostEffectUI);
    }
    internal static Rhino.RDK.Delegates.PEP_UI_ADD_SECTIONS_PROC addposteffectuisectionstonemappingLogarithmic_proc;
    private static void AddPostEffectUISectionsToneMappingLogarithmic(int serial, IntPtr pPostEffectUI)
    {
      UiDynamicAccessBase b = FromSerialNumber(serial);
      if (b != null)
        b.AddPostEffectUISectionsToneMappingLogarithmic(pPostEffectUI);
    }
    internal static Rhino.RDK.Delegates.PEP_UI_ADD_SECTIONS_PROC addposteffectuisectionstonemappingfilmic_proc;
    private static void AddPostEffectUISectionsToneMappingFilmic(int serial, IntPtr pPostEffectUI)
    {
      UiDynamicAccessBase b = FromSerialNumber(serial);
      if (b != null)
        b.AddPostEffectUISectionsToneMappingFilmic(pPostEffectUI);
    }
    internal static Rhino.RDK.Delegates.PEP_UI_ADD_SECTIONS_PROC addposteffectuisectionstonemappingfilmicadvanced_proc;
    private static void AddPostEffectUISectionsToneMappingFilmicAdvanced(int serial, IntPtr pPostEffectUI)
    {
      UiDynamicAccessBase b = FromSerialNumber(serial);
      if (b != null)
        b.AddPostEffectUISectionsToneMappingFilmicAdvanced(pPostEffectUI);
    }

    internal static Rhino.RDK.Delegates.NEW_RENDER_SETTING_PAGE_PROC newrendersettingspage_proc;
    /// <summary>
    /// Returns the page pointer created by the derived class, or IntPtr.Zero when the serial is
    /// unknown.
    /// </summary>
    private static IntPtr NewRenderSettingsPage(int serial, uint doc_serial)
    {
      UiDynamicAccessBase b = FromSerialNumber(serial);
      if (b != null)
        return b.NewRenderSettingsPage(doc_serial);
      return IntPtr.Zero;
    }

    internal static Rhino.RDK.Delegates.PEP_RENDER_SETTINGS_PAGE_PROC attachrenderposteffectspage_proc;
    /// <summary>
    /// The derived bool is reported as 1 or 0; pHost is forwarded untouched.
    /// </summary>
    private static int AttachRenderPostEffectsPage(int serial, uint doc_serial, IntPtr pHost)
    {
      UiDynamicAccessBase b = FromSerialNumber(serial);
      if (b != null)
        return IntFromBool(b.AttachRenderPostEffectsPage(doc_serial, pHost));
      return 0;
    }

    internal static Rhino.RDK.Delegates.CREATE_PBR_FROM_FILES_PROC createpbrfromfiles_proc;
    /// <summary>
    /// The native file list is wrapped for the call and disposed once the derived method returns,
    /// after the result pointer has been taken.
    /// </summary>
    private static IntPtr CreatePBRFromFiles(int serial, uint doc_serial, IntPtr pFiles)
    {
      UiDynamicAccessBase b = FromSerialNumber(serial);
      if (b != null)
        using (var aFiles = new RDK.DataSources.StringArray(pFiles))
        {
          return b.CreatePBRFromFiles(doc_serial, aFiles, null); // no content collection available in unmanaged DLL
        }

      return IntPtr.Zero;
    }

    internal static Rhino.RDK.Delegates.ADD_TEXTURE_SUMMARY_SECTION_PROC addtexturesummarysection_proc;
    /// <summary>
    /// The derived section pointer is returned to native code as it is; all four inputs are
    /// forwarded raw.
    /// </summary>
    private static IntPtr AddTextureSummarySection(int serial, IntPtr pIRhRdkExpandableContentUI, Guid uuidPlugIn, IntPtr pController, IntPtr pDS)
    {
      UiDynamicAccessBase b = FromSerialNumber(serial);
      if (b != null)
        return b.AddTextureSummarySection(pIRhRdkExpandableContentUI, uuidPlugIn, pController, pDS);

      return IntPtr.Zero;
    }

    internal static Rhino.RDK.Delegates.SHOW_UNPACK_EMBEDDED_FILES_DIALOG_PROC showunpackembeddedfilesdialog_proc;
    /// <summary>
    /// Same in and out handling as the open file callback. The folder text is copied back only when
    /// the derived method returns true.
    /// </summary>
    private static int ShowUnpackEmbeddedFilesDialog(int serial, IntPtr sFolderOut)
    {
      UiDynamicAccessBase b = FromSerialNumber(serial);
      if (b != null)
      {
        string folder = StringWrapper.GetStringFromPointer(sFolderOut);

        if (b.ShowUnpackEmbeddedFilesDialog(ref folder))
        {
          StringWrapper.SetStringOnPointer(sFolderOut, folder);
          return 1;
        }
      }
      return 0;
    }

    internal static Rhino.RDK.Delegates.NEW_AUTOMATIC_SECTION_PROC newautomaticsection_proc;
    /// <summary>
    /// Converts both caption pointers to strings before the call; the other pointers and ids are
    /// forwarded raw.
    /// </summary>
    private static IntPtr NewAutomaticSection(int serial, IntPtr pAutoUI, Guid uuidPlugIn, uint flags, int id, IntPtr wszLocalCaption, IntPtr wszEnglishCaption, IntPtr pHBH)
    {
      UiDynamicAccessBase b = FromSerialNumber(serial);
      if (b != null)
      {
        string sLocalCaption = StringWrapper.GetStringFromPointer(wszLocalCaption);
        string sEnglishCaption = StringWrapper.GetStringFromPointer(wszEnglishCaption);

        return b.NewAutomaticSection(pAutoUI, uuidPlugIn, flags, id, sLocalCaption, sEnglishCaption, pHBH);
      }

      return IntPtr.Zero;
    }

    internal static Rhino.RDK.Delegates.NEW_PLAIN_AUTOMATIC_HOLDER_PROC newplainautomaticholder_proc;
    /// <summary>
    /// Takes no input beyond the serial and returns the derived holder pointer, or IntPtr.Zero.
    /// </summary>
    private static IntPtr NewPlainAutomaticHolder(int serial)
    {
      UiDynamicAccessBase b = FromSerialNumber(serial);
      if (b != null)
        return b.NewPlainAutomaticHolder();

      return IntPtr.Zero;
    }

    internal static Rhino.RDK.Delegates.ASK_USER_FOR_CHILD_SLOT_PROC ask_user_for_child_slot_proc;
    /// <summary>
    /// Reads the current slot name as the starting value, wraps the slot info array and converts
    /// both content pointers. It calls the derived method and copies the name back only on true.
    /// The array wrapper is disposed when the using block ends, after any write-back.
    /// </summary>
    private static int AskUserForChildSlot(int serial, IntPtr pChildSlotInfoArray, IntPtr pNewContent, IntPtr pOldContent, IntPtr pChildSlotNameOut)
    {
      UiDynamicAccessBase b = FromSerialNumber(serial);
      if (b != null)
      {
        string sChildSlotName = StringWrapper.GetStringFromPointer(pChildSlotNameOut);

        using (var collection = new RDK.Panels.AskUserForChildSlot.ChildSlotInfoArray(pChildSlotInfoArray))
        {
          var new_content = Rhino.Render.RenderContent.FromPointer(pNewContent, null);
          var old_content = Rhino.Render.RenderContent.FromPointer(pOldContent, null);

          if (b.AskUserForChildSlot(collection, new_content, old_content, ref sChildSlotName))
          {
            StringWrapper.SetStringOnPointer(pChildSlotNameOut, sChildSlotName);
            return 1;
          }
        }
      }

      return 0;
    }

    //////////////////////////////////////////////////////////////////////////////////////////////////
    static UiDynamicAccessBase()
    {
      // The static constructor runs before any static member is used, so every delegate field is
      // already set when SetCppHooks reads them.
      contenteditortabid_proc = ContentEditorTabId;
      show_content_new_existing_browser_proc = ShowContentNewExistingBrowser;
      addsectionspre_proc = AddSectionsPre;
      addsectionspost_proc = AddSectionsPost;
      addtextureadjustmentsection_proc = AddTextureAdjustmentSection;
      addtwocolorsection_proc = AddTwoColorSection;
      addlocalmapping2dsection_proc = AddLocalMapping2DSection;
      addlocalmapping3dsection_proc = AddLocalMapping3DSection;
      addgraphsection_proc = AddGraphSection;
      openfloatingcontenteditordlg_proc = OpenFloatingContentEditorDialog;
      gettagswindow_proc = GetTagsWindow;
      showdecalmappingstyledialog_proc = ShowDecalMappingStyleDialog;
      showmodalsundialog_proc = ShowModalSunDialog;
      showmodalcontenteditordialog_proc = ShowModalContentEditorDialog;
      showchooselayersdlg_proc = ShowChooseLayersDlg;
      newrenderframe_proc = NewRenderFrame;
      newrenderchannelssection_proc = NewRenderChannelsSection;
      showttmappingmesheditordockbar_proc = ShowTtMappingMeshEditorDockBar;
      updatettmappingmesheditordockbar_proc = UpdateTtMappingMeshEditorDockBar;
      showrenderingopenfiledlg_proc = OnShowRenderingOpenFileDialog;
      showrenderingsavefiledlg_proc = OnShowRenderingSaveFileDialog;
      promptforsaveimagefileparams_proc = PromptForSaveImageSizeParams;
      shownameditemeditdlg_proc = ShowNamedItemEditDlg;
      showsmartmergenamecollisiondialog_proc = ShowSmartMergeNameCollisionDlg;
      showpreviewpropertiesdlg_proc = ShowPreviewPropertiesDlg;
      choosecontent_proc = ShowContentInstanceBrowser;
      showlayermaterialdialog_proc = ShowLayerMaterialDialog;
      peppickpointonimage_proc = PepPickPointOnImage;
      peppickrectangleonimage_proc = PepPickRectangleOnImage;
      promptforimagedragoptionsdlg_proc = PromptForImageDragOptionsDlg;
      promptforopenactionsdlg_proc = PromptForOpenActionsDlg;
      display_missing_images_dialog_proc = DisplayMissingImagesDialog;
      opennamedviewanimationsettingsdlg_proc = OpenNamedViewAnimationSettingsDlg;
      showcontentctrlpropdlg_proc = ShowContentCtrlPropDlg;
      createinplacerenderview_proc = CreateInPlaceRenderView;
      addcontentautomaticuisection_proc = AddContentAutomaticUISection;
      shownamedviewpropertiesdlg_proc = ShowNamedViewPropertiesDlg;
      onpluginloaded_proc = OnPlugInLoaded;
      addposteffectuisectionsfog_proc = AddPostEffectUISectionsFog;
      addposteffectuisectionsglow_proc = AddPostEffectUISectionsGlow;
      addposteffectuisectionsbloom_proc = AddPostEffectUISectionsBloom;
      addposteffectuisectionsdof_proc = AddPostEffectUISectionsDOF;
      addposteffectuisectionsgamma_proc = AddPostEffectUISectionsGamma;
      addposteffectuisectionsnoise_proc = AddPostEffectUISectionsNoise;
      addposteffectuisectionsgaussianblur_proc = AddPostEffectUISectionsGaussianBlur;
      addposteffectuisectionshuesatlum_proc = AddPostEffectUISectionsHueSatLum;
      addposteffectuisectionsbricon_proc = AddPostEffectUISectionsBriCon;
      addposteffectuisectionsmultiplier_proc = AddPostEffectUISectionsMultiplier;
      addposteffectuisectionsdespeckle_proc = AddPostEffectUISectionsDespeckle;
      addposteffectuisectionsdithering_proc = AddPostEffectUISectionsDithering;
      addposteffectuisectionswatermark_proc = AddPostEffectUISectionsWatermark;
      addposteffectuisectionstonemappingnone_proc = AddPostEffectUISectionsToneMappingNone;
      addposteffectuisectionstonemappingblackwhitepoint_proc = AddPostEffectUISectionsToneMappingBlackWhitePoint;
      addposteffectuisectionstonemappingLogarithmic_proc = AddPostEffectUISectionsToneMappingLogarithmic;
      addposteffectuisectionstonemappingfilmic_proc = AddPostEffectUISectionsToneMappingFilmic;
      addposteffectuisectionstonemappingfilmicadvanced_proc = AddPostEffectUISectionsToneMappingFilmicAdvanced;
      newrendersettingspage_proc = NewRenderSettingsPage;
      attachrenderposteffectspage_proc = AttachRenderPostEffectsPage;
      createpbrfromfiles_proc = CreatePBRFromFiles;
      addtexturesummarysection_proc = AddTextureSummarySection;
      showunpackembeddedfilesdialog_proc = ShowUnpackEmbeddedFilesDialog;
      newautomaticsection_proc = NewAutomaticSection;
      newplainautomaticholder_proc = NewPlainAutomaticHolder;
      ask_user_for_child_slot_proc = AskUserForChildSlot;
    }
    #endregion

    //////////////////////////////////////////////////////////////////////////////////////////////////
    internal static void SetCppHooks(bool bInitialize)
    {
      if (bInitialize)
      {
        // A new empty list replaces any earlier one, so instances registered before this call can
        // no longer be found by FromSerialNumber.
        UiDynamicAccessBaseList.UiDynamicAccessList = new List<UiDynamicAccessBase>();
        
        // Argument order is fixed by the native declaration and differs from the assignment order
        // in the static constructor; for example, dithering through despeckle come after
        // newrendersettingspage here. Swapping two delegates of the same type, such as two
        // post-effect ones, would still compile but route native calls to the wrong member.
        UnsafeNativeMethods.Rdk_UiDynamicAccess_SetCallbacks(
          addsectionspre_proc
          ,addsectionspost_proc
          ,show_content_new_existing_browser_proc
          ,contenteditortabid_proc
          ,addtextureadjustmentsection_proc
          ,addtwocolorsection_proc
          ,addlocalmapping2dsection_proc
          ,addlocalmapping3dsection_proc
          ,addgraphsection_proc
          ,openfloatingcontenteditordlg_proc
          ,gettagswindow_proc
          ,showdecalmappingstyledialog_proc
          ,showmodalsundialog_proc
          ,showmodalcontenteditordialog_proc
          ,showchooselayersdlg_proc
          ,newrenderframe_proc
          ,showttmappingmesheditordockbar_proc
          ,updatettmappingmesheditordockbar_proc
          ,showrenderingopenfiledlg_proc
          ,showrenderingsavefiledlg_proc
          ,promptforsaveimagefileparams_proc
          ,shownameditemeditdlg_proc
          ,showsmartmergenamecollisiondialog_proc
          ,showpreviewpropertiesdlg_proc
          ,choosecontent_proc
          ,peppickpointonimage_proc
          ,showlayermaterialdialog_proc
          ,promptforimagedragoptionsdlg_proc
          ,promptforopenactionsdlg_proc
          ,display_missing_images_dialog_proc
          ,opennamedviewanimationsettingsdlg_proc
          ,peppickrectangleonimage_proc
          ,showcontentctrlpropdlg_proc
          ,createinplacerenderview_proc
          ,addcontentautomaticuisection_proc
          ,shownamedviewpropertiesdlg_proc
          ,onpluginloaded_proc
          ,addposteffectuisectionsfog_proc
          ,addposteffectuisectionsglow_proc
          ,addposteffectuisectionsbloom_proc
          ,addposteffectuisectionsdof_proc
          ,addposteffectuisectionsgamma_proc
          ,addposteffectuisectionsnoise_proc
          ,addposteffectuisectionsgaussianblur_proc
          ,addposteffectuisectionstonemappingnone_proc
          ,addposteffectuisectionstonemappingblackwhitepoint_proc
          ,addposteffectuisectionstonemappingLogarithmic_proc
          ,addposteffectuisectionstonemappingfilmic_proc
          ,addposteffectuisectionstonemappingfilmicadvanced_proc
          ,newrendersettingspage_proc
          ,addposteffectuisectionsdithering_proc
          ,addposteffectuisectionswatermark_proc
          ,addposteffectuisectionshuesatlum_proc
          ,addposteffectuisectionsbricon_proc
          ,addposteffectuisectionsmultiplier_proc
          ,addposteffectuisectionsdespeckle_proc
          ,attachrenderposteffectspage_proc
          ,newrenderchannelssection_proc
          ,createpbrfromfiles_proc
          ,addtexturesummarysection_proc
          ,showunpackembeddedfilesdialog_proc
          ,newautomaticsection_proc
          ,newplainautomaticholder_proc
          ,ask_user_for_child_slot_proc
          );
      }
      else
      {
        // Passes null in every callback slot, so native code no longer calls into these delegates.
        // The instance list is left as it is.
        UnsafeNativeMethods.Rdk_UiDynamicAccess_SetCallbacks(
          null
          ,null
          ,null
          ,null
          ,null
          ,null
          ,null
          ,null
          ,null
          ,null
          ,null
          ,null
          ,null
          ,null
          ,null
          ,null
          ,null
          ,null
          ,null
          ,null
          ,null
          ,null
          ,null
          ,null
          ,null
          ,null
          ,null
          ,null
          ,null
          ,null
          ,null
          ,null
          ,null
          ,null
          ,null
          ,null
          ,null
          ,null
          ,null
          ,null
          ,null
          ,null
          ,null
          ,null
          ,null
          ,null
          ,null
          ,null
          ,null
          ,null
          ,null
          ,null
          ,null
          ,null
          ,null
          ,null
          ,null
          ,null
          ,null
          ,null
          ,null
          ,null
          ,null
          ,null
          );
      }
    }
  }
}
