using System.Linq;
using Xunit;

namespace Tests.BlockEdit
{
  /// <summary>Part 001: editing a block in place, through the BlockEdit command and the Block Edit panel's buttons.</summary>
  public class BlockEditTests
  {
    /// <summary>
    /// A block "Outer" (a point at 3,0,0 and an instance of "Inner", a point and a line) placed twice, and a loose
    /// line. The model is then: 0 Outer at 1,0,0; 1 Outer at 10,0,0; 2 the line at 7,7,0.
    /// </summary>
    static string Run(params string[] lines) => HostSession.Run(new[]
    {
      "New", "Point 0,0,0", "Line 1,0,0 2,0,0", "Block 0,1 0,0,0 Inner", "Point 3,0,0", "Block 0,1 1,0,0 Outer",
      "-Insert Outer 10,0,0 1", "Line 7,7,0 8,8,0"
    }.Concat(lines).ToArray());

    static string After(string output, string line) => output.Substring(output.LastIndexOf("Command: " + line));

    /// <summary>What the last <paramref name="line"/> and the lines after it printed, up to the next <paramref name="until"/>.</summary>
    static string Between(string output, string line, string until)
    {
      var after = After(output, line);
      var end = after.IndexOf("Command: " + until);
      return end < 0 ? after : after.Substring(0, end);
    }

    [Fact]
    public void StartHidesTheInstanceLocksTheRestAndPlacesTheBlocksObjects()
    {
      var output = After(Run("BlockEdit 0", "List"), "List");
      Assert.Contains("0: Instance \"\" block \"Outer\" at 1,0,0 (hidden)", output);
      Assert.Contains("1: Instance \"\" block \"Outer\" at 10,0,0 (locked)", output);
      Assert.Contains("2: LineCurve \"\" 7,7,0 to 8,8,0 (locked)", output);
      // The nested block stays one instance; the copies are where the edited instance shows them.
      Assert.Contains("3: Instance \"\" block \"Inner\" at 0,0,0\n", output);
      Assert.Contains("4: Point \"\" 3,0,0\n", output);
    }

    [Fact]
    public void AddObjectCopiesALockedObjectIntoTheBlock()
    {
      var output = Run("BlockEdit 0", "Press \"Add Object...\"", "2", "List", "Press Apply", "Blocks");
      Assert.Contains("5: LineCurve \"\" 7,7,0 to 8,8,0\n", After(output, "List"));
      Assert.Contains("Block \"Outer\": 3 object(s), 2 instance(s)\n  Instance \"\" block \"Inner\" at -1,0,0\n  Point \"\" 2,0,0\n  LineCurve \"\" 6,7,0 to 7,8,0", output);
    }

    [Fact]
    public void RemoveObjectTakesItOutOfTheBlockAndLeavesItInTheModel()
    {
      var output = Run("BlockEdit 0", "Press \"Remove Object...\"", "4", "List", "Press Apply", "List", "Blocks");
      Assert.Contains("Select objects to remove from block: 4\nCommand: List\n0: Instance \"\" block \"Outer\" at 1,0,0 (hidden)", output);
      Assert.Contains("4: Point \"\" 3,0,0 (locked)", output);
      Assert.Contains("3: Point \"\" 3,0,0\n", After(output, "List"));
      Assert.Contains("Block \"Outer\": 1 object(s), 2 instance(s)\n  Instance \"\" block \"Inner\" at -1,0,0\n", output);
    }

    [Fact]
    public void SetBasePointMovesTheBlocksOrigin()
    {
      var output = Run("BlockEdit 0", "Press \"Set Base Point...\"", "2,0,0", "Press Apply", "Blocks");
      Assert.Contains("Insertion point: 2,0,0", output);
      Assert.Contains("Block \"Outer\": 2 object(s), 2 instance(s)\n  Instance \"\" block \"Inner\" at -2,0,0\n  Point \"\" 1,0,0", output);
    }

    [Fact]
    public void AnsweringNoKeepsAHiddenObjectInTheBlock()
    {
      var output = Run("BlockEdit 0", "Pick 4", "Hide", "Press Apply", "No", "Blocks");
      Assert.Contains("Block \"Outer\": 2 object(s), 2 instance(s)\n  Instance \"\" block \"Inner\" at -1,0,0\n  Point \"\" 2,0,0", output);
    }

    [Fact]
    public void ApplyChangesTheDefinitionAndRestoresTheModel()
    {
      var output = Run("BlockEdit 1", "Press \"Remove Object...\"", "4", "Press Apply", "List", "Blocks");
      // The edited instance at 10,0,0 and the other one both show the new definition.
      Assert.Contains("Block \"Outer\": 1 object(s), 2 instance(s)", output);
      Assert.Contains("0: Instance \"\" block \"Outer\" at 1,0,0\n1: Instance \"\" block \"Outer\" at 10,0,0\n2: LineCurve \"\" 7,7,0 to 8,8,0\n3: Point \"\" 12,0,0\n4 object(s).", output);
    }

    [Fact]
    public void ClosingThePanelOfAnEditAfterAnAppliedOneStillCancels()
    {
      var before = Between(Run("List", "Exit"), "List", "Exit");
      var output = Run("BlockEdit 0", "Press Apply", "BlockEdit 0", "ClosePanel \"Block Edit\"", "List", "Exit");
      Assert.Equal(before, Between(output, "List", "Exit"));
    }

    [Fact]
    public void ClosingThePanelCancelsAndLeavesTheDocumentAsBefore()
    {
      var before = Between(Run("List", "Blocks", "Exit"), "List", "Exit");
      var output = Run("BlockEdit 0", "Press \"Add Object...\"", "2", "Press \"Remove Object...\"", "4", "Press \"Set Base Point...\"", "5,5,5",
        "ClosePanel \"Block Edit\"", "List", "Blocks", "Press Apply");
      Assert.Equal(before, Between(output, "List", "Press Apply"));
      Assert.Contains("No open panel has a \"Apply\" button.", output);
    }

    [Fact]
    public void ANonUniformlyScaledInstanceIsRefused()
    {
      var output = Run("-Insert Outer 0,5,0 1,2,1", "-BlockEdit 3", "List");
      Assert.Contains("Unable to edit non-uniformly scaled block instances", output);
      Assert.Contains("BlockEdit: Failure", output);
      Assert.DoesNotContain("(locked)", After(output, "List"));
      Assert.DoesNotContain("(hidden)", After(output, "List"));
    }
  
    [Fact]
    public void SavingAndReopeningDuringAnEditResumesIt()
    {
      var file = System.IO.Path.Combine(HostSession.Folder(), "edit.hostdoc");
      var output = Run("BlockEdit 0", "Press \"Add Object...\"", "2", $"SaveAs \"{file}\"", "New", $"Open \"{file}\"", "List", "Press Apply", "Blocks");
      // The hidden instance, the locked context and the copies come back tagged, and the panel's Apply still works.
      Assert.Contains("0: Instance \"\" block \"Outer\" at 1,0,0 (hidden)\n1: Instance \"\" block \"Outer\" at 10,0,0 (locked)", output);
      Assert.Contains("Block \"Outer\": 3 object(s), 2 instance(s)", output);
    }
  
    [Fact]
    public void UndoKeepsTheEditUntilItGoesPastItsStart()
    {
      var output = Run("BlockEdit 0", "Press \"Add Object...\"", "2", "Undo", "List", "Undo", "List");
      // Undoing the added object leaves the edit running; undoing the BlockEdit command itself aborts it.
      Assert.Contains("Undoing BlockEditAddObjects.\nCommand: List\n0: Instance \"\" block \"Outer\" at 1,0,0 (hidden)", output);
      Assert.Contains("Aborting BlockEdit, undoing past the initial BlockEdit command.", output);
      Assert.Contains("Command: List\n0: Instance \"\" block \"Outer\" at 1,0,0\n1: Instance \"\" block \"Outer\" at 10,0,0\n2: LineCurve \"\" 7,7,0 to 8,8,0\n3 object(s).", After(output, "List"));
    }
  }
}
