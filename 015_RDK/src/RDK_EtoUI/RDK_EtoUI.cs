/*
 * Loads the Eto-based rendering user interface into Rhino. On load it registers per-document
 * panels, post-effect render tabs, native hooks and named callbacks, content UI agents and a PBR
 * texture serializer. It also supplies options, document-properties and object-properties pages,
 * and which of these appear depends on whether the render UI framework is Eto. A static pair of
 * hooks lets native code create a collapsible section holder and later dispose it; between those
 * two calls, ContentUI.UIContentList maps the native pointer to the Eto control. Static helpers
 * turn embedded resources, named with the "RDK.Resources." prefix, into icons and bitmaps. Object
 * manager data is written to and read from the document archive under chunk version 1.0.
 */
using Eto.Drawing;
using Rhino;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.PlugIns;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;
using System;
using System.Collections.Generic;
using System.IO;
using Rhino.FileIO;
using Rhino.UI.Controls;
using RDK.Controls;
using System.Reflection;
using Eto.Forms;
using Rhino.DocObjects;
using Rhino.Commands;
using Rhino.DocObjects.Tables;
using Rhino.Render;
using Rhino.ObjectManager;
using Rhino.Resources;
using Rhino.Runtime;
using RDK.ContentUIAgent;
using RDK.Panels;
using RDK.Panels.ContentEditor;
using RDK.Panels.LibrariesDlg;
using RDK.Panels.LibsFileExp;
using RDK.Panels.ObjectManager;
using RDK.Panels.Render;
using RDK.Panels.Snapshots;
using RDK.Panels.UVEditor;
using RDK.Panels.GroundPlane;
using RDK.Panels.DecalsPropertiesPage;
using RDK.Panels.MeshModifiers.CurvePiping;
using RDK.Panels.MeshModifiers.Thickening;
using RDK.Panels.MeshModifiers.EdgeSoftening;
using RDK.Panels.MeshModifiers.ShutLining;
using RDK.Panels.MeshModifiers.Displacement;
using RDK.Panels.NamedItems;
using RDK.Panels.ObjectMaterialPropertiesPage;
using RDK.Panels.RenderSettingsOptionsDialog;
using RDK.Rendering;
using RDK.Serializers;
using RDK.UiDynamicAccess;
using System.Drawing;

namespace RDK_EtoUI
{
  using SnapshotsPanel = RDK.Panels.NamedItems.SnapshotsPanel;
  using LibrariesDlg = RDK.Panels.LibsFileExp.LibrariesDlg;
  using LibrariesViewModel = RDK.Panels.LibsFileExp.LibrariesViewModel;
  using LibrariesOptionsDialogPage = RDK.Panels.LibsFileExp.LibrariesOptionsDialogPage;
  using CurvePipingPropertiesPage = RDK.Panels.MeshModifiers.CurvePiping.CurvePipingPropertiesPage;
  ///<summary>
  /// <para>Every RhinoCommon .rhp assembly must have one and only one PlugIn-derived
  /// class. DO NOT create instances of this class yourself. It is the
  /// responsibility of Rhino to create an instance of this class.</para>
  ///</summary>
  public class RDK_EtoUIPlugIn : Rhino.PlugIns.PlugIn
  {
    /// <summary>Whether the render settings show their presets sections (the presets, studio, exterior and interior
    /// sections hide while it is false).</summary>
    internal static bool g_render_presets;

    /// <summary>
    /// Serializer for PBR texture content. OnLoad creates it and registers it under the plug-in Id,
    /// and this field keeps it afterwards.
    /// </summary>
    private PBRTextureIOContentSerializer m_pbr_zip_content_io;
    /// <summary>
    /// Get an image
    /// </summary>
    /// <param name="resourceName"></param>
    /// <returns></returns>
    public static System.Drawing.Image GetImage(string resourceName)
    {
      // Callers pass only the name after the prefix, so "foo.png" is looked up as
      // "RDK.Resources.foo.png" in this assembly.
      string img_name = "RDK.Resources." + resourceName;
      return DrawingUtilities.ImageFromResource(img_name, typeof(RDK_EtoUIPlugIn).Assembly);
    }
    /// <summary>
    /// Icon to Eto.Drawing.Bitmap
    /// </summary>
    /// <param name="filename"></param>
    /// <param name="height"></param>
    /// <param name="width"></param>
    /// <returns></returns>
    public static Eto.Drawing.Bitmap IconToEtoBitmapSize(string filename, int height, int width)
    {
      // The parameters are height then width, but the Eto constructor takes width then height. So
      // (name, 16, 32) gives a bitmap 32 wide and 16 tall, resampled from the resource bitmap.
      return new Eto.Drawing.Bitmap(Eto.Drawing.Bitmap.FromResource("RDK.Resources." + filename), width, height, Eto.Drawing.ImageInterpolation.Default);
    }
    /// <summary>
    /// Svg to Eto.Drawing.Icon
    /// </summary>
    /// <param name="filename"></param>
    /// <param name="size"></param>
    /// <returns></returns>
    public static Eto.Drawing.Icon SvgToEtoIcon(string filename, int size = 16)
    {
      // The SVG resource is rendered at the base size and becomes the scale 1 frame. If this first
      // render returns null, the method returns null and makes no icon.
      var result = ImageResources.CreateEtoBitmap("RDK.Resources." + filename,
        typeof(RDK_EtoUIPlugIn).Assembly, size, size);
      if (result == null)
        return null;

      var icon_frames = new List<IconFrame>() {
        new IconFrame(1, result)
      };
      // A second frame at double size (32x32 when size is 16) is added as the scale 2 frame. If it
      // can't be rendered, the icon still has its scale 1 frame.
      result = ImageResources.CreateEtoBitmap("RDK.Resources." + filename,
        typeof(RDK_EtoUIPlugIn).Assembly, 2 * size, 2 * size);
      if (result != null)
        icon_frames.Add(new IconFrame(2, result));

      return new Eto.Drawing.Icon(icon_frames.ToArray());
    }
    /// <summary>
    /// Icon to Eto.Drawing.Bitmap
    /// </summary>
    /// <param name="filename"></param>
    /// <param name="size"></param>
    /// <returns></returns>
    public static Eto.Drawing.Bitmap IconToEtoBitmap(string filename, int size = 16)
    {
      // Square form of IconToEtoBitmapSize: the resource bitmap is resampled to size by size,
      // 16x16 by default.
      return new Eto.Drawing.Bitmap(Eto.Drawing.Bitmap.FromResource("RDK.Resources." + filename), size, size, Eto.Drawing.ImageInterpolation.Default);
    }
    /// <summary>
    /// Get an icon
    /// </summary>
    /// <param name="resourceName"></param>
    /// <returns></returns>
    public static System.Drawing.Icon GetIcon(string resourceName)
    {
      // Loads the icon at the default size chosen by DrawingUtilities; the overload below asks for
      // a specific size.
      return DrawingUtilities.IconFromResource("RDK.Resources." + resourceName, typeof(RDK_EtoUIPlugIn).Assembly);
    }
    /// <summary>
    /// Get an icon
    /// </summary>
    /// <param name="resourceName"></param>
    /// <param name="size"></param>
    /// <returns></returns>
    public static System.Drawing.Icon GetIcon(string resourceName, System.Drawing.Size size)
    {
      // Same resource prefix and assembly as the other helpers, with the requested pixel size
      // passed through.
      return DrawingUtilities.IconFromResource("RDK.Resources." + resourceName, size, typeof(RDK_EtoUIPlugIn).Assembly);
    }
    /// <summary>
    /// Convert an icon to a specified sized bitmap
    /// </summary>
    /// <param name="icon"></param>
    /// <param name="size"></param>
    /// <returns></returns>
    public static System.Drawing.Bitmap ConvertIconToBitmap(System.Drawing.Icon icon, System.Drawing.Size size)
    {
      // A null icon gives null rather than an empty bitmap, so callers must check the result.
      if (null != icon)
      {
        // The bitmap is created before the Graphics object and outlives it. The Graphics is
        // disposed at the end of the using block, and the caller owns the returned bitmap.
        var result = new System.Drawing.Bitmap(size.Width, size.Height);
        using (var graphics = System.Drawing.Graphics.FromImage(result))
        {
          // Clearing to transparent first keeps any area the icon doesn't paint see-through.
          graphics.Clear(System.Drawing.Color.Transparent);
          // The icon is stretched to fill the whole target rectangle, so a 16x16 icon drawn into a
          // 32x32 size is scaled up twice.
          graphics.DrawIcon(icon, new System.Drawing.Rectangle(0, 0, size.Width, size.Height));
        }
        return result;
      }
      else
        return null;
    }
    /// <summary>
    /// Get a bitmap
    /// </summary>
    /// <param name="resourceName"></param>
    /// <param name="bitmapSize"></param>
    /// <returns></returns>
    public static System.Drawing.Bitmap GetBitmap(string resourceName, System.Drawing.Size bitmapSize)
    {
      // Reads an icon resource and returns it as a bitmap of bitmapSize, using the same prefix and
      // assembly as the other helpers.
      return DrawingUtilities.BitmapFromIconResource("RDK.Resources." + resourceName, bitmapSize, typeof(RDK_EtoUIPlugIn).Assembly);
    }
    public static bool g_bSnapshotsIcon = false;

    /// <summary>
    /// The delegate is kept in a static field so that it is not collected while native code still
    /// holds the callback installed in OnLoad.
    /// </summary>
    private static Rhino.UI.Controls.CollapsibleSectionHolderImpl.CREATEFROMCPPPROC _createUIHolderHook =
      new Rhino.UI.Controls.CollapsibleSectionHolderImpl.CREATEFROMCPPPROC(CreateUIHolderHook);

    /// <summary>
    /// Native code calls this to create a collapsible section holder. If a content UI pointer is
    /// given, the holder is stored in ContentUI.UIContentList under that pointer. The holder's own
    /// native pointer is returned, and DisposeUIHolder later receives it back.
    /// </summary>
    static IntPtr CreateUIHolderHook(IntPtr hwndParent, IntPtr contentUIPointer)
    {
      ICollapsibleSectionHolder holder = new EtoCollapsibleSectionHolder2();
      // A zero content UI pointer still creates a holder, but nothing is recorded for it in the
      // list.
      if (contentUIPointer != IntPtr.Zero)
        ContentUI.UIContentList[contentUIPointer] = holder as Eto.Forms.Control;
      return ((IHasCppImplementation)holder).CppPointer;
    }

    /// <summary>
    /// Kept in a static field so the handler registered by name in OnLoad stays reachable for the
    /// plug-in's lifetime.
    /// </summary>
    private static EventHandler<Rhino.Runtime.NamedParametersEventArgs> _disposeUIHolderHook =
      new EventHandler<Rhino.Runtime.NamedParametersEventArgs>(DisposeUIHolder);

    /// <summary>
    /// Counterpart of CreateUIHolderHook, called through the named callback
    /// "RDK_EtoUIPlugIn.DisposeUIHolder". Native code passes the content id, the editor id and the
    /// holder pointer as named parameters.
    /// </summary>
    private static void DisposeUIHolder(object sender, Rhino.Runtime.NamedParametersEventArgs e)
    {
      Guid ui_content_id;
      Guid editor_id;
      IntPtr holder_pointer;
      // The body runs only if all three parameters are present and the pointer is non-zero. Any
      // other call does nothing.
      if (e.TryGetGuid("id", out ui_content_id) &&
        e.TryGetGuid("editor_id", out editor_id) &&
        e.TryGetUnmangedPointer("pointer", out holder_pointer) &&
        holder_pointer != IntPtr.Zero)
      {
        // The control is removed from ContentUI by the content and editor ids, then the pointer
        // entry added by CreateUIHolderHook is removed. Only after that is the control disposed.
        var control = ContentUI.RemoveControl(ui_content_id, editor_id);
        ContentUI.UIContentList.Remove(holder_pointer);
        control.Dispose();
      }
    }

    protected override LoadReturnCode OnLoad(ref string errorMessage)
    {
      // Panels, tabs, callbacks and extensions are registered only when the base load reports
      // Success.
      var code = base.OnLoad(ref errorMessage);
      if (code == LoadReturnCode.Success)
      {
        Rhino.UI.Controls.FactoryBase.Register(this);
        // Native code can now create Eto holders through the hook. The next line registers the
        // dispose step by name, so both directions are set up before any holder exists.
        UnsafeNativeMethods.RHC_Rdk_UiHolder_SetPlatformCallbacks(_createUIHolderHook);
        HostUtils.RegisterNamedCallback("RDK_EtoUIPlugIn.DisposeUIHolder", _disposeUIHolderHook);

        Type type = typeof(RdkLightsPanel);
        // Each panel here is registered as PerDoc, so Rhino keeps a separate instance for each
        // document. The caption is localized with a fixed string id.
        Rhino.UI.Panels.RegisterPanel(this, type, Localization.LocalizeString("Lights", 71),
          null, ResourceIds.Tabs_TabLightManagerIcoSvg, PanelType.PerDoc);

        Rhino.UI.Panels.RegisterPanel(this, typeof(NamedViewsPanel),
          NamedViewsPanel.Name(), null, ResourceIds.Tabs_TabNamedViewsSvg, Rhino.UI.PanelType.PerDoc);

        Type namedPanel = typeof(NamedCPlanesPanel);
        Panels.RegisterPanel(this, namedPanel, NamedCPlanesPanel.Name(),
          null, ResourceIds.Tabs_TabNamedCPlanesSvg, Rhino.UI.PanelType.PerDoc);

        Rhino.UI.Panels.RegisterPanel(this, typeof(SnapshotsPanel),
          SnapshotsPanel.Name(), null, ResourceIds.Tabs_TabSnapshotSvg, Rhino.UI.PanelType.PerDoc);

        Rhino.UI.Panels.RegisterPanel(this, typeof(NamedPositionsPanel),
          NamedPositionsPanel.Name(), null, ResourceIds.Tabs_TabNamedPositionsSvg, Rhino.UI.PanelType.PerDoc);

        string caption = Localization.LocalizeString("Libraries", 2186);
        Type librariesDlgType = typeof(LibrariesDlg);
        Panels.RegisterPanel(this, librariesDlgType, caption,
          null, ResourceIds.Tabs_TabLibrariesSvg, Rhino.UI.PanelType.PerDoc);

        Type contentBlockDlg = typeof(BlockContentDlg);
        Rhino.UI.Panels.RegisterPanel(this, contentBlockDlg, BlockContentDlg.PanelTitle,
          null, ResourceIds.Svg_DraftingSymbols24x24Svg, Rhino.UI.PanelType.PerDoc);

        // The flag starts true on macOS. Setting the environment variable RHINO_ETO_FILE_EXPLORER
        // to exactly "1" turns it on on other platforms as well.
        bool bUseFileExplorerOnWindows = HostUtils.RunningOnOSX;
        if (System.Environment.GetEnvironmentVariable("RHINO_ETO_FILE_EXPLORER") == "1")
          bUseFileExplorerOnWindows = true;

        // Only when the flag is set is the LibrariesDlgOld panel registered, under the caption
        // "File Explorer".
        if (bUseFileExplorerOnWindows)
        {
          caption = Localization.LocalizeString("File Explorer", 2041);
          Type fileExplorerType = typeof(LibrariesDlgOld);
          Rhino.UI.Panels.RegisterPanel(this, fileExplorerType, caption, null, ResourceIds.Svg_FileExplorerSvg, Rhino.UI.PanelType.PerDoc);
        }

        // The three post-effect stages are registered as render tabs, each with its own tab type,
        // localized caption and SVG icon. All three pass uuidUniversal as the second argument.
        RenderTabs rt = new RenderTabs();
                // Post Effects
                rt.RegisterTab(this, typeof(EarlyPostEffectTab),
        uuidUniversal, Localization.LocalizeString("Post Effects", 1542),
                  RhinoUiServiceLocater.DialogService.IconFromResourceId(typeof(ImageResources).Assembly, ResourceIds.Svg_renderPostEffectsNewSvg));

                // Tone Mapping
                rt.RegisterTab(this, typeof(ToneMappingPostEffectTab),
        uuidUniversal, Localization.LocalizeString("Tone Mapping", 1543),
                                    RhinoUiServiceLocater.DialogService.IconFromResourceId(typeof(ImageResources).Assembly, ResourceIds.Svg_renderToneMappingSvg));


                // Final Pass
                rt.RegisterTab(this, typeof(LatePostEffectTab),
        uuidUniversal, Localization.LocalizeString("Final Pass", 1544),
                                    RhinoUiServiceLocater.DialogService.IconFromResourceId(typeof(ImageResources).Assembly, ResourceIds.Svg_renderFinalPassSvg));

        // The material, environment, texture, rendering, sun and ground plane panels are
        // registered only when the render UI framework is Eto.
        if (Rhino.Render.Utilities.UiFramework == Rhino.Render.Utilities.UiFrameworks.Eto)
          RegisterPanels();

        // Block Definitions panel
        caption = Localization.LocalizeString("Block Definitions", 535);
        // The Block Definitions panel is registered for every UI framework, after the Eto-only
        // panels.
        Type blocksType = typeof(ObjectManagerBlocksPanel);
        Rhino.UI.Panels.RegisterPanel(this, blocksType, caption, null, ResourceIds.Svg_ObjectManagerBlocksSvg, Rhino.UI.PanelType.PerDoc);

        // Called last in the success branch, with this plug-in's Id.
        UnsafeNativeMethods.Rdk_RegisterExtensions(Id);
      }

      // Each SetCppHooks(true) call connects a managed UI class to native code. If one throws, the
      // calls after it in this block are skipped. The exception is swallowed, so OnLoad still goes
      // on to the serializer, agents and callbacks below.
      try
      {
        SnapshotsUI.SetCppHooks(true);
        RDK.Controls.BreadCrumbUI.BreadCrumbImpl.SetCppHooks(true);
        RDK.Controls.NewContentControlUI.NewContentCtrlImpl.SetCppHooks(true);
        RDK.Controls.ThumbnailUI.ThumbnailListImpl.SetCppHooks(true);
        ContentUIAgentBase.SetCppHooks(true);
        UiDynamicAccessBase.SetCppHooks(true);
        RDK.Controls.UIsWithController.UiWithController.SetCppHooks(true);
        GenericController.SetCppHooks(true);

        RenderFrame.SetCppHooks(true);
        RDK.AnimationTools.AnimationToolsAccess.SetCppHooks(true);
        RDK.Controls.MenuBase.SetCppHooks(true);
        RDK.DataSources.DataSourceBase.SetCppHooks(true);
        RDK.DataSources.ColorDataSourceBase.SetCppHooks(true);
      }
      catch
      { }

      // The serializer is created after the hooks, registered under the plug-in Id and kept in
      // m_pbr_zip_content_io.
      m_pbr_zip_content_io = new PBRTextureIOContentSerializer();
      m_pbr_zip_content_io.RegisterSerializer(Id);

      // Registers the render content types defined in this plug-in's assembly.
      RenderContent.RegisterContent(this);

      // These four content UI agents and the dynamic access object are registered for any UI
      // framework. The block below adds agents for the built-in materials, environment and
      // textures only under Eto.
      RdkUiDynamicAccessRegistrar.RdkContentUIAgentRegister(new PBRUIAgent());
      RdkUiDynamicAccessRegistrar.RdkContentUIAgentRegister(new DoubleSidedMaterialUIAgent());
      RdkUiDynamicAccessRegistrar.RdkContentUIAgentRegister(new EmissionMaterialUIAgent());
      RdkUiDynamicAccessRegistrar.RdkUiDynamicAccessRegister(new UIDynamicAccess());
      RdkUiDynamicAccessRegistrar.RdkContentUIAgentRegister(new DisplayAttributeMaterialUIAgent());




      if (Rhino.Render.Utilities.UiFramework == Rhino.Render.Utilities.UiFrameworks.Eto)
      {
        RdkUiDynamicAccessRegistrar.RdkContentUIAgentRegister(new BasicEnvironmentUIAgent());
        RdkUiDynamicAccessRegistrar.RdkContentUIAgentRegister(new PictureMaterialUIAgent());
        RdkUiDynamicAccessRegistrar.RdkContentUIAgentRegister(new PlasterMaterialUIAgent());
        RdkUiDynamicAccessRegistrar.RdkContentUIAgentRegister(new PlasticMaterialUIAgent());
        RdkUiDynamicAccessRegistrar.RdkContentUIAgentRegister(new GemMaterialUIAgent());
        RdkUiDynamicAccessRegistrar.RdkContentUIAgentRegister(new GlassMaterialUIAgent());
        RdkUiDynamicAccessRegistrar.RdkContentUIAgentRegister(new MetalMaterialUIAgent());
        RdkUiDynamicAccessRegistrar.RdkContentUIAgentRegister(new PaintMaterialUIAgent());
        RdkUiDynamicAccessRegistrar.RdkContentUIAgentRegister(new CustomMaterialUIAgent());
        RdkUiDynamicAccessRegistrar.RdkContentUIAgentRegister(new TwoDCheckerTextureUIAgent());
        RdkUiDynamicAccessRegistrar.RdkContentUIAgentRegister(new ThreedCheckerTextureUIAgent());
        RdkUiDynamicAccessRegistrar.RdkContentUIAgentRegister(new BlendTextureUIAgent());
        RdkUiDynamicAccessRegistrar.RdkContentUIAgentRegister(new DotTextureUIAgent());
        RdkUiDynamicAccessRegistrar.RdkContentUIAgentRegister(new fBmTextureUIAgent());
        RdkUiDynamicAccessRegistrar.RdkContentUIAgentRegister(new GradientTexturelUIAgent());
        RdkUiDynamicAccessRegistrar.RdkContentUIAgentRegister(new GraniteTextureUIAgent());
        RdkUiDynamicAccessRegistrar.RdkContentUIAgentRegister(new GridTextureUIAgent());
        RdkUiDynamicAccessRegistrar.RdkContentUIAgentRegister(new MarbleTextureUIAgent());
        RdkUiDynamicAccessRegistrar.RdkContentUIAgentRegister(new MaskTextureUIAgent());
        RdkUiDynamicAccessRegistrar.RdkContentUIAgentRegister(new NoiseTextureUIAgent());
        RdkUiDynamicAccessRegistrar.RdkContentUIAgentRegister(new PerlinMarbleTextureUIAgent());
        RdkUiDynamicAccessRegistrar.RdkContentUIAgentRegister(new TileTextureUIAgent());
        RdkUiDynamicAccessRegistrar.RdkContentUIAgentRegister(new BitmapTextureUIAgent());
        RdkUiDynamicAccessRegistrar.RdkContentUIAgentRegister(new HDRTextureUIAgent());
        RdkUiDynamicAccessRegistrar.RdkContentUIAgentRegister(new SimpleBitmapTextureUIAgent());
        RdkUiDynamicAccessRegistrar.RdkContentUIAgentRegister(new SingleColorTextureUIAgent());
        RdkUiDynamicAccessRegistrar.RdkContentUIAgentRegister(new StuccoTextureUIAgent());
        RdkUiDynamicAccessRegistrar.RdkContentUIAgentRegister(new TurbulenceTextureUIAgent());
        RdkUiDynamicAccessRegistrar.RdkContentUIAgentRegister(new WavesTextureUIAgent());
        RdkUiDynamicAccessRegistrar.RdkContentUIAgentRegister(new WoodTextureUIAgent());
        RdkUiDynamicAccessRegistrar.RdkContentUIAgentRegister(new ResampleTextureUIAgent());
        RdkUiDynamicAccessRegistrar.RdkContentUIAgentRegister(new PerturbingTextureUIAgent());
        RdkUiDynamicAccessRegistrar.RdkContentUIAgentRegister(new ExposureTextureUIAgent());
        RdkUiDynamicAccessRegistrar.RdkContentUIAgentRegister(new ProjectionChangerTextureUIAgent());
        RdkUiDynamicAccessRegistrar.RdkContentUIAgentRegister(new TextureAdjustementTextureUIAgent());

      }

      // Native code reaches these handlers by their string names, so each name must match the one
      // native code calls.
      HostUtils.RegisterNamedCallback("RDK_EtoUI.ContentUI.AddEtoControl", ContentUI.AddEtoControl);
      HostUtils.RegisterNamedCallback("HUD.ShowTooltip", HUD.ShowToolTip);

      HostUtils.RegisterNamedCallback("UVEditor.SelectedCount", UVEditorView.UVEditorSelectedCountCallback);
      HostUtils.RegisterNamedCallback("BakeCommandDlg.ShowBakeCommandDlg", RDK.Panels.BakeCommandDlg.BakeCommandDlg.ShowBakeCommandDlg);

      // These getters are called once at load and their return values are discarded.
      RDK.Controls.Definitions.DecalsPanelSettings.GetDecalsSplitterPosition();
      RDK.Controls.Definitions.DragOfset.GetSetting();
      RDK.Controls.Definitions.LightsPanelSettings.GetShowLightsOnLayersOff();
      RDK.Controls.Definitions.LightsPanelSettings.GetShowGroups();
      RDK.Controls.Definitions.LightsPanelSettings.GetSelectionToViewport();

      LibrariesDlg.InitializeGetLanguage();

      // Registers the custom render sizes setting while the plug-in loads.
      RdkRenderingViewModel.RegisterCustomRenderSizesSetting();

      RDK.Utilities.RdkUtilities.RegisterImageEditorSetting();
      LibrariesViewModel.GetShowFilesRecursive();

      return code;
    }

    void OnAddCustomUISections(object sender, AddCustomUISectionsEventArgs args)
    {
    }

    protected override void OnShutdown()
    {
      // The base shutdown runs first. Object manager state is then cleaned up, and any generic
      // controllers that remain are disposed.
      base.OnShutdown();
      Rhino.ObjectManager.ObjectManager.CleanUp();
      RDK.Controls.GenericController.DisposeRemaining();
    }

    /// <summary>
    /// Called from OnLoad only when the UI framework is Eto. The six render-related editor panels
    /// are registered PerDoc, each with a localized caption and tab icon.
    /// </summary>
    private void RegisterPanels()
    {
      Type MaterialEditorDlg = typeof(EtoMaterialEditorDlg);
      Panels.RegisterPanel(this, MaterialEditorDlg, Localization.LocalizeString("Materials", 792),
        null, ResourceIds.Tabs_PropMaterialSvg, PanelType.PerDoc);

      string caption = Localization.LocalizeString("Environments", 793);
      Type EnvironmentsEditor = typeof(EtoEnvironmentEditorDlg);
      Panels.RegisterPanel(this, EnvironmentsEditor, caption,
        null, ResourceIds.Tabs_TabEnvironmentsSvg, Rhino.UI.PanelType.PerDoc);

      caption = Localization.LocalizeString("Textures", 804);
      Type TexturesEditor = typeof(EtoTextureEditorDlg);
      Panels.RegisterPanel(this, TexturesEditor, caption,
        null, ResourceIds.Tabs_TabTexturesSvg, Rhino.UI.PanelType.PerDoc);

      caption = Localization.LocalizeString("Rendering", 805);
      Type RenderingPanel = typeof(RenderSettingsPanel);
      Panels.RegisterPanel(this, RenderingPanel, caption,
        null, ResourceIds.Tabs_TabRenderSettingsSvg, Rhino.UI.PanelType.PerDoc);

      Rhino.UI.Panels.RegisterPanel(this, typeof(SunPanel),
        Localization.LocalizeString("Sun", 815), null, ResourceIds.Tabs_TabSunSvg, Rhino.UI.PanelType.PerDoc);

      caption = Localization.LocalizeString("Ground Plane", 816);
      Type groundPlaneDlgType = typeof(GroundPlaneDlg);
      Panels.RegisterPanel(this, groundPlaneDlgType, caption,
        null, ResourceIds.Tabs_TabGroundPlaneSvg, Rhino.UI.PanelType.PerDoc);
    }

    /// <summary>
    /// Passed as the second argument to RegisterTab for all three post-effect tabs in OnLoad.
    /// </summary>
    private static readonly Guid uuidUniversal = new Guid("{99999999-9999-9999-9999-999999999999}");

    public override Rhino.PlugIns.PlugInLoadTime LoadTime
    {
      // Loading at startup runs OnLoad when Rhino starts, so the panels, hooks and named callbacks
      // exist before any document UI asks for them.
      get { return PlugInLoadTime.AtStartup; }
    }

    protected override void CreateCommands()
    {
      base.CreateCommands();
      // Reads the names of the resources embedded in this assembly after the base commands are
      // created.
      string[] rcs = this.Assembly.GetManifestResourceNames();
    }

    public RdkLightsPanel UserControl { get; set; }

    /// <summary>
    /// Under Eto on macOS, the render settings pages and a post effects page for this document are
    /// added ahead of the base pages. Anywhere else, only the base pages are added.
    /// </summary>
    protected override void DocumentPropertiesDialogPages(Rhino.RhinoDoc doc, List<OptionsDialogPage> pages)
    {
      if (Rhino.Render.Utilities.UiFramework == Rhino.Render.Utilities.UiFrameworks.Eto)
      {
        if (HostUtils.RunningOnOSX)
        {
          // The post effects page is given the document's RuntimeSerialNumber, which identifies
          // the document the page works on.
          RenderSettingsOptionsDialogPage.DocumentPropertiesDialogPages(doc, pages);
          // Post effect settings
          pages.Add(new RenderingPostEffectsOptionsDialogPage(doc.RuntimeSerialNumber));
        }
      }
      base.DocumentPropertiesDialogPages(doc, pages);
    }

    protected override void OptionsDialogPages(List<OptionsDialogPage> pages)
    {
      // The libraries, block content and file explorer option pages are added only under Eto. In
      // both cases the base pages follow.
      if (Rhino.Render.Utilities.UiFramework == Rhino.Render.Utilities.UiFrameworks.Eto)
      {
        LibrariesOptionsDialogPage LibrariesOpDialog = new LibrariesOptionsDialogPage();
        pages.Add(LibrariesOpDialog);
        BlockContentOptionsDialogPage BlockContentOpDialog = new BlockContentOptionsDialogPage();
        pages.Add(BlockContentOpDialog);

        FileExplorerOptionsDialogPage FileExplorerOpDialog = new FileExplorerOptionsDialogPage();
        pages.Add(FileExplorerOpDialog);
      }
      base.OptionsDialogPages(pages);
    }

    protected override void ObjectPropertiesPages(Rhino.UI.ObjectPropertiesPageCollection collection)
    {
      // Both branches add the focal blur and post effects pages and set
      // RdkEtoUiEnableCommand.Instance.Use. Only Eto sets Use to true and adds the safe frame,
      // material, decals and the five mesh modifier pages.
      if (Rhino.Render.Utilities.UiFramework == Rhino.Render.Utilities.UiFrameworks.Eto)
      {
        RdkEtoUiEnableCommand.Instance.Use = true;
        collection.Add(new RDK.Panels.SafeFrameViewportPropertiesPage.SafeFrameViewportPropertiesPage());
        collection.Add(new RDK.Panels.FocalBlurViewportPropertiesPage.FocalBlurViewportPropertiesPage());
        collection.Add(new ObjectMaterialPropertiesPage());
        collection.Add(new DecalsPropertiesPage());
        collection.Add(new CurvePipingPropertiesPage());
        collection.Add(new ThickeningPropertiesPage());
        collection.Add(new EdgeSofteningPropertiesPage());
        collection.Add(new ShutLiningPropertiesPage());
        collection.Add(new DisplacementPropertiesPage());
        collection.Add(new PostEffectsPropertiesPage());
      }
      else
      {
        // Outside Eto, just two pages are added, and Use is set to false.
        collection.Add(new RDK.Panels.FocalBlurViewportPropertiesPage.FocalBlurViewportPropertiesPage());
        RdkEtoUiEnableCommand.Instance.Use = false;
        collection.Add(new PostEffectsPropertiesPage());
      }
    }

    protected override bool ShouldCallWriteDocument(FileWriteOptions options)
    {
      // Writes are skipped for geometry-only or selected-only saves, for a missing document, and
      // for a document without object manager data. Returning false means WriteDocument is not
      // called for that save.
      if (options.WriteGeometryOnly || options.WriteSelectedObjectsOnly)
        return false;

      var doc = options.RhinoDoc;
      if (doc == null)
        return false;

      if (!ObjectManagerDocumentData.HasData(doc))
        return false;

      return true;
    }

    protected override void WriteDocument(RhinoDoc doc, BinaryArchiveWriter archive, FileWriteOptions options)
    {
      // The version 1.0 written here is what ReadDocument checks before it reads the data.
      archive.Write3dmChunkVersion(1, 0);
      ObjectManagerDocumentData.Write(doc, archive);
    }

    protected override void ReadDocument(RhinoDoc doc, BinaryArchiveReader archive, FileReadOptions options)
    {
      // Files that are inserted or imported are ignored, so the data is read only when neither
      // insert nor import mode is set.
      if (options.InsertMode || options.ImportMode)
        return;

      int major;
      int minor;
      // The version chunk must be read before the data, mirroring the order in WriteDocument.
      archive.Read3dmChunkVersion(out major, out minor);

      // Any other version, for example 1.1 or 2.0, returns without reading the object manager
      // data.
      if (major != 1 || minor != 0)
        return;

      ObjectManagerDocumentData.Read(doc, archive);
    }
  }

  /// <summary>
  /// A panel whose entire content is a single button labelled "Hello".
  /// </summary>
  internal class MyTestViewPageCtrl : Eto.Forms.Panel
  {
    public MyTestViewPageCtrl()
    {
      var but = new Eto.Forms.Button { Text = "Hello" };
      var tbl_panel = but;

      Content = tbl_panel;
    }
  }

  /// <summary>
  /// Object properties page with the English title "MyTestViewPage". It has no icon and uses the
  /// Decal page type.
  /// </summary>
  internal class MyTestViewPage : Rhino.UI.ObjectPropertiesPage
  {
    public override string EnglishPageTitle
    {
      get { return "MyTestViewPage"; }
    }

    public override System.Drawing.Icon PageIcon(System.Drawing.Size sizeInPixels)
    {
      return null;
    }

    public override object PageControl
    {
      // A new MyTestViewPageCtrl is created each time PageControl is read.
      get { return new MyTestViewPageCtrl(); }
    }

    public override PropertyPageType PageType
    {
      get { return PropertyPageType.Decal; }
    }
  }
}
