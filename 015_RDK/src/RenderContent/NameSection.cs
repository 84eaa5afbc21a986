/*
 * Abstract section base whose ViewModel reads the inherited view model as RdkNameViewModel, null
 * for other types, and writes any assigned value straight to the base property.
 */
using Rhino.UI.Controls;

namespace RDK.RenderContent
{
    internal abstract class NameSection : Section
    {
        protected NameSection()
        { }

        internal new RdkNameViewModel ViewModel
        {
            get
            {
                return base.ViewModel as RdkNameViewModel;
            }
            set
            {
                base.ViewModel = value;
            }
        }
    }
}
