/*
 * Declares two abstract section bases, TwoDCheckerTextureSection and ThreeDCheckerTextureSection,
 * each hiding ViewModel with a cast to its own checker view model type that yields null when the
 * inherited view model is of a different type.
 */
using Eto.Drawing;
using Eto.Forms;

using Rhino.UI.Controls;

namespace RDK.RenderContent
{
    // Section has Rdk2DCheckerTextureViewModel
    internal abstract class TwoDCheckerTextureSection : Section
    {
        protected TwoDCheckerTextureSection()
        { }

        new internal Rdk2DCheckerTextureViewModel ViewModel => base.ViewModel as Rdk2DCheckerTextureViewModel;
    }

    // Section has Rdk3DCheckerTextureViewModel
    internal abstract class ThreeDCheckerTextureSection : Section
    {
        protected ThreeDCheckerTextureSection()
        { }

        new internal Rdk3DCheckerTextureViewModel ViewModel => base.ViewModel as Rdk3DCheckerTextureViewModel;
    }
}
