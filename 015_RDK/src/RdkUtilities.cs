/*
 * Static helpers for the RDK user interface and native interop, plus a few small supporting types.
 * RdkUtilities resolves theme colors (Rhino paint colors on Windows, Eto system colors elsewhere),
 * makes DPI-scaled Eto icons from render contents and plug-ins, builds PBR materials from dropped
 * files, and converts colors, times and serialized objects. It also reads and writes the RDK
 * plug-in's persistent settings and launches an external image editor. The settings helpers all
 * start from PersistentSettings() and create child nodes on demand, so callers need no setup.
 * RdkViewportUpdate owns a native handle that is freed by Dispose or the finalizer, and
 * SortableObservableCollection reorders in place with Move, so observers see moves rather than a
 * reset.
 */
using Eto.Drawing;
using Rhino.ApplicationSettings;
using Rhino.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Collections.ObjectModel;
using Rhino;
using Rhino.Display;
using Rhino.Render;
using RDK.Serializers;
using System.IO;
using System.Text;
using Rhino.Runtime.InteropWrappers;
using RDK.DataSources;
using Eto.Forms;
using Rhino.Runtime;
using Rhino.PlugIns;

using AddParamCommand = RDK.RenderContent.AddParamCommand;
using ReadViewportPair = RDK.Serializers.RenderingAdditionalData.ReadViewportPair;
using ViewportId = RDK.Serializers.RenderingAdditionalData.CrossReference<Rhino.Display.RhinoViewport>;
using Rhino.Geometry;
using System.Collections;

namespace RDK
{
  namespace Utilities
  {
    /// <summary>
    /// For wrapping native RDK utilities
    /// </summary>
    public static class RdkUtilities
    {
      /// <summary>
      /// Key and default for the image editor command. The default "%1" is also the placeholder
      /// that EditImageFile replaces with the quoted file name, so a stored value of exactly "%1"
      /// means no custom editor.
      /// </summary>
      const string ImageEditorSettingKey = "ImageEditorApplication";
      const string ImageEditorSettingDefault = "%1";
      /// <summary>
      /// Absolute tolerances used by the EqualsNDigitPrecision helpers; each comparison is a strict
      /// less-than against one of these.
      /// </summary>
      const double _1 = 0.1;
      const double _3 = 0.001;
      const double _4 = 0.0001;
      const double _5 = 0.00001;
      const double _6 = 0.000001;
      const double _7 = 0.0000001;

      #region Strings

      ///<summary>Syntax sugar for doing IsNullOrEmpty(s) ...looks much nicer eg..
      /// if (s.IsEmpty()) do something...</summary>
      public static bool IsEmpty(this string s)
      {
        // Because this is an extension method, it can be called on a null reference without
        // throwing, and null counts as empty.
        return (s == null || s == "");
      }

      ///<summary>Syntax sugar for doing NOT IsNullOrEmpty(s) ...looks much nicer eg..
      /// if (s.IsNotEmpty()) do something...</summary>
      public static bool IsNotEmpty(this string s)
      {
        // Inverse of IsEmpty, so it is false for both null and "".
        return !s.IsEmpty();
      }

      ///<summary>Syntax sugar that returns s as a string or "" if s == null eg
      /// foo(s.Safe()) where we know foo will die if s is null</summary>
      public static string Safe(this string s)
      {
        // Null becomes "" and any other string, including whitespace, is returned unchanged.
        return (s == null) ? "" : s;
      }

      #endregion
      #region Colour

      /// <summary>
      /// Get the equivalent theme color (named paint color) in Eto.Drawing.Color format
      /// </summary>
      /// <param name="pc"></param>
      /// <returns></returns>
      public static Eto.Drawing.Color EtoPaintCol(PaintColor pc)
      {
        // Reads the current Rhino appearance paint color and converts it to Eto, so the result
        // follows theme changes on every call rather than being cached.
        return AppearanceSettings.GetPaintColor(pc).ToEto();
      }

      /// <summary>
      /// Theme text color
      /// </summary>
      /// <returns></returns>
      public static Eto.Drawing.Color TextColor()
      {
        return EtoPaintCol(PaintColor.TextEnabled);
      }

      /// <summary>
      /// Theme disabled text color
      /// </summary>
      /// <returns></returns>
      public static Eto.Drawing.Color TextDisabledColor()
      {
        return EtoPaintCol(PaintColor.TextDisabled);
      }

      /// <summary>
      /// Theme line color
      /// </summary>
      /// <returns></returns>
      public static Eto.Drawing.Color LineColor()
      {
        return EtoPaintCol(PaintColor.GridLines);
      }

      /// <summary>
      /// Theme edit box background color
      /// </summary>
      /// <returns></returns>
      public static Eto.Drawing.Color EditBackgroundColor()
      {
        return EtoPaintCol(PaintColor.EditBoxBackground);
      }

      /// <summary>
      /// Theme panel background color
      /// </summary>
      /// <returns></returns>
      public static Eto.Drawing.Color PanelBackgroundColor()
      {
        return EtoPaintCol(PaintColor.PanelBackground);
      }

      /// <summary>
      /// Theme window background color
      /// </summary>
      /// <returns></returns>
      public static Eto.Drawing.Color HotBackgroundColor()
      {
        // Unlike most helpers here, this takes its color from the Eto theme content instead of a
        // Rhino paint color.
        return ThemeSettings.Content.HighlightHover;
      }

      /// <summary>
      /// Theme selected background color
      /// </summary>
      /// <returns></returns>
      public static Eto.Drawing.Color SelectedBackgroundColor()
      {
        return EtoPaintCol(PaintColor.PressedEnd);
      }

      /// <summary>
      /// Theme background color
      /// </summary>
      /// <returns></returns>
      public static Eto.Drawing.Color NormalStartColor()
      {
        return EtoPaintCol(PaintColor.NormalStart);
      }

      /// <summary>
      /// Theme edit box border color
      /// </summary>
      /// <returns></returns>
      public static Eto.Drawing.Color BorderColor()
      {
        return EtoPaintCol(PaintColor.NormalBorder);
      }

      /// <summary>
      /// Theme hover border color
      /// </summary>
      /// <returns></returns>
      public static Eto.Drawing.Color HotBorderColor()
      {
        return ThemeSettings.Content.Highlight;
      }

      /// <summary>
      /// Theme selected text color
      /// </summary>
      /// <returns></returns>
      public static Eto.Drawing.Color SelectedTextColor()
      {
        // Chooses black in dark mode and white otherwise, independent of any theme setting.
        return HostUtils.RunningInDarkMode ? Colors.Black : Colors.White; // No Rhino equivalent
        }

      /// <summary>
      /// Theme hover background color
      /// </summary>
      /// <returns></returns>
      public static Eto.Drawing.Color HotBackgroundColor_MacWin()
      {
        // The _MacWin variants use the Rhino theme colors only on Windows; on other platforms they
        // return the matching Eto system color, so controls match the native look.
        return HostUtils.RunningOnWindows ? HotBackgroundColor() : SystemColors.Highlight;
      }

      /// <summary>
      /// Theme selected background color
      /// </summary>
      /// <returns></returns>
      public static Eto.Drawing.Color SelectedBackgroundColor_MacWin()
      {
        return HostUtils.RunningOnWindows ? SelectedBackgroundColor() : SystemColors.Highlight;
      }

      /// <summary>
      /// Theme panel background color
      /// </summary>
      /// <returns></returns>
      public static Eto.Drawing.Color PanelBackgroundColor_MacWin()
      {
        return HostUtils.RunningOnWindows ? PanelBackgroundColor() : SystemColors.WindowBackground;
      }

      /// <summary>
      /// Theme text color
      /// </summary>
      /// <returns></returns>
      public static Eto.Drawing.Color TextColor_MacWin()
      {
        return HostUtils.RunningOnWindows ? TextColor() : SystemColors.ControlText;
      }

      /// <summary>
      /// Theme disabled text color
      /// </summary>
      /// <returns></returns>
      public static Eto.Drawing.Color TextDisabledColor_MacWin()
      {
        return HostUtils.RunningOnWindows ? TextDisabledColor() : SystemColors.DisabledText;
      }

      /// <summary>
      /// Theme edit box background color
      /// </summary>
      /// <returns></returns>
      public static Eto.Drawing.Color EditBackgroundColor_MacWin()
      {
        return HostUtils.RunningOnWindows ? EditBackgroundColor() : SystemColors.ControlBackground;
      }

      /// <summary>
      /// Theme edit box border color
      /// </summary>
      /// <returns></returns>
      public static Eto.Drawing.Color BorderColor_MacWin()
      {
        // The same border color is returned on every platform.
        return BorderColor(); // Looks OK on Mac
      }

      /// <summary>
      /// Theme hover border color
      /// </summary>
      /// <returns></returns>
      public static Eto.Drawing.Color HotBorderColor_MacWin()
      {
        return HostUtils.RunningOnWindows ? HotBorderColor() : SystemColors.Highlight;
      }

      /// <summary>
      /// Theme selected text color
      /// </summary>
      /// <returns></returns>
      public static Eto.Drawing.Color SelectedTextColor_MacWin()
      {
        return HostUtils.RunningOnWindows ? SelectedTextColor() : SystemColors.HighlightText;
      }

      /// <summary>
      /// Returns the colour to use on the + button used to add new entries to lists
      /// </summary>
      /// <returns></returns>
      public static Eto.Drawing.Color AddButtonColor(bool hot)
      {
        // Hot (hovered) uses the hover border color; otherwise the plain text color, both
        // platform-adjusted.
        if (hot)
          return RdkUtilities.HotBorderColor_MacWin();
        else
          return RdkUtilities.TextColor_MacWin(); // Was Colors.Black; but seems better to use the theme color
      }

      #endregion
      #region Tiny Icons

      /// <summary>
      /// Gets all of a RenderContent's tiny icons in a handy List
      /// </summary>
      /// <param name="content">The content</param>
      /// <param name="tiny_icons">The theme for the tiny icon locations</param>
      /// <returns></returns>
      public static List<TinyIcon> GetTinyIcons(Rhino.Render.RenderContent content, TinyIcons tiny_icons)
      {
        // A null theme gives null rather than an empty list, so callers must check for null; a
        // theme whose iterator is null gives an empty list.
        if (tiny_icons == null) return null; // No tiny icons waiting for us!

        // Drains the iterator until Next returns null, keeping the order the iterator yields; the
        // using block disposes the iterator even if Next throws.
        var l = new List<TinyIcon>(); using (var it = tiny_icons.NewIterator(content)) { if (it!=null) {TinyIcon t = it.Next(); while (t != null) { l.Add(t); t = it.Next(); } } }

        return l;
      }

      #endregion // Tiny Icons

      #region Icons

      /// <summary>
      /// Screen scale factor used to size icon bitmaps: the main window's logical pixel size, else
      /// the primary screen's, else 1.
      /// </summary>
      private static float IconDpiScale
      {
        get
        {
          // A missing main window gives 0 here, which triggers the screen fallback below.
          float scale = Rhino.UI.RhinoEtoApp.MainWindow?.LogicalPixelSize ?? 0;

          // When started in headless mode, RhinoEtoApp.MainWindow is null — fall back to
          // an Eto screen query so callers like the tiny-icon baker get a usable scale
          // (logo-size icons are the worst possible thing to render at scale=1 then
          // bitmap-scaled to fill a card on a Retina preview).
          if (scale <= 0)
            scale = Eto.Forms.Screen.PrimaryScreen?.LogicalPixelSize ?? 0;

          // Any non-positive result from both sources is clamped to 1 so icon sizes never collapse
          // to zero.
          return scale > 0 ? scale : 1.0f;
        }
      }

      /// <summary>
      /// Converts a logical icon size to a square pixel size. For example, 16 at scale 1.25 gives
      /// 20x20 and at scale 2 gives 32x32; Max keeps it at least 1 pixel.
      /// </summary>
      private static System.Drawing.Size IconPixelSize(int logical_size)
      {
        int s = Math.Max(1, (int)Math.Round(logical_size * IconDpiScale));
        return new System.Drawing.Size(s, s);
      }

      /// <summary>
      /// Wraps a bitmap rendered at pixel size into an Eto icon that reports the logical size, so
      /// high-DPI bitmaps draw crisply at the requested layout size; null bitmaps give null.
      /// </summary>
      private static Eto.Drawing.Icon EtoIconFromBitmap(System.Drawing.Bitmap bitmap, int logical_size)
      {
        if (bitmap == null) return null;
        var image = bitmap.ToEto();
        return image?.WithSize(logical_size, logical_size);
      }

      /// <summary>
      /// Gets a render content's icon as an Eto icon at a DPI-aware pixel size
      /// derived from the requested logical size and the current screen scale.
      /// Callers still use the original logical size with the returned icon.
      /// </summary>
      /// <param name="content">The content</param>
      /// <param name="logical_size">The logical size (icons are always square)</param>
      /// <returns></returns>
      public static Eto.Drawing.Icon ContentIcon(Rhino.Render.RenderContent content, int logical_size)
      {
        // Null content gives null. Otherwise the icon is rendered at the scaled pixel size and
        // then labelled with the logical size.
        if (content == null) return null;
        content.Icon(IconPixelSize(logical_size), out var bitmap);
        return EtoIconFromBitmap(bitmap, logical_size);
      }

      /// <summary>
      /// Gets a render content's dynamic icon as an Eto icon at a DPI-aware pixel size
      /// derived from the requested logical size and the current screen scale.
      /// Callers still use the original logical size with the returned icon.
      /// </summary>
      /// <param name="content">The content</param>
      /// <param name="logical_size">The logical size (icons are always square)</param>
      /// <param name="usage">The usage (thumbnail vs navigator) that determines the icon style</param>
      /// <returns></returns>
      public static Eto.Drawing.Icon ContentDynamicIcon(Rhino.Render.RenderContent content, int logical_size, DynamicIconUsage usage)
      {
        if (content == null) return null;
        // Same as ContentIcon, but asks for the dynamic icon whose style depends on the usage
        // argument.
        content.DynamicIcon(IconPixelSize(logical_size), out var bitmap, usage);
        return EtoIconFromBitmap(bitmap, logical_size);
      }

      /// <summary>
      /// A bitmap for a plugin's icon as an Eto icon at a DPI-aware pixel size
      /// derived from the requested logical size and the current screen scale.
      /// Callers still use the original logical size with the returned icon.
      /// </summary>
      /// <param name="info">The plugin info</param>
      /// <param name="logical_size">The logical size (icons are always square)</param>
      /// <returns></returns>
      public static Eto.Drawing.Icon PlugInIcon(PlugInInfo info, int logical_size)
      {
        if (info == null) return null;
        // The plug-in renders its own icon at the scaled pixel size; a null bitmap yields a null
        // icon.
        var bitmap = info.Icon(IconPixelSize(logical_size));
        return EtoIconFromBitmap(bitmap, logical_size);
      }

      /// <summary>
      /// Gets an HR_ICON each view's icon as an Eto icon at a DPI-aware pixel size
      /// derived from the requested logical size and the current screen scale.
      /// Callers still use the original logical size with the returned icon.
      /// </summary>
      /// <param name="image">A function to retrieve the image</param>
      /// <param name="logical_size">The logical size (icons are always square)</param>
      /// <returns></returns>
      public static Eto.Drawing.Icon ObjectManagerIcon(Func<System.Drawing.Size, System.Drawing.Bitmap> image, int logical_size)
      {
        // The callback receives the scaled pixel size and must return a bitmap of that size, or
        // null.
        var bitmap = image(IconPixelSize(logical_size));
        return EtoIconFromBitmap(bitmap, logical_size);
      }

      /// <summary>
      /// Renders a Rhino UI SVG resource at the given size through native code and converts it to
      /// an Eto image. Null is returned if either the native call or the bitmap conversion fails.
      /// The size is passed through as is, with no DPI scaling.
      /// </summary>
      public static Eto.Drawing.Image PreCachedIconImage(string res, int size)
      {
        var pBmp = UnsafeNativeMethods.RdkSvgFromRhinoUiId(res, size);
        if (pBmp == IntPtr.Zero)
          return null;

        var pSDBitmap = Rhino.Runtime.InteropWrappers.RhinoDib.ToBitmap(pBmp, true);
        if (pSDBitmap == null)
          return null;

        return pSDBitmap.ToEto();
      }
      #endregion // Icons

      #region Preview generator

      /// <summary>
      /// Builds a PBR material from a set of files and returns the new content's native pointer, or
      /// IntPtr.Zero when no material was created. Zip packages are extracted first and their
      /// contents are merged with the loose files before creation.
      /// </summary>
      public static IntPtr CreatePBRFromFiles(uint doc_serial, StringArray aFiles, RenderContentCollection aContents)
      {
        DirectoryInfo di = null;
        bool bOnlyCommand = (aContents == null);
        List<String> listZipFiles = new List<String>();
        List<String> listOtherFiles = new List<String>();
        List<String> listAllFiles = new List<String>();

        // Files are sorted by extension, compared case-insensitively, so "A.ZIP" counts as a zip
        // package.
        for (int i = 0; i < aFiles.Count(); i++)
        {
          string fullpath = aFiles.At(i);
          String ext = Path.GetExtension(fullpath).ToLower();
          if (ext.Equals(".zip"))
            listZipFiles.Add(fullpath);
          else
            listOtherFiles.Add(fullpath);
        }

        String pbrMatName = "";
        // Fallback extraction folder in the system temp directory, used only when the document has
        // no unpacked-files cache folder.
        String unzipPath = Path.GetTempPath() + @"PBRZipPackages";
        using (StringWrapper pUnzipPath = new StringWrapper())
        {
          // Prefers the native per-document cache folder for unpacked files when one is available.
          if (UnsafeNativeMethods.Rdk_Globals_UnpackedFilesCacheFolder(doc_serial, pUnzipPath.NonConstPointer, true))
          {
            unzipPath = pUnzipPath.ToString();
          }
        }
        if (listZipFiles.Count().Equals(0) == false)
        {
          try
          {
            // The first zip decides the material name and may change unzipPath by reference, so
            // the folder is created only after this call. A failure here only asserts in debug
            // builds and processing continues.
            pbrMatName = PBRTextureIOContentSerializer.GetOutputPath(listZipFiles[0], ref unzipPath);
            di = Directory.CreateDirectory(unzipPath);
          }
          catch
          {
            System.Diagnostics.Debug.Assert(false);
          }
        }
        // Each zip is extracted in turn, appending its files to listAllFiles; a failing zip is
        // skipped after a debug assert.
        foreach (string zipFile in listZipFiles)
        {
          try
          {
            PBRTextureIOContentSerializer.ExtractFile(zipFile, unzipPath, ref listAllFiles);
          }
          catch
          {
            System.Diagnostics.Debug.Assert(false);
          }
        }
        // A name guessed from the first loose file is used only when no zip supplied one.
        if (listOtherFiles.Count().Equals(0) == false && pbrMatName.Equals(""))
        {
          String name = Path.GetFileName(listOtherFiles[0]);
          pbrMatName = AddParamCommand.GuessPBRMaterialName(name);
        }
        // Loose files go after the extracted ones, so listAllFiles keeps zip contents first.
        foreach (string File in listOtherFiles)
        {
          listAllFiles.Add(File);
        }

        Rhino.Render.RenderContent child = PBRTextureIOContentSerializer.CreatePBRMaterialFromFiles(doc_serial, pbrMatName, aContents, listAllFiles);
        return child != null ? child.CppPointer : IntPtr.Zero;
      }

      /// <summary>
      /// Checks the content against texture, material and environment in that order; null or any
      /// other content type gives None.
      /// </summary>
      public static RenderContentKind GetKindFromContent(Rhino.Render.RenderContent content)
      {
        if (content == null)
          return RenderContentKind.None;
        if ((content is RenderTexture))
          return RenderContentKind.Texture;
        if ((content is RenderMaterial))
          return RenderContentKind.Material;
        if ((content is RenderEnvironment))
          return RenderContentKind.Environment;
        return RenderContentKind.None;
      }


      #endregion

      #region Settings

      ///<summary>
      ///Returns true if thumbnails and icons should use preview for rendering
      ///</summary>
      public static  bool EnablePreview() {
        // Thin wrapper over the support options for whether previews are used at all.
        return SupportOptions.UsePreview();
      }

      ///<summary>
      ///Returns true if initial implicit preview is the quick GL preview. This can be false even if EnablePreview is true.
      ///</summary>
      public static bool EnableGLPreview()
      {
        // Whether the first implicit preview is the quick GL one.
        return SupportOptions.UseQuickInitialPreview();
      }

      static void CheckHiddenFlag(PersistentSettings settings)
      {
        if (HostUtils.RunningOnWindows)
        {
        }
      }
      /// <summary>
      /// Fetches the settings node for the RDK plug-in's id and marks it visible in the settings UI
      /// each time; it may return null, and every caller below propagates that null.
      /// </summary>
      public static PersistentSettings PersistentSettings()
      {
        var settings = Rhino.PersistentSettings.FromPlugInId(Rhino.Render.InternalUtilities.RdkPlugin.Uuid);
        if (settings != null)
        {
          CheckHiddenFlag(settings);
          settings.HiddenFromUserInterface = false;
        }
        return settings;
      }

      /// <summary>
      /// Reading the key with its default is the whole effect here; the returned value is
      /// discarded.
      /// </summary>
      public static void RegisterImageEditorSetting()
      {
        var p = PersistentSettings();
        p?.GetString(ImageEditorSettingKey, ImageEditorSettingDefault);
      }

      /// <summary>
      /// Falls back to the "%1" default when settings are unavailable, which EditImageFile treats
      /// as no custom editor.
      /// </summary>
      static string GetImageEditorCommand()
      {
        var p = PersistentSettings();
        if (p == null)
          return ImageEditorSettingDefault;
        return p.GetString(ImageEditorSettingKey, ImageEditorSettingDefault);
      }

      /// <summary>
      /// Opens an image file in the user's configured image editing application.
      /// Falls back to the system default application if not configured.
      /// </summary>
      /// <param name="filename">The image file to open for editing</param>
      public static void EditImageFile(string filename)
      {
        // A missing file is reported to the user and nothing is launched.
        if (File.Exists(filename) == false)
        {
          MessageBox.Show(string.Format(Localization.LocalizeString("Cannot find file {0}", 1785), filename), MessageBoxType.Error);
        }
        else
        {
          try
          {
            var editor = GetImageEditorCommand()?.Trim();
            // An empty command or the bare "%1" placeholder both mean no custom editor, so the
            // file is opened with the system's default application via the shell.
            if (string.IsNullOrEmpty(editor) || editor == ImageEditorSettingDefault)
            {
              // No custom editor configured; use the system default application
              System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(filename) { UseShellExecute = true });
            }
            else
            {
              // Build a ProcessStartInfo from the shell-style editor command. Supports
              // both native and macOS .app bundle paths, including quoted paths with spaces.
              // Native Rhino exposes this setting with this value on every OS.
              SplitImageEditorCommand(editor, out string executable, out string arguments);
              // The file name is stripped of outer quotes, has inner quotes backslash-escaped and
              // is wrapped in quotes, so paths with spaces stay one argument.
              var arg_file = "\"" + filename.Trim('"').Replace("\"", "\\\"") + "\"";

              // With a command of "\"Ed.exe\" -open %1" and file a b.png, the arguments become
              // -open "a b.png"; with no placeholder the quoted file is appended after any
              // existing arguments.
              if (arguments.Contains(ImageEditorSettingDefault))
                // Replace placeholder with filename
                arguments = arguments.Replace(ImageEditorSettingDefault, arg_file);
              else
                // No placeholder — append filename after any existing arguments
                arguments = string.IsNullOrEmpty(arguments) ? arg_file : arguments + " " + arg_file;

              // On macOS, a path ending in .app (trailing slashes ignored) is run through open -a.
              // For example, Editor.app with "x.png" becomes /usr/bin/open -a "Editor.app"
              // "x.png".
              if (HostUtils.RunningOnOSX && executable.TrimEnd('/').EndsWith(".app", StringComparison.OrdinalIgnoreCase))
              {
                // For macOS .app bundles, go through the `open` launcher; otherwise the OS can
                // fail with error -10827 before the bundle can receive the file path.
                arguments = "-a \"" + executable.TrimEnd('/') + "\" " + arguments;
                executable = "/usr/bin/open";
              }

              // The shell is not used here, so the executable path must be real and the arguments
              // are passed as the single string built above.
              System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(executable) { Arguments = arguments, UseShellExecute = false });
            }
          }
          catch
          {
            // Any failure to start the process, including a bad executable path, is reported to
            // the user rather than thrown.
            MessageBox.Show(string.Format(Localization.LocalizeString("Failed to edit file {0}", 1786), filename), MessageBoxType.Error);
          }
        }
      }

      /// <summary>
      /// Splits a shell-style editor command into executable and argument strings.
      /// Handles paths in double quotes without needing a shell process to parse them.
      /// </summary>
      /// <param name="command">The editor command string</param>
      /// <param name="executable">The executable or .app bundle path</param>
      /// <param name="arguments">The remaining command-line arguments</param>
      static void SplitImageEditorCommand(string command, out string executable, out string arguments)
      {
        // Only leading whitespace is trimmed; the argument part keeps its internal spacing.
        command = command.TrimStart();
        // A quoted executable runs to the next quote. For example, "\"My Editor\" -x %1" gives
        // executable My Editor and arguments -x %1.
        if (command.StartsWith("\""))
        {
          int close_quote = command.IndexOf('"', 1);
          // With no closing quote, the whole remainder is the executable and there are no
          // arguments.
          if (close_quote < 0)
          {
            // Unterminated quote; treat the remainder as the executable path
            executable = command.Trim('"');
            arguments = "";
            return;
          }

          executable = command.Substring(1, close_quote - 1);
          arguments = command.Substring(close_quote + 1).TrimStart();
          return;
        }

        // An unquoted command splits at the first space, so "ed -x %1" gives executable ed and
        // arguments -x %1; an unquoted path containing spaces would be split at its first space.
        int space = command.IndexOf(' ');
        if (space < 0)
        {
          executable = command;
          arguments = "";
          return;
        }

        executable = command.Substring(0, space);
        arguments = command.Substring(space + 1).TrimStart();
      }

      /// <summary>
      /// Returns the "Settings" child of the plug-in settings, created if needed and made visible
      /// in the UI, or null if the root is unavailable.
      /// </summary>
      public static PersistentSettings EnsureSettings()
      {
        var preferences = PersistentSettings();
        var settings = preferences?.AddChild("Settings");
        if (settings != null)
        {
          settings.HiddenFromUserInterface = false;
        }
        return settings;
      }

      /// <summary>
      /// Extends the chain one level to "Settings/Dialogs"; both nodes are made visible so the user
      /// can find and delete dialog settings.
      /// </summary>
      public static PersistentSettings EnsureSettingsDialogs()
      {
        var settings = EnsureSettings();
        if (settings != null)
        {
          CheckHiddenFlag(settings);
          settings.HiddenFromUserInterface = false;
        }
        var dialogs = settings?.AddChild("Dialogs");
        if (dialogs != null)
        {
          CheckHiddenFlag(dialogs);
          dialogs.HiddenFromUserInterface = false; // Show in UI so user can delete settings.
        }
        return dialogs;
      }

      /// <summary>
      /// Final node of the chain, "Settings/Dialogs/dont-show-again", which holds one boolean per
      /// dialog key.
      /// </summary>
      public static PersistentSettings EnsureDontShowAgain()
      {
        var dialogs = EnsureSettingsDialogs();
        return dialogs?.AddChild("dont-show-again");
      }

      /// <summary>
      /// Sets the option to mute the specified dialog
      /// </summary>
      /// <param name="dialog_key">The dialog identifier</param>
      /// <param name="bDontShow">True to mute the dialog</param>
      public static void SetDontShowAgain(string dialog_key, bool bDontShow)
      {
        // Fail silenty
        var settings = EnsureDontShowAgain();
        // Each call rebuilds the node chain. When settings are unavailable the call does nothing,
        // and no error is raised.
        settings?.SetBool(dialog_key, bDontShow);
        // The individual flag is hidden from the UI even though its parent Dialogs node is
        // visible.
        settings?.HideSettingFromUserInterface(dialog_key);
      }

      /// <summary>
      /// Interog dialog's mute status
      /// </summary>
      /// <param name="dialog_key">The dialog identifier</param>
      /// <returns></returns>
      public static bool DontShowAgain(string dialog_key)
      {
        // Fail silenty
        var settings = EnsureDontShowAgain();
        // False when settings are unavailable or the key was never set, so dialogs are shown by
        // default.
        return ((null != settings) && (false != settings.GetBool(dialog_key, false)));
      }

      #endregion // Settings

      #region Sizes

      /// <summary>
      /// Returns 0x0 for a null string or null font instead of throwing, so layout code can call it
      /// unguarded.
      /// </summary>
      static public SizeF MeasureString(this string s, Eto.Drawing.Font font)
      {
        SizeF size = new SizeF(0, 0);
        if (font != null && s != null)
          size = font.MeasureString(s);
        return size;
      }

      /// <summary>
      /// Converts decimal hour to hour, minute, second.
      /// </summary>
      /// <param name="iHour"></param>
      /// <param name="iMinute"></param>
      /// <param name="iSecond"></param>
      public static void DecimalHoursToHms(double dHours, ref int iHour, ref int iMinute, ref int iSecond)
      {
        // Conversion is done entirely in native code; the three ref values are overwritten with
        // the result.
        UnsafeNativeMethods.DecimalHoursToHMS(dHours, ref iHour, ref iMinute, ref iSecond);
      }

      /// <summary>
      /// Converts decimal hours to hour, minute, second and year, month, day.
      /// </summary>
      /// <param name="hours"></param>
      /// <param name="hour"></param>
      /// <param name="minute"></param>
      /// <param name="second"></param>
      /// <param name="year"></param>
      /// <param name="month"></param>
      /// <param name="day"></param>
      public static void DecimalHoursToHms(double hours, ref int hour, ref int minute, ref int second, ref int year, ref int month, ref int day)
      {
        // Same conversion, but it also fills year, month and day from the native call.
        UnsafeNativeMethods.DecimalHoursToHMSWithDate(hours, ref hour, ref minute, ref second, ref year, ref month, ref day);
      }

      /// <summary>
      /// Converts hour, minute, second to decimal hour.
      /// </summary>
      /// <param name="iHour"></param>
      /// <param name="iMinute"></param>
      /// <param name="iSecond"></param>
      public static double DecimalHoursFromHms(int iHour, int iMinute, int iSecond)
      {
        // Native conversion of hour, minute and second into one fractional hour value.
        return UnsafeNativeMethods.DecimalHoursFromHMS(iHour, iMinute, iSecond);
      }

      /// <summary>
      /// Converts date time to decimal hour.
      /// </summary>
      /// <param name="time"></param>
      public static double DecimalHoursFromTime(this DateTime time)
      {
        // Only Hour, Minute and Second are passed, so milliseconds and the date part are ignored.
        return DecimalHoursFromHms(time.Hour, time.Minute, time.Second);
      }

      /// <summary>
      /// Floating-point difference comparison to 1 decimal of precision
      /// </summary>
      /// <param name="left">The left floating point number to compare</param>
      /// <param name="right">The right floating point number to compare</param>
      /// <returns></returns>
      public static bool Equals1DigitPrecision(this double left, double right)
      {
       // For example, 1.0 and 1.05 differ by 0.05 and compare equal, while 1.0 and 1.2 do not.
       return Math.Abs(left - right) < RdkUtilities._1;
      }

      /// <summary>
      /// Floating-point difference comparison to 3 decimals of precision
      /// </summary>
      /// <param name="left">The left floating point number to compare</param>
      /// <param name="right">The right floating point number to compare</param>
      /// <returns></returns>
      public static bool Equals3DigitPrecision(this double left, double right)
      {
       // Absolute tolerance, so it is equally strict for large and small magnitudes.
       return Math.Abs(left - right) < RdkUtilities._3;
      }

      /// <summary>
      /// Floating-point difference comparison to 4 decimals of precision
      /// </summary>
      /// <param name="left">The left floating point number to compare</param>
      /// <param name="right">The right floating point number to compare</param>
      /// <returns></returns>
      public static bool Equals4DigitPrecision(this double left, double right)
      {
       // Same absolute test with the smallest of these three tolerances.
       return Math.Abs(left - right) < RdkUtilities._4;
      }

      /// <summary>
      /// Floating-point inexact difference comparison
      /// </summary>
      /// <param name="left">The left floating point number to compare</param>
      /// <param name="right">The right floating point number to compare</param>
      /// <param name="epsilon">The delta epsilon</param>
      /// <returns></returns>
      public static bool nearlyEqual(float a, float b, float epsilon)
      {
        // Relative comparison: exact equality short-circuits, values at or very near zero use an
        // absolute test, and all others compare the difference to the sum of magnitudes.
        float absA = Math.Abs(a);
        float absB = Math.Abs(b);
        float diff = Math.Abs(a - b);

        // Exact equality is checked first, so identical values, including infinities of the same
        // sign, are equal.
        if (a == b)
        {
          return true;
        }
        // Near zero a relative error can blow up, so epsilon is used as an absolute bound instead.
        if (a == 0 || b == 0 || diff < Single.Epsilon)
        {
          // a or b is zero or both are extremely close to it
          // Relative error is less meaningful here
          return diff < epsilon;
        }
        // Use relative error
        return diff / (absA + absB) < epsilon;
      }

      #endregion // Sizes

      #region Color Conversions
      /// <summary>
      /// Copies the RGB bytes. Alpha is kept only when bIncludeAlpha is true; otherwise the result
      /// is fully opaque.
      /// </summary>
      public static Eto.Drawing.Color ConvertToEtoColor(this System.Drawing.Color c, bool bIncludeAlpha = false)
      {
        var etoColor = new Eto.Drawing.Color();

        etoColor.Rb = (int)c.R;
        etoColor.Gb = (int)c.G;
        etoColor.Bb = (int)c.B;
        etoColor.Ab = (int)c.A;
        if (bIncludeAlpha)
          etoColor.Ab = (int)c.A;
        else
          etoColor.Ab = 255;

        return etoColor;
      }
      /// <summary>
      /// Nullable overload: null stays null; otherwise it follows the same opaque-by-default alpha
      /// rule.
      /// </summary>
      public static Eto.Drawing.Color? ConvertToEtoColor(System.Drawing.Color? c, bool bIncludeAlpha = false)
      {
        if (c == null)
          return null;

         var cClr = (System.Drawing.Color)c;

        var etoColor = new Eto.Drawing.Color();

        etoColor.Rb = (int)cClr.R;
        etoColor.Gb = (int)cClr.G;
        etoColor.Bb = (int)cClr.B;
        if (bIncludeAlpha)
          etoColor.Ab = (int)cClr.A;
        else
          etoColor.Ab = 255;

        return etoColor;
      }
      /// <summary>
      /// Alpha is forced to 255 unless bIncludeAlpha is true.
      /// </summary>
      public static System.Drawing.Color ConvertToSystemColor(Eto.Drawing.Color c, bool bIncludeAlpha = false)
      {
        if (bIncludeAlpha)
          return System.Drawing.Color.FromArgb(c.Ab, c.Rb, c.Gb, c.Bb);
        else
          return System.Drawing.Color.FromArgb(255, c.Rb, c.Gb, c.Bb);
      }
      /// <summary>
      /// Unlike the non-nullable overload, this one always keeps the Eto alpha value; null gives
      /// null.
      /// </summary>
      public static System.Drawing.Color? ConvertToSystemColor(Eto.Drawing.Color? c)
      {
        if (c == null)
          return null;

        var etoClr = (Eto.Drawing.Color)c;

        var systemColor = System.Drawing.Color.FromArgb(etoClr.Ab, etoClr.Rb, etoClr.Gb, etoClr.Bb);

        return systemColor;
      }

      #endregion // Color conversions

      #region Conversions

      /// <summary>
      /// Serializes the object graph with BinaryFormatter into memory and returns the bytes; the
      /// object's type must be serializable or Serialize throws.
      /// </summary>
      public static byte[] ObjectToByteArray(object obj)
      {
        var bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
        using (var ms = new MemoryStream())
        {
          bf.Serialize(ms, obj);
          return ms.ToArray();
        }
      }

      /// <summary>
      /// Rebuilds an object from bytes produced by ObjectToByteArray.
      /// </summary>
      public static object ByteArrayToObject(byte[] arrBytes)
      {
        using (var memStream = new MemoryStream())
        {
          var binForm = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
          memStream.Write(arrBytes, 0, arrBytes.Length);
          // The stream is rewound after writing; without this Deserialize would start reading at
          // the end and fail.
          memStream.Seek(0, SeekOrigin.Begin);
          return binForm.Deserialize(memStream);
        }
      }
      #endregion // Conversions

      /// <summary>
      /// True only for the default material and default environment instance ids; every other id,
      /// including any texture, gives false.
      /// </summary>
      public static bool IsDefaultContentInstance(System.Guid uuidInstance)
      {
        if (uuidInstance == ContentUuids.DefaultMaterialInstance)
          return true;

        if (uuidInstance == ContentUuids.DefaultEnvironmentInstance)
          return true;

        return false;
      }
    }

    #region Class Pixels

    /// <summary>
    /// Pixels represents the size of the drawing image.
    /// </summary>
    class Pixels
    {
      /// <summary> The width of the image in pixels. </summary>
      public double Width;
      /// <summary> The height of the image in pixels. </summary>
      public double Height;
    }

    #endregion // Class Pixels

    #region Class SortableObservableCollection

    /// <summary>
    /// Ordered ObservableCollection that provides the Sort() method for sorting.
    /// </summary>
    /// <typeparam name="T">The type of COllection items.</typeparam>
       class SortableObservableCollection<T> : ObservableCollection<T>
    {
        /// <summary>
        /// Sorts the collection elements and makes the collection ordered.
        /// </summary>
        /// <typeparam name="TKey">The sorting key type.</typeparam>
        /// <param name="selectorKey">The selector key.</param>
        /// <param name="direction">The compairing direction.</param>
        public void Sort<TKey>(Func<T, TKey> selectorKey, ListSortDirection direction)
        {
            // Any direction value other than the two handled leaves the collection unchanged.
            switch (direction)
            {
                case ListSortDirection.Ascending:
                    {
                        DoSort(Items.OrderBy(selectorKey));
                    }
                    break;
                case ListSortDirection.Descending:
                    {
                        DoSort(Items.OrderByDescending(selectorKey));
                    }
                    break;
            }
        }

        /// <summary>
        /// Sorts the collection elements and makes the collection ordered.
        /// </summary>
        /// <typeparam name="TKey">The sorting key type.</typeparam>
        /// <param name="selectorKey">The selector key.</param>
        /// <param name="comparer">The comparer to compare keys.</param>
        public void Sort<TKey>(Func<T, TKey> selectorKey, IComparer<TKey> comparer)
        {
            // Always ascending order, with keys compared by the given comparer.
            DoSort(Items.OrderBy(selectorKey, comparer));
        }

        /// <summary>
        /// Reorders with Move one item at a time, so bound views get Move notifications instead of
        /// a reset. The sorted order is captured once in sortedList as each item's target index.
        /// </summary>
        private void DoSort(IEnumerable<T> sortedElemets)
        {
            var sortedList = sortedElemets.ToList();

            foreach (var item in sortedElemets)
            {
                // Moves each item from its current position to its sorted index. Items are visited
                // in sorted order, so earlier targets are already in place when later items move.
                Move(IndexOf(item), sortedList.IndexOf(item));
            }
        }
    }

    #endregion // Class SortableObservableCollection

    /// <summary>
    /// RDK C++ helper to queue viewport updates
    /// </summary>
    class RdkViewportUpdate : IDisposable
    {
      /// <summary>
      /// Native helper object, created in the constructor and owned by this instance until deleted
      /// in Dispose.
      /// </summary>
      private IntPtr m_cpp;
         public IntPtr CppPointer
         {
            get { return m_cpp; }
         }

         public RdkViewportUpdate()
         {
            // The native object is created eagerly and lives until Dispose or finalization.
            m_cpp = UnsafeNativeMethods.RdkViewportUpdate_New();
         }

      /// <summary>
      /// Backstop for instances that are never disposed: the native object is still deleted during
      /// finalization.
      /// </summary>
      ~RdkViewportUpdate()
      {
        Dispose(false);
      }

      public void Dispose()
      {
        Dispose(true);
        // The finalizer is skipped after an explicit Dispose because the native object is already
        // gone.
        GC.SuppressFinalize(this);
      }

      void Dispose(bool bDisposing)
      {
        // Zeroing m_cpp after deletion makes repeated Dispose calls harmless and stops the
        // finalizer from deleting twice.
        if (m_cpp != IntPtr.Zero)
        {
          UnsafeNativeMethods.RdkViewportUpdate_Delete(m_cpp);
          m_cpp = IntPtr.Zero;
        }
      }
    }
  }

  namespace UiDynamicAccess
  {
    #region CLASS UiDynamicAccessBaseList ------------------------------------

    /// <summary>
    /// Shared static state for dynamic UI access objects: a list that has no initializer here, so
    /// it stays null until something assigns it, and a counter for new instances.
    /// </summary>
    class UiDynamicAccessBaseList
    {
      // List of popup items.
      public static List<UiDynamicAccessBase> UiDynamicAccessList;
      /// <summary>
      /// Static and not synchronized, so every instance in the process draws from one sequence.
      /// </summary>
      public static int serial_number = 0; // Serial number of each new UiDynamicAccessBase instance, used for matching control and variables
    };

    #endregion // CLASS UiDynamicAccessBaseList -------------------------------
  }
}
