/*
 * Abstract section base whose ViewModel reads the inherited view model as RdkNameTypeViewModel,
 * null for other types, and passes any assigned value straight to the base property.
 */
using Eto.Forms;

using Rhino.UI.Controls;

namespace RDK.RenderContent
{
    internal abstract class NameTypeSection : Section
    {
        protected NameTypeSection()
        { }

        new internal RdkNameTypeViewModel ViewModel
        {
            get
            {
                return base.ViewModel as RdkNameTypeViewModel;
            }
            set
            {
                base.ViewModel = value;
            }
        }
    }
}
