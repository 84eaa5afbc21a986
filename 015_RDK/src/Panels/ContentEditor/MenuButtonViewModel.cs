/*
 * Controller subclass with no members of its own, used as the menu button's view model.
 */
#pragma warning disable 1591 // Missing XML commen for publicly visible type or member

namespace RDK.Panels.ContentEditor
{
  using RDK.Controls;

  class MenuButtonViewModel : GenericController
  {
    public MenuButtonViewModel ( )
    {
    }
  }
}
