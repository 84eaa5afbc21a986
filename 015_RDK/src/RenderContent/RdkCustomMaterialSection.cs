/*
 * Three abstract section bases share RdkCustomMaterialViewModel. The advanced and settings getters
 * write "advanced" or "settings" into the view model's SectionType on every read, so the value
 * reflects the last such read on that instance; the texture section reads the view model without
 * tagging it.
 */
using Eto.Drawing;
using Eto.Forms;

using Rhino.UI.Controls;

namespace RDK.RenderContent
{
    internal abstract class CustomMaterialAdvancedSection : Section
    {
        protected CustomMaterialAdvancedSection()
        { }

        new internal RdkCustomMaterialViewModel ViewModel 
        {
            get 
            {
                RdkCustomMaterialViewModel vml = base.ViewModel as RdkCustomMaterialViewModel;
                // When the inherited view model is another type the cast gives null, the tag is
                // skipped and null is returned.
                if (vml != null)
                    vml.SectionType = "advanced";
                return vml;
            }
        }
    }

    internal abstract class CustomMaterialSettingsSection : Section
    {
        protected CustomMaterialSettingsSection()
        { }

        new internal RdkCustomMaterialViewModel ViewModel 
        {
            get
            {
                RdkCustomMaterialViewModel vml = base.ViewModel as RdkCustomMaterialViewModel;
                if (vml != null)
                    vml.SectionType = "settings";
                return vml;
            }
        }
    }

    internal abstract class CustomMaterialTextureSection : Section
    {
        protected CustomMaterialTextureSection()
        { }

        new internal RdkCustomMaterialViewModel ViewModel => base.ViewModel as RdkCustomMaterialViewModel;
    }
}
