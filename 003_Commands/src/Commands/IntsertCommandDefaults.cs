/*
 * Holds the insert options loaded from settings for a single run as instance properties. BlockName
 * and BlockId are static, so InsertBlockCommand and SetDefaults share them across all instances
 * and runs.
 */
using System;
using Rhino.DocObjects;

namespace Commands.Commands
{
  internal class IntsertCommandDefaults
  {
    /// <summary>
    /// Starts the shared block name as empty rather than null and the id as Guid.Empty.
    /// </summary>
    static IntsertCommandDefaults()
    {
      BlockName = string.Empty;
      BlockId = Guid.Empty;
    }
    public IntsertCommandDefaults()
    {
      InsertAs = InsertCommandArguments.InsertAsMode.Block;
      UpdateType = InstanceDefinitionUpdateType.Static;
      LayerStyle = InstanceDefinitionLayerStyle.None;
      SkipNestedLinkedDefinitions = false;
    }
    public InsertCommandArguments.InsertAsMode InsertAs { get; set; }
    public InstanceDefinitionUpdateType UpdateType { get; set; }
    public InstanceDefinitionLayerStyle LayerStyle { get; set; }
    public bool SkipNestedLinkedDefinitions { get; set; }

    public static string BlockName { get; set; }
    public static Guid BlockId { get; set; }
  }
}
