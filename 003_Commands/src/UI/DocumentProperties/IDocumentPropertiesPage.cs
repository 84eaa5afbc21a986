/*
 * Declares what a document properties page supports: apply, cancel, activation changes, and a
 * scripted run.
 */
using Rhino;
using Rhino.Commands;
using Rhino.PlugIns;
using Rhino.UI;

namespace Commands.UI.DocumentProperties
{
  interface IDocumentPropertiesPage
  {
    bool OnApply();
    void OnCancel();
    bool OnActivate(bool active);
    Result RunScript(RhinoDoc doc, RunMode mode);
  }
}
