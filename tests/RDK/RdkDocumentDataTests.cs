using System.IO;
using Xunit;

namespace Tests.RDK
{
  /// <summary>Part 015's document data (the Block Definitions panel's state) through SaveAs and Open.</summary>
  public class RdkDocumentDataTests
  {
    [Fact]
    public void AReopenedDocumentsPanelShowsTheRowsOfTheSearchItShows()
    {
      var file = Path.Combine(HostSession.Folder(), "blocks.hostdoc");
      var output = HostSession.Run("New", "Point 0,0,0", "Point 1,0,0", "Block", "0", "0,0,0", "steel", "Block", "0", "0,0,0", "wood",
        "BlockDefinitions", "Type Search ste", "SaveAs", file, "New", "Open", file, "BlockDefinitions", "Look");
      // The panel's search box shows only what is typed in it: the reopened panel's empty box lists every block.
      Assert.Contains("Search: \n  steel\n  wood\n  2 row(s)\n", output.Substring(output.LastIndexOf("Command: Look")));
    }
  }
}
