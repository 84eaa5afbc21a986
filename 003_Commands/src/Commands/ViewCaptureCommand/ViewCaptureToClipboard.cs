/*
 * Captures a view to an image and places it on the clipboard. RunCommand builds a list of eligible
 * views with the active one first, loads capture options from the command's settings and may size
 * the output from the active viewport. RunScript (command-line options) or RunInteractive (a
 * settings dialog) then edits those options in place. After a successful edit it renders the
 * chosen view through ViewCapture, redraws the bitmap at 24 bits when no transparency is wanted,
 * puts it on the clipboard and saves the options back to settings.
 */
using System;
using System.Collections.Generic;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;
using Rhino.UI.Forms;
using PixelFormat = System.Drawing.Imaging.PixelFormat;

namespace Commands.Commands.ViewCaptureCommand
{
    [CommandStyle(Style.ScriptRunner)]
    public class ViewCaptureToClipboard : Rhino.Commands.Command
    {
        public override string EnglishName => LOC.COMMANDNAME("ViewCaptureToClipboard");

        /// <summary>
        /// This is an instance field, so it persists across scripted runs for the life of this
        /// command object, and only the first scripted run resets the size from the viewport.
        /// </summary>
        bool scripted_res_set;
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // The capture fails at once when there is no active view or that view has no main
            // viewport.
            var target_view = doc.Views.ActiveView;
            if (target_view?.MainViewport is null)
                return Result.Failure;

            var list = new List<RhinoView>();
            // Views without an active viewport are skipped, and the active view is moved to index
            // 0, so a ViewIndex of 0 in the options refers to it.
            foreach (var view in doc.Views.GetViewList(true, true))
            {
                if (view.ActiveViewport is null)
                    continue;
                if (view.Equals(target_view))
                    list.Insert(0, view);
                else
                    list.Add(view);
            }

            // Centralized logic for getting model
            var model = ViewCaptureProperties.FromSettings(Settings, list.ToArray());

            // Get the realtime display mode
            Guid realtimeDisplayModeId = doc.Views.ActiveView.DisplayPipeline.DisplayPipelineAttributes.RealtimeDisplayId;
            // An empty realtime display id means the active view uses an ordinary display mode.
            bool isRealtimeDisplayMode = realtimeDisplayModeId != Guid.Empty;

            // Always allow transparency for Realtime display mode
            if (isRealtimeDisplayMode)
                model.Transparent = doc.RenderSettings.TransparentBackground;

            model.Extension = "png"; //Always use PNG because it supports transparency

            // The output size comes from the viewport when the resolution source is Viewport, or
            // on the first scripted run. Because && binds tighter than ||, the scripted test adds
            // only that one extra case.
            if (model.ResolutionSource == Resolutions.Viewport || mode == RunMode.Scripted && !scripted_res_set)
            {
                if (mode == RunMode.Scripted)
                    scripted_res_set = true;

                // For physical units the pixel size is divided by the dpi, e.g. a 1920 by 1080
                // viewport at 96 dpi gives 20 by 11.25 inches, or 508 by 285.75 millimeters.
                if (model.Unit != SizeUnit.Pixels)
                {
                    switch (model.Unit)
                    {
                        case SizeUnit.Inches:
                            // A dpi of zero or less leaves the previous width and height as they
                            // were instead of dividing by it.
                            if (model.Dpi > 0.0)
                            {
                                model.Height = target_view.MainViewport.Size.Height / model.Dpi;
                                model.Width = target_view.MainViewport.Size.Width / model.Dpi;
                            }
                            break;
                        case SizeUnit.Millimeters:
                            if (model.Dpi > 0.0)
                            {
                                const double mm_per_inch = 25.4;
                                model.Height = mm_per_inch * (target_view.MainViewport.Size.Height / model.Dpi);
                                model.Width = mm_per_inch * (target_view.MainViewport.Size.Width / model.Dpi);
                            }
                            break;
                        case SizeUnit.Centimeters:
                            if (model.Dpi > 0.0)
                            {
                                const double cm_per_inch = 2.54;
                                model.Height = cm_per_inch * (target_view.MainViewport.Size.Height / model.Dpi);
                                model.Width = cm_per_inch * (target_view.MainViewport.Size.Width / model.Dpi);
                            }
                            break;
                    }
                }
                else
                {
                    // Pixel units copy the viewport size directly.
                    model.Width = target_view.MainViewport.Size.Width;
                    model.Height = target_view.MainViewport.Size.Height;
                }
            }

            // Both paths edit the same model through ref. Any result other than Success ends the
            // command without capturing or saving settings.
            var res = mode == RunMode.Scripted ? RunScript(ref model) : RunInteractive(ref model);
            if (res != Result.Success)
                return res;

            // For realtime modes, the transparency chosen in the options is written back to the
            // document's render settings.
            if (isRealtimeDisplayMode)
                doc.RenderSettings.TransparentBackground = model.Transparent;

            // Indicate that tiled captures will be saved
            UnsafeNativeMethods.RHC_RegisterAutosaveForTiledCapture(true);
            // ConvertToPixels turns the size in the chosen unit into the bitmap size handed to
            // ViewCapture.
            Size image_size = model.ConvertToPixels();
            var cap = new ViewCapture
            {
                Width = image_size.Width,
                Height = image_size.Height,
                ScaleScreenItems = false,
                DrawAxes = model.DrawAxes,
                DrawGrid = model.DrawGrid,
                DrawGridAxes = model.DrawGridAxes,
                TransparentBackground = model.Transparent,
                Preview = false,
                RealtimeRenderPasses = model.Passes
            };
            // The capture reads the list at ViewIndex, so that index must fall within the view
            // list built above.
            var bitmap = cap.CaptureToBitmap(list[model.ViewIndex]);
            // The tiled-capture autosave registration is switched on only around the capture call.
            UnsafeNativeMethods.RHC_RegisterAutosaveForTiledCapture(false);

            // The document's render dpi, truncated to an integer, is stamped on the clipboard
            // image as its resolution.
            int output_dpi = (int)doc.RenderSettings.ImageDpi;
            try
            {
                // When no transparency is wanted and the pixel format value compares above
                // Format24bppRgb, the capture is redrawn onto a 24-bit RGB bitmap so the clipboard
                // image carries no alpha channel.
                if (!model.Transparent && bitmap.PixelFormat > PixelFormat.Format24bppRgb)
                {
                    using (var img = new System.Drawing.Bitmap(bitmap.Width, bitmap.Height, PixelFormat.Format24bppRgb))
                    {
                        img.SetResolution(output_dpi, output_dpi);
                        using (var g = System.Drawing.Graphics.FromImage(img))
                        {
                            g.DrawImage(bitmap, 0, 0, bitmap.Width, bitmap.Height);
                            Clipboard clipboard = new Clipboard { Image = img.ToEto() };
                        }
                    }
                }
                else
                {
                    using (var img = new System.Drawing.Bitmap(bitmap.Width, bitmap.Height))
                    {
                        img.SetResolution(output_dpi, output_dpi);
                        using (var g = System.Drawing.Graphics.FromImage(img))
                        {
                            g.DrawImage(bitmap, 0, 0, bitmap.Width, bitmap.Height);
                            Clipboard clipboard = new Clipboard { Image = bitmap.ToEto() };
                        }
                    }
                }                
            }
            catch
            {
                // Any exception while building the clipboard image returns Failure, and the
                // options are then not saved.
                return Result.Failure;
            }

            // Settings are written only after an image has reached the clipboard, so the next run
            // starts from these options.
            model.SaveToSettings(Settings);

            return Result.Success;
        }

        /// <summary>
        /// Shows the capture settings dialog with the model as its data context. The dialog's
        /// result, which starts as Nothing, becomes the command result.
        /// </summary>
        private static Result RunInteractive(ref ViewCaptureProperties model)
        {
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
                ShowHelpButton = true
            };
            dlg.HelpButtonClick += WinOnHelpButtonClick;
            return dlg.ShowModal(RhinoEtoApp.MainWindow);
        }

        /// <summary>
        /// Opens the help page for this command when the dialog's help button is clicked.
        /// </summary>
        static void WinOnHelpButtonClick(object sender, EventArgs eventArgs)
        {
            RhinoHelp.Show("commands/viewcapturetoclipboard.htm");
        }

        /// <summary>
        /// Offers the capture options on the command line and applies one option per pass of the
        /// loop until the user presses Enter or cancels.
        /// </summary>
        private static Result RunScript(ref ViewCaptureProperties model)
        {
            var res = Result.Success;
            var localized_units = ViewCaptureProperties.localized_units;
            var go = new GetString();
            go.SetCommandPrompt(Localization.LocalizeString("Press enter to capture", 499));
            // Accepting nothing lets Enter end the loop with Success, which starts the capture.
            go.AcceptNothing(true);
            while (res == Result.Success)
            {
                // Options are cleared and added again on every pass, so their displayed values
                // follow the model as changed on the previous pass.
                go.ClearCommandOptions();

                int idx_unit = go.AddOptionList(Localization.LocalizeCommandOptionName("Unit", 1121), localized_units, (int)model.Unit);

                // The current size is truncated to an integer for display, and 1.0 is the lowest
                // value the user may enter.
                var opt_width = new OptionDouble((int)model.Width, true, 1.0);
                int idx_width = go.AddOptionDouble(Localization.LocalizeCommandOptionName("Width", 918), ref opt_width);

                var opt_height = new OptionDouble((int)model.Height, true, 1.0);
                int idx_height = go.AddOptionDouble(Localization.LocalizeCommandOptionName("Height", 919), ref opt_height);

                var opt_scale = new OptionDouble(model.ResolutionScale);
                var opt_dpi = new OptionDouble(model.Dpi, true, 1.0);

                // Only one of Scale and Dpi is offered, depending on the unit; the other index
                // stays -1, so its branch is not taken.
                int idx_res_scale = -1, idx_res_dpi = -1;
                if (model.Unit == SizeUnit.Pixels)
                {
                    idx_res_scale = go.AddOptionDouble(Localization.LocalizeCommandOptionName("Scale", 1122), ref opt_scale);
                }
                else
                {
                    idx_res_dpi = go.AddOptionDouble(Localization.LocalizeCommandOptionName("Dpi", 1123), ref opt_dpi);
                }

                var opt_lock = new OptionToggle(model.LockAspectRatio, Localization.LocalizeCommandOptionValue("No", 967), Localization.LocalizeCommandOptionValue("Yes", 968));
                int idx_lock = go.AddOptionToggle(Localization.LocalizeCommandOptionName("LockApectRatio", 916), ref opt_lock);

                var opt_grid = new OptionToggle(model.DrawGrid, Localization.LocalizeCommandOptionValue("No", 926), Localization.LocalizeCommandOptionValue("Yes", 927));
                int idx_grid = go.AddOptionToggle(Localization.LocalizeCommandOptionName("DrawGrid", 921), ref opt_grid);

                var opt_wa = new OptionToggle(model.DrawAxes, Localization.LocalizeCommandOptionValue("No", 928), Localization.LocalizeCommandOptionValue("Yes", 929));
                int idx_wa = go.AddOptionToggle(Localization.LocalizeCommandOptionName("DrawWorldAxes", 922), ref opt_wa);

                var opt_ca = new OptionToggle(model.DrawGridAxes, Localization.LocalizeCommandOptionValue("No", 930), Localization.LocalizeCommandOptionValue("Yes", 931));
                int idx_ca = go.AddOptionToggle(Localization.LocalizeCommandOptionName("DrawCPlaneAxes", 923), ref opt_ca);

                var scale = Localization.LocalizeCommandOptionValue("False", 1239);
                go.AddOption(Localization.LocalizeCommandOptionName("ScaleDrawing", 920), scale, true);

                var opt_trans = new OptionToggle(model.Transparent, Localization.LocalizeCommandOptionValue("No", 932), Localization.LocalizeCommandOptionValue("Yes", 933));
                int idx_trans = go.AddOptionToggle(Localization.LocalizeCommandOptionName("TransparentBackground", 925), ref opt_trans);

                var opt_passes = new OptionInteger(model.Passes, true, 1);
                int idx_passes = go.AddOptionInteger(Localization.LocalizeCommandOptionName("NumberOfPasses", 1124), ref opt_passes);

                var gr = go.Get();
                res = go.CommandResult();
                // A result that is not an option, such as Enter or a cancel, ends the loop; res
                // then holds Success for Enter and the cancel result otherwise.
                if (res != Result.Success || gr != GetResult.Option || go.Option() is null)
                    break;

                // The chosen list position is cast straight to SizeUnit, so the order of the unit
                // list must match the enum order.
                if (idx_unit == go.Option().Index)
                    model.Unit = (SizeUnit)go.Option().CurrentListOptionIndex;
                else if (idx_lock == go.Option().Index)
                    model.LockAspectRatio = opt_lock.CurrentValue;
                else if (idx_width == go.Option().Index)
                {
                    // Editing the width sets the source to Custom, so the model no longer reports
                    // Viewport as its resolution source.
                    model.ResolutionSource = Resolutions.Custom;
                    if (model.LockAspectRatio && model.Width > 0)
                    {
                        // With the aspect ratio locked, the old height-to-width ratio is kept,
                        // e.g. 800 by 600 with the width set to 1000 gives r 0.75 and a height of
                        // 750; a zero width skips the lock.
                        double r = model.Height / model.Width;
                        model.Width = opt_width.CurrentValue;
                        model.Height = r * model.Width;
                    }
                    else
                    {
                        model.Width = opt_width.CurrentValue;
                    }
                }
                else if (idx_height == go.Option().Index)
                {
                    model.ResolutionSource = Resolutions.Custom;
                    if (model.LockAspectRatio && model.Height > 0)
                    {
                        // This is the same lock applied from the height side, e.g. 800 by 600 with
                        // the height set to 300 gives r about 1.333 and a width of 400.
                        double r = model.Width / model.Height;
                        model.Height = opt_height.CurrentValue;
                        model.Width = r * model.Height;
                    }
                    else
                    {
                        model.Height = opt_height.CurrentValue;
                    }

                    // round the width and height to ints for pixels
                    if (model.Unit == SizeUnit.Pixels)
                    {
                        // The cast truncates, e.g. a width of 533.33 becomes 533.
                        model.Width = (int)model.Width;
                        model.Height = (int)model.Height;
                    }
                }
                else if (idx_grid == go.Option().Index)
                    model.DrawGrid = opt_grid.CurrentValue;
                else if (idx_wa == go.Option().Index)
                    model.DrawAxes = opt_wa.CurrentValue;
                else if (idx_ca == go.Option().Index)
                    model.DrawGridAxes = opt_ca.CurrentValue;
                else if (idx_trans == go.Option().Index)
                    model.Transparent = opt_trans.CurrentValue;
                else if (idx_res_scale == go.Option().Index)
                    model.ResolutionScale = opt_scale.CurrentValue;
                else if (idx_res_dpi == go.Option().Index)
                    model.Dpi = opt_dpi.CurrentValue;
                else if (idx_passes == go.Option().Index)
                    model.Passes = opt_passes.CurrentValue;
            }

            // Success here means the user pressed Enter to capture; any other value is passed back
            // to RunCommand, which then stops.
            return res;
        }
    }
}
