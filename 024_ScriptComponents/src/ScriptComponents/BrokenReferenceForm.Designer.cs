using System;
using Eto.Forms;
using Eto.Drawing;
using Grasshopper.GUI;
using Grasshopper.GUI.Base;
using Grasshopper;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;

namespace ScriptComponents
{
  partial class BrokenReferenceForm : Dialog<bool>
  {
    #region " Windows Form Designer generated code "

    private void InitializeComponent()
    {
      this.ButtonOK=new Button((object sender,EventArgs e) => {this.Close(true);});
      ButtonOK.Text="OK";

      this.ButtonCancel=new Button((object sender,EventArgs e) => {this.Close(false);});
      ButtonCancel.Text="Cancel";

      this.NewPathBox=new GH_FolderPathBrowser();
      this.NewPathLabel=new Label();
      this.InfoLabel=new Label();
      this.OldPathLabel=new Label();
      this.Separator=new GH_HorizontalSeparator();
      this.OldPathBox=new TextBox();

      this.NewPathBox.BrowseText="";
      this.NewPathBox.Filter="";
      this.NewPathBox.Path="";
      this.NewPathBox.RequireExisting=true;
      this.NewPathBox.Width=500;
      this.NewPathLabel.Text="New Reference:";

      this.NewPathLabel.TextAlignment=TextAlignment.Right;
      this.NewPathLabel.VerticalAlignment=VerticalAlignment.Top;
      this.InfoLabel.Size=new Size(500,100);
      this.InfoLabel.VerticalAlignment=VerticalAlignment.Top;
      this.OldPathLabel.Text="Old Reference:";

      this.OldPathLabel.TextAlignment=TextAlignment.Right;
      this.OldPathLabel.VerticalAlignment=VerticalAlignment.Top;
      this.Separator.DisplayMode=GH_SeparatorDisplay.Short;
      this.Separator.Dock=System.Windows.Forms.DockStyle.Fill;
      this.Separator.Location=new System.Drawing.Point(0,87);
      this.Separator.Margin=new System.Windows.Forms.Padding(0);
      this.Separator.Name="Separator";
      this.Separator.Size=new System.Drawing.Size(603,10);
      this.OldPathBox.ReadOnly=true;
      this.OldPathBox.Width=500;

      this.Title="Assembly Reference could not be resolved";
      var layout=new StackLayout();layout.Padding=5;layout.Spacing=5;layout.HorizontalContentAlignment=HorizontalAlignment.Stretch;
      layout.Items.Add(new StackLayoutItem(InfoLabel,true));
      layout.Items.Add(Separator.ToEto());
      layout.Items.Add(new TableLayout{Spacing=new Size(5,5),Rows={
          new TableRow(OldPathLabel,OldPathBox),
          new TableRow(NewPathLabel,NewPathBox)
          }
      });
      layout.Items.Add(TableLayout.Horizontal(5,null,ButtonOK,ButtonCancel));

      this.Content=layout;
      this.DefaultButton=ButtonOK;
      this.AbortButton=ButtonCancel;
      this.Resizable=true;
    }

    #endregion
    #region OK button
    internal Button ButtonOK;
    #endregion
    #region Cancel button
    internal Button ButtonCancel;
    #endregion
    #region Info label
    internal Label InfoLabel;
    #endregion
    #region Reference Details
    internal Label OldPathLabel;
    internal GH_HorizontalSeparator Separator;
    #endregion
    #region New Path
    internal Label NewPathLabel;
    internal TextBox OldPathBox;
    #endregion
    private GH_FolderPathBrowser withEventsField_NewPathBox;
    internal GH_FolderPathBrowser NewPathBox
    {
      get { return withEventsField_NewPathBox; }
      set
      {
        if(withEventsField_NewPathBox != null)
        {
          withEventsField_NewPathBox.PathChanged-=NewPathBox_PathChanged;
        }
        withEventsField_NewPathBox=value;
        if(withEventsField_NewPathBox != null)
        {
          withEventsField_NewPathBox.PathChanged+=NewPathBox_PathChanged;
        }
      }
    }

    #region methods
    void ButtonOK_Click(object sender, EventArgs e)
    {
      Close(true);
    }
    void ButtonCancel_Click(object sender, EventArgs e)
    {
      Close(false);
    }
    #endregion
  }
}
