/*
 * Controller subclass with no members of its own, used as the navigation button's view model.
 */
#pragma warning disable 1591 // Missing XML commen for publicly visible type or member

namespace RDK.Panels.ContentEditor
{
  using RDK.Controls;

  class NavigationButtonViewModel : GenericController
  {
    public NavigationButtonViewModel ( )
    {
    }
  }
}
