using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;
using Rhino.UI.Forms;
using Eto.Drawing;
using Bitmap = System.Drawing.Bitmap;
using Graphics = System.Drawing.Graphics;
using ImageFormat = System.Drawing.Imaging.ImageFormat;
using PixelFormat = System.Drawing.Imaging.PixelFormat;
using Size = Eto.Drawing.Size;

namespace Commands.Commands.ViewCaptureCommand
{
  [CommandStyle(Style.Transparent)]
  public class ViewCaptureCommand : Command
  {
    bool scripted_res_set;

    public override string EnglishName => LOC.COMMANDNAME("ViewCaptureToFile");

    static string g_file_name;

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      RhinoView view = doc.Views.ActiveView;
      // A view list is built only when there is an active view with a main viewport; without one
      // the command fails before any settings are read.
      if (view?.MainViewport == null)
        return Result.Failure;

      var view_list = new List<RhinoView>();

      foreach (var v in doc.Views.GetViewList(true, true))
      {
        if (v.ActiveViewport == null)
          continue;
        // The active view goes to index 0 and the other views keep their order after it. This
        // ordering is what ViewIndex in the model indexes into at capture time.
        if (v.Equals(view))
          view_list.Insert(0, v);
        else
          view_list.Add(v);
      }

      // Create the capture model with default settings
      var model = ViewCaptureProperties.FromSettings(Settings, view_list.ToArray(), null, false);

      // See if the caller used the command in transparent 'realtime' mode
      bool transparent_realtime_capture = doc.Views.ActiveView.DisplayPipeline.DisplayPipelineAttributes.RealtimeDisplayId != Guid.Empty;
      // When the display uses a realtime renderer, the model starts from the document's
      // transparent-background setting instead of the stored value.
      if (transparent_realtime_capture)
        model.Transparent = doc.RenderSettings.TransparentBackground;

      // Only use the viewport size when init as the source
      if (model.ResolutionSource == Resolutions.Viewport || mode == RunMode.Scripted && !scripted_res_set)
      {
        // Set once per command instance, so only the first scripted run copies the viewport size
        // into the model; later scripted runs keep the size the script last set, unless the
        // resolution source is Viewport.
        if (mode == RunMode.Scripted)
          scripted_res_set = true;

        if (model.Unit != SizeUnit.Pixels)
        {
          switch (model.Unit)
          {
            case SizeUnit.Inches:
              // A Dpi of zero, a negative Dpi or NaN fails this test, and the width and height are
              // then left as they were instead of being divided by it.
              if (!(model.Dpi > 0)) break;
              model.Height = view.MainViewport.Size.Height / model.Dpi;
              model.Width = view.MainViewport.Size.Width / model.Dpi;
              break;
            case SizeUnit.Millimeters:
              if (!(model.Dpi > 0)) break;
              // Physical size comes from pixels divided by dots per inch, then multiplied by 25.4
              // for millimeters. For example, 1000 px at 100 dpi gives 10 in, and 10 × 25.4 gives
              // 254 mm.
              model.Height = 25.4 * (view.MainViewport.Size.Height / model.Dpi);
              model.Width = 25.4 * (view.MainViewport.Size.Width / model.Dpi);
              break;
            case SizeUnit.Centimeters:
              if (!(model.Dpi > 0)) break;
              // Centimeters use a factor of 2.54, so 1000 px at 100 dpi gives 25.4 cm.
              model.Height = 2.54 * (view.MainViewport.Size.Height / model.Dpi);
              model.Width = 2.54 * (view.MainViewport.Size.Width / model.Dpi);
              break;
          }
        }
        else
        {
          // In pixel units the viewport size is copied as it is, so the default capture matches
          // what is on screen.
          model.Width = view.MainViewport.Size.Width;
          model.Height = view.MainViewport.Size.Height;
        }
      }

      // Get the currently the users file name from settings, and get the current view and extension
      var extension = model.Extension;
      string fileName = null;
      var filterStr = GetFilterString(extension);

      // Get we from the user the name of a file for the image
      var rc = (mode == RunMode.Scripted) ? RunScript(ref model, ref fileName, ref extension, filterStr) : RunInteractive(ref model);

      if (rc != Result.Success)
        return rc;

      // Transparent mode only works with Png's so change the extension to png
      if (model.Transparent)
      {
        // This runs after the scripted or dialog input, so transparency chosen in either path
        // forces PNG before the save dialog builds its filter.
        extension = "png";
        filterStr = GetFilterString(extension);
      }

      if (mode == RunMode.Interactive)
      {
        // The timestamp after the prefix gives each capture a distinct default name at one-second
        // resolution. For example, a prefix of "cap" at 14:05:09 on a given day gives "cap" +
        // yyyyMMdd + "_140509".
        string default_filename = model.Filename + DateTime.Now.ToString("yyyyMMdd_HHmmss");
        if (false == GetCaptureFile(out fileName, ref extension, default_filename, filterStr))
          return Result.Failure;
      }

      // The scripted path can end without setting a file name, for example when the Browse dialog
      // is cancelled after a break.
      if (fileName == null)
      {
        RhinoApp.Write(Localization.LocalizeString("Failed: no file name was supplied\n", 500));
        return Result.Failure;
      }

      var dir = Path.GetDirectoryName(fileName);
      if (!Directory.Exists(dir))
      {
        // Only the parent of the missing folder is created, not the folder itself.
        var parent = Path.GetDirectoryName(dir);
        if (parent != null)
        {
          try
          {
            Directory.CreateDirectory(parent);
          }
          catch (System.Exception ex)
          {
            RhinoApp.WriteLine(ex.Message);
            RhinoApp.WriteLine(Localization.LocalizeString("Unable to create directory named \"" + parent + "\"", 170));
          }
        }
      }

      try
      {
        Directory.Exists(Path.GetDirectoryName(fileName));
      }
      catch (System.Exception)
      {
        RhinoApp.Write(Localization.LocalizeString("Failed: cannot write to {0}\n", 915), fileName);
      }

      // Transparent realtime image captures do not show if the renderer is in the use draw colors mode
      // So we just start using this mode here for the captures so transparency works
      if (transparent_realtime_capture)
        doc.RenderSettings.TransparentBackground = model.Transparent;

      // Tell plug-ins we are going to be capturing (a lot) and ask them nicely to set autosave of
      // any interactive events to false for the current thread
      UnsafeNativeMethods.RHC_RegisterAutosaveForTiledCapture(true);

      // The model may hold inches, millimeters or centimeters; ConvertToPixels turns them into the
      // pixel size the capture needs. For example, 4 inches at 300 dpi gives 1200 pixels.
      var pixels = model.ConvertToPixels();
      var capture = new ViewCapture
      {
        Width = pixels.Width,
        Height = pixels.Height,
        ScaleScreenItems = false,
        DrawAxes = model.DrawAxes,
        DrawGrid = model.DrawGrid,
        DrawGridAxes = model.DrawGridAxes,
        TransparentBackground = model.Transparent,
        RealtimeRenderPasses = model.Passes
      };
      // ViewIndex selects from the list built above, where index 0 is the active view.
      var bitmap = capture.CaptureToBitmap(view_list[model.ViewIndex]);

      // Let plugins know we are done with our mass image captures from the previous block of code
      UnsafeNativeMethods.RHC_RegisterAutosaveForTiledCapture(false);

      // Grab the image DPI from the display (image) settings
      int image_dpi = (int)doc.RenderSettings.ImageDpi;

      // Save the image to the chosen image type location

      try
      {
        var image_format = GetImageFormat(fileName);

        // Use jpeg codec when jpeg or jpg extension is specified
        if (!model.Transparent && bitmap.PixelFormat > PixelFormat.Format24bppRgb)
        {
          using (var outbmp = new System.Drawing.Bitmap(bitmap.Width, bitmap.Height,
                 PixelFormat.Format24bppRgb))
          {
            // The resolution written into the file is the document's image DPI, not the model's
            // Dpi.
            outbmp.SetResolution(image_dpi, image_dpi);
            using (var g = Graphics.FromImage(outbmp))
            {
              g.DrawImage(bitmap, 0, 0, bitmap.Width, bitmap.Height);

              if (image_format.Equals(ImageFormat.Jpeg))
              {
                SaveJpeg(fileName, outbmp);
              }
              else
              {
                outbmp.Save(fileName, image_format);
              }
            }
          }
        }
        else
        {
          using (var outbmp = new System.Drawing.Bitmap(bitmap.Width, bitmap.Height))
          {
            outbmp.SetResolution(image_dpi, image_dpi);
            using (var g = Graphics.FromImage(outbmp))
            {
              g.DrawImage(bitmap, 0, 0, bitmap.Width, bitmap.Height);

              // An alpha bitmap is only written as PNG or TIFF. Other extensions are switched to
              // .png, and the message shows the new name.
              if (!image_format.Equals(ImageFormat.Png) && !image_format.Equals(ImageFormat.Tiff))
              {
                RhinoApp.Write(Localization.LocalizeString("The {0} format does not support transparency. Set to Png format\n", 421), image_format.ToString());
                image_format = ImageFormat.Png;
                fileName = Path.ChangeExtension(fileName, ".png");
              }
              outbmp.Save(fileName, image_format);
            }
          }
        }
      }
      catch
      {
        // Any failure during saving, including an unknown extension from GetImageFormat, ends the
        // command with Failure and no message.
        return Result.Failure;
      }

      RhinoApp.Write(Localization.LocalizeString("Image successfully saved as {0}\n", 979), fileName);

      // Save the users settings back to the cache
      model.Extension = extension;
      model.SaveToSettings(Settings);

      return Result.Success;
    }


    private void SaveJpeg(string fileName, Bitmap bitmap)
    {
      // Get the Jpeg codec
      var ici = GetEncoder(ImageFormat.Jpeg);

      // Set the quality encoding option to high quality (99)
      var quality_enc = System.Drawing.Imaging.Encoder.Quality;
      var ep = new EncoderParameters(1);
      // One parameter sets JPEG quality to 99 on the 0–100 scale.
      ep.Param[0] = new EncoderParameter(quality_enc, 99L);

      // Save the image
      bitmap?.Save(fileName, ici, ep);
    }

    /// <summary>
    /// This method returns the codec for the specified ImageFormat
    /// </summary>
    /// <param name="format"></param>
    /// <returns></returns>
    static ImageCodecInfo GetEncoder(ImageFormat format)
    {
      // The decoder list is searched, and each entry is matched to the format by its FormatID
      // GUID. If nothing matches, the method returns null.
      var codecs = ImageCodecInfo.GetImageDecoders();
      foreach (var codec in codecs)
      {
        if (codec.FormatID == format.Guid)
        {
          return codec;
        }
      }
      return null;
    }

    /// <summary>
    /// Gets the correct out put image format corrl
    /// </summary>
    /// <param name="fileName">name of the file.</param>
    /// <returns></returns>
    /// <exception cref="System.ArgumentNullException">fileName</exception>
    /// <exception cref="Exception">Invalid bitmap file extension</exception>
    static ImageFormat GetImageFormat(string fileName)
    {
      if (string.IsNullOrWhiteSpace(fileName))
      {
        throw new ArgumentNullException("fileName");
      }

      // The extension is matched without its dot and without regard to case, so "IMG.JPG" and
      // "img.jpeg" both map to JPEG.
      switch (Path.GetExtension(fileName).TrimStart(new[] { '.' }).ToLower(CultureInfo.InvariantCulture))
      {
        case "png":
          return ImageFormat.Png;
        case "jpg":
        case "jpeg":
          return ImageFormat.Jpeg;
        case "bmp":
          return ImageFormat.Bmp;
        case "tiff":
        case "tif":
          return ImageFormat.Tiff;
        default:
          // A missing or unlisted extension throws here, and the caller turns that into a failed
          // command.
          throw new Exception(Localization.LocalizeString("Invalid bitmap file extension", 917));
      }
    }

    /// <summary>
    /// Gets the correct file dialog filter format for the image types.
    /// This method honors the passed defaultExtension input to put that
    /// file type first in the image type combo box of the dialog
    /// </summary>
    /// <param name="defaultExtension">The default extension.</param>
    /// <returns></returns>
    static string GetFilterString(string defaultExtension)
    {
      var extensions = new List<string>
      {
        "PNG (*.png)|*.png",
        "JPEG (*.jpg,*.jpeg)|*.jpg;*.jpeg",
        "Windows Bitmap (*.bmp)|*.bmp"
      };

      for (var i = 0; i < extensions.Count; i++)
      {
        // This is a plain substring match. "jpg" matches the JPEG entry through "*.jpg", and an
        // extension with no entry, such as "tif", leaves the order unchanged.
        if (extensions[i].Contains(defaultExtension))
        {
          var str = extensions[i];
          extensions.RemoveAt(i);
          extensions.Insert(0, str);
          break;
        }
      }

      // Each entry ends with "|", and one more "|" is added at the end, so the string finishes
      // with "||".
      var filterstring = extensions.Aggregate(string.Empty, (current, ext) => current + ext + "|");

      filterstring += "|";

      return filterstring;
    }

    /// <summary>
    /// Gets the file path from the user.
    /// </summary>
    /// <param name="fileName">The file name returned from the calling code that the user indicated with a
    /// save file dialog.</param>
    /// <param name="default_filename">default filename.</param>
    /// <returns></returns>
    static bool GetCaptureFile(out string fileName, ref string extension, string default_filename, string filterStr)
    {
      // A cancelled dialog returns null, which becomes an empty string so the blank check below
      // covers both cases.
      fileName = RhinoGet.GetFileName(GetFileNameMode.SaveImage, default_filename, Localization.LocalizeString("View Capture File", 641), (object)null,
        RhinoGet.BitmapFileTypes.bmp | RhinoGet.BitmapFileTypes.jpg | RhinoGet.BitmapFileTypes.png | RhinoGet.BitmapFileTypes.tif) ?? string.Empty;

      if (string.IsNullOrWhiteSpace(fileName))
      {
        return false;
      }
      g_file_name = fileName;
      // The extension the user picked in the dialog replaces the caller's, without the dot.
      extension = Path.GetExtension(fileName).TrimStart(new[] { '.' });
      return true;
    }

    /// <summary>
    /// Runs the interactive portion of the command.
    /// </summary>
    /// <param name="model">The view capture model that is binded to the UI.</param>
    /// <returns></returns>
    static Result RunInteractive(ref ViewCaptureProperties model)
    {
      // Make sure the binded properties are updated in the UI at startup
      model.Update = true;
      var dlg = new CommandDialog
      {
        Title = Localization.LocalizeString("View Capture Settings", 639),
        Resizable = true,
        DataContext = model,
        Content = new ViewCapturePanel(),
        ClientSize = new Size(380, 580),
        MinimumSize = new Size(340, 560),
        Result = Result.Nothing,
        // Turn on the Help button
        ShowHelpButton = true
      };
      dlg.HelpButtonClick += WinOnHelpButtonClick;

      // The dialog's Result starts as Nothing, so closing the dialog without confirming does not
      // return Success.
      return dlg.ShowModal(RhinoEtoApp.MainWindow);
    }

    /// <summary>
    /// Open a browser and go to the right commands section of the docs
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="eventArgs"></param>
    static void WinOnHelpButtonClick(object sender, EventArgs eventArgs)
    {
      RhinoHelp.Show("commands/viewcapturetofile.htm");
    }

    /// <summary>
    /// Runs the scripted portion of the command. User must enter all 'arguments'
    /// </summary>
    /// <param name="fileName">Name of the file.</param>
    /// <param name="filter">The filter.</param>
    /// <returns></returns>
    /// <exception cref="System.ArgumentNullException">filter</exception>
    static Result RunScript(ref ViewCaptureProperties model, ref string fileName, ref string extension, string filter)
    {
      if (filter == null) throw new ArgumentNullException("filter");

      var rc = Result.Success;

      var SizeTypeList = ViewCaptureProperties.localized_units;
      GetString go = new GetString();
      go.SetCommandPrompt(Localization.LocalizeString("Save file name", 980));
      go.AcceptNothing(true);
      //Get the file name to save the image data in
      while (rc == Result.Success)
      {
        // Options are rebuilt on every pass so that each prompt shows the current model values,
        // and Scale or Dpi appears depending on the unit.
        go.ClearCommandOptions();
        var current_unit_idx = go.AddOptionList(Localization.LocalizeCommandOptionName("Unit", 1121), SizeTypeList, (int)model.Unit);

        // Width and height must be at least 0.01, and DPI at least 1. The pass count must be at
        // least 1.
        var widthOption = new OptionDouble(model.Width, true, 0.01);
        var widthIdx = go.AddOptionDouble(Localization.LocalizeCommandOptionName("Width", 918), ref widthOption);

        var heightOption = new OptionDouble(model.Height, true, 0.01);
        var heightIdx = go.AddOptionDouble(Localization.LocalizeCommandOptionName("Height", 919), ref heightOption);

        var scaleOption = new OptionDouble(model.ResolutionScale);
        var dpiOption = new OptionDouble(model.Dpi, true, 1.0);

        var scaleIdx = -1;
        var dpiIdx = -1;
        if (model.Unit == SizeUnit.Pixels)
        {
          scaleIdx = go.AddOptionDouble(Localization.LocalizeCommandOptionName("Scale", 653), ref scaleOption);
        }
        else
        {
          dpiIdx = go.AddOptionDouble(Localization.LocalizeCommandOptionName("Dpi", 654), ref dpiOption);
        }

        var lockOption = new OptionToggle(model.LockAspectRatio,
          Localization.LocalizeCommandOptionValue("No", 967),
          Localization.LocalizeCommandOptionValue("Yes", 968));
        var lockIdx = go.AddOptionToggle(Localization.LocalizeCommandOptionName("LockAspectRatio", 692), ref lockOption);

        var gridOption = new OptionToggle(model.DrawGrid,
          Localization.LocalizeCommandOptionValue("No", 926),
          Localization.LocalizeCommandOptionValue("Yes", 927));
        var gridIdx = go.AddOptionToggle(Localization.LocalizeCommandOptionName("DrawGrid", 921), ref gridOption);

        var axesOption = new OptionToggle(model.DrawAxes,
          Localization.LocalizeCommandOptionValue("No", 928),
          Localization.LocalizeCommandOptionValue("Yes", 929));
        var axesIdx = go.AddOptionToggle(Localization.LocalizeCommandOptionName("DrawWorldAxes", 922), ref axesOption);

        var cplaneOption = new OptionToggle(model.DrawGridAxes,
          Localization.LocalizeCommandOptionValue("No", 930),
          Localization.LocalizeCommandOptionValue("Yes", 931));
        var cplaneIdx = go.AddOptionToggle(Localization.LocalizeCommandOptionName("DrawCPlaneAxes", 923), ref cplaneOption);
        var DrawScaledAxes = Localization.LocalizeCommandOptionValue("False", 1236);
        go.AddOption(Localization.LocalizeCommandOptionName("ScaleDrawing", 920), DrawScaledAxes, true);

        var transOption = new OptionToggle(model.Transparent,
          Localization.LocalizeCommandOptionValue("No", 932),
          Localization.LocalizeCommandOptionValue("Yes", 933));
        var transIdx = go.AddOptionToggle(Localization.LocalizeCommandOptionName("TransparentBackground", 925), ref transOption);

        var passesOption = new OptionInteger(model.Passes, true, 1);
        var passesIdx = go.AddOptionInteger(Localization.LocalizeCommandOptionName("NumberOfPasses", 693), ref passesOption);

        var filename_idx = go.AddOption((string)Localization.LocalizeCommandOptionName(("Autoname"), 2172), model.Filename);
        var browseIdx = go.AddOption(Localization.LocalizeCommandOptionName("Browse", 981));

        var get_result = go.Get();
        rc = go.CommandResult();
        if (rc != Result.Success)
          break;

        // Pressing Enter with no input saves beside the open document, or on the desktop if the
        // document has never been saved.
        if (get_result == GetResult.Nothing)
        {
          //User is choosing to start the capture with the displayed metrics
          var folder = RhinoDoc.ActiveDoc.Path;
          if (string.IsNullOrEmpty(folder))
          {
            folder = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            if (string.IsNullOrEmpty(folder))
            {
              rc = Result.Failure;
              break;
            }
          }
          else
          {
            folder = Path.GetDirectoryName(folder);
          }
          // fileName is usually still null here, and Path.GetFileName(null) returns null, so only
          // the prefix, timestamp and extension remain.
          fileName = model.Filename + DateTime.Now.ToString("yyyyMMdd_HHmmss") + Path.GetFileName(fileName) + "." + extension;
          fileName = Path.Combine(folder, fileName);
          break;
        }
        if (get_result == GetResult.String)
        {
          // User specified the name of the file to write
          fileName = go.StringResult();
          var capture_extension = Path.GetExtension(fileName);
          // A name typed without an extension gets the current one added.
          if (capture_extension.Length == 0)
          {
            fileName = fileName + "." + extension;
          }

          // A typed path whose folder exists is used as it is. Otherwise its file name part is
          // kept but moved to the default folder behind the prefix and timestamp.
          if (Directory.Exists(Path.GetDirectoryName(fileName)))
          {
            break;
          }

          var folder = RhinoDoc.ActiveDoc.Path;
          if (string.IsNullOrEmpty(folder))
          {
            folder = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            if (string.IsNullOrEmpty(folder))
            {
              rc = Result.Failure;
              break;
            }
          }
          else
          {
            folder = Path.GetDirectoryName(folder);
          }
          fileName = model.Filename + DateTime.Now.ToString("yyyyMMdd_HHmmss") + Path.GetFileName(fileName);
          fileName = Path.Combine(folder, fileName);
          break;
        }
        else if (get_result == GetResult.Option)
        {
          if (go.Option() == null) break;

          if (current_unit_idx == go.Option().Index)
          {
            // The list index is cast straight to SizeUnit, so the order of localized_units must
            // match the enum.
            model.Unit = (SizeUnit)go.Option().CurrentListOptionIndex;
          }
          else if (lockIdx == go.Option().Index)
          {
            model.LockAspectRatio = lockOption.CurrentValue;
          }
          else if (widthIdx == go.Option().Index)
          {
            // Typing a width or height marks the size as Custom.
            model.ResolutionSource = Resolutions.Custom;
            model.Width = widthOption.CurrentValue;
          }
          else if (heightIdx == go.Option().Index)
          {
            model.ResolutionSource = Resolutions.Custom;
            model.Height = heightOption.CurrentValue;
          }
          else if (gridIdx == go.Option().Index)
          {
            model.DrawGrid = gridOption.CurrentValue;
          }
          else if (axesIdx == go.Option().Index)
          {
            model.DrawAxes = axesOption.CurrentValue;
          }
          else if (cplaneIdx == go.Option().Index)
          {
            model.DrawGridAxes = cplaneOption.CurrentValue;
          }
          else if (transIdx == go.Option().Index)
          {
            model.Transparent = transOption.CurrentValue;
            // We force png since it is the only type that supports transparent images
            extension = model.Transparent ? "png" : model.Extension;
          }
          else if (scaleIdx == go.Option().Index)
          {
            model.ResolutionScale = scaleOption.CurrentValue;
          }
          else if (dpiIdx == go.Option().Index)
          {
            model.Dpi = dpiOption.CurrentValue;
          }
          else if (passesIdx == go.Option().Index)
          {
            model.Passes = passesOption.CurrentValue;
          }
          else if (browseIdx == go.Option().Index)
          {
            // The user wants a gui to specify the capture file name so present it and get out of the loop
            extension = model.Transparent ? "png" : model.Extension;
            filter = GetFilterString(extension);
            string default_filename = model.Filename + DateTime.Now.ToString("yyyyMMdd_HHmmss");
            if (false == GetCaptureFile(out fileName, ref extension, default_filename, filter))
            {
              rc = Result.Failure;
            }

            break;
          }
          else if (filename_idx == go.Option().Index)
          {
            GetString ss = new GetString();
            ss.SetCommandPrompt(Localization.LocalizeString("Prefix", 2171));
            // The prefix only changes when a string is entered. Any other result leaves it as it
            // was, and the loop prompts again.
            ss.Get();
            if (ss.Result() == GetResult.String)
            {
              model.Filename = ss.StringResult();
            }
          }
        }
        else
        {
          break;
        }
      }

      return rc;
    }
  }
}
