/*
 * Reuses the whole aspect-ratio face command and only switches it to select mode before running,
 * so face picking, options and the final action come from the inherited run.
 */
using Eto.Forms;
using Eto.Drawing;
using Rhino;
using Rhino.Commands;
using Rhino.UI;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Eto.Serialization.Xaml;
using Rhino.UI.Controls;



using Eto.Drawing;
using Eto.Forms;

using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.UI;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.DocObjects;
using Rhino.DocObjects.Custom;
using Rhino.Display;
using Rhino.Collections;

namespace Commands.Commands
{
  /// <summary>
  /// Select polygon mesh faces by aspect ratio.
  /// </summary>
  public class SelectMeshFacesByAspectRatioCommand : ExtractMeshFacesByAspectRatioCommand
  {
    public override string EnglishName
    {
      get { return LOC.COMMANDNAME("SelMeshFacesByAspectRatio"); }
    }
    protected override Rhino.Commands.Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      // Assigned before calling the base run so that the shared run starts in select mode rather
      // than in whatever mode the field last held.
      Mode = CommandMode.SelectFaces;
      return base.RunCommand(doc, mode);
    }
  }
}
