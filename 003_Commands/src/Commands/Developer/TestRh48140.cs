/*
 * Loads a material from an .rmtl file and assigns it to one selected object, reporting the outcome
 * on the command line. The object is picked first and the file second. Cancelling either step
 * returns Cancel without changing the document.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Input;
using Rhino.Render;
using System;

namespace Commands.Commands.Developer
{
  [CommandStyle(Style.Hidden)]
  public class TestRh48140 : Command
  {
    public override string EnglishName { get { return "TestRH48140"; } }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      ObjRef objRef;
      var rc = RhinoGet.GetOneObject("Select object", false, ObjectType.AnyObject, out objRef);
      if (rc != Result.Success)
      {
        RhinoApp.WriteLine("RH-48140 not tested");
        return Result.Cancel;
      }

      var openFileDialog = new Rhino.UI.OpenFileDialog();
      openFileDialog.Filter = "Rhino 3d materials (*.rmtl)|*.rmtl";
      openFileDialog.DefaultExt = "rmtl";
      openFileDialog.InitialDirectory = PlugIn.SettingsDirectory;

      var showOpenFileDialog = openFileDialog.ShowOpenDialog();
      if (!showOpenFileDialog)
        return Result.Cancel;

      var path = openFileDialog.FileName;

      var renderContent = RenderContent.LoadFromFile(path);
      var loadedMaterial = renderContent as RenderMaterial;

      // Add the loaded RenderMaterial
      doc.RenderMaterials.Add(loadedMaterial);

      // The material is added to the document before this block, so it stays in the document even
      // if assigning it to the object throws and the command reports failure.
      try
      {
        // Assign the material to the selected object
        var rhinoObject = objRef.Object();
        rhinoObject.RenderMaterial = loadedMaterial;
        // CommitChanges writes the new material assignment back to the document object.
        rhinoObject.CommitChanges();
      }
      catch (Exception)
      {
        RhinoApp.WriteLine("RH-48140 test FAILED");
        return Result.Failure;
      }

      RhinoApp.WriteLine("RH-48140 tested successfully");

      return Result.Success;
    }
  }
}
