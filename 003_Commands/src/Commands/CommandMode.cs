/*
 * Names seven modes a command can run in: extracting, collapsing, selecting or copying faces or
 * edges, and border.
 */
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Command = Rhino.Commands.Command;

namespace Commands.Commands
{
   public enum CommandMode
   {
      Extract,
      Collapse,
      SelectFaces,
      SelectEdges,
      Border,
      CopyFaces,
      CopyEdges
   }
}
