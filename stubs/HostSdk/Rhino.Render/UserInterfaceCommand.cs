// Stand-in for the host SDK's user interface command: a menu command of a data source (text, tool tip, image, state),
// run by the data source that made it.
namespace Rhino.Render
{
  public class UserInterfaceCommand
  {
    public uint Id { get; set; }

    public bool Enabled { get; set; }

    public bool MenuSeparatorAfter { get; set; }

    public string MenuString() => "";

    public string ToolTipString() => "";

    /// <summary>The command's image: drawn by the host, which draws none here.</summary>
    public System.Drawing.Bitmap Image(System.Drawing.Size size) => null;

    /// <summary>Runs the command; false when it did not run.</summary>
    public bool Execute() => false;
  }
}
