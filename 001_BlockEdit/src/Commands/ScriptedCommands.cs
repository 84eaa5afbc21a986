/*
 * Four hidden commands, each forwarding RunCommand to the object Editor.Get returns for the
 * document. Each passes the run mode on and returns that call's Result unchanged, so the command
 * only chooses which editing method runs. Style.Hidden keeps them out of command autocomplete, and
 * Style.ScriptRunner lets each command run scripts through RhinoApp.RunScript.
 */
using Rhino;
using Rhino.Commands;

namespace BlockEdit.Commands
{
  // The editing steps the Block Edit panel runs by English name while a block is edited in place.

  [CommandStyle(Style.Hidden | Style.ScriptRunner)]
  public class BlockEditAddObjectsCommand : Command
  {
    /// <summary>
    /// The panel calls each command by this string, so changing it breaks that call.
    /// </summary>
    public override string EnglishName
    {
      get { return "BlockEditAddObjects"; }
    }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      return Editor.Get(doc).AddObjects(mode);
    }
  }

  [CommandStyle(Style.Hidden | Style.ScriptRunner)]
  public class BlockEditRemoveObjectsCommand : Command
  {
    public override string EnglishName
    {
      get { return "BlockEditRemoveObjects"; }
    }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      return Editor.Get(doc).RemoveObjects(mode);
    }
  }

  [CommandStyle(Style.Hidden | Style.ScriptRunner)]
  public class BlockEditPickInsertionPointCommand : Command
  {
    public override string EnglishName
    {
      get { return "BlockEditPickInsertionPoint"; }
    }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      return Editor.Get(doc).PickInsertionPoint(mode);
    }
  }

  [CommandStyle(Style.Hidden | Style.ScriptRunner)]
  public class BlockEditApplyInPlaceEditItemChangesCommand : Command
  {
    public override string EnglishName
    {
      get { return "BlockEditApplyInPlaceEditItemChanges"; }
    }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      return Editor.Get(doc).ApplyInPlaceEditItemChangesCommand(mode);
    }
  }
}
