/*
 * A dialog that asks the user to locate an assembly reference that could not be found, closing
 * with true on OK and false on Cancel. SetupReferenceBrowser fills the message, both path boxes,
 * the browse prompt and the file filter from the old path. OK is disabled on load and enabled only
 * while the new path names an existing file.
 */
using Eto.Drawing;
using Eto.Forms;
using Grasshopper;
using Grasshopper.GUI;
using Grasshopper.GUI.Base;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Plugin;
using System;
using System.IO;
using System.Linq;

namespace ScriptComponents
{
  public partial class BrokenReferenceForm : Dialog<bool>
  {

    private void BrokenReferenceForm_Load(Object sender, EventArgs e)
    {
      ButtonOK.Enabled=false;
    }

    #region Initialisation

    public void SetupReferenceBrowser(string oldPath)
    {
      InfoLabel.Text=string.Format("It seems a referenced assembly used by a Script component is no longer available from the expected place. Please locate the file \"{0}\" on your machine. If you do not (or cannot) specify a new path then the script will ignore the reference which could result in compiler errors and a non-functioning script.",Path.GetFileName(oldPath));

      OldPathBox.Text=oldPath;
      NewPathBox.Path=oldPath;
      NewPathBox.BrowseText=string.Format("Locate the {0} on your machine",Path.GetFileName(oldPath));
      // For an old path ending in Foo.dll the filter becomes .NET Assembly (*.dll)|*.dll, so the
      // browser lists only files with the same extension.
      NewPathBox.Filter=string.Format(".NET Assembly (*{0})|*{0}",Path.GetExtension(oldPath));


    }
    #endregion
    #region Auxiliary methods & event handlers

    private void NewPathBox_PathChanged(GH_FolderPathBrowser sender, string nPath)
    {
      try
      {
        var it_exists=File.Exists(nPath);

        ButtonOK.Enabled=it_exists;
      }catch(Exception)
      {
        ButtonOK.Enabled=false;
      }
    }

    #endregion
    #region Constructors

    public BrokenReferenceForm() : base()
    {
      this.Load+=new EventHandler<EventArgs>(BrokenReferenceForm_Load);
      InitializeComponent();
    }
    #endregion
  }
}
