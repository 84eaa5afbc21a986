/*
 * Defines a controller type that adds nothing to GenericController beyond a parameterless
 * constructor.
 */
using Rhino;
using Rhino.UI;
using Rhino.ApplicationSettings;
using Rhino.UI.Controls;
using RDK.Controls;

namespace RDK.Panels.UVEditor
{
  class UVEditorViewModel:GenericController
  {
    public UVEditorViewModel()
    {
    }
  }
}
