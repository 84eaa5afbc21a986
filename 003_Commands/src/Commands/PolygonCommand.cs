/*
 * Gets a polygon from the user through the standard polygon prompt and adds it as a polyline,
 * remembering the side count and the inscribed choice for the next run.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Rhino.UI;

namespace Commands.Commands
{
    /// <summary>
    /// Makes a Polygon curve on the document
    /// </summary>
    public class PolygonCommand : Command
    {
        /// <summary>
        /// The name of the command
        /// </summary>

        public override string EnglishName => LOC.COMMANDNAME("Polygon");
        
        /// <summary>
        /// Make the Polygon curve on the document
        /// </summary>
        /// <param name="doc">The active rhino document {required}</param>
        /// <param name="mode">Determines how the command will run {required}</param>
        /// <returns></returns>
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      // The defaults of 5 sides and inscribed apply only when nothing was saved before.
      int sides = Settings.GetInteger("NumberSides", 5);
      bool inscribed = Settings.GetBool("Inscribed", true);

            Result rc = RhinoGet.GetPolygon(ref sides, ref inscribed, out var polyline);
      if (rc != Result.Success)
        return rc;

      // The prompt may change both values through ref; they are saved only after a successful
      // pick.
      Settings.SetInteger("NumberSides", sides);
      Settings.SetBool("Inscribed", inscribed);

      doc.Objects.AddPolyline(polyline);
      doc.Views.Redraw();
      return Result.Success;
    }
  }
}
