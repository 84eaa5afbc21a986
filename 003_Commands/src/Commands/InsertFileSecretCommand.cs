/*
 * Declares two hidden commands, InsertFile and InsertBlock, which forward to InsertCommand's
 * static entry points. InsertBlock first prompts for a block name and fails on a blank one rather
 * than cancelling.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Rhino.UI;

namespace Commands.Commands
{
  [CommandStyle(Style.Hidden)]
  public class InsertFileSecretCommand : Command
  {
    public override string EnglishName => "InsertFile";
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      return InsertCommand.InsertFileCommand(doc);
    }
  }

  [CommandStyle(Style.Hidden)]
  public class InsertBlockSecretCommand : Command
  {
    public override string EnglishName => "InsertBlock";
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      if (null == doc)
        return Result.Failure;
      string blockName = string.Empty;
      Result rc = RhinoGet.GetString(Localization.LocalizeString("Block to insert", GetType().Assembly, 924), false, ref blockName);
      if (rc != Result.Success)
        return rc;
      if (string.IsNullOrWhiteSpace(blockName))
        return Result.Failure;
      return InsertCommand.InsertBlockCommand(doc, blockName);
    }
  }
}
