// Stand-in for the host SDK's undo/redo event data.
using System;

namespace Rhino.Commands
{
  public class UndoRedoEventArgs : EventArgs
  {
    internal UndoRedoEventArgs(uint undoSerialNumber, bool isBeginUndo)
    {
      UndoSerialNumber = undoSerialNumber;
      IsBeginUndo = isBeginUndo;
    }

    public uint UndoSerialNumber { get; }

    public bool IsBeginUndo { get; }
  }
}
