/*
 * Abstract section base whose ViewModel reads the inherited view model as
 * RdkBasicEnvironmentViewModel, or null for another type.
 */
using Rhino.UI.Controls;

namespace RDK.RenderContent
{
    internal abstract class BasicEnvironmentSection : Section
    {
        protected BasicEnvironmentSection()
        { }

        new internal RdkBasicEnvironmentViewModel ViewModel => base.ViewModel as RdkBasicEnvironmentViewModel;
    }
}
