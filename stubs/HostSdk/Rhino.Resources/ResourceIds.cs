// Stand-in for the host SDK's icon resource names.
namespace Rhino.Resources
{
  public static class ResourceIds
  {
    public const string StartDebuggingIco = "StartDebuggingIco";

    public const string NotificationsDefaultPanelIco = "NotificationsDefaultPanelIco";

    public const string NotificationsInfoPanelIco = "NotificationsInfoPanelIco";

    public const string NotificationsWarningPanelIco = "NotificationsWarningPanelIco";

    public const string NotificationsSeriousPanelIco = "NotificationsSeriousPanelIco";

    public const string NamedSelectionsIco = "NamedSelectionsIco";

    public const string HelpPng = "HelpPng";

    public const string CopyGrayPng = "CopyGrayPng";

    public const string CopyPng = "CopyPng";

    public const string DeleteGrayPng = "DeleteGrayPng";

    public const string DeletePng = "DeletePng";

    public const string ExportPng = "ExportPng";

    public const string GearGrayPng = "GearGrayPng";

    public const string GearWhitePng = "GearWhitePng";

    public const string ImportPng = "ImportPng";

    public const string LayerStateManagerIco = "LayerStateManagerIco";

    public const string LayerstatePng = "LayerstatePng";

    public const string LayoutPng = "LayoutPng";

    public const string NewPng = "NewPng";

    public const string PluginSortDownGrayPng = "PluginSortDownGrayPng";

    public const string PluginSortDownPng = "PluginSortDownPng";

    public const string PluginSortUpGrayPng = "PluginSortUpGrayPng";

    public const string PluginSortUpPng = "PluginSortUpPng";

    public const string PrintPng = "PrintPng";

    public const string RestoreGrayPng = "RestoreGrayPng";

    public const string RestorePng = "RestorePng";

    public const string NamedSelectionsObjectPng = "NamedSelectionsObjectPng";

    public const string StartWithoutDebugingIco = "StartWithoutDebugingIco";

    public const string LicenseDiscovery_anotherKeyPng = "LicenseDiscovery_anotherKeyPng";

    public const string LicenseDiscovery_assignToAccountPng = "LicenseDiscovery_assignToAccountPng";

    public const string LicenseDiscovery_assignToComputerPng = "LicenseDiscovery_assignToComputerPng";

    public const string LicenseDiscovery_emailIconPng = "LicenseDiscovery_emailIconPng";

    public const string LicenseDiscovery_emailPng = "LicenseDiscovery_emailPng";

    public const string LicenseDiscovery_enterAnotherKey2xPng = "LicenseDiscovery_enterAnotherKey2xPng";

    public const string LicenseDiscovery_enterLicenseKeyPng = "LicenseDiscovery_enterLicenseKeyPng";

    public const string LicenseDiscovery_enterPreviousLicenseKeyPng = "LicenseDiscovery_enterPreviousLicenseKeyPng";

    public const string LicenseDiscovery_errorIconPng = "LicenseDiscovery_errorIconPng";

    public const string LicenseDiscovery_genericErrorIconPng = "LicenseDiscovery_genericErrorIconPng";

    public const string LicenseDiscovery_licenseFoundPng = "LicenseDiscovery_licenseFoundPng";

    public const string LicenseDiscovery_licenseInUsePng = "LicenseDiscovery_licenseInUsePng";

    public const string LicenseDiscovery_loginPng = "LicenseDiscovery_loginPng";

    public const string LicenseDiscovery_logoutPng = "LicenseDiscovery_logoutPng";

    public const string LicenseDiscovery_notFoundPng = "LicenseDiscovery_notFoundPng";

    public const string LicenseDiscovery_previousLicenseArrowPng = "LicenseDiscovery_previousLicenseArrowPng";

    public const string LicenseDiscovery_readyToAssignPng = "LicenseDiscovery_readyToAssignPng";

    public const string LicenseDiscovery_readyToMovePng = "LicenseDiscovery_readyToMovePng";

    public const string LicenseDiscovery_readyToValidatePng = "LicenseDiscovery_readyToValidatePng";

    public const string LicenseDiscovery_removeLicenseKeyPng = "LicenseDiscovery_removeLicenseKeyPng";

    public const string LicenseDiscovery_searchingPng = "LicenseDiscovery_searchingPng";

    public const string LicenseDiscovery_sendemailPng = "LicenseDiscovery_sendemailPng";

    public const string LicenseDiscovery_validationSuccessPng = "LicenseDiscovery_validationSuccessPng";

    public const string LicenseDiscovery_wrongEmailPng = "LicenseDiscovery_wrongEmailPng";

    public const string LicenseDiscovery_zooIconPng = "LicenseDiscovery_zooIconPng";

    public const string LicenseDiscovery_zooPng = "LicenseDiscovery_zooPng";

    public const string QuestionPng = "QuestionPng";

    public const string BoxEditIco = "BoxEditIco";

    public const string DraftAngleDarkPng = "DraftAngleDarkPng";

    public const string DraftAnglePng = "DraftAnglePng";

    public const string MeshRepairIco = "MeshRepairIco";

    public const string MoveUVNIco = "MoveUVNIco";

    public const string PointDeviationIco = "PointDeviationIco";

    public const string TextFunctionPng = "TextFunctionPng";

    public const string Svg_downloadAllTextures16x16Svg = "Svg_downloadAllTextures16x16Svg";

    public const string Tabs_LibrariesPanelSettingsSvg = "Tabs_LibrariesPanelSettingsSvg";

    public const string Svg_DraftingSymbols16x16Svg = "Svg_DraftingSymbols16x16Svg";

    public const string Svg_PlusOverlayForPanelsSvg = "Svg_PlusOverlayForPanelsSvg";

    public const string Svg_MarkupsPanelSvg = "Svg_MarkupsPanelSvg";

    public const string GearWhiteSvg = "GearWhiteSvg";

    public const string Svg_addCurrentLocationSvg = "Svg_addCurrentLocationSvg";

    public const string Svg_documentsFolderSvg = "Svg_documentsFolderSvg";

    public const string Svg_contentsSvg = "Svg_contentsSvg";

    public const string DownGraySvg = "DownGraySvg";

    public const string DownSvg = "DownSvg";

    public const string UpGraySvg = "UpGraySvg";

    public const string UpSvg = "UpSvg";

    public const string Svg_LibrariesListSvg = "Svg_LibrariesListSvg";

    public const string Svg_LibrariesGridSvg = "Svg_LibrariesGridSvg";

    public const string Svg_missingImagesSaveAsSvg = "Svg_missingImagesSaveAsSvg";

    public const string Svg_missingImagesCopySvg = "Svg_missingImagesCopySvg";

    public const string Svg_missingImagesBulkReplaceSvg = "Svg_missingImagesBulkReplaceSvg";

    public const string Svg_missingImagesSearchOnlineSvg = "Svg_missingImagesSearchOnlineSvg";

    public const string Svg_missingImagesGatherSvg = "Svg_missingImagesGatherSvg";

    public const string Svg_missingImagesReplaceSvg = "Svg_missingImagesReplaceSvg";

    public const string Svg_missingImagesDeleteSvg = "Svg_missingImagesDeleteSvg";

    public const string AddSvg = "AddSvg";

    public const string OpenSvg = "OpenSvg";

    public const string Svg_UVEditorSelectionToModelSvg = "Svg_UVEditorSelectionToModelSvg";

    public const string Svg_UVEditorSelectionFromModelSvg = "Svg_UVEditorSelectionFromModelSvg";

    public const string Svg_UVEditorPackTextureMeshesSvg = "Svg_UVEditorPackTextureMeshesSvg";

    public const string TabSnapshotIco = "TabSnapshotIco";

    public const string Svg_TrashBinSvg = "Svg_TrashBinSvg";

    public const string Svg_UVEditorExportBitmapSvg = "Svg_UVEditorExportBitmapSvg";

    public const string Svg_UVEditorCaptureToClipboardSvg = "Svg_UVEditorCaptureToClipboardSvg";

    public const string Svg_UVEditorResetZoomSvg = "Svg_UVEditorResetZoomSvg";

    public const string Layer = "Layer";

    public const string Svg_UVEditorRemoveConstraintsGraySvg = "Svg_UVEditorRemoveConstraintsGraySvg";

    public const string Svg_UVEditorRemoveConstraintsSvg = "Svg_UVEditorRemoveConstraintsSvg";

    public const string Svg_UVEditorPinEdgesToCurveGraySvg = "Svg_UVEditorPinEdgesToCurveGraySvg";

    public const string UVEditorPinEdgesToCurveSvg = "UVEditorPinEdgesToCurveSvg";

    public const string Svg_UVEditorAddEdgeStraighteningConstraintGraySvg = "Svg_UVEditorAddEdgeStraighteningConstraintGraySvg";

    public const string Svg_UVEditorAddEdgeStraighteningConstraintSvg = "Svg_UVEditorAddEdgeStraighteningConstraintSvg";

    public const string Svg_UVEditorAddVertexPinningConstraintGraySvg = "Svg_UVEditorAddVertexPinningConstraintGraySvg";

    public const string Svg_UVEditorAddVertexPinningConstraintSvg = "Svg_UVEditorAddVertexPinningConstraintSvg";

    public const string Svg_UVEditorReUnwrapSelectedDisable2Svg = "Svg_UVEditorReUnwrapSelectedDisable2Svg";

    public const string Svg_UVEditorReUnwrapSelected2Svg = "Svg_UVEditorReUnwrapSelected2Svg";

    public const string Svg_TextureMappingRepeatNewVariesSvg = "Svg_TextureMappingRepeatNewVariesSvg";

    public const string Svg_TextureMappingRepeatNewSvg = "Svg_TextureMappingRepeatNewSvg";

    public const string RenderToolsNewInV6ApplyThicknessSvg = "RenderToolsNewInV6ApplyThicknessSvg";

    public const string Svg_SaveSvg = "Svg_SaveSvg";

    public const string Svg_ApplyDisplacementSvgSvg_ApplyDisplacementSvg = "Svg_ApplyDisplacementSvgSvg_ApplyDisplacementSvg";

    public const string Svg_TexturesSuperSampleVariesSvg = "Svg_TexturesSuperSampleVariesSvg";

    public const string Svg_TexturesSuperSampleSvg = "Svg_TexturesSuperSampleSvg";

    public const string Svg_TexturesSwapColorsVariesSvg = "Svg_TexturesSwapColorsVariesSvg";

    public const string Svg_TexturesSwapColorsSvg = "Svg_TexturesSwapColorsSvg";

    public const string Svg_MaterialPanelFresnelReflectivitySvg = "Svg_MaterialPanelFresnelReflectivitySvg";

    public const string Svg_taskCreatePbrFromFilesSvg = "Svg_taskCreatePbrFromFilesSvg";

    public const string Svg_TexturesTreatAsLinearVariesSvg = "Svg_TexturesTreatAsLinearVariesSvg";

    public const string Svg_TexturesTreatAsLinearOnSvg = "Svg_TexturesTreatAsLinearOnSvg";

    public const string Svg_TexturesEnableFilteringVariesSvg = "Svg_TexturesEnableFilteringVariesSvg";

    public const string Svg_TexturesEnableFilteringSvg = "Svg_TexturesEnableFilteringSvg";

    public const string Svg_TexturesMirrorAlternateTilesVariesSvg = "Svg_TexturesMirrorAlternateTilesVariesSvg";

    public const string Svg_TexturesMirrorAlternateTilesSvg = "Svg_TexturesMirrorAlternateTilesSvg";

    public const string UsertextMatchSvg = "UsertextMatchSvg";

    public const string LayerSvg = "LayerSvg";

    public const string Svg_ApplyShutLiningSvg = "Svg_ApplyShutLiningSvg";

    public const string Svg_LockSmallClosedSvg = "Svg_LockSmallClosedSvg";

    public const string Svg_LockSmallOpenSvg = "Svg_LockSmallOpenSvg";

    public const string Svg_ApplyEdgeSofteningSvgSvg_ApplyEdgeSofteningSvg = "Svg_ApplyEdgeSofteningSvgSvg_ApplyEdgeSofteningSvg";

    public const string Svg_namedItemCopyHotSvg = "Svg_namedItemCopyHotSvg";

    public const string Svg_namedItemPasteHotSvg = "Svg_namedItemPasteHotSvg";

    public const string Svg_MarkupsColorpickerSvg = "Svg_MarkupsColorpickerSvg";

    public const string Svg_namedItemDeleteGraySvg = "Svg_namedItemDeleteGraySvg";

    public const string Svg_MaterialPanelAlphaTransparencySvg = "Svg_MaterialPanelAlphaTransparencySvg";

    public const string Svg_MaterialPanelAddEnvironmentSvg = "Svg_MaterialPanelAddEnvironmentSvg";

    public const string Svg_MaterialPanelAddMaterialSvg = "Svg_MaterialPanelAddMaterialSvg";

    public const string Svg_MaterialPanelAddTextureSvg = "Svg_MaterialPanelAddTextureSvg";

    public const string Svg_MaterialPanelCreateFromExistingTextureMaterialSvg = "Svg_MaterialPanelCreateFromExistingTextureMaterialSvg";

    public const string Svg_FileOpenSvg = "Svg_FileOpenSvg";

    public const string Svg_HideShowVariesSvg = "Svg_HideShowVariesSvg";

    public const string Svg_HideOffSvg = "Svg_HideOffSvg";

    public const string Svg_ShowSvg = "Svg_ShowSvg";

    public const string Svg_missingImagesEditSvg = "Svg_missingImagesEditSvg";

    public const string Svg_ApplyCurvePipingSvg = "Svg_ApplyCurvePipingSvg";

    public const string Svg_infoSvg = "Svg_infoSvg";

    public const string Svg_searchByNotesSvg = "Svg_searchByNotesSvg";

    public const string Svg_searchByTagsSvg = "Svg_searchByTagsSvg";

    public const string Svg_searchByNameSvg = "Svg_searchByNameSvg";

    public const string Svg_namedItemDownGraySvg = "Svg_namedItemDownGraySvg";

    public const string Svg_namedItemDownHotSvg = "Svg_namedItemDownHotSvg";

    public const string Svg_namedItemUpGraySvg = "Svg_namedItemUpGraySvg";

    public const string Svg_namedItemUpHotSvg = "Svg_namedItemUpHotSvg";

    public const string RenderToolsLightsPanelSvg = "RenderToolsLightsPanelSvg";

    public const string RenderToolsSunSvg = "RenderToolsSunSvg";

    public const string Svg_propDecalsSvg = "Svg_propDecalsSvg";

    public const string Svg_postEffects16x16Svg = "Svg_postEffects16x16Svg";

    public const string Svg_CopySvg = "Svg_CopySvg";

    public const string Svg_decalEditGraySvg = "Svg_decalEditGraySvg";

    public const string Svg_decalEditSvg = "Svg_decalEditSvg";

    public const string Svg_HDRTextureSvg = "Svg_HDRTextureSvg";

    public const string Svg_BitmapTextureSvg = "Svg_BitmapTextureSvg";

    public const string Svg_BasicEnvironmentSvg = "Svg_BasicEnvironmentSvg";

    public const string Svg_BasicMaterialSvg = "Svg_BasicMaterialSvg";

    public const string Svg_LightsPanelSkylightOffBlueSvg = "Svg_LightsPanelSkylightOffBlueSvg";

    public const string Svg_LightsPanelSunOnSvg = "Svg_LightsPanelSunOnSvg";

    public const string Svg_LightsPanelSunOffBlueSvg = "Svg_LightsPanelSunOffBlueSvg";

    public const string Svg_BlockManagerTaskInsertSvg = "Svg_BlockManagerTaskInsertSvg";

    public const string BlockSvg = "BlockSvg";

    public const string Svg_MaterialPanelUseColorMaskVariesSvg = "Svg_MaterialPanelUseColorMaskVariesSvg";

    public const string Svg_MaterialPanelUseAlphaChannelVariesSvg = "Svg_MaterialPanelUseAlphaChannelVariesSvg";

    public const string Svg_MaterialPanelGrayscaleVariesSvg = "Svg_MaterialPanelGrayscaleVariesSvg";

    public const string Svg_MaterialPanelSelfIlluminationVariesSvg = "Svg_MaterialPanelSelfIlluminationVariesSvg";

    public const string Svg_MaterialPanelUseColorMaskSvg = "Svg_MaterialPanelUseColorMaskSvg";

    public const string Svg_MaterialPanelUseAlphaChannelSvg = "Svg_MaterialPanelUseAlphaChannelSvg";

    public const string Svg_MaterialPanelGrayscaleSvg = "Svg_MaterialPanelGrayscaleSvg";

    public const string Svg_PanelsHamburgerSvg = "Svg_PanelsHamburgerSvg";

    public const string Svg_TextureMappingPreviewLocalMappingNewVariesSvg = "Svg_TextureMappingPreviewLocalMappingNewVariesSvg";

    public const string Svg_TextureMappingPreviewLocalMappingNewSvg = "Svg_TextureMappingPreviewLocalMappingNewSvg";

    public const string Svg_TextureMappingPreviewIn3DVariesSvg = "Svg_TextureMappingPreviewIn3DVariesSvg";

    public const string Svg_TextureMappingPreviewIn3DSvg = "Svg_TextureMappingPreviewIn3DSvg";

    public const string TabNamedPositionsIco = "TabNamedPositionsIco";

    public const string Svg_MaterialPanelSelfIlluminationSvg = "Svg_MaterialPanelSelfIlluminationSvg";

    public const string Svg_FocalBlurTabSvg = "Svg_FocalBlurTabSvg";

    public const string FilterMenuBlueSvg = "FilterMenuBlueSvg";

    public const string Svg_LightsPanelSkylightOnSvg = "Svg_LightsPanelSkylightOnSvg";

    public const string Svg_SetAngle24x24Svg = "Svg_SetAngle24x24Svg";

    public const string Svg_SetLength24x24Svg = "Svg_SetLength24x24Svg";

    public const string Svg_SetWidth24x24Svg = "Svg_SetWidth24x24Svg";

    public const string Svg_SetRadius24x24Svg = "Svg_SetRadius24x24Svg";

    public const string Svg_LightsPanelSpotlightHardnessSvg = "Svg_LightsPanelSpotlightHardnessSvg";

    public const string Svg_LightsPanelShadowIntensitySvg = "Svg_LightsPanelShadowIntensitySvg";

    public const string Svg_LightsPanelIntensitySvg = "Svg_LightsPanelIntensitySvg";

    public const string Svg_pickSvg = "Svg_pickSvg";

    public const string PluginRenderSvg = "PluginRenderSvg";

    public const string Svg_renderSetAsDocumentDefaultsGraySvg = "Svg_renderSetAsDocumentDefaultsGraySvg";

    public const string Svg_renderUseDocumentDefaultsGraySvg = "Svg_renderUseDocumentDefaultsGraySvg";

    public const string Svg_renderUseDocumentDefaultsSvg = "Svg_renderUseDocumentDefaultsSvg";

    public const string Svg_renderSetAsDocumentDefaultsSvg = "Svg_renderSetAsDocumentDefaultsSvg";

    public const string Svg_PanelsSearchGraySvg = "Svg_PanelsSearchGraySvg";

    public const string Svg_namedItemDeleteHotSvg = "Svg_namedItemDeleteHotSvg";

    public const string Svg_PanelsSearchSvg = "Svg_PanelsSearchSvg";

    public const string ForwardGraySvg = "ForwardGraySvg";

    public const string ForwardSvg = "ForwardSvg";

    public const string BackGraySvg = "BackGraySvg";

    public const string BackSvg = "BackSvg";

    public const string RenderToolsMaterialsPanelSvg = "RenderToolsMaterialsPanelSvg";

    public const string LightsRenderToolsRectangularLightSvg = "LightsRenderToolsRectangularLightSvg";

    public const string LightsRenderToolsLinearLightSvg = "LightsRenderToolsLinearLightSvg";

    public const string LightsRenderToolsDirectionalLightSvg = "LightsRenderToolsDirectionalLightSvg";

    public const string LightsSvg = "LightsSvg";

    public const string LightsRenderToolsPointLightSvg = "LightsRenderToolsPointLightSvg";

    public const string Svg_namedItemRestoreHotSvg = "Svg_namedItemRestoreHotSvg";

    public const string RenderToolsStandardRenderSvgRenderToolsStandardRenderSvg = "RenderToolsStandardRenderSvgRenderToolsStandardRenderSvg";

    public const string LayerOffPersistSvg = "LayerOffPersistSvg";

    public const string LayerOffSvg = "LayerOffSvg";

    public const string LayerOnSvg = "LayerOnSvg";

    public const string Svg_namedItemHelpSvg = "Svg_namedItemHelpSvg";

    public const string Svg_TextureColorAdjustmentGrayscaleVariesSvg = "Svg_TextureColorAdjustmentGrayscaleVariesSvg";

    public const string Svg_TextureColorAdjustmentGrayscaleSvg = "Svg_TextureColorAdjustmentGrayscaleSvg";

    public const string Svg_TextureColorAdjustmentInvertVariesSvg = "Svg_TextureColorAdjustmentInvertVariesSvg";

    public const string Svg_TextureColorAdjustmentInvertSvg = "Svg_TextureColorAdjustmentInvertSvg";

    public const string Svg_TextureClampingClampScaleToClampRangeVariesSvg = "Svg_TextureClampingClampScaleToClampRangeVariesSvg";

    public const string Svg_TextureClampingClampScaleToClampRangeSvg = "Svg_TextureClampingClampScaleToClampRangeSvg";

    public const string Svg_TextureClampingClampVariesSvg = "Svg_TextureClampingClampVariesSvg";

    public const string Svg_TextureClampingClampSvg = "Svg_TextureClampingClampSvg";

    public const string PropTexturemappingIco = "PropTexturemappingIco";

    public const string Svg_namedItemSaveHotSvg = "Svg_namedItemSaveHotSvg";

    public const string Svg_namedItemImportFrom3dmFileHotSvg = "Svg_namedItemImportFrom3dmFileHotSvg";

    public const string Tabs_TabGroundPlaneSvg = "Tabs_TabGroundPlaneSvg";

    public const string Tabs_TabSunSvg = "Tabs_TabSunSvg";

    public const string Tabs_TabRenderSettingsSvg = "Tabs_TabRenderSettingsSvg";

    public const string Tabs_TabTexturesSvg = "Tabs_TabTexturesSvg";

    public const string Tabs_TabEnvironmentsSvg = "Tabs_TabEnvironmentsSvg";

    public const string Tabs_PropMaterialSvg = "Tabs_PropMaterialSvg";

    public const string Svg_ObjectManagerBlocksSvg = "Svg_ObjectManagerBlocksSvg";

    public const string Svg_renderFinalPassSvg = "Svg_renderFinalPassSvg";

    public const string Svg_renderToneMappingSvg = "Svg_renderToneMappingSvg";

    public const string Svg_renderPostEffectsNewSvg = "Svg_renderPostEffectsNewSvg";

    public const string Svg_FileExplorerSvg = "Svg_FileExplorerSvg";

    public const string Svg_DraftingSymbols24x24Svg = "Svg_DraftingSymbols24x24Svg";

    public const string Tabs_TabLibrariesSvg = "Tabs_TabLibrariesSvg";

    public const string Tabs_TabNamedPositionsSvg = "Tabs_TabNamedPositionsSvg";

    public const string Tabs_TabSnapshotSvg = "Tabs_TabSnapshotSvg";

    public const string Tabs_TabNamedCPlanesSvg = "Tabs_TabNamedCPlanesSvg";

    public const string Tabs_TabNamedViewsSvg = "Tabs_TabNamedViewsSvg";

    public const string Tabs_TabLightManagerIcoSvg = "Tabs_TabLightManagerIcoSvg";

    public const string Svg_SunDialogHereSvg = "Svg_SunDialogHereSvg";
  }
}
