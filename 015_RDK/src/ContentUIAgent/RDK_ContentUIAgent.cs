/*
 * Bridges native RDK content editing to managed UI: each agent subclass ties one content type
 * identifier to the Eto sections that edit that type. Constructing an agent registers it in a
 * static list under a fresh serial number and creates a native counterpart that carries that
 * number. SetCppHooks(true) must run before any agent is constructed, because it creates that list
 * and installs the static callbacks. When the native side needs UI or a type id, it calls back
 * with a serial number, which FromSerialNumber resolves to the registered agent before dispatching
 * to its overrides. Each AddUISections wraps the native UI pointer, copies the control's data
 * sources into new view models, adds sections bound to them and then activates those sections.
 */
using System;
using System.Collections.Generic;
using Rhino.Render;

using Rhino.UI.Controls;


namespace RDK.ContentUIAgent
{


    //////////////////////////////////////////////////////////////////////////
    // Material content types...




    internal class PlasterMaterialUIAgent : ContentUIAgentBase
    {
        /// <summary>
        /// Builds the plaster editor in a fixed order. It wraps pUI, hands the control's data
        /// sources to a new view model, adds the section bound to that view model and only then
        /// activates it, so the section sees a view model that already holds the data sources.
        /// </summary>
        public override void AddUISections(IntPtr pUI)
        {



            // Wraps the native UI handle received through the AddUISections callback; its
            // CppPointer is the source of the data-source copy below.
            ExpandableContentUI ctrl = new ExpandableContentUI(pUI);




            global::RDK.RenderContent.RdkPlasterMaterialSection section = new RenderContent.RdkPlasterMaterialSection();
            global::RDK.RenderContent.RdkPlasterMaterialViewModel viewmodel = new RenderContent.RdkPlasterMaterialViewModel();



            // Has to come before AddSection and activation, so the data sources are already in the
            // view model when the section is attached to it.
            UnsafeNativeMethods.ExpandableContentUI_CopyDataSourcesTo(ctrl.CppPointer, viewmodel.CppPointer);


            ctrl.AddSection(section, viewmodel);


            // Activates the section explicitly once it is attached, passing this agent as sender
            // and empty event args.
            section.OnViewModelActivated(this, new EventArgs());
        }

        /// <summary>
        /// Returned to the native side through the ContentTypeId callback so it knows which content
        /// type this agent's sections edit.
        /// </summary>
        public override Guid ContentTypeId()
        {

            return ContentUuids.PlasterMaterialType;
        }
    }



    /// <summary>
    /// Supplies the editor for the plastic material type, using the same wrap, copy, add and
    /// activate sequence as the plaster agent.
    /// </summary>
    internal class PlasticMaterialUIAgent : ContentUIAgentBase
    {
        /// <summary>
        /// The order is the same as the other agents: the data-source copy precedes AddSection, and
        /// activation comes last.
        /// </summary>
        public override void AddUISections(IntPtr pUI)
        {


            ExpandableContentUI ctrl = new ExpandableContentUI(pUI);


            global::RDK.RenderContent.RdkPlasticMaterialSection section = new RenderContent.RdkPlasticMaterialSection();
            global::RDK.RenderContent.RdkPlasticMaterialViewModel viewmodel = new RenderContent.RdkPlasticMaterialViewModel();

            // Gives the plastic view model the control's data sources before the section is bound
            // to it.
            UnsafeNativeMethods.ExpandableContentUI_CopyDataSourcesTo(ctrl.CppPointer, viewmodel.CppPointer);


            ctrl.AddSection(section, viewmodel);


            section.OnViewModelActivated(this, new EventArgs());


        }

        public override Guid ContentTypeId()
        {

            return ContentUuids.PlasticMaterialType;
        }
    }



    /// <summary>
    /// Supplies the editor for the tile texture type, with one section and one view model.
    /// </summary>
    internal class TileTextureUIAgent : ContentUIAgentBase
    {
        public override void AddUISections(IntPtr pUI)
        {

            // Wraps the native UI handle supplied by the callback.
            ExpandableContentUI ctrl = new ExpandableContentUI(pUI);



            RenderContent.RdkTileTextureSection section = new RenderContent.RdkTileTextureSection();
            RenderContent.RdkTileTextureViewModel viewmodel = new RenderContent.RdkTileTextureViewModel();


            // The copy must precede AddSection so the tile section is bound to a view model that
            // already has its data sources.
            UnsafeNativeMethods.ExpandableContentUI_CopyDataSourcesTo(ctrl.CppPointer, viewmodel.CppPointer);


            ctrl.AddSection(section, viewmodel);


            // Activates the section now that it is attached.
            section.OnViewModelActivated(this, new EventArgs());


        }

        public override Guid ContentTypeId()
        {

            return ContentUuids.TileTextureType;
        }
    }

    /// <summary>
    /// Supplies the editor for the gem material type.
    /// </summary>
    internal class GemMaterialUIAgent : ContentUIAgentBase
    {
        public override void AddUISections(IntPtr pUI)
        {

            ExpandableContentUI ctrl = new ExpandableContentUI(pUI);


            global::RDK.RenderContent.RdkGemMaterialSection section = new RenderContent.RdkGemMaterialSection();
            global::RDK.RenderContent.RdkGemMaterialViewModel viewmodel = new RenderContent.RdkGemMaterialViewModel();


            // Data sources are copied first, then the section is added and activated.
            UnsafeNativeMethods.ExpandableContentUI_CopyDataSourcesTo(ctrl.CppPointer, viewmodel.CppPointer);


            ctrl.AddSection(section, viewmodel);


            section.OnViewModelActivated(this, new EventArgs());
        }

        public override Guid ContentTypeId()
        {

            return ContentUuids.GemMaterialType;
        }
    }



    ////////////////////////////////////////////////////////////////////////////
    //// Texture content types...






    internal class BitmapTextureUIAgent : ContentUIAgentBase
    {
        /// <summary>
        /// Builds the single bitmap texture section from a new view model that has received the
        /// control's data sources.
        /// </summary>
        public override void AddUISections(IntPtr pUI)
        {


            ExpandableContentUI ctrl = new ExpandableContentUI(pUI);


            global::RDK.RenderContent.RdkBitmapTextureSection section = new RenderContent.RdkBitmapTextureSection();
            global::RDK.RenderContent.RdkBitmapTextureViewModel viewmodel = new RenderContent.RdkBitmapTextureViewModel();


            // The copy precedes AddSection, as in every agent in this namespace.
            UnsafeNativeMethods.ExpandableContentUI_CopyDataSourcesTo(ctrl.CppPointer, viewmodel.CppPointer);


            ctrl.AddSection(section, viewmodel);


            section.OnViewModelActivated(this, new EventArgs());


        }

        /// <summary>
        /// Native code receives this id through contenttypeid_proc after the serial number lookup.
        /// </summary>
        public override Guid ContentTypeId()
        {

            return ContentUuids.BitmapTextureType;
        }
    }


    /// <summary>
    /// Supplies the editor for the HDR texture type.
    /// </summary>
    internal class HDRTextureUIAgent : ContentUIAgentBase
    {
        public override void AddUISections(IntPtr pUI)
        {

            ExpandableContentUI ctrl = new ExpandableContentUI(pUI);


            global::RDK.RenderContent.RdkHDRTextureSection section = new RenderContent.RdkHDRTextureSection();
            global::RDK.RenderContent.RdkHDRTextureViewModel viewmodel = new RenderContent.RdkHDRTextureViewModel();


            // Gives the HDR view model the control's data sources before the section is bound.
            UnsafeNativeMethods.ExpandableContentUI_CopyDataSourcesTo(ctrl.CppPointer, viewmodel.CppPointer);


            ctrl.AddSection(section, viewmodel);


            section.OnViewModelActivated(this, new EventArgs());

        }

        public override Guid ContentTypeId()
        {

            return ContentUuids.HDRTextureType;
        }
    }



    /// <summary>
    /// Supplies the editor for the simple bitmap texture type, which is a separate agent and type
    /// id from BitmapTextureUIAgent.
    /// </summary>
    internal class SimpleBitmapTextureUIAgent : ContentUIAgentBase
    {
        public override void AddUISections(IntPtr pUI)
        {

            ExpandableContentUI ctrl = new ExpandableContentUI(pUI);


            global::RDK.RenderContent.RdkSimpleBitmapTextureSection section = new RenderContent.RdkSimpleBitmapTextureSection();
            global::RDK.RenderContent.RdkSimpleBitmapTextureViewModel viewmodel = new RenderContent.RdkSimpleBitmapTextureViewModel();


            // Copy first, then add and activate; the section is bound to the view model that
            // received the data sources.
            UnsafeNativeMethods.ExpandableContentUI_CopyDataSourcesTo(ctrl.CppPointer, viewmodel.CppPointer);


            ctrl.AddSection(section, viewmodel);


            section.OnViewModelActivated(this, new EventArgs());

        }

        public override Guid ContentTypeId()
        {

            return ContentUuids.SimpleBitmapTextureType;
        }
    }


    /// <summary>
    /// Supplies the editor for the single-color texture type.
    /// </summary>
    internal class SingleColorTextureUIAgent : ContentUIAgentBase
    {
        public override void AddUISections(IntPtr pUI)
        {

            ExpandableContentUI ctrl = new ExpandableContentUI(pUI);


            global::RDK.RenderContent.RdkSingleColorTextureSection section = new RenderContent.RdkSingleColorTextureSection();
            global::RDK.RenderContent.RdkSingleColorTextureViewModel viewmodel = new RenderContent.RdkSingleColorTextureViewModel();


            // Data sources flow from the control into the view model ahead of AddSection.
            UnsafeNativeMethods.ExpandableContentUI_CopyDataSourcesTo(ctrl.CppPointer, viewmodel.CppPointer);


            ctrl.AddSection(section, viewmodel);


            section.OnViewModelActivated(this, new EventArgs());

        }

        public override Guid ContentTypeId()
        {

            return ContentUuids.SingleColorTextureType;
        }
    }


    /// <summary>
    /// Supplies the editor for the stucco texture type.
    /// </summary>
    internal class StuccoTextureUIAgent : ContentUIAgentBase
    {
        public override void AddUISections(IntPtr pUI)
        {

            ExpandableContentUI ctrl = new ExpandableContentUI(pUI);


            global::RDK.RenderContent.RdkStuccoTextureSection section = new RenderContent.RdkStuccoTextureSection();
            global::RDK.RenderContent.RdkStuccoTextureViewModel viewmodel = new RenderContent.RdkStuccoTextureViewModel();


            // The view model receives the data sources before the section is attached.
            UnsafeNativeMethods.ExpandableContentUI_CopyDataSourcesTo(ctrl.CppPointer, viewmodel.CppPointer);


            ctrl.AddSection(section, viewmodel);


            section.OnViewModelActivated(this, new EventArgs());

        }

        public override Guid ContentTypeId()
        {

            return ContentUuids.StuccoTextureType;
        }
    }


    /// <summary>
    /// Supplies the editor for the turbulence texture type.
    /// </summary>
    internal class TurbulenceTextureUIAgent : ContentUIAgentBase
    {
        public override void AddUISections(IntPtr pUI)
        {
            ExpandableContentUI ctrl = new ExpandableContentUI(pUI);


            global::RDK.RenderContent.RdkTurbulenceTextureSection section = new RenderContent.RdkTurbulenceTextureSection();
            global::RDK.RenderContent.RdkTurbulenceTextureViewModel viewmodel = new RenderContent.RdkTurbulenceTextureViewModel();


            // Same ordering rule applies here: the copy comes before AddSection and activation.
            UnsafeNativeMethods.ExpandableContentUI_CopyDataSourcesTo(ctrl.CppPointer, viewmodel.CppPointer);


            ctrl.AddSection(section, viewmodel);


            section.OnViewModelActivated(this, new EventArgs());

        }

        public override Guid ContentTypeId()
        {

            return ContentUuids.TurbulenceTextureType;
        }
    }


    /// <summary>
    /// Supplies the editor for the waves texture type.
    /// </summary>
    internal class WavesTextureUIAgent : ContentUIAgentBase
    {
        public override void AddUISections(IntPtr pUI)
        {
            ExpandableContentUI ctrl = new ExpandableContentUI(pUI);


            global::RDK.RenderContent.RdkWavesTextureSection section = new RenderContent.RdkWavesTextureSection();
            global::RDK.RenderContent.RdkWavesTextureViewModel viewmodel = new RenderContent.RdkWavesTextureViewModel();


            // Copies the control's data sources into the waves view model before binding.
            UnsafeNativeMethods.ExpandableContentUI_CopyDataSourcesTo(ctrl.CppPointer, viewmodel.CppPointer);


            ctrl.AddSection(section, viewmodel);


            section.OnViewModelActivated(this, new EventArgs());
        }

        public override Guid ContentTypeId()
        {

            return ContentUuids.WavesTextureType;
        }
    }


    /// <summary>
    /// Supplies the editor for the wood texture type.
    /// </summary>
    internal class WoodTextureUIAgent : ContentUIAgentBase
    {
        public override void AddUISections(IntPtr pUI)
        {


            ExpandableContentUI ctrl = new ExpandableContentUI(pUI);


            global::RDK.RenderContent.RdkWoodTextureSection section = new RenderContent.RdkWoodTextureSection();
            global::RDK.RenderContent.RdkWoodTextureViewModel viewmodel = new RenderContent.RdkWoodTextureViewModel();


            // The data-source copy precedes AddSection, as in the other agents.
            UnsafeNativeMethods.ExpandableContentUI_CopyDataSourcesTo(ctrl.CppPointer, viewmodel.CppPointer);


            ctrl.AddSection(section, viewmodel);


            section.OnViewModelActivated(this, new EventArgs());
        }

        public override Guid ContentTypeId()
        {

            return ContentUuids.WoodTextureType;
        }
    }


    /// <summary>
    /// Supplies the editor for the resample texture type; its section class is named
    /// RdkResampleSection rather than following the texture-section pattern.
    /// </summary>
    internal class ResampleTextureUIAgent : ContentUIAgentBase
    {
        public override void AddUISections(IntPtr pUI)
        {


            ExpandableContentUI ctrl = new ExpandableContentUI(pUI);


            global::RDK.RenderContent.RdkResampleSection section = new RenderContent.RdkResampleSection();
            global::RDK.RenderContent.RdkResampleTextureViewModel viewmodel = new RenderContent.RdkResampleTextureViewModel();


            // Gives the resample view model the control's data sources before the section is
            // added.
            UnsafeNativeMethods.ExpandableContentUI_CopyDataSourcesTo(ctrl.CppPointer, viewmodel.CppPointer);


            ctrl.AddSection(section, viewmodel);


            section.OnViewModelActivated(this, new EventArgs());


        }

        public override Guid ContentTypeId()
        {

            return ContentUuids.ResampleTextureType;
        }
    }


    /// <summary>
    /// Builds the physically based material editor from eleven sections that all share a single
    /// view model.
    /// </summary>
    internal class PBRUIAgent : ContentUIAgentBase
    {
        /// <summary>
        /// Every section is created, then all are added in the order section1 to section11, and
        /// only after that are all of them activated. Activation therefore happens only once every
        /// section is attached to the same view model.
        /// </summary>
        public override void AddUISections(IntPtr pUI)
        {
            ExpandableContentUI ctrl = new ExpandableContentUI(pUI);

            // TitleLabels is static, so entries from a previous build would otherwise persist; the
            // null check skips the clear when the collection is absent.
            if (RenderContent.PBRMaterialAdvancedBaseSection.TitleLabels != null)
            {
                RenderContent.PBRMaterialAdvancedBaseSection.TitleLabels.Clear();
            }

            // These eleven instances are new on every call; only TitleLabels is shared state
            // between calls.
            RenderContent.RdkPBRMaterialSection section1 = new RenderContent.RdkPBRMaterialSection();
            RenderContent.RdkPBRMaterialBasicSection section2 = new RenderContent.RdkPBRMaterialBasicSection();
            RenderContent.RdkPBRMaterialSubsurfaceSection section3 = new RenderContent.RdkPBRMaterialSubsurfaceSection();
            RenderContent.RdkPBRMaterialSpecularitySection section4 = new RenderContent.RdkPBRMaterialSpecularitySection();
            RenderContent.RdkPBRMaterialAnisotropySection section5 = new RenderContent.RdkPBRMaterialAnisotropySection();
            RenderContent.RdkPBRMaterialSheenSection section6 = new RenderContent.RdkPBRMaterialSheenSection();
            RenderContent.RdkPBRMaterialClearcoatSection section7 = new RenderContent.RdkPBRMaterialClearcoatSection();
            RenderContent.RdkPBRMaterialOpacitySection section8 = new RenderContent.RdkPBRMaterialOpacitySection();
            RenderContent.RdkPBRMaterialEmissionSection section9 = new RenderContent.RdkPBRMaterialEmissionSection();
            RenderContent.RdkPBRMaterialBumpNormalDisplacementSection section10 = new RenderContent.RdkPBRMaterialBumpNormalDisplacementSection();
            RenderContent.RdkPBRMaterialAmbientOcclusionSection section11 = new RenderContent.RdkPBRMaterialAmbientOcclusionSection();

            // One view model serves every section, so a value edited in one section is read from
            // the same object by the others.
            RenderContent.RdkPBRMaterialViewModel view_model = new RenderContent.RdkPBRMaterialViewModel();
            // Gives the shared view model the control's data sources once, before any section is
            // added.
            UnsafeNativeMethods.ExpandableContentUI_CopyDataSourcesTo(ctrl.CppPointer, view_model.CppPointer);
            // The AddSection calls follow the order section1 to section11.
            ctrl.AddSection(section1, view_model);
            ctrl.AddSection(section2, view_model);
            ctrl.AddSection(section3, view_model);
            ctrl.AddSection(section4, view_model);
            ctrl.AddSection(section5, view_model);
            ctrl.AddSection(section6, view_model);
            ctrl.AddSection(section7, view_model);
            ctrl.AddSection(section8, view_model);
            ctrl.AddSection(section9, view_model);
            ctrl.AddSection(section10, view_model);
            ctrl.AddSection(section11, view_model);

            // Activation follows the same order as AddSection and starts only after all eleven
            // sections are attached.
            section1.OnViewModelActivated(this, new EventArgs());
            section2.OnViewModelActivated(this, new EventArgs());
            section3.OnViewModelActivated(this, new EventArgs());
            section4.OnViewModelActivated(this, new EventArgs());
            section5.OnViewModelActivated(this, new EventArgs());
            section6.OnViewModelActivated(this, new EventArgs());
            section7.OnViewModelActivated(this, new EventArgs());
            section8.OnViewModelActivated(this, new EventArgs());
            section9.OnViewModelActivated(this, new EventArgs());
            section10.OnViewModelActivated(this, new EventArgs());
            section11.OnViewModelActivated(this, new EventArgs());


        }


        public override Guid ContentTypeId()
        {
            return ContentUuids.PhysicallyBasedMaterialType;
        }
    }


    /// <summary>
    /// Supplies the editor for the double-sided material type.
    /// </summary>
    internal class DoubleSidedMaterialUIAgent : ContentUIAgentBase
    {
        public override void AddUISections(IntPtr pUI)
        {
            ExpandableContentUI ctrl = new ExpandableContentUI(pUI);



            global::RDK.RenderContent.RdkDoubleSidedMaterialSection section = new RenderContent.RdkDoubleSidedMaterialSection();
            global::RDK.RenderContent.RdkDoubleSidedMaterialViewModel viewmodel = new RenderContent.RdkDoubleSidedMaterialViewModel();



            // The double-sided view model receives the data sources before the section is bound to
            // it.
            UnsafeNativeMethods.ExpandableContentUI_CopyDataSourcesTo(ctrl.CppPointer, viewmodel.CppPointer);

            
            ctrl.AddSection(section, viewmodel);


            section.OnViewModelActivated(this, new EventArgs());

        }
        public override Guid ContentTypeId()
        {

            return ContentUuids.DoubleSidedMaterialType;
        }
    }


    /// <summary>
    /// Supplies the editor for the perturbing texture type.
    /// </summary>
    internal class PerturbingTextureUIAgent : ContentUIAgentBase
    {
        public override void AddUISections(IntPtr pUI)
        {

            ExpandableContentUI ctrl = new ExpandableContentUI(pUI);


            global::RDK.RenderContent.RdkPerturbingTextureSection section = new RenderContent.RdkPerturbingTextureSection();
            global::RDK.RenderContent.RdkPerturbingTextureViewModel viewmodel = new RenderContent.RdkPerturbingTextureViewModel();


            // Copy first, then add and activate.
            UnsafeNativeMethods.ExpandableContentUI_CopyDataSourcesTo(ctrl.CppPointer, viewmodel.CppPointer);


            ctrl.AddSection(section, viewmodel);


            section.OnViewModelActivated(this, new EventArgs());

        }

        public override Guid ContentTypeId()
        {

            return ContentUuids.PerturbingTextureType;
        }
    }


    /// <summary>
    /// Supplies the editor for the exposure texture type.
    /// </summary>
    internal class ExposureTextureUIAgent : ContentUIAgentBase
    {
        public override void AddUISections(IntPtr pUI)
        {

            ExpandableContentUI ctrl = new ExpandableContentUI(pUI);


            global::RDK.RenderContent.RdkExposureTextureSection section = new RenderContent.RdkExposureTextureSection();
            global::RDK.RenderContent.RdkExposureTextureViewModel viewmodel = new RenderContent.RdkExposureTextureViewModel();


            // Gives the exposure view model the control's data sources ahead of AddSection.
            UnsafeNativeMethods.ExpandableContentUI_CopyDataSourcesTo(ctrl.CppPointer, viewmodel.CppPointer);


            ctrl.AddSection(section, viewmodel);


            section.OnViewModelActivated(this, new EventArgs());


        }

        public override Guid ContentTypeId()
        {

            return ContentUuids.ExposureTextureType;
        }
    }


    /// <summary>
    /// Supplies the editor for the projection changer texture type.
    /// </summary>
    internal class ProjectionChangerTextureUIAgent : ContentUIAgentBase
    {
        public override void AddUISections(IntPtr pUI)
        {

            ExpandableContentUI ctrl = new ExpandableContentUI(pUI);


            RenderContent.RdkProjectionChangerTextureSection section = new RenderContent.RdkProjectionChangerTextureSection();
            RenderContent.RdkProjectionChangerTextureViewModel viewmodel = new RenderContent.RdkProjectionChangerTextureViewModel();


            // The data-source copy precedes binding here as in the other agents.
            UnsafeNativeMethods.ExpandableContentUI_CopyDataSourcesTo(ctrl.CppPointer, viewmodel.CppPointer);


            ctrl.AddSection(section, viewmodel);


            section.OnViewModelActivated(this, new EventArgs());
        }


        public override Guid ContentTypeId()
        {

            return ContentUuids.ProjectionChangerTextureType;
        }
    }


    /// <summary>
    /// Supplies the editor for the texture adjustment type; the id it returns is
    /// TextureAdjustmentTextureType.
    /// </summary>
    internal class TextureAdjustementTextureUIAgent : ContentUIAgentBase
    {
        public override void AddUISections(IntPtr pUI)
        {
            ExpandableContentUI ctrl = new ExpandableContentUI(pUI);


            RenderContent.RdkTextureAdjustmentTextureSection section = new RenderContent.RdkTextureAdjustmentTextureSection();
            RenderContent.RdkTextureAdjustmentTextureViewModel viewmodel = new RenderContent.RdkTextureAdjustmentTextureViewModel();


            // Gives the adjustment view model the data sources before the section is added.
            UnsafeNativeMethods.ExpandableContentUI_CopyDataSourcesTo(ctrl.CppPointer, viewmodel.CppPointer);


            ctrl.AddSection(section, viewmodel);


            section.OnViewModelActivated(this, new EventArgs());
        }

        public override Guid ContentTypeId()
        {

            return ContentUuids.TextureAdjustmentTextureType;
        }
    }


    /// <summary>
    /// Supplies the editor for the emission material type.
    /// </summary>
    internal class EmissionMaterialUIAgent : ContentUIAgentBase
    {
        public override void AddUISections(IntPtr pUI)
        {
            ExpandableContentUI ctrl = new ExpandableContentUI(pUI);


            global::RDK.RenderContent.RdkEmissionMaterialSection section = new RenderContent.RdkEmissionMaterialSection();
            global::RDK.RenderContent.RdkEmissionMaterialViewModel viewmodel = new RenderContent.RdkEmissionMaterialViewModel();


            // Copies the data sources into the emission view model before binding.
            UnsafeNativeMethods.ExpandableContentUI_CopyDataSourcesTo(ctrl.CppPointer, viewmodel.CppPointer);


            ctrl.AddSection(section, viewmodel);


            section.OnViewModelActivated(this, new EventArgs());
        }

        public override Guid ContentTypeId()
        {

            return ContentUuids.EmissionMaterialType;
        }
    }






    // DisplayAttributeMaterial is used for the material that is used in layers that dont have a valid render material assigned to them.
    // It used to be known as the Default Material shader.
    internal class DisplayAttributeMaterialUIAgent : ContentUIAgentBase
    {
        /// <summary>
        /// Uses two view models. section1 is bound to the display-attribute view model, while
        /// section2, section3 and section4 share the custom-material view model, whose TypeId is
        /// set to this agent's own content type.
        /// </summary>
        public override void AddUISections(IntPtr pUI)
        {


            global::Rhino.UI.Controls.ExpandableContentUI ctrl = new ExpandableContentUI(pUI);

            
            
            global::RDK.RenderContent.RdkDisplayAttributeMaterialSection section1 = new RenderContent.RdkDisplayAttributeMaterialSection();
            global::RDK.RenderContent.RdkCustomMaterialSettingsSection section2 = new RenderContent.RdkCustomMaterialSettingsSection();
            global::RDK.RenderContent.RdkDisplayAttributeMaterialTextureSection section3 = new RenderContent.RdkDisplayAttributeMaterialTextureSection();
            global::RDK.RenderContent.RdkCustomMaterialAdvancedSection section4 = new RenderContent.RdkCustomMaterialAdvancedSection();


            // This view model backs the three custom-material sections; TypeId is set on it before
            // the data-source copy.
            global::RDK.RenderContent.RdkCustomMaterialViewModel model = new RenderContent.RdkCustomMaterialViewModel();
            global::RDK.RenderContent.RdkDisplayAttributeMaterialViewModel viewmodel = new RenderContent.RdkDisplayAttributeMaterialViewModel();

            // Set before the data sources are copied and before any section is bound, so the
            // custom-material view model is keyed to DisplayAttributeMaterialType.
            model.TypeId = ContentUuids.DisplayAttributeMaterialType;

            

            // Each view model needs its own copy of the control's data sources, so the call is
            // made once per view model.
            UnsafeNativeMethods.ExpandableContentUI_CopyDataSourcesTo(ctrl.CppPointer, model.CppPointer);
            UnsafeNativeMethods.ExpandableContentUI_CopyDataSourcesTo(ctrl.CppPointer, viewmodel.CppPointer);


            // section1 gets the display-attribute view model, and the remaining sections get the
            // custom-material model.
            ctrl.AddSection(section1, viewmodel);
            ctrl.AddSection(section2, model);
            ctrl.AddSection(section3, model);
            ctrl.AddSection(section4, model);

            // All four sections are activated only after every AddSection call.
            section1.OnViewModelActivated(this, new EventArgs());
            section2.OnViewModelActivated(this, new EventArgs());
            section3.OnViewModelActivated(this, new EventArgs());
            section4.OnViewModelActivated(this, new EventArgs());
        }


        public override Guid ContentTypeId()
        {
            return ContentUuids.DisplayAttributeMaterialType;
        }
    }



    /// <summary>
    /// Static registry shared by every agent: the counter that hands out serial numbers and the
    /// list that native callbacks are resolved against.
    /// </summary>
    internal class ContentUIAgentBaseList
    {
        /// <summary>
        /// Starts at 0, so the first agent gets serial 0 and leaves the counter at 1, and the
        /// second agent gets serial 1.
        /// </summary>
        public static int serial_number = 0; // unique, incremented with each agent
        /// <summary>
        /// Null until SetCppHooks(true) assigns it, so constructing an agent before that throws at
        /// the Add call.
        /// </summary>
        public static List<ContentUIAgentBase> ContentUIAgentList;
    }





    // Interface for code that collects UI from RDK Content.
    // ContentUIAgents are Disposable: it is important to release the RDK-Content by calling Dispose
    // (typically in a using() statement), or exiting the scope of the ContentUIAgent will leak memory.
    abstract class ContentUIAgentBase : IDisposable
    {
        /// <summary>
        /// Native counterpart created in the constructor; Dispose deletes it and sets it back to
        /// IntPtr.Zero.
        /// </summary>
        IntPtr m_cpp = IntPtr.Zero;

        // The only subclass needs to implement is the next two commands  
        // The next command returns the KUID of the content type that is serviced.
        public abstract Guid ContentTypeId();

        // The next command creates new sections for the UI
        public abstract void AddUISections(IntPtr pUI);

        /// <summary>
        /// Exposes the native agent handle; it reads IntPtr.Zero after Dispose.
        /// </summary>
        public IntPtr CppPointer
        {
            get { return m_cpp; }
        }

        int m_sn;
        /// <summary>
        /// FromSerialNumber matches native callbacks on this value, so changing it after
        /// construction means callbacks carrying the original serial no longer reach this agent.
        /// </summary>
        public int SerialNumber
        {
            get { return m_sn; }
            set { m_sn = value; }
        }

        /// <summary>
        /// Reads the current counter value as this agent's serial, creates the native agent with
        /// that serial, advances the counter and registers the agent so callbacks can find it.
        /// </summary>
        public ContentUIAgentBase()
        {
            // Taken before the increment, so the serial equals the counter value at construction
            // time.
            SerialNumber = ContentUIAgentBaseList.serial_number;
            m_cpp = UnsafeNativeMethods.CRdkCmnContentUIAgent_New(SerialNumber);
            // Subsequent statement needs ContentUIAgentList to have been created by
            // SetCppHooks(true).
            ContentUIAgentBaseList.serial_number++; // call must be called before ContentUIAgentList.Add() to make sure the serial number will always be unique
                                                    // Our agents must be cached, so we can always find them when RDK wants them.
            ContentUIAgentBaseList.ContentUIAgentList.Add(this);
        }

        /// <summary>
        /// Guards Dispose so the native delete runs at most once, however many times Dispose is
        /// called.
        /// </summary>
        bool disposed = false;
        /// <summary>
        /// Frees only the native agent; the managed object stays in ContentUIAgentList.
        /// </summary>
        public void Dispose()
        {
            if (!disposed)
            {
                disposed = true;
                // Skips the delete when no native agent is held, and zeroes the handle afterward
                // so CppPointer reports its absence.
                if (m_cpp != IntPtr.Zero)
                {
                    UnsafeNativeMethods.CRdkCmnContentUIAgent_Delete(m_cpp);
                    m_cpp = IntPtr.Zero;
                }
            }
        }

        #region Functions called by the RDK
        /// <summary>
        /// Static fields keep both delegates reachable for as long as the type is loaded, so the
        /// function pointers given to native code in SetCppHooks stay valid.
        /// </summary>
        internal static Rhino.RDK.Delegates.SET_INTPTR_PROC adduisections_proc = new Rhino.RDK.Delegates.SET_INTPTR_PROC(AddUISections);
        internal static Rhino.RDK.Delegates.GET_GUID_PROC contenttypeid_proc = new Rhino.RDK.Delegates.GET_GUID_PROC(ContentTypeId);

        /// <summary>
        /// Linear search of the registry that returns the first agent with the given serial, or
        /// null when none matches, including when the list is empty.
        /// </summary>
        private static ContentUIAgentBase FromSerialNumber(int serial)
        {
            foreach (var ca in ContentUIAgentBaseList.ContentUIAgentList)
            {
                   // A match on the first agent ends the search, so if serials ever repeat, later
                   // agents are never reached.
                   if (ca.SerialNumber == serial)
                       return ca;
            }
   
            // Reached when no registered agent has this serial; the callers treat null as "do
            // nothing" or as an empty id.
            return null;
        }

        // The native side only knows the serial number for this CSharp class
        // so we have to map back. The serial number is passed to the C++ WrapperAgent when it's constructed.
        private static void AddUISections(int serial, IntPtr pUI)
        {
            // An unknown serial leaves pUI untouched and adds no sections.
            var ca = FromSerialNumber(serial);
            if (ca != null)
                ca.AddUISections(pUI);
        }
        private static Guid ContentTypeId(int serial)
        {
            var ca = FromSerialNumber(serial);
            if (ca != null)
                return ca.ContentTypeId();
            // Native code receives Guid.Empty when the serial matches no registered agent.
            return Guid.Empty;
        }
        #endregion

        /// <summary>
        /// Passing true creates an empty agent registry and installs both callbacks. Passing false
        /// removes the callbacks but leaves the registry and the serial counter as they are.
        /// </summary>
        internal static void SetCppHooks(bool bInitialize)
        {
            if (bInitialize)
            {
                // Replaces any earlier list, so agents registered before a second initialization
                // can no longer be found by their serials.
                ContentUIAgentBaseList.ContentUIAgentList = new System.Collections.Generic.List<ContentUIAgentBase>();
                UnsafeNativeMethods.Rdk_ContentUIAgent_SetCallbacks(
                    adduisections_proc,
                    contenttypeid_proc
                );
            }
            else
            {
                // Passing null for both callbacks detaches the managed handlers from the native
                // side.
                UnsafeNativeMethods.Rdk_ContentUIAgent_SetCallbacks(null, null);
            }
        }
    }
}//RDK.ContentUIAgent
