/*
 * Lets native code obtain managed UI sections and view models for render content by Guid, and
 * gives each view model-specific section base a typed way to reach its view model. Each abstract
 * base below re-exposes the inherited Section.ViewModel through an as cast, so derived sections
 * get a typed reference, or null when the bound view model is of another type. The two factories
 * receive an id, compare it against typeof(T).GUID for each known type in a fixed order, construct
 * a new instance on the first match and hand back its CppPointer. An id that matches nothing
 * yields IntPtr.Zero. Neither factory keeps the objects it creates.
 */
using System;
using System.Runtime.InteropServices;
using Rhino.UI.Controls;
using Eto.Forms;
using Rhino.Render;
using Eto.Drawing;

namespace RDK.RenderContent
{
    /// <summary>
    /// An abstract section base that adds the ViewModel property.
    /// </summary>
    internal abstract class TextureAdjustmentTextureSection : Section
    {
        /// <summary>
        /// Hides the inherited ViewModel with a typed view; because it uses as rather than a hard
        /// cast, a section bound to some other view model sees null here instead of an exception,
        /// so derived code should check before dereferencing.
        /// </summary>
        internal RdkTextureAdjustmentTextureViewModel ViewModel => base.ViewModel as RdkTextureAdjustmentTextureViewModel;
    }

    /// <summary>
    /// An abstract section base that adds the ViewModel property.
    /// </summary>
    internal abstract class MaskTextureSection : Section
    {
        /// <summary>
        /// Returns null unless the base view model really is an RdkMaskTextureViewModel; no
        /// conversion or lookup happens, it is the same object reference or nothing.
        /// </summary>
        internal RdkMaskTextureViewModel ViewModel => base.ViewModel as RdkMaskTextureViewModel;
    }

    /// <summary>
    /// An abstract section base that adds the ViewModel property.
    /// </summary>
    internal abstract class TwoColorSection : Section
    {
        /// <summary>
        /// Typed access for two-color sections; reading it before a view model has been assigned,
        /// or with one of another type, gives null.
        /// </summary>
        internal RdkTwoColorViewModel ViewModel => base.ViewModel as RdkTwoColorViewModel;
    }

    /// <summary>
    /// An abstract section base that adds the ViewModel property.
    /// </summary>
    internal abstract class Mapping2DSection : Section
    {
        /// <summary>
        /// The as cast makes this property cheap to call repeatedly, but every read rechecks the
        /// runtime type of base.ViewModel rather than caching the result.
        /// </summary>
        internal RdkMapping2DViewModel ViewModel => base.ViewModel as RdkMapping2DViewModel;
    }

    /// <summary>
    /// An abstract section base that adds the ViewModel property.
    /// </summary>
    internal abstract class Mapping3DSection : Section
    {
        /// <summary>
        /// Same null-on-mismatch rule as the other bases: only an RdkMapping3DViewModel passes
        /// through, anything else reads as null.
        /// </summary>
        internal RdkMapping3DViewModel ViewModel => base.ViewModel as RdkMapping3DViewModel;
    }

    /// <summary>
    /// An abstract section base that adds the ViewModel property.
    /// </summary>
    internal abstract class GraphSection : Section
    {
        /// <summary>
        /// Typed view for graph sections; a mismatched or missing view model reads as null.
        /// </summary>
        internal RdkGraphViewModel ViewModel => base.ViewModel as RdkGraphViewModel;
    }

    /// <summary>
    /// An abstract section base that adds the ViewModel property.
    /// </summary>
    internal abstract class SimpleBitmapTextureSection : Section
    {
        /// <summary>
        /// Null unless the base view model is an RdkSimpleBitmapTextureViewModel.
        /// </summary>
        internal RdkSimpleBitmapTextureViewModel ViewModel => base.ViewModel as RdkSimpleBitmapTextureViewModel;
    }

    /// <summary>
    /// An abstract section base that adds the ViewModel property.
    /// </summary>
    internal abstract class SingleColorTextureSection : Section
    {
        /// <summary>
        /// Gives single-color sections their typed view model, or null when the bound one differs.
        /// </summary>
        internal RdkSingleColorTextureViewModel ViewModel => base.ViewModel as RdkSingleColorTextureViewModel;
    }

    /// <summary>
    /// An abstract section base that adds the ViewModel property.
    /// </summary>
    internal abstract class StuccoTextureSection : Section
    {
        /// <summary>
        /// Typed access for stucco sections, following the same as-cast rule.
        /// </summary>
        internal RdkStuccoTextureViewModel ViewModel => base.ViewModel as RdkStuccoTextureViewModel;
    }

    /// <summary>
    /// An abstract section base that adds the ViewModel property.
    /// </summary>
    internal abstract class TurbulenceTextureSection : Section
    {
        /// <summary>
        /// Null when the section's view model is not an RdkTurbulenceTextureViewModel.
        /// </summary>
        internal RdkTurbulenceTextureViewModel ViewModel => base.ViewModel as RdkTurbulenceTextureViewModel;
    }

    /// <summary>
    /// An abstract section base that adds the ViewModel property.
    /// </summary>
    internal abstract class WavesTextureSection : Section
    {
        /// <summary>
        /// Typed view model for waves sections; derived code must handle null.
        /// </summary>
        internal RdkWavesTextureViewModel ViewModel => base.ViewModel as RdkWavesTextureViewModel;
    }

    /// <summary>
    /// An abstract section base that adds the ViewModel property.
    /// </summary>
    internal abstract class WoodTextureSection : Section
    {
        /// <summary>
        /// Returns the bound view model only when it is an RdkWoodTextureViewModel.
        /// </summary>
        internal RdkWoodTextureViewModel ViewModel => base.ViewModel as RdkWoodTextureViewModel;
    }

    /// <summary>
    /// An abstract section base that adds the ViewModel property.
    /// </summary>
    internal abstract class ResampleTextureSection : Section
    {
        /// <summary>
        /// Typed access for resample sections; any other view model type reads as null.
        /// </summary>
        internal RdkResampleTextureViewModel ViewModel => base.ViewModel as RdkResampleTextureViewModel;
    }

    /// <summary>
    /// An abstract section base that adds the ViewModel property.
    /// </summary>
    internal abstract class DoubleSidedMaterialSection : Section
    {
        /// <summary>
        /// Double-sided material sections see their view model here, or null on a type mismatch.
        /// </summary>
        internal RdkDoubleSidedMaterialViewModel ViewModel => base.ViewModel as RdkDoubleSidedMaterialViewModel;
    }

    /// <summary>
    /// An abstract section base that adds the ViewModel property.
    /// </summary>
    internal abstract class EmissionMaterialSection : Section
    {
        /// <summary>
        /// Typed view for emission material sections, null when the view model differs.
        /// </summary>
        internal RdkEmissionMaterialViewModel ViewModel => base.ViewModel as RdkEmissionMaterialViewModel;
    }

    /// <summary>
    /// An abstract section base that adds the ViewModel property.
    /// </summary>
    internal abstract class DisplayAttributeMaterialSection : Section
    {
        /// <summary>
        /// Display-attribute material sections reach their typed view model through this property;
        /// a mismatch gives null.
        /// </summary>
        internal RdkDisplayAttributeMaterialViewModel ViewModel => base.ViewModel as RdkDisplayAttributeMaterialViewModel;
    }

    /// <summary>
    /// Texture Sections factory.
    /// </summary>
    public class TextureSectionFactory : CollapsibleSectionImpl.Factory
    {
      #region IFactory

      /// <summary>
      /// Looks up a section type by the Guid that .NET reports for it through typeof(T).GUID, which
      /// is the GuidAttribute value when the type declares one. The checks run top to bottom and
      /// the method returns at the first equal Guid, so later lines are not evaluated. For example,
      /// an id equal to typeof(RdkGemMaterialSection).GUID fails the seven comparisons before it
      /// and returns from the gem line. A new section object is built on every call, even for an id
      /// seen before.
      /// </summary>
      public override IntPtr Get(Guid id)
      {
        // Only the CppPointer of the new section leaves this method; the cast to
        // ICollapsibleSection is how that pointer is read for every entry in this chain.
        if (typeof(RdkDotStyleSection).GUID == id) return ((ICollapsibleSection)new RdkDotStyleSection()).CppPointer;
        if (typeof(RdkDotAppearanceSection).GUID == id) return ((ICollapsibleSection)new RdkDotAppearanceSection()).CppPointer;
        if (typeof(RdkSamplerSection).GUID == id) return ((ICollapsibleSection)new RdkSamplerSection()).CppPointer;
        if (typeof(RdkGradientTextureSettingSection).GUID == id) return ((ICollapsibleSection)new RdkGradientTextureSettingSection()).CppPointer;
        if (typeof(RdkGradientTextureCustomCurveSection).GUID == id) return ((ICollapsibleSection)new RdkGradientTextureCustomCurveSection()).CppPointer;
        if (typeof(RdkPlasterMaterialSection).GUID == id) return ((ICollapsibleSection)new RdkPlasterMaterialSection()).CppPointer;
        if (typeof(RdkMetalMaterialSection).GUID == id) return ((ICollapsibleSection)new RdkMetalMaterialSection()).CppPointer;
        if (typeof(RdkGemMaterialSection).GUID == id) return ((ICollapsibleSection)new RdkGemMaterialSection()).CppPointer;
        if (typeof(RdkPaintMaterialSection).GUID == id) return ((ICollapsibleSection)new RdkPaintMaterialSection()).CppPointer;
        if (typeof(RdkPlasticMaterialSection).GUID == id) return ((ICollapsibleSection)new RdkPlasticMaterialSection()).CppPointer;
        if (typeof(RdkGlassMaterialSection).GUID == id) return ((ICollapsibleSection)new RdkGlassMaterialSection()).CppPointer;
        if (typeof(RdkPictureMaterialSection).GUID == id) return ((ICollapsibleSection)new RdkPictureMaterialSection()).CppPointer;
        if (typeof(Rdk2DCheckerTextureSection).GUID == id) return ((ICollapsibleSection)new Rdk2DCheckerTextureSection()).CppPointer;
        if (typeof(Rdk3DCheckerTextureSection).GUID == id) return ((ICollapsibleSection)new Rdk3DCheckerTextureSection()).CppPointer;
        if (typeof(RdkfBmTextureSection).GUID == id) return ((ICollapsibleSection)new RdkfBmTextureSection()).CppPointer;
        if (typeof(RdkGraniteTextureSection).GUID == id) return ((ICollapsibleSection)new RdkGraniteTextureSection()).CppPointer;
        if (typeof(RdkGridTextureSection).GUID == id) return ((ICollapsibleSection)new RdkGridTextureSection()).CppPointer;
        if (typeof(RdkMarbleTextureSection).GUID == id) return ((ICollapsibleSection)new RdkMarbleTextureSection()).CppPointer;
        if (typeof(RdkNoiseTextureSection).GUID == id) return ((ICollapsibleSection)new RdkNoiseTextureSection()).CppPointer;
        if (typeof(RdkPerlinMarbleTextureSection).GUID == id) return ((ICollapsibleSection)new RdkPerlinMarbleTextureSection()).CppPointer;
        if (typeof(RdkTileTextureSection).GUID == id) return ((ICollapsibleSection)new RdkTileTextureSection()).CppPointer;
        if (typeof(RdkBlendTextureSection).GUID == id) return ((ICollapsibleSection)new RdkBlendTextureSection()).CppPointer;
        if (typeof(RdkNameSection).GUID == id) return ((ICollapsibleSection)new RdkNameSection()).CppPointer;
        if (typeof(RdkTypeSection).GUID == id) return ((ICollapsibleSection)new RdkTypeSection()).CppPointer;
        if (typeof(RdkNotesSection).GUID == id) return ((ICollapsibleSection)new RdkNotesSection()).CppPointer;
        if (typeof(RdkTextureAdjustmentSection).GUID == id) return ((ICollapsibleSection)new RdkTextureAdjustmentSection()).CppPointer;
        if (typeof(RdkMaskTextureSection).GUID == id) return ((ICollapsibleSection)new RdkMaskTextureSection()).CppPointer;
        if (typeof(RdkCustomMaterialSettingsSection).GUID == id) return ((ICollapsibleSection)new RdkCustomMaterialSettingsSection()).CppPointer;
        // This is the only section in the chain built with a constructor argument; it is always
        // created for ContentUuids.BasicMaterialType, whatever the caller's context.
        if (typeof(RdkCustomMaterialTextureSection).GUID == id) return ((ICollapsibleSection)new RdkCustomMaterialTextureSection(ContentUuids.BasicMaterialType)).CppPointer;
        if (typeof(RdkDisplayAttributeMaterialTextureSection).GUID == id) return ((ICollapsibleSection)new RdkDisplayAttributeMaterialTextureSection()).CppPointer;
        if (typeof(RdkCustomMaterialAdvancedSection).GUID == id) return ((ICollapsibleSection)new RdkCustomMaterialAdvancedSection()).CppPointer;
        if (typeof(RdkBitmapTextureSection).GUID == id) return ((ICollapsibleSection)new RdkBitmapTextureSection()).CppPointer;
        if (typeof(RdkHDRTextureSection).GUID == id) return ((ICollapsibleSection)new RdkHDRTextureSection()).CppPointer;
        if (typeof(RdkBasicEnvironmentSettingsSection).GUID == id) return ((ICollapsibleSection)new RdkBasicEnvironmentSettingsSection()).CppPointer;
        if (typeof(RdkBasicEnvironmentRotationSection).GUID == id) return ((ICollapsibleSection)new RdkBasicEnvironmentRotationSection()).CppPointer;
        if (typeof(RdkBasicEnvironmentIntensitySection).GUID == id) return ((ICollapsibleSection)new RdkBasicEnvironmentIntensitySection()).CppPointer;
        if (typeof(RdkTwoColorSection).GUID == id) return ((ICollapsibleSection)new RdkTwoColorSection()).CppPointer;
        if (typeof(RdkMapping2DSection).GUID == id) return ((ICollapsibleSection)new RdkMapping2DSection()).CppPointer;
        if (typeof(RdkMapping3DSection).GUID == id) return ((ICollapsibleSection)new RdkMapping3DSection()).CppPointer;
        if (typeof(RdkGraphSection).GUID == id) return ((ICollapsibleSection)new RdkGraphSection()).CppPointer;
        if (typeof(RdkSimpleBitmapTextureSection).GUID == id) return ((ICollapsibleSection)new RdkSimpleBitmapTextureSection()).CppPointer;
        if (typeof(RdkSingleColorTextureSection).GUID == id) return ((ICollapsibleSection)new RdkSingleColorTextureSection()).CppPointer;
        if (typeof(RdkStuccoTextureSection).GUID == id) return ((ICollapsibleSection)new RdkStuccoTextureSection()).CppPointer;
        if (typeof(RdkTurbulenceTextureSection).GUID == id) return ((ICollapsibleSection)new RdkTurbulenceTextureSection()).CppPointer;
        if (typeof(RdkWavesTextureSection).GUID == id) return ((ICollapsibleSection)new RdkWavesTextureSection()).CppPointer;
        if (typeof(RdkWoodTextureSection).GUID == id) return ((ICollapsibleSection)new RdkWoodTextureSection()).CppPointer;
        // Last known section type; adding a new section means adding another comparison like these
        // before the final return, otherwise its id falls through to IntPtr.Zero.
        if (typeof(RdkResampleSection).GUID == id) return ((ICollapsibleSection)new RdkResampleSection()).CppPointer;

        // Reached when no listed type's Guid equals id; IntPtr.Zero tells the caller there is no
        // section for that id, and no object has been constructed.
        return IntPtr.Zero;
      }

      #endregion
    }

  /// <summary>
  /// Texture ViewModels factory.
  /// </summary>
  public class TextureViewModelFactory : InternalRdkViewModelFactory
  {
    #region IFactory

    /// <summary>
    /// Works like the section factory's Get but for view models: a linear series of Guid
    /// comparisons in fixed order, the first match constructs a fresh view model and returns its
    /// CppPointer. Each view model type here takes no constructor arguments.
    /// </summary>
    public override IntPtr Get(Guid id)
    {
        // The cast to IRdkViewModel is how CppPointer is reached for each created view model; the
        // managed reference itself is not returned or stored by the factory.
        if (typeof(RdkDotTextureViewModel).GUID == id) return ((IRdkViewModel)new RdkDotTextureViewModel()).CppPointer;
        if (typeof(RdkGradientTextureViewModel).GUID == id) return ((IRdkViewModel)new RdkGradientTextureViewModel()).CppPointer;
        if (typeof(RdkPlasterMaterialViewModel).GUID == id) return ((IRdkViewModel)new RdkPlasterMaterialViewModel()).CppPointer;
        if (typeof(RdkMetalMaterialViewModel).GUID == id) return ((IRdkViewModel)new RdkMetalMaterialViewModel()).CppPointer;
        if (typeof(RdkGemMaterialViewModel).GUID == id) return ((IRdkViewModel)new RdkGemMaterialViewModel()).CppPointer;
        if (typeof(RdkPaintMaterialViewModel).GUID == id) return ((IRdkViewModel)new RdkPaintMaterialViewModel()).CppPointer;
        if (typeof(RdkPlasticMaterialViewModel).GUID == id) return ((IRdkViewModel)new RdkPlasticMaterialViewModel()).CppPointer;
        if (typeof(RdkGlassMaterialViewModel).GUID == id) return ((IRdkViewModel)new RdkGlassMaterialViewModel()).CppPointer;
        if (typeof(RdkPictureMaterialViewModel).GUID == id) return ((IRdkViewModel)new RdkPictureMaterialViewModel()).CppPointer;
        if (typeof(Rdk2DCheckerTextureViewModel).GUID == id) return ((IRdkViewModel)new Rdk2DCheckerTextureViewModel()).CppPointer;
        if (typeof(Rdk3DCheckerTextureViewModel).GUID == id) return ((IRdkViewModel)new Rdk3DCheckerTextureViewModel()).CppPointer;
        if (typeof(RdkfBmTextureViewModel).GUID == id) return ((IRdkViewModel)new RdkfBmTextureViewModel()).CppPointer;
        if (typeof(RdkGraniteTextureViewModel).GUID == id) return ((IRdkViewModel)new RdkGraniteTextureViewModel()).CppPointer;
        if (typeof(RdkGridTextureViewModel).GUID == id) return ((IRdkViewModel)new RdkGridTextureViewModel()).CppPointer;
        if (typeof(RdkMarbleTextureViewModel).GUID == id) return ((IRdkViewModel)new RdkMarbleTextureViewModel()).CppPointer;
        if (typeof(RdkNoiseTextureViewModel).GUID == id) return ((IRdkViewModel)new RdkNoiseTextureViewModel()).CppPointer;
        if (typeof(RdkPerlinMarbleTextureViewModel).GUID == id) return ((IRdkViewModel)new RdkPerlinMarbleTextureViewModel()).CppPointer;
        if (typeof(RdkTileTextureViewModel).GUID == id) return ((IRdkViewModel)new RdkTileTextureViewModel()).CppPointer;
        if (typeof(RdkBlendTextureViewModel).GUID == id) return ((IRdkViewModel)new RdkBlendTextureViewModel()).CppPointer;
        if (typeof(RdkNameViewModel).GUID == id) return ((IRdkViewModel)new RdkNameViewModel()).CppPointer;
        if (typeof(RdkTypeViewModel).GUID == id) return ((IRdkViewModel)new RdkTypeViewModel()).CppPointer;
        if (typeof(RdkNotesViewModel).GUID == id) return ((IRdkViewModel)new RdkNotesViewModel()).CppPointer;
        if (typeof(RdkTextureAdjustmentViewModel).GUID == id) return ((IRdkViewModel)new RdkTextureAdjustmentViewModel()).CppPointer;
        if (typeof(RdkMaskTextureViewModel).GUID == id) return ((IRdkViewModel)new RdkMaskTextureViewModel()).CppPointer;
        if (typeof(RdkCustomMaterialViewModel).GUID == id) return ((IRdkViewModel)new RdkCustomMaterialViewModel()).CppPointer;
        if (typeof(RdkBitmapTextureViewModel).GUID == id) return ((IRdkViewModel)new RdkBitmapTextureViewModel()).CppPointer;
        if (typeof(RdkHDRTextureViewModel).GUID == id) return ((IRdkViewModel)new RdkHDRTextureViewModel()).CppPointer;
        // A single basic environment view model type is listed here, while the section factory
        // lists separate settings, rotation and intensity sections; this factory only maps one
        // Guid per view model type.
        if (typeof(RdkBasicEnvironmentViewModel).GUID == id) return ((IRdkViewModel)new RdkBasicEnvironmentViewModel()).CppPointer;
        if (typeof(RdkTwoColorViewModel).GUID == id) return ((IRdkViewModel)new RdkTwoColorViewModel()).CppPointer;
        if (typeof(RdkMapping2DViewModel).GUID == id) return ((IRdkViewModel)new RdkMapping2DViewModel()).CppPointer;
        if (typeof(RdkMapping3DViewModel).GUID == id) return ((IRdkViewModel)new RdkMapping3DViewModel()).CppPointer;
        if (typeof(RdkGraphViewModel).GUID == id) return ((IRdkViewModel)new RdkGraphViewModel()).CppPointer;
        if (typeof(RdkSimpleBitmapTextureViewModel).GUID == id) return ((IRdkViewModel)new RdkSimpleBitmapTextureViewModel()).CppPointer;
        if (typeof(RdkSingleColorTextureViewModel).GUID == id) return ((IRdkViewModel)new RdkSingleColorTextureViewModel()).CppPointer;
        if (typeof(RdkStuccoTextureViewModel).GUID == id) return ((IRdkViewModel)new RdkStuccoTextureViewModel()).CppPointer;
        if (typeof(RdkTurbulenceTextureViewModel).GUID == id) return ((IRdkViewModel)new RdkTurbulenceTextureViewModel()).CppPointer;
        if (typeof(RdkWavesTextureViewModel).GUID == id) return ((IRdkViewModel)new RdkWavesTextureViewModel()).CppPointer;
        if (typeof(RdkWoodTextureViewModel).GUID == id) return ((IRdkViewModel)new RdkWoodTextureViewModel()).CppPointer;
        // Last mapped view model type; a view model missing from this list cannot be created
        // through this factory and its id ends at the IntPtr.Zero return.
        if (typeof(RdkResampleTextureViewModel).GUID == id) return ((IRdkViewModel)new RdkResampleTextureViewModel()).CppPointer;

        // Returned for any id not matched above, including Guid.Empty unless one of the listed
        // types reports that value.
        return IntPtr.Zero;
    }

    #endregion
  }
}
