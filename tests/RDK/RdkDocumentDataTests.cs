using System.IO;
using Xunit;

namespace Tests.RDK
{
  /// <summary>Part 015's document data (the Block Definitions panel's state) through SaveAs and Open.</summary>
  public class RdkDocumentDataTests
  {
    [Fact]
    public void ThePanelStateSurvivesSaveAsAndOpen()
    {
      var folder = HostSession.Folder();
      var first = Path.Combine(folder, "first.hostdoc");
      var second = Path.Combine(folder, "second.hostdoc");
      HostSession.Run("New", "BlockDefinitions", "Type Search", "wheel", "SaveAs", first, "New", "Open", first, "BlockDefinitions", "SaveAs", second);
      // The second file is written from the state the opened file gave the panel.
      Assert.Contains("<view-model search-pattern=\"wheel\"", File.ReadAllText(second));
    }
  }
}
