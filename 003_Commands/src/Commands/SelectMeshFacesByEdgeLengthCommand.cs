/*
 * Runs the shared edge-length mesh command with Mode preset to SelectFaces, so the view model
 * opens in selection mode and, unless the user switches modes, the chosen faces are sub-selected
 * on the picked mesh.
 */
using Rhino;
using Rhino.Commands;
using Rhino.UI;

namespace Commands.Commands
{
    /// <summary>
    /// This class uses the base ExtractMeshFacesByEdgeLengthCommand to provide a command interface to the user.
    /// It calls the ExtractMeshFacesByEdgeLengthCommand.RunCommand() after it sets which version of the command
    /// is being run - ExtractMeshFacesByEdgeLengthCommand.Mode (see below)
    /// </summary>
    public class SelectMeshFacesByEdgeLengthCommand : ExtractMeshFacesByEdgeLengthCommand
    {
        /// <summary>
        /// The name of the command
        /// </summary>
        public override string EnglishName => LOC.COMMANDNAME("SelMeshFacesByEdgeLength");

        /// <summary>
        /// Set the mode and call the base class
        /// </summary>
        /// <param name="doc">The active rhino document {required}</param>
        /// <param name="mode">Determines how the command will run {required}</param>
        /// <returns></returns>
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Set before the base call because the base passes Mode to the view model when it
            // builds it.
            Mode = CommandMode.SelectFaces;

            // The base returns the result of the final action, or Cancel when no mesh was picked.
            return base.RunCommand(doc, mode);
        }
    }
}
