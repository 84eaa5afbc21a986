using Rhino.UI.Controls;
using RDK.Controls;

namespace RDK.Panels.ContentEditor
{
  /// <summary>
  /// Adds nothing to GenericController; it gives the panel its own data-source controller.
  /// </summary>
  class FloatingContentEditorUIViewModel : GenericController
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="FloatingContentEditorUIViewModel"/> class.
    /// </summary>
    public FloatingContentEditorUIViewModel()
    {
    }
  }
}
