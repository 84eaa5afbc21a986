/*
 * Runs the Insert command and also exposes static callbacks that take a document serial number and
 * native string-array pointers, for dropped files and for reading or writing block attribute
 * values. Every insert path, whether typed, dropped, InsertFile or InsertBlock, ends in
 * RunCommandHelper on the instance held in g_the_insert_command. An instance therefore has to be
 * constructed before the static paths can insert anything. RunCommandHelper builds an
 * InsertCommandViewModel, shows dialogs when interactive, hands the resulting
 * InsertCommandArguments to the native insert command, and then stores the choices in the command
 * Settings. g_default_command_options and the static IntsertCommandDefaults.BlockName and BlockId
 * carry state from one run to the next.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Commands.Commands.Insert;
using Commands.UI;
using Commands.ViewModels;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.FileIO;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Runtime;
using Rhino.Runtime.InteropWrappers;
using Rhino.UI;
using Rhino.UI.Forms;
using Rhino.UI.ViewModels;

namespace Commands.Commands
{
  public class InsertCommand : Command
  {
    /// <summary>
    /// Set by the constructor so that the static entry points can reach the instance method
    /// RunCommandHelper.
    /// </summary>
    private static InsertCommand g_the_insert_command;
    public InsertCommand()
    {
      g_the_insert_command = this;
    }

    internal delegate int DropFileOnRhinoCallback(uint documentId, IntPtr constPointerFileName);
    internal static DropFileOnRhinoCallback DropFileOnRhino = OnDropFileOnRhino;
    /// <summary>
    /// Returns a Result cast to int. It fails when no command instance exists or when the serial
    /// number matches no open document; otherwise it inserts the named file with the dropping flag
    /// set.
    /// </summary>
    protected static int OnDropFileOnRhino(uint documentId, IntPtr constPointerFileName)
    {
      if (null == g_the_insert_command)
        return (int)Result.Failure;
      RhinoDoc doc = RhinoDoc.FromRuntimeSerialNumber(documentId);
      if (null == doc)
        return (int)Result.Failure;

      return (int)PrivateInsertFile(doc, StringHolder.GetString(constPointerFileName), true);
    }

    internal delegate int GetBlockAttributeValuesCallback(int mode, uint documentId, int defintionIndex, IntPtr pointerToWstringClassArray);
    internal static GetBlockAttributeValuesCallback GetBlockAttributeValues = OnGetBlockAttributeValuesCallback;
    /// <summary>
    /// mode &gt; 0 becomes the bool argument of GetAttributeValues. A cancel returns 0, the same as
    /// success, but appends nothing; null values are appended as empty strings.
    /// </summary>
    protected static int OnGetBlockAttributeValuesCallback(int mode, uint documentId, int defintionIndex, IntPtr pointerToWstringClassArray)
    {
      RhinoDoc doc = RhinoDoc.FromRuntimeSerialNumber(documentId);
      if (null == doc || defintionIndex < 0 || defintionIndex >= doc.InstanceDefinitions.Count)
        return (int)Result.Failure;
      InstanceDefinition idef = doc.InstanceDefinitions[defintionIndex];
      Result rc = BlockAttributesPanel.GetAttributeValues(mode > 0, idef, out List<string> values);
      if (rc == Result.Cancel)
        return 0;
      if (rc != Result.Success)
        return (int)rc;

      foreach (string v in values)
        UnsafeNativeMethods.ON_StringArray_Append(pointerToWstringClassArray, v ?? string.Empty);

      return 0;
    }

    internal delegate int SetBlockAttributeValuesCallback(uint documentId, Guid instanceObjectId, IntPtr pointerToWstringClassArray);
    internal static SetBlockAttributeValuesCallback SetBlockAttributeValues = OnSetBlockAttributeValuesCallback;
    /// <summary>
    /// Writes each native string as a user string on the instance object, keyed by the definition's
    /// attribute fields in order. A definition with three fields needs exactly three strings, or
    /// the call fails. A definition with no fields returns Nothing.
    /// </summary>
    protected static int OnSetBlockAttributeValuesCallback(uint documentId, Guid instanceObjectId, IntPtr pointerToWstringClassArray)
    {
      InstanceObject obj = RhinoDoc.FromRuntimeSerialNumber(documentId)?.Objects.Find(instanceObjectId) as InstanceObject;
      if (null == obj)
        return (int)Result.Failure;

      TextFields.InstanceAttributeField[] attributeDefs = TextFields.GetInstanceAttributeFields(obj.InstanceDefinition);
      if (attributeDefs.Length < 1)
        return (int)Result.Nothing;

      if (UnsafeNativeMethods.ON_StringArray_Count(pointerToWstringClassArray) != attributeDefs.Length)
        return (int)Result.Failure;

      using (StringHolder sh = new StringHolder())
      {
        for (int i = 0; i < attributeDefs.Length; i++)
        {
          // A single StringHolder is reused for every element, and its text is read out before the
          // next Get overwrites it.
          UnsafeNativeMethods.ON_StringArray_Get(pointerToWstringClassArray, i, sh.NonConstPointer());
          string textvalue = sh.ToString();
          // Attributes are duplicated and committed once per field, so each field becomes its own
          // attribute modification. A null value is stored as a single space.
          var newAttributes = obj.Attributes.Duplicate();
          newAttributes.SetUserString(attributeDefs[i].Key, textvalue ?? " ");
          obj.Document.Objects.ModifyAttributes(obj, newAttributes, true);
        }
      }

      return 0;
    }

    internal static Result InsertFileCommand(RhinoDoc doc)
    {
      if (null == doc)
        return Result.Failure;

      // An empty or whitespace file name, such as after closing the file dialog, falls through to
      // Cancel.
      string filename = RhinoGet.GetFileName(GetFileNameMode.Attach, string.Empty,
        Localization.LocalizeString("Select File to Insert", Assembly, 1582), RhinoEtoApp.MainWindow);

      if (!string.IsNullOrWhiteSpace(filename))
        return PrivateInsertFile(doc, filename, false);

      return Result.Cancel;
    }

    internal static Result InsertBlockCommand(RhinoDoc doc, string blockName)
    {
      if (null == doc)
        return Result.Failure;

      // An unknown name prints a message to the command line and fails without opening any dialog.
      InstanceDefinition idef = doc.InstanceDefinitions.Find(blockName);
      if (null == idef)
      {
        RhinoApp.WriteLine(string.Format(Localization.LocalizeString("Unable to insert block {0}, it does not exist in the current model", Assembly, 1583), blockName));
        return Result.Failure;
      }

      // Records the found definition's own name and id in the static defaults before the
      // interactive run.
      IntsertCommandDefaults.BlockName = idef.Name;
      IntsertCommandDefaults.BlockId = idef.Id;

      return g_the_insert_command.RunCommandHelper(doc, RunMode.Interactive, null);
    }

    /// <summary>
    /// Shared by every run: RunCommandHelper rewrites DroppingFileOnRhino on each call, and
    /// SourceArchive only when a file is dropped.
    /// </summary>
    static readonly InsertInstanceCommandOptions g_default_command_options = new InsertInstanceCommandOptions();

    static Assembly Assembly
    {
      get { return typeof(InsertCommand).Assembly; }
    }

    static Result PrivateInsertFile(RhinoDoc doc, string fileName, bool dropping)
    {
      try
      {
        if (null == doc)
          return Result.Failure;
        if (string.IsNullOrWhiteSpace(fileName) || !File.Exists(fileName))
          return Result.Failure;

        // A case-insensitive match against the current document's path refuses to insert a model
        // into itself. The dialog title depends on whether the file was dropped or chosen.
        if (0 == string.Compare(doc.Path, fileName, StringComparison.InvariantCultureIgnoreCase))
        {
          string message = Localization.LocalizeString("You can not insert a model into itself", Assembly, 1);
          string title = dropping
            ? Localization.LocalizeString("Dropping File For Open Error", Assembly, 2)
            : Localization.LocalizeString("File Insert Error", Assembly, 1584);
          Dialogs.ShowMessage(message, title, ShowMessageButton.OK, ShowMessageIcon.Exclamation);

          return Result.Failure;
        }

        return g_the_insert_command.RunCommandHelper(doc, RunMode.Interactive, fileName);
      }
      catch (Exception ex)
      {
        HostUtils.ExceptionReport(ex);
      }

      return Result.Failure;
    }

    public override string EnglishName => LOC.COMMANDNAME("Insert");
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      return RunCommandHelper(doc, mode, null);
    }

    /// <summary>
    /// A non-empty fileDroppedOnRhino switches to dropped-file mode. A non-interactive run skips
    /// all dialogs and goes straight to the native insert with the loaded defaults. The settings
    /// are saved after the native command whatever it returns.
    /// </summary>
    Result RunCommandHelper(RhinoDoc doc, RunMode mode, string fileDroppedOnRhino)
    {
      var defaults = GetDefaults();

      bool dropping = !string.IsNullOrWhiteSpace(fileDroppedOnRhino);
      g_default_command_options.DroppingFileOnRhino = dropping;
      if (dropping)
        g_default_command_options.SourceArchive = fileDroppedOnRhino;

      var viewModel = new InsertCommandViewModel(doc, g_default_command_options, defaults, dropping);
      // Clears the description and URL fields before the dialog. The source archive is kept only
      // when a file was dropped.
      viewModel.CommandOptions.BlockDescription = null;
      viewModel.CommandOptions.UrlDescription = null;
      viewModel.CommandOptions.Url = null;
      viewModel.CommandOptions.SourceArchive = dropping ? g_default_command_options.SourceArchive : null;

      Result rc = mode == RunMode.Interactive ? RunInteractive(viewModel) : Result.Success;
      if (rc == Result.Success)
      {
        using (var args = viewModel.ToInsertCommandArguments())
        {
          rc = RunRhinoInsertCommand(args, mode == RunMode.Interactive);
          SetDefaults(args);
        }
      }
      return rc;
    }

    Result RunInteractive(InsertCommandViewModel model)
    {
      // For a dropped file, the drop dialog runs first; a null result means the user backed out,
      // which returns Cancel. Its choices are then copied into the model before the main dialog
      // opens.
      if (model.DroppingFileOnRhino)
      {
        InsertInstanceOptions dialogData = model.DoFileDropped(model.SourceArchive);
        if (null == dialogData)
          return Result.Cancel;

        model.Url = dialogData.Url;
        model.UrlDescription = dialogData.UrlDescription;
        model.BlockName = dialogData.BlockName;
        model.BlockDescription = dialogData.BlockDescription;
        model.UpdateType = dialogData.UpdateType;
        model.LayerStyle = dialogData.LayerStyle;
        model.SkipNestedLinkedDefinitions = dialogData.SkipNestedLinkedDefinitions;
      }

      var win = new CommandDialog
      {
        Title = Localization.LocalizeString("Insert", 35),
        MinimumSize = new Eto.Drawing.Size(400, 475),
        Resizable = true,
        DataContext = model,
        Content = new InsertPanel(model.PreviewDisplayMode, model.PreviewProjection, model.Document.DistanceDisplayPrecision),
      };
      Result rc = win.ShowModal(RhinoEtoApp.MainWindow);
      // The attribute dialog follows only when the main dialog succeeded and the insert mode is
      // Block.
      if (rc != Result.Success || model.InsertAs != InsertCommandViewModel.InsertAsMode.Block)
        return rc;

      return ShowBlockAttributeDialog(model, rc);
    }

    Result ShowBlockAttributeDialog(InsertCommandViewModel model, Result defaultResult)
    {
      InstanceDefinition idef = model?.SelectedBlock?.InstanceDefinition;
      // Cleared before the definition check, so an insert without a selected block carries no
      // stale attribute values.
      model.AttributeValues.Clear();
      if (idef == null)
        return defaultResult;

      Result rc = BlockAttributesPanel.ShowCommandDialog(idef, out var values);
      if (rc == Result.Success)
      {
        foreach (string v in values)
          model.AttributeValues.Add(v);
        return Result.Success;
      }

      // Cancelling the attribute dialog, or a block with no fields to ask, still lets the insert go ahead, with no attribute values.
      return rc == Result.Cancel || rc == Result.Nothing ? defaultResult : rc;
    }


    /// <summary>
    /// Stored values outside the accepted sets are ignored and keep the constructor defaults.
    /// UpdateType accepts only 0, 2 and 3, so a stored 1 leaves Static.
    /// </summary>
    IntsertCommandDefaults GetDefaults()
    {
      var rc = new IntsertCommandDefaults();
      int iTemp = Settings.GetInteger("InsertAs", (int)rc.InsertAs);
      if (0 <= iTemp && iTemp <= 2)
        rc.InsertAs = (InsertCommandArguments.InsertAsMode)iTemp;

      iTemp = Settings.GetInteger("UpdateType", (int)rc.UpdateType);
      if (0 == iTemp || iTemp == 2 || iTemp == 3)
        rc.UpdateType = (InstanceDefinitionUpdateType)iTemp;

      iTemp = Settings.GetInteger("LayerStyle", (int)rc.LayerStyle);
      if (0 <= iTemp && iTemp <= 2)
        rc.LayerStyle = (InstanceDefinitionLayerStyle)iTemp;

      rc.SkipNestedLinkedDefinitions = Settings.GetBool("SkipNestedLinkedDefinitions", rc.SkipNestedLinkedDefinitions);

      return rc;
    }

    /// <summary>
    /// InsertAs and the block name and id are always saved. The update type and nested-link option
    /// are saved only for a block insert from a source archive, and LayerStyle only when that
    /// update type is Linked.
    /// </summary>
    void SetDefaults(InsertCommandArguments defaults)
    {
      Settings.SetInteger("InsertAs", (int)defaults.InsertAs);

      IntsertCommandDefaults.BlockId = defaults.BlockId;
      IntsertCommandDefaults.BlockName = defaults.BlockName;

      if (defaults.InsertAs != InsertCommandArguments.InsertAsMode.Block || !defaults.InsertSourceArchive)
        return;

      // only save these options when inserting from file and not a block instance
      Settings.SetInteger("UpdateType", (int)defaults.UpdateType);
      if (defaults.UpdateType == InstanceDefinitionUpdateType.Linked)
        Settings.SetInteger("LayerStyle", (int)defaults.LayerStyle);
      Settings.SetBool("SkipNestedLinkedDefinitions", defaults.SkipNestedLinkedDefinitions);
    }

    static Result RunRhinoInsertCommand(InsertCommandArguments args, bool interactive)
    {
      IntPtr constPointerArgs = args.NonConstPointer;
      int rhinoReturnCode = UnsafeNativeMethods.CRhinoInsertCommand_Run(constPointerArgs, interactive);

      // The codes 0 through 5 and 268435455 are cast straight to Result; any other native code is
      // reported as Failure.
      if (rhinoReturnCode >= 0 && rhinoReturnCode <= 5 || rhinoReturnCode == 268435455)
        return (Result)rhinoReturnCode;
      return Result.Failure;
    }
  }
}
