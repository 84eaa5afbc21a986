/*
 * Hidden command that exports the button image of every macro in each loaded RUI file as a PNG. It
 * asks for a destination folder and four padding amounts. For each file it makes a subfolder named
 * by the file alias and deletes the PNGs already there. Each macro's cached bitmap is then drawn
 * onto one reused transparent canvas, enlarged by the padding, and saved under the macro's
 * sanitized name. The folder and padding values stay in fields, so the next run in the session
 * offers them again.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Rhino.UI;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

namespace Toolbars.Commands
{
  [CommandStyle(Style.Hidden)]
  public class CommandExtractRuiBitmaps : Rhino.Commands.Command
  {
    /// <summary>
    /// Folder picked last time; on the first run it is empty and gets seeded from the Personal
    /// (Documents) folder.
    /// </summary>
    private string m_sDefaultFolder;
    /// <summary>
    /// Pixels added on the left, top, right and bottom of each exported image; the fields are
    /// static, so values persist across runs, and the defaults add 4 pixels on the right only.
    /// </summary>
    private static int m_paddingL = 0;
    private static int m_paddingT = 0;
    private static int m_paddingR = 4;
    private static int m_paddingB = 0;

    public override string EnglishName
    {
      get { return "ExtractRuiBitmaps"; }
    }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      if (string.IsNullOrWhiteSpace(m_sDefaultFolder))
      {
        m_sDefaultFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
      }

      Result rc = Result.Cancel;
      using (FolderBrowserDialog dlg = new FolderBrowserDialog())
      {
        dlg.Description = "Folder to export bitmaps";
        dlg.SelectedPath = m_sDefaultFolder;
        if (DialogResult.OK == dlg.ShowDialog())
        {
          // The prompts run in order and short-circuit, so cancelling any one skips the export and
          // rc stays Cancel.
          if (Result.Success == RhinoGet.GetInteger("Padding on left", true, ref m_paddingL) &&
              Result.Success == RhinoGet.GetInteger("Padding on top", true, ref m_paddingT) &&
              Result.Success == RhinoGet.GetInteger("Padding on right", true, ref m_paddingR) &&
              Result.Success == RhinoGet.GetInteger("Padding on bottom ", true, ref m_paddingB))
          {

            // Negative entries are clamped to zero so the canvas size and draw offsets cannot
            // shrink below the image.
            if (m_paddingL < 0) m_paddingL = 0;
            if (m_paddingT < 0) m_paddingT = 0;
            if (m_paddingR < 0) m_paddingR = 0;
            if (m_paddingB < 0) m_paddingB = 0;
            // The folder is remembered only after all four prompts succeed.
            m_sDefaultFolder = dlg.SelectedPath;

            rc = Result.Success;

            char[] invalidFileNameChars = Path.GetInvalidFileNameChars();
            foreach (RuiFile file in RuiEnvironment.FileCollection)
            {
              string sToolbarFolder = dlg.SelectedPath + Path.DirectorySeparatorChar + file.FileAlias;
              if (!Directory.Exists(sToolbarFolder))
                Directory.CreateDirectory(sToolbarFolder);
              // Only *.png files are removed; this clears images of macros that no longer exist
              // and lets the numbered suffixes below start again from the plain name.
              string[] existingFiles = Directory.GetFiles(sToolbarFolder, "*.png");
              if (0 < existingFiles.Length)
              {
                foreach (string existingFile in existingFiles)
                {
                  File.Delete(existingFile);
                }
              }
              sToolbarFolder += Path.DirectorySeparatorChar;
              // Every image in the run uses this toolbar size; for example 24x24 with the default
              // padding gives a 28x24 canvas with the image at x=0.
              Size imgBmpSize = BitmapCollections.BitmapSize(Rhino.UI.Controls.RuiSettings.ToolBar);
              using (Bitmap bmp = new Bitmap(imgBmpSize.Width + m_paddingL + m_paddingR,
                                             imgBmpSize.Height + m_paddingT + m_paddingB,
                                              System.Drawing.Imaging.PixelFormat.Format32bppArgb))
              {
                using (Graphics graphics = Graphics.FromImage(bmp))
                {
                  using (ImageAttributes wm = new ImageAttributes())
                  {
                    // SourceCopy writes source pixels, alpha included, instead of blending them,
                    // so transparent areas stay transparent.
                    graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
                    // Upper-left, upper-right and lower-left corners of the destination: a
                    // rectangle the size of the source, offset by the left and top padding, so the
                    // image is not scaled.
                    Point[] ptDest =
	                    {
	                      new Point(m_paddingL, m_paddingT),
	                      new Point(m_paddingL + imgBmpSize.Width, m_paddingT),
	                      new Point(m_paddingL, m_paddingT + imgBmpSize.Height)
	                    };

                    Rectangle rectD = Rectangle.FromLTRB(0, 0, imgBmpSize.Width, imgBmpSize.Height);
                    // Mirroring pixels beyond the source edge keeps edge sampling from blending in
                    // transparent pixels.
                    wm.SetWrapMode(System.Drawing.Drawing2D.WrapMode.TileFlipXY);

                    foreach (Macro mac in file.Macros)
                    {
                      // The canvas is shared by all macros, so it must be cleared or the previous
                      // image would show through.
                      graphics.Clear(System.Drawing.Color.Transparent);

                      // Macros without an extractable bitmap give null and produce no file.
                      Bitmap bmpIS = file.Bitmaps.CachedExtractedBitmap(Rhino.UI.Controls.RuiSettings.ToolBar, mac.BitmapId);

                      if (null != bmpIS)
                      {
                        graphics.DrawImage(bmpIS, ptDest, rectD, GraphicsUnit.Pixel, wm);

                        // Characters not allowed in file names become underscores, e.g. "Save/As"
                        // becomes "Save_As".
                        String name = mac.TextString;
                        foreach (char charInvalidFileName in invalidFileNameChars)
                          name = name.Replace(charInvalidFileName, '_');

                        String submitSUBFolder = sToolbarFolder + name;
                        String filePath = submitSUBFolder + ".png";
                        int i = 0;
                        // Duplicate names get a counter: a second "Open" is saved as Open1.png, a
                        // third as Open2.png.
                        while (File.Exists(filePath))
                        {
                          filePath = (submitSUBFolder + (++i).ToString() + ".png");
                        }
                        bmp.Save(filePath, System.Drawing.Imaging.ImageFormat.Png);
                      }
                    }
                  }
                }
              }
            }
          }
        }
      }

      // Success once the folder and all paddings are accepted, even if no image was written.
      return rc;
    }
  }
}
