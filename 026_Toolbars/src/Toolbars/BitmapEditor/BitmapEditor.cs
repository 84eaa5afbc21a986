/*
 * Implements a modal pixel editor for one bitmap item of an RUI file, with up to three sizes
 * (small, medium, large) each held in its own SizeComboBoxItem. The static EditBitmap methods pull
 * the cached bitmaps from the file's collection, load them into the size combo box, show the
 * dialog, and on OK clone each modified size back out; the shorter overload also writes those
 * clones into the file. Each SizeComboBoxItem owns its working bitmap, a zoomed display bitmap,
 * scratch bitmaps used to rasterize shapes, and its own undo and redo stacks. The form turns
 * mouse, menu and arrow-key events into calls on the selected item. Palette and current colors are
 * static, so they are shared by every editor opened in the session, and custom palette colors
 * persist through RuiSettings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.Runtime;
using Rhino.UI;
using Rhino.UI.Controls;
using ImageFormat = System.Drawing.Imaging.ImageFormat;
using PixelFormat = System.Drawing.Imaging.PixelFormat;

namespace Toolbars.BitmapEditor
{
  internal class BitmapEditor : Form
  {
    #region statics
    /// <summary>
    /// The two active drawing colors: index 0 is used by the left mouse button and index 1 by the
    /// right. They start Empty and are filled from the palette by the first constructor call.
    /// Because the array is static, a choice made in one editor carries over to the next.
    /// </summary>
    private static readonly Color[] g_current_colors = new Color[] { Color.Empty, Color.Empty };
    /// <summary>
    /// Palette of 10 rows by 3 columns. The first two columns are fixed colors. The last column
    /// holds the custom slots, which start Empty, are filled by the constructor from saved
    /// settings, may be edited by the user, and are written back in OnFormClosing. The array is
    /// static and mutable, so custom edits are visible to every later editor instance.
    /// </summary>
    private static readonly Color[,] g_color_list = new Color[,]
    {
      { Color.FromArgb(255, 255, 255), Color.FromArgb(0, 0, 0), Color.Empty },
      { Color.FromArgb(195, 195, 195), Color.FromArgb(127, 127, 127), Color.Empty },
      { Color.FromArgb(185, 122, 87), Color.FromArgb(136,0,21), Color.Empty },
      { Color.FromArgb(255,174,201), Color.FromArgb(237, 28, 36), Color.Empty },
      { Color.FromArgb(255, 201, 14), Color.FromArgb(255, 127, 39), Color.Empty },
      { Color.FromArgb(239, 228, 176), Color.FromArgb(255, 242, 0), Color.Empty },
      { Color.FromArgb(181, 230, 29), Color.FromArgb(34, 177, 76), Color.Empty },
      { Color.FromArgb(153, 217, 234), Color.FromArgb(0, 162, 232), Color.Empty },
      { Color.FromArgb(112, 146, 190), Color.FromArgb(63, 72, 204), Color.Empty },
      { Color.FromArgb(200, 191, 231), Color.FromArgb(163, 73, 164), Color.Empty }
    };

    /// <summary>
    /// Last file picked in either the import or the export dialog. It is static, so it seeds the
    /// file name and folder of the next dialog even in a new editor instance.
    /// </summary>
    static string DefaultImporFileName = string.Empty;
    #endregion

    #region new ui methods

    /// <summary>Creates a new Bitmap Editor window</summary>
    /// <param name="parent">Parent of this Editor window</param>
    /// <param name="file">Rui file which bitmapId item lives in</param>
    /// <param name="bitmapId">Id of the bitmap item to edit</param>
    /// <param name="defaultSize">Default size to view this bitmap at</param>
    /// <returns>Dialog result based on user action</returns>
    public static DialogResult EditBitmap(IWin32Window parent, RuiFile file, Guid bitmapId, BitmapCollections.CollectionImageSize defaultSize)
    {
      // The order here must match the out parameter order below (index 0 small, 1 medium, 2
      // large), because sizes[i] tells which collection slot receives bitmaps[i].
      var sizes = new[] { BitmapCollections.CollectionImageSize.Small, BitmapCollections.CollectionImageSize.Medium, BitmapCollections.CollectionImageSize.Large };
      var bitmaps = new Bitmap[3];
      DialogResult result = EditBitmap(parent, file, bitmapId, defaultSize, out bitmaps[0], out bitmaps[1], out bitmaps[2]);
      if (result == DialogResult.OK)
      {
        // Set once any size has been written. An OK that changed no size is turned into Cancel so
        // the caller sees no change.
        bool modified = false;
        for (int i = 0; i < bitmaps.Length; i++)
        {
          if (bitmaps[i] != null)
          {
            // Writes the edited clone into the file's collection under the matching size for this
            // bitmap id.
            file.Bitmaps.SetItemBitmap(sizes[i], bitmapId, bitmaps[i]);
            // The clone handed out by the other overload is disposed here once it has been passed
            // to the collection.
            bitmaps[i].Dispose();
            bitmaps[i] = null;
            modified = true;
          }
        }
        if (!modified)
          result = DialogResult.Cancel;
      }
      return result;
    }

    /// <summary>Creates a new Bitmap Editor window</summary>
    /// <param name="parent">Parent of this Editor window</param>
    /// <param name="file">Rui file which bitmapId item lives in</param>
    /// <param name="bitmapId">Id of the bitmap item to edit</param>
    /// <param name="defaultSize">Default size to view this bitmap at</param>
    /// <param name="smallBitmap">Small bitmap edited bitmap</param>
    /// <param name="normalBitmap">Normal bitmap edited bitmap</param>
    /// <param name="largeBitmap">Large bitmap edited bitmap</param>
    /// <returns>Dialog result based on user action</returns>
    public static DialogResult EditBitmap(IWin32Window parent, RuiFile file, Guid bitmapId, BitmapCollections.CollectionImageSize defaultSize, out Bitmap smallBitmap,
      out Bitmap normalBitmap, out Bitmap largeBitmap)
    {
      // Out parameters must be assigned on every path, including the early Abort return below.
      largeBitmap = null;
      smallBitmap = normalBitmap = null;

      // A null result means the item has no bitmap at that size. That size is then left out of the
      // combo box and can never come back as modified.
      Bitmap small = file.Bitmaps.CachedExtractedBitmap(BitmapCollections.CollectionImageSize.Small, bitmapId);
      Bitmap normal = file.Bitmaps.CachedExtractedBitmap(BitmapCollections.CollectionImageSize.Medium, bitmapId);
      Bitmap large = file.Bitmaps.CachedExtractedBitmap(BitmapCollections.CollectionImageSize.Large, bitmapId);

      // Abort tells the caller that there was nothing to edit, which is a different case from the
      // user cancelling.
      if (small == null && normal == null && large == null)
        return DialogResult.Abort;

      // Disposing the form also disposes every SizeComboBoxItem and its bitmaps through
      // Dispose(bool). That is why modified bitmaps are cloned below before the using block ends.
      using (var form = new BitmapEditor())
      {
        // Adding in small, medium, large order gives the combo box that index order.
        // BitmapEditor_Load relies on it when it picks the first item that is big enough.
        if (small != null)
          form.AddBitmap(small);
        if (normal != null)
          form.AddBitmap(normal);
        if (large != null)
          form.AddBitmap(large);

        // Converts the requested collection size to pixels. BitmapEditor_Load uses it to choose
        // which size is selected first.
        form.DefaultBitmapSizeToEdit = BitmapCollections.BitmapSize(defaultSize);
        // With no parent, the Rhino main window owns the modal dialog.
        if (parent == null)
          parent = RhinoWindows.RhinoWinApp.MainWindow;
        DialogResult rc = form.ShowDialog(parent);

        if (rc == DialogResult.OK)
        {
          // Walks the combo items by index until GetBitmap returns null past the last one.
          int index = 0;
          BitmapEditor.SizeComboBoxItem item = form.GetBitmap(index);
          while (item != null)
          {
            // IsModified is true while the item's undo history is not empty, so a size whose edits
            // were all undone counts as unchanged.
            if (item.IsModified)
            {
              // Full-image rectangle, so Clone copies every pixel and keeps the item's pixel
              // format (32bpp ARGB, set in the SizeComboBoxItem constructor).
              Rectangle rect = Rectangle.FromLTRB(0, 0, item.Bitmap.Width, item.Bitmap.Height);
              // The out parameter is picked by matching the bitmap's pixel size against the three
              // collection sizes, not by its combo position. A modified bitmap whose size matches
              // none of them is not returned.
              if (item.Bitmap.Size.Equals(BitmapCollections.BitmapSize(BitmapCollections.CollectionImageSize.Small)))
                smallBitmap = item.Bitmap.Clone(rect, item.Bitmap.PixelFormat);
              else if (item.Bitmap.Size.Equals(BitmapCollections.BitmapSize(BitmapCollections.CollectionImageSize.Medium)))
                normalBitmap = item.Bitmap.Clone(rect, item.Bitmap.PixelFormat);
              else if (item.Bitmap.Size.Equals(BitmapCollections.BitmapSize(BitmapCollections.CollectionImageSize.Large)))
                largeBitmap = item.Bitmap.Clone(rect, item.Bitmap.PixelFormat);
            }
            item = form.GetBitmap(++index);
          }

          // OK with no modified size reports Cancel, the same rule the shorter overload applies.
          if (smallBitmap == null && normalBitmap == null && largeBitmap == null)
            rc = DialogResult.Cancel;
        }

        return rc;
      }
    }
    #endregion

    #region fields

    /// <summary>
    /// Palette cell rectangles in pictureBoxColorList client coordinates, indexed [row, column]
    /// like g_color_list. They are computed in BitmapEditor_Load and used for hit testing and
    /// painting.
    /// </summary>
    readonly RectangleF[,] m_color_rectangles;


    /// <summary>
    /// Left and right halves of pictureBoxCurrentColor, computed in BitmapEditor_Load. Index 0
    /// shows the left-button color and index 1 the right-button color.
    /// </summary>
    readonly Rectangle[] CurrentColorRectangles = new[] { Rectangle.Empty, Rectangle.Empty };
    readonly InitializeFormOrUserControlComponent m_InitializeFormOrUserControlComponent = new InitializeFormOrUserControlComponent();
    /// <summary>
    /// Size.Empty means no preference. BitmapEditor_Load then selects the last, largest item.
    /// </summary>
    Size DefaultBitmapSizeToEdit = Size.Empty;
    /// <summary>
    /// Checkerboard painted under the canvas, the current-color swatches and translucent palette
    /// cells so that transparency is visible. It is disposed in Dispose(bool).
    /// </summary>
    Brush ImageBackgroundBrush = new HatchBrush(HatchStyle.LargeCheckerBoard, SystemColors.ControlLight, SystemColors.Window);
    #endregion

    #region constructor and typical member overrides
    public BitmapEditor()
    {
      // Must run first: the Tag assignments below and everything in Load use controls that it
      // creates.
      InitializeComponent();
      // Dimension 1 gives 3 columns and dimension 0 gives 10 rows.
      ColorColumns = g_color_list.GetLength(1);
      ColorRows = g_color_list.GetLength(0);
      // Load custom colors
      for (int i = 0; i < ColorRows; i++)
      {
        // Reads the saved custom color for row i. An Empty result leaves the static entry
        // untouched, so a custom color picked earlier in the session survives.
        Color custom = RuiSettings.BitmapEditCustomColor(i);
        if (!custom.IsEmpty)
          g_color_list[i, ColorColumns - 1] = custom;
      }
      // Each tool checkbox carries its DrawingTool in Tag. checkBoxDrawingTool_Click and the Tool
      // setter read it back.
      checkBoxDropper.Tag = DrawingTool.MatchColor;
      checkBoxFill.Tag = DrawingTool.FloodFill;
      checkBoxLine.Tag = DrawingTool.Line;
      checkBoxPencil.Tag = DrawingTool.Pencil;
      checkBoxCircle.Tag = DrawingTool.Circle;
      checkBoxRectangle.Tag = DrawingTool.Rectangle;
      // Only on first use: the left color defaults to black (row 0, column 1) and the right color
      // to the gray in row 1, column 1. Later editors keep whatever the user last chose.
      if (g_current_colors[0].IsEmpty)
        g_current_colors[0] = g_color_list[0, 1];
      if (g_current_colors[1].IsEmpty)
        g_current_colors[1] = g_color_list[1, 1];
      // Index of the custom-color column, 2 with the current palette.
      CustomColorColumn = ColorColumns - 1;
      m_color_rectangles = new RectangleF[ColorRows, ColorColumns];

      m_InitializeFormOrUserControlComponent.AttachToForm(this, ToolbarsPlugIn.ThePlugIn);
    }
    /// <summary>
    /// Saves every non-empty custom slot per row, whatever dialog result closed the form. Empty
    /// slots are not written, so a stored setting is never cleared here.
    /// </summary>
    protected override void OnFormClosing(FormClosingEventArgs e)
    {
      base.OnFormClosing(e);
      for (int i = 0; i < ColorRows; i++)
      {
        if (!g_color_list[i, ColorColumns - 1].IsEmpty)
          RuiSettings.SetBitmapEditCustomColor(i, g_color_list[i, ColorColumns - 1]);
      }
    }
    #endregion

    /// <summary>
    /// Returns null for an out-of-range index. The OK handling in EditBitmap uses that as its loop
    /// end.
    /// </summary>
    public SizeComboBoxItem GetBitmap(int index)
    {
      if (index >= 0 && index < comboBoxSize.Items.Count)
        return comboBoxSize.Items[index] as SizeComboBoxItem;
      return null;
    }

    /// <summary>
    /// The item works on its own ARGB clone, so the caller's bitmap is never drawn on.
    /// </summary>
    public void AddBitmap(Bitmap bitmap)
    {
      var item = new SizeComboBoxItem(bitmap, this);
      comboBoxSize.Items.Add(item);
    }

    /// <summary>
    /// Alternative to setting the field directly. It only takes effect if called before the form
    /// loads, since Load reads the value once.
    /// </summary>
    public void SetDefaultBitmapSizeToEdit(Size size)
    {
      DefaultBitmapSizeToEdit = size;
    }

    /// <summary>
    /// Keeps the designer-assigned image when the lookup returns null.
    /// </summary>
    void SetCheckBoxImage(CheckBox checkBox, RhUiBitmaps.BitmapEditor imageIndex)
    {
      Bitmap bitmap = RhUiBitmaps.GetBitmapEditorBitmap(imageIndex);
      if (bitmap != null)
        checkBox.Image = bitmap;
    }

    /// <summary>
    /// One size of the bitmap being edited. Bitmap is the working ARGB image and DisplayBitmap is
    /// its zoomed view with a grid. TempBitmap is a 24bpp mask: shapes are drawn on it in white
    /// over black to find which pixels they cover. TempBitmap2 holds a copy of Bitmap taken before
    /// an antialiased draw. Pushed is a snapshot taken before a multi-step edit, and it later
    /// becomes that edit's undo record. ToString supplies the combo box text.
    /// </summary>
    internal class SizeComboBoxItem
    {
      /// <summary>
      /// History holds snapshots taken before each edit, with the last one as the undo target. Redo
      /// holds snapshots taken when undoing. Any new record pushed through PushHistoryRecord
      /// empties Redo. The item owns and disposes every bitmap in both lists.
      /// </summary>
      readonly List<Bitmap> History = new List<Bitmap>();
      readonly List<Bitmap> Redo = new List<Bitmap>();

      /// <summary>
      /// Exists only during a screen grab, from ScreenGrab until EndScreenGrab disposes it.
      /// </summary>
      VirtualDesktopMaskForm GrabForm;
      /// <summary>
      /// Bitmap-pixel anchor of the current shape drag. It is InvalidPoint when no drag is active
      /// or the press landed outside the canvas.
      /// </summary>
      Point StartPoint = InvalidPoint;
      public SizeComboBoxItem(Bitmap bitmap, BitmapEditor editor)
      {
        // Forcing Format32bppArgb means the working image always has alpha and 4-byte pixels,
        // which FloodFill's 24-bit minimum and byte offsets rely on.
        Bitmap = bitmap.Clone(Rectangle.FromLTRB(0, 0, bitmap.Width, bitmap.Height), PixelFormat.Format32bppArgb);
        // Same-size ARGB copy used by PixelsFromTempBitmap to see each pixel's alpha as it was
        // before an antialiased draw.
        TempBitmap2 = bitmap.Clone(Rectangle.FromLTRB(0, 0, bitmap.Width, bitmap.Height), PixelFormat.Format32bppArgb);
        Temp2Graphics = Graphics.FromImage(TempBitmap2);
        // SourceCopy makes copies into TempBitmap2 replace alpha instead of blending over the
        // previous contents.
        Temp2Graphics.CompositingMode = CompositingMode.SourceCopy; 
        // The mask needs no alpha: PixelsFromTempBitmap only checks its red channel for coverage.
        TempBitmap = new Bitmap(bitmap.Width, bitmap.Height, PixelFormat.Format24bppRgb);
        TempGraphics = Graphics.FromImage(TempBitmap);
        // The antialias setting is read again at each shape drag in DrawShape, so toggling it
        // affects the next shape without rebuilding the item.
        TempGraphics.SmoothingMode = RuiSettings.BitmapEditorAntialias ? SmoothingMode.AntiAlias : SmoothingMode.None;
        TempGraphics.Clear(Color.White);
        Editor = editor;
      }

      /// <summary>
      /// Releases every GDI+ object and every undo and redo snapshot. It is called from the form's
      /// Dispose(bool). Each member is set to null, so a repeated call skips what is already gone.
      /// </summary>
      public void Dispose()
      {
        if (Bitmap != null)
        {
          Bitmap.Dispose();
          Bitmap = null;
        }
        if (TempGraphics != null)
        {
          TempGraphics.Dispose();
          TempGraphics = null;
        }
        if (TempBitmap != null)
        {
          TempBitmap.Dispose();
          TempBitmap = null;
        }
        if (Temp2Graphics != null)
        {
          Temp2Graphics.Dispose();
          Temp2Graphics = null;
        }
        if (TempBitmap2 != null)
        {
          TempBitmap2.Dispose();
          TempBitmap2 = null;
        }
        if (DisplayBitmap != null)
        {
          DisplayBitmap.Dispose();
          DisplayBitmap = null;
        }
        ClearPushed();
        for (int i = 0; i < History.Count; i++)
        {
          if (History[i] != null)
          {
            Bitmap bitmap = History[i];
            History[i] = null;
            bitmap.Dispose();
          }
        }
        History.Clear();
        EmptyRedoList();
      }

      /// <summary>
      /// Disposes and removes every redo snapshot. It runs whenever a new history record is pushed,
      /// so redo is only possible right after undo.
      /// </summary>
      void EmptyRedoList()
      {
        for (int index = 0; index < Redo.Count; index++)
        {
          if (Redo[index] != null)
          {
            Bitmap bitmap = Redo[index];
            Redo[index] = null;
            bitmap.Dispose();
          }
        }
        Redo.Clear();
      }
      /// <summary>
      /// Combo box text, e.g. "32 X 32" for a 32-pixel square bitmap.
      /// </summary>
      public override string ToString()
      {
        return Bitmap.Width + " X " + Bitmap.Height;
      }

      /// <summary>
      /// Rebuilds the zoomed view at the picture box's client size and sets GridSize, the number of
      /// display pixels per bitmap pixel. The axis with less spare room decides the scale. For a
      /// 240x240 box and a 32x32 bitmap, 208 is not less than 208, so the height is used: 240/32 =
      /// 7.5.
      /// </summary>
      public void CreateDisplayBitmap(Size size)
      {
        if (DisplayBitmap != null)
          DisplayBitmap.Dispose();

        DisplayBitmap = new Bitmap(size.Width, size.Height, PixelFormat.Format24bppRgb);
        // Pointing the picture box at the new bitmap replaces its reference to the one just
        // disposed.
        Editor.pictureBoxDraw.Image = DisplayBitmap;
        if ((size.Width - Bitmap.Width) < (size.Height - Bitmap.Height))
          GridSize = (float)size.Width / Bitmap.Width;
        else
          GridSize = (float)size.Height / Bitmap.Height;
        UpdateDisplayBitmap(false);
      }

      /// <summary>
      /// Repaints every bitmap pixel as a GridSize square over the checkerboard, so alpha shows,
      /// then overlays the grid. It uses a per-pixel GetPixel and a new brush for each pixel, so
      /// the cost grows with pixel count. The preview button is pointed at the working bitmap. Pass
      /// redraw=false when a refresh will follow anyway, as CreateDisplayBitmap does.
      /// </summary>
      public void UpdateDisplayBitmap(bool redraw)
      {
        using (var g = Graphics.FromImage(DisplayBitmap))
        {
          // Only the area covered by the scaled bitmap is cleared. Any leftover strip of the
          // display bitmap keeps its previous contents.
          g.FillRectangle(Editor.ImageBackgroundBrush, 0, 0, GridSize * Bitmap.Width, GridSize * Bitmap.Height);
          for (int y = 0; y < Bitmap.Height; y++)
          {
            for (int x = 0; x < Bitmap.Width; x++)
            {
              using (Brush brush = new SolidBrush(Bitmap.GetPixel(x, y)))
              {
                g.FillRectangle(brush, x * GridSize, y * GridSize, GridSize, GridSize);
              }
            }
          }
          DrawGrid(g);
        }
        Editor.buttonPreview.Image = Bitmap;
        if (redraw)
        {
          Editor.pictureBoxDraw.Refresh();
          Editor.buttonPreview.Refresh();
        }
      }

      /// <summary>
      /// Draws dotted lines at every cell edge and a solid border. It is skipped when a cell would
      /// be smaller than one display pixel, where the lines would cover the image.
      /// </summary>
      void DrawGrid(Graphics g)
      {
        if ((GridSize < 1))
          return;
        using (var pen = new Pen(Color.Black))
        {
          pen.DashPattern = new[] { 1, 1.5f };
          for (float y = 0; y < Bitmap.Height; y++)
            g.DrawLine(pen, 0, y * GridSize, GridSize * Bitmap.Width - 1, y * GridSize);
          for (float x = 0; x < Bitmap.Width; x++)
            g.DrawLine(pen, x * GridSize, 0, x * GridSize, GridSize * Bitmap.Height);
        }
        g.DrawRectangle(Pens.Black, 0, 0, GridSize * Bitmap.Width - 1, GridSize * Bitmap.Height - 1);
      }

      /// <summary>
      /// Maps a display pixel to a bitmap pixel by dividing by GridSize and truncating. With
      /// GridSize 7.5, display (100, 50) becomes (13, 6). Points outside the display bitmap return
      /// false and set result to InvalidPoint.
      /// </summary>
      public bool BitmapPoint(Point displayBitmapPoint, out Point result)
      {
        if (displayBitmapPoint.X < 0 || displayBitmapPoint.X >= DisplayBitmap.Width || displayBitmapPoint.Y < 0 || displayBitmapPoint.Y >= DisplayBitmap.Height)
        {
          result = InvalidPoint;
          return false;
        }
        result = new Point((int)(displayBitmapPoint.X / GridSize), (int)((displayBitmapPoint.Y / GridSize)));
        return true;
      }

      /// <summary>
      /// Clears to fully transparent. Exceptions are reported through HostUtils instead of thrown,
      /// as in the other editing methods here.
      /// </summary>
      public void Clear(bool makeHistoryRecord)
      {
        try
        {
          if (makeHistoryRecord)
            MakeHistoryRecord(Bitmap);
          using (var g = Graphics.FromImage(Bitmap))
          {
            g.Clear(Color.Transparent);
          }
          UpdateDisplayBitmap(true);
        }
        catch (Exception ex)
        {
          HostUtils.ExceptionReport(ex);
        }
      }

      /// <summary>
      /// Pencil step. The pencil asks for a history record only on mouse down, so a whole stroke
      /// becomes a single undo step.
      /// </summary>
      public bool SetDisplayBitmapPixelColor(Point displayBitmapPoint, Color color, bool makeHistoryRecord)
      {
        Point bitmapPoint;
        if (!BitmapPoint(displayBitmapPoint, out bitmapPoint))
          return false;

        if (makeHistoryRecord)
          MakeHistoryRecord(Bitmap);

        Bitmap.SetPixel(bitmapPoint.X, bitmapPoint.Y, color);
        UpdateDisplayBitmap(true);
        return true;
      }

      /// <summary>
      /// Clears to transparent and draws the image centered at 1:1 scale. Larger images are cropped
      /// evenly: a 48x48 image into 32x32 is placed at (-8, -8).
      /// </summary>
      public bool Import(Image image, bool makeHistoryRecord)
      {
        bool rc = false;
        try
        {
          using (var g = Graphics.FromImage(Bitmap))
          {
            // The snapshot is taken before the clear so undo returns the previous image.
            if (makeHistoryRecord)
              MakeHistoryRecord(Bitmap);

            g.Clear(Color.Transparent);

            var location = new Point(0, 0);
            location.X = (Bitmap.Width - image.Width) / 2;
            location.Y = (Bitmap.Height - image.Height) / 2;
            DrawImageUnscaled(g, image, location.X, location.Y);
          }
          UpdateDisplayBitmap(true);
          rc = true;
        }
        catch (Exception ex)
        {
          HostUtils.ExceptionReport(ex);
        }
        return rc;
      }

      /// <summary>
      /// Draws at exactly 1:1 pixels by giving the destination as a parallelogram (upper-left,
      /// upper-right, lower-left), so image DPI does not rescale it. SourceCopy replaces
      /// destination alpha instead of blending. The caller's compositing mode is restored
      /// afterwards.
      /// </summary>
      public static void DrawImageUnscaled(Graphics g, Image image, int x, int y)
      {
        Point[] dest =
          {
                new Point(x, y), new Point(x + image.Width, y),
                new Point(x, y + image.Height)
            };
        Rectangle source = Rectangle.FromLTRB(0, 0, image.Width, image.Height);

        var prev = g.CompositingMode;
        g.CompositingMode = CompositingMode.SourceCopy;
        g.DrawImage(image, dest, source, GraphicsUnit.Pixel);
        g.CompositingMode = prev;
        g.Flush();
      }

      /// <summary>
      /// Saves the working bitmap in the format chosen from the file name's extension. Any failure
      /// is reported and returns false.
      /// </summary>
      public bool Export(string fileName)
      {
        bool rc = false;
        try
        {
          Bitmap.Save(fileName, RhUiUtils.ImageFormatFromFileName(fileName));
          rc = true;
        }
        catch (Exception ex)
        {
          HostUtils.ExceptionReport(ex);
        }
        return rc;
      }

      /// <summary>
      /// The loaded image is disposed once its pixels have been copied into the working bitmap.
      /// stretchToFit selects StretchImport over centered Import.
      /// </summary>
      public bool Import(string fileName, bool stretchToFit, bool makeHistoryRecord)
      {
        bool rc = false;
        try
        {
          using (var bitmap = System.Drawing.Image.FromFile(fileName) as Bitmap)
          {
            rc = stretchToFit ? StretchImport(bitmap, makeHistoryRecord) : Import(bitmap, makeHistoryRecord);
          }
        }
        catch (Exception ex)
        {
          HostUtils.ExceptionReport(ex);
        }
        return rc;
      }

      /// <summary>
      /// Sequential, byte-packed layout of the 40-byte Windows BITMAPINFOHEADER at the start of a
      /// CF_DIB clipboard block, so it can be marshaled straight from the bytes.
      /// </summary>
      [StructLayout(LayoutKind.Sequential, Pack = 1)]
      private struct BitmapInfoHeader
      {
        public readonly int biSize;
        public readonly int biWidth;
        public readonly int biHeight;
        public readonly short biPlanes;
        public readonly short biBitCount;
        public readonly int biCompression;
        public readonly int biSizeImage;
        public readonly int biXPelsPerMeter;
        public readonly int biYPelsPerMeter;
        public readonly int biClrUsed;
        public readonly int biClrImportant;
      }

      /// <summary>
      /// Builds a bitmap from a CF_DIB stream. It accepts only one plane, uncompressed data, and
      /// 16, 24 or 32 bits per pixel, and returns null otherwise. Pixel rows are read starting
      /// right after the header and copied in one block into the locked bitmap. The result is then
      /// flipped vertically, since DIB rows are stored bottom-up. The stream is rewound for any
      /// later reader.
      /// </summary>
      private Bitmap StreamToDib(MemoryStream dib)
      {
        if (dib == null)
          return null;

        var bytes = dib.ToArray();

        var bitMapInfoHeader = new BitmapInfoHeader();
        // Pinning keeps the array's address fixed while the header is marshaled out. The handle is
        // freed immediately afterwards.
        var gcHandle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
        bitMapInfoHeader = (BitmapInfoHeader)Marshal.PtrToStructure(gcHandle.AddrOfPinnedObject(), typeof(BitmapInfoHeader));
        gcHandle.Free();


        if (bitMapInfoHeader.biPlanes != 1)
          return null;

        // Zero is BI_RGB, the uncompressed case.
        if (bitMapInfoHeader.biCompression != 0)
          return null;

        PixelFormat pixelFormat;
        switch (bitMapInfoHeader.biBitCount)
        {
          case 24:
            pixelFormat = PixelFormat.Format24bppRgb;
            break;
          case 16:
            pixelFormat = PixelFormat.Format16bppRgb555;
            break;
          case 32:
            pixelFormat = PixelFormat.Format32bppRgb;
            break;
          default:
            return null;
        }

        var clipboardBitmap = new Bitmap(bitMapInfoHeader.biWidth, bitMapInfoHeader.biHeight, pixelFormat);
        var clipboardBitmapData = clipboardBitmap.LockBits(new Rectangle(0, 0, clipboardBitmap.Width, clipboardBitmap.Height), System.Drawing.Imaging.ImageLockMode.WriteOnly, pixelFormat);
        // Copies Stride times Height bytes starting just past the header (40 bytes for this
        // struct).
        Marshal.Copy(bytes, Marshal.SizeOf(bitMapInfoHeader), clipboardBitmapData.Scan0, clipboardBitmapData.Stride * clipboardBitmapData.Height);
        clipboardBitmap.UnlockBits(clipboardBitmapData);
        // Rotate180FlipX is equivalent to a vertical flip, which turns the bottom-up DIB rows
        // right side up.
        clipboardBitmap.RotateFlip(RotateFlipType.Rotate180FlipX);
        dib.Seek(0, SeekOrigin.Begin);

        return clipboardBitmap;
      }

      /// <summary>
      /// Tries clipboard sources in order: the "PNG" format first, which keeps alpha and is what
      /// copyToolStripMenuItem_Click puts there; then CF_DIB decoded by StreamToDib; then
      /// Clipboard.GetImage. Only the DIB-decoded bitmap is disposed here. Returns false when no
      /// image is found or the import fails.
      /// </summary>
      public bool Paste(bool stretchToFit, bool makeHistoryRecord)
      {
        bool rc = false;
        try
        {
          Bitmap bitmap = null;

          Bitmap clipBoardDesktopDib = null;


          IDataObject dataObject = Clipboard.GetDataObject();
          if (dataObject != null)
          {
            object data = dataObject.GetData("PNG");
            if (data != null)
            {
              var memoryStream = (MemoryStream)dataObject.GetData("PNG");
              bitmap = (Bitmap)Image.FromStream(memoryStream, true);
            }

            if (bitmap == null)
            {
              bitmap = clipBoardDesktopDib = StreamToDib(dataObject.GetData(DataFormats.Dib) as MemoryStream);
            }
          }

          if ((bitmap == null) && (Clipboard.ContainsImage()))
            bitmap = Clipboard.GetImage() as Bitmap;

          if ((bitmap != null) && stretchToFit)
            rc = StretchImport(bitmap, makeHistoryRecord);
          else if (bitmap != null)
            rc = Import(bitmap, makeHistoryRecord);

          if (clipBoardDesktopDib != null)
            clipBoardDesktopDib.Dispose();
        }
        catch (Exception exc)
        {
          HostUtils.ExceptionReport(exc);
        }
        return rc;
      }

      /// <summary>
      /// Scales the image to fit inside the bitmap and centers it. The factor is the larger of the
      /// width and height ratios. A 64x32 image into 32x32 gives factors 2 and 1, so it is drawn
      /// 32x16 at y = 8. A 16x16 image gives 0.5 and is enlarged to 32x32. When the larger ratio is
      /// exactly 1, the image is drawn unscaled at the top-left corner, so 32x16 lands in the top
      /// half.
      /// </summary>
      public bool StretchImport(Image image, bool makeHistoryRecord)
      {
        bool rc = false;
        try
        {
          using (var g = Graphics.FromImage(Bitmap))
          {
            if (makeHistoryRecord)
              MakeHistoryRecord(Bitmap);
            g.Clear(Color.Transparent);
            var w = ((float)image.Width) / Bitmap.Width;
            var h = ((float)image.Height) / Bitmap.Height;
            var max = w > h ? w : h;
            var prev = g.CompositingMode;
            g.CompositingMode = CompositingMode.SourceCopy;
            if (max == 1)
              DrawImageUnscaled(g, image, 0, 0);
            else
            {
              var rect = new RectangleF(0, 0, image.Width, image.Height);
              rect.Width = rect.Width / max;
              rect.Height = rect.Height / max;
              rect.X += (Bitmap.Width - rect.Width) / 2.0f;
              rect.Y += (Bitmap.Height - rect.Height) / 2.0f;
              g.DrawImage(image, rect, RectangleF.FromLTRB(0.0f, 0, image.Width, image.Height), GraphicsUnit.Pixel);
            }
            g.CompositingMode = prev;
          }
          UpdateDisplayBitmap(true);
          rc = true;
        }
        catch (Exception ex)
        {
          HostUtils.ExceptionReport(ex);
        }
        return rc;
      }

      /// <summary>
      /// Walks from the editor's Owner up the Parent chain to the first Form, starting with Owner
      /// itself, and sets its visibility. ScreenGrab hides it and EndScreenGrab shows it again.
      /// </summary>
      void ShowOwnerForm(bool show)
      {
        if (Editor.Owner == null)
          return;
        Form form = null;
        for (Control w = Editor.Owner; form == null && w != null; form = w as Form, w = w.Parent)
          continue;
        if (form != null)
          form.Visible = show;
      }

      /// <summary>
      /// Dropper lookup: reads the working bitmap pixel under a display point. It returns
      /// Color.Empty and false outside the canvas.
      /// </summary>
      public bool GetDisplayBitmapPixelColor(Point displayBitmapPoint, out Color color)
      {
        Point bitmapPoint;
        if (!BitmapPoint(displayBitmapPoint, out bitmapPoint))
        {
          color = Color.Empty;
          return false;
        }

        color = Bitmap.GetPixel(bitmapPoint.X, bitmapPoint.Y);

        return true;
      }


      /// <summary>
      /// Pushes a full copy of the given bitmap, which also empties the redo list. Failures are
      /// reported, and the edit then goes ahead without an undo record.
      /// </summary>
      public void MakeHistoryRecord(Bitmap bitmap)
      {
        try
        {
          PushHistoryRecord(bitmap.Clone(Rectangle.FromLTRB(0, 0, bitmap.Width, bitmap.Height), bitmap.PixelFormat));
        }
        catch (Exception ex)
        {
          HostUtils.ExceptionReport(ex);
        }
      }

      /// <summary>
      /// Sentinel meaning "no point". It is built fresh on each access and compared by value, and
      /// it is negative, so it can never equal a real pixel.
      /// </summary>
      public static Point InvalidPoint
      {
        get { return new Point(-123456789, -123456789); }
      }

      /// <summary>
      /// Rubber-band shape drawing. Down stores the anchor and snapshots the bitmap into Pushed.
      /// Each Move or Up first restores the bitmap from Pushed and then draws the whole shape again
      /// from the anchor, so earlier previews do not pile up. Up hands Pushed to History as the
      /// single undo record for the shape.
      /// </summary>
      public void DrawShape(DrawingTool tool, Point displayBitmapPoint, MouseAction mode, Color color, Color fillColor)
      {
        try
        {
          Point bitmapPoint;
          bool converted = BitmapPoint(displayBitmapPoint, out bitmapPoint);
          switch (mode)
          {
            case MouseAction.Down:
              if (converted)
              {
                StartPoint = bitmapPoint;
                PushTemp();
              }
              else
              {
                // A press outside the canvas disables the drag, so the following Move and Up
                // events are ignored.
                StartPoint = InvalidPoint;
              }
              break;
            case MouseAction.Move:
            case MouseAction.Up:
              if (StartPoint != InvalidPoint)
              {
                TempGraphics.SmoothingMode = RuiSettings.BitmapEditorAntialias ? SmoothingMode.AntiAlias : SmoothingMode.None;
                if (!converted)
                {
                  // Clamping to the last display pixel lets a drag that leaves the canvas still
                  // end at the nearest edge pixel.
                  displayBitmapPoint.X = Math.Max(0, Math.Min(DisplayBitmap.Width - 1, displayBitmapPoint.X));
                  displayBitmapPoint.Y = Math.Max(0, Math.Min(DisplayBitmap.Height - 1, displayBitmapPoint.Y));
                  BitmapPoint(displayBitmapPoint, out bitmapPoint);
                }
                // Restores the pre-drag image while keeping Pushed, so the next Move can restore
                // it again.
                PopTemp();
                if (tool == DrawingTool.Line)
                  DrawLine(StartPoint, bitmapPoint, Bitmap, color);
                else
                {
                  // Normalizes the two corners. FromLTRB(2,3,5,7) gives Width 3 and Height 4.
                  // Right and Bottom are then treated as inclusive pixel positions by
                  // DrawRectangle.
                  var rect = Rectangle.FromLTRB(Math.Min(StartPoint.X, bitmapPoint.X), Math.Min(StartPoint.Y, bitmapPoint.Y),
                    Math.Max(StartPoint.X, bitmapPoint.X), Math.Max(StartPoint.Y, bitmapPoint.Y));

                  if (tool == DrawingTool.Circle)
                    DrawEllipse(rect, Bitmap, color, fillColor);
                  else
                    DrawRectangle(rect, Bitmap, color, fillColor);
                }
                UpdateDisplayBitmap(true);
                if (mode == MouseAction.Up)
                {
                  // The snapshot taken at Down becomes the undo record. Ownership passes to
                  // History, so Pushed is set to null without disposing it.
                  PushHistoryRecord(Pushed);
                  Pushed = null;
                  StartPoint = InvalidPoint;
                }
              }
              break;
          }
        }
        catch (Exception ex)
        {
          HostUtils.ExceptionReport(ex);
        }
      }

      /// <summary>
      /// With antialiasing on, the bitmap is first copied to TempBitmap2. GDI+ then paints the fill
      /// and an antialiased outline directly into the bitmap, and mask passes adjust the covered
      /// pixels. With it off, only mask passes run, writing solid colors. The outline mask is
      /// always applied last, so the outline sits on top of the fill.
      /// </summary>
      void DrawEllipse(Rectangle rectangle, Bitmap bitmap, Color color, Color fillColor)
      {
        var useOreationalBitmap = RuiSettings.BitmapEditorAntialias;
        if (useOreationalBitmap)
        {
          BitmapToTemp2();

          using (var g = Graphics.FromImage(bitmap))
          using (var pen = new Pen(color))
          {
            if (!fillColor.IsEmpty)
            {
              using (var brush = new SolidBrush(fillColor))
                g.FillEllipse(brush, rectangle);
              TempGraphics.Clear(Color.Black);
              TempGraphics.FillEllipse(Brushes.White, rectangle);
              PixelsFromTempBitmap(bitmap, fillColor);
            }
            var previousSmoothingMode = g.SmoothingMode;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.DrawEllipse(pen, rectangle);
            g.SmoothingMode = previousSmoothingMode;
          }
        }
        // Non-antialiased fill: the ellipse interior is drawn white on the black mask, then every
        // covered pixel is set to fillColor.
        if (!useOreationalBitmap && !fillColor.IsEmpty)
        {
          TempGraphics.Clear(Color.Black);
          TempGraphics.FillEllipse(Brushes.White, rectangle);
          PixelsFromTempBitmap(bitmap, fillColor);
        }

        TempGraphics.Clear(Color.Black);
        TempGraphics.DrawEllipse(Pens.White, rectangle);
        PixelsFromTempBitmap(bitmap, color);
      }

      /// <summary>
      /// True when the graphics object is set to antialias or high-quality smoothing. A null
      /// argument gives false.
      /// </summary>
      bool SupportsAntiAliasing(Graphics g)
      {
        if (g != null)
        {
          SmoothingMode mode = g.SmoothingMode;
          if (mode == SmoothingMode.HighQuality || mode == SmoothingMode.AntiAlias)
            return true;
        }
        return false;
      }

      /// <summary>
      /// Applies a mask drawn in white on TempBitmap. Every pixel with red above zero is covered.
      /// Without antialiasing a covered pixel is simply set to color. With antialiasing, where the
      /// pre-draw copy in TempBitmap2 was fully transparent the GDI+ result is kept; otherwise the
      /// GDI+ RGB is kept with color's alpha.
      /// </summary>
      void PixelsFromTempBitmap(Bitmap bitmap, Color color)
      {
        Color newPixel = color;
        bool antiAliasingEnabled = SupportsAntiAliasing(TempGraphics);
        SmoothingMode sm = TempGraphics.SmoothingMode;
        if (sm == SmoothingMode.HighQuality || sm == SmoothingMode.AntiAlias)
          antiAliasingEnabled = true;

        for (int y = 0; y < Bitmap.Height; y++)
        {
          for (int x = 0; x < Bitmap.Width; x++)
          {
            Color color1 = TempBitmap.GetPixel(x, y);
            if (color1.R > 0)
            {
              if (antiAliasingEnabled)
              {
                var currentPixel = bitmap.GetPixel(x, y);
                var tempPixel = TempBitmap2.GetPixel(x, y);
                if (tempPixel.A < 1)
                  newPixel = currentPixel;
                else
                  newPixel = Color.FromArgb(color.A, currentPixel);
              }
              bitmap.SetPixel(x, y, newPixel);
            }
          }
        }
      }

      /// <summary>
      /// Converts the rectangle to inclusive corner points, using Right and Bottom as the far
      /// pixel.
      /// </summary>
      void DrawRectangle(Rectangle rectangle, Bitmap bitmap, Color color, Color fillColor)
      {
        DrawRectangle(rectangle.Location, new Point(rectangle.Right, rectangle.Bottom), bitmap, color, fillColor);
      }

      /// <summary>
      /// Sets pixels directly with no antialiasing: color on all four edges and fillColor strictly
      /// inside when fill is not Empty. The right and bottom edges are clamped to the last pixel.
      /// For (1,1)-(3,3), rows 1 and 3 and columns 1 and 3 get color and only (2,2) gets the fill.
      /// </summary>
      void DrawRectangle(Point startPoint, Point endPoint, Bitmap bitmap, Color color, Color fillColor)
      {
        int top = Math.Min(startPoint.Y, endPoint.Y);
        int bottom = Math.Min(bitmap.Height - 1, Math.Max(startPoint.Y, endPoint.Y));
        int left = Math.Min(startPoint.X, endPoint.X);
        int right = Math.Min(bitmap.Width - 1, Math.Max(startPoint.X, endPoint.X));
        for (int y = top; y <= bottom; y++)
        {
          bitmap.SetPixel(left, y, color);
          bitmap.SetPixel(right, y, color);
          for (int x = left; x <= right; x++)
          {
            if (!fillColor.IsEmpty && x > left && x < right && y > top && y < bottom)
              bitmap.SetPixel(x, y, fillColor);
            bitmap.SetPixel(x, top, color);
            bitmap.SetPixel(x, bottom, color);
          }
        }
      }

      void DrawLine(Point startPoint, Point endPoint, Bitmap bitmap, Color color)
      {
        DrawLine(startPoint.X, startPoint.Y, endPoint.X, endPoint.Y, bitmap, color);
      }

      /// <summary>
      /// Uses the same two-step scheme as DrawEllipse. When antialiasing is on, the line is first
      /// drawn by GDI+ into the bitmap after copying it to TempBitmap2. A white line on the black
      /// mask then decides which pixels PixelsFromTempBitmap adjusts.
      /// </summary>
      void DrawLine(int xa, int ya, int xb, int yb, Bitmap bitmap, Color color)
      {
        var useOreationalBitmap = RuiSettings.BitmapEditorAntialias;

        if (useOreationalBitmap)
        {
          BitmapToTemp2();

          using (var g = Graphics.FromImage(bitmap))
          using (var pen = new Pen(color))
          {
            var previousSmoothingMode = g.SmoothingMode;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.DrawLine(pen, xa, ya, xb, yb);
            g.SmoothingMode = previousSmoothingMode;
          }
        }

        TempGraphics.Clear(Color.Black);
        TempGraphics.DrawLine(Pens.White, xa, ya, xb, yb);
        PixelsFromTempBitmap(bitmap, color);
      }

      /// <summary>
      /// Discards a snapshot that will not become an undo record.
      /// </summary>
      void ClearPushed()
      {
        if (Pushed != null)
        {
          Pushed.Dispose();
          Pushed = null;
        }
      }

      /// <summary>
      /// Copies the working bitmap into TempBitmap2 with SourceCopy, keeping alpha, so
      /// PixelsFromTempBitmap can see which pixels were transparent before drawing.
      /// </summary>
      void BitmapToTemp2()
      {
        DrawImageUnscaled(Temp2Graphics, Bitmap, 0, 0);
      }

      /// <summary>
      /// Snapshots the working bitmap into Pushed, disposing any earlier snapshot first.
      /// </summary>
      void PushTemp()
      {
        if (Pushed != null)
          Pushed.Dispose();
        Pushed = Bitmap.Clone(Rectangle.FromLTRB(0, 0, Bitmap.Width, Bitmap.Height), Bitmap.PixelFormat);
      }

      /// <summary>
      /// Copies Pushed back over the working bitmap without releasing it, so it can be restored
      /// again on the next step.
      /// </summary>
      void PopTemp()
      {
        if (Pushed == null || Bitmap == null)
          return;
        using (var g = Graphics.FromImage(Bitmap))
        {
          DrawImageUnscaled(g, Pushed, 0, 0);
        }
      }

      /// <summary>
      /// Takes ownership of the bitmap and ignores null. Any new record invalidates the redo list.
      /// </summary>
      void PushHistoryRecord(Bitmap bitmap)
      {
        if (bitmap != null)
        {
          History.Add(bitmap);
          EmptyRedoList();
        }
      }

      /// <summary>
      /// Undo: removes the last snapshot, saves the current image onto Redo, and copies the
      /// snapshot's pixels into the existing Bitmap through BitmapRawBitsIterator.CopyFrom instead
      /// of replacing the Bitmap object. The snapshot is disposed on exit. Returns false when there
      /// is nothing to undo.
      /// </summary>
      public bool PopHistoryRecord(bool redraw)
      {
        if (History.Count < 1)
          return false;
        int index = History.Count - 1;
        using (var bitmap = History[index])
        {
          History.RemoveAt(index);
          // A null entry is removed but still reported as a failed undo.
          if (bitmap == null)
            return false;
          Redo.Add(Bitmap.Clone(Rectangle.FromLTRB(0, 0, Bitmap.Width, Bitmap.Height), Bitmap.PixelFormat));
          using (var source = new BitmapRawBitsIterator(Bitmap))
          {
            source.CopyFrom(bitmap);
          }
          UpdateDisplayBitmap(redraw);
        }
        return true;
      }

      /// <summary>
      /// Redo, the mirror of PopHistoryRecord. The current image goes onto History through
      /// History.Add instead of PushHistoryRecord, which would empty the remaining redo entries.
      /// </summary>
      public bool PopRedoRecord(bool redraw)
      {
        if (Redo.Count < 1)
          return false;
        int index = Redo.Count - 1;
        using (var bitmap = Redo[index])
        {
          Redo.RemoveAt(index);
          if (bitmap == null)
            return false;
          History.Add(Bitmap.Clone(Rectangle.FromLTRB(0, 0, Bitmap.Width, Bitmap.Height), Bitmap.PixelFormat));
          using (var source = new BitmapRawBitsIterator(Bitmap))
          {
            source.CopyFrom(bitmap);
          }
          UpdateDisplayBitmap(redraw);
        }
        return true;
      }

      /// <summary>
      /// Snapshots before filling. If the fill is rejected the snapshot is dropped, so no undo
      /// record appears. On success the snapshot becomes the undo record.
      /// </summary>
      public bool FloodFill(Point displayBitmapPoint, Color color)
      {
        Point bitmapPoint;
        if (!BitmapPoint(displayBitmapPoint, out bitmapPoint))
          return false;
        PushTemp();
        if (!FloodFill(Bitmap, bitmapPoint, color))
        {
          ClearPushed();
          return false;
        }
        if (Pushed != null)
        {
          PushHistoryRecord(Pushed);
          Pushed = null;
        }
        UpdateDisplayBitmap(true);
        return true;
      }

      /// <summary>
      /// Rejects null bitmaps, points off the bitmap and formats under 24 bits per pixel. Otherwise
      /// it locks the pixels, copies them into a managed array, fills the array, copies it back and
      /// unlocks. The absolute stride covers bottom-up layouts.
      /// </summary>
      bool FloodFill(Bitmap bitmap, Point point, Color newColor)
      {
        if (bitmap == null)
          return false;
        if (point.X < 0 || point.Y < 0 || point.X >= bitmap.Width || point.Y >= bitmap.Height)
          return false;
        if (Image.GetPixelFormatSize(bitmap.PixelFormat) < 24)
          return false;

        var imageRect = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
        var bitmapData = bitmap.LockBits(imageRect, System.Drawing.Imaging.ImageLockMode.ReadWrite, bitmap.PixelFormat);
        var scan0 = bitmapData.Scan0;
        int bitsSize = Math.Abs(bitmapData.Stride) * bitmap.Height;
        var bits = new byte[bitsSize];
        Marshal.Copy(scan0, bits, 0, bitsSize);

        FloodFill(point, newColor, bitmapData, ref bits);
        Marshal.Copy(bits, 0, scan0, bitsSize);
        bitmap.UnlockBits(bitmapData);
        return true;
      }

      /// <summary>
      /// With a size of 24 only RGB is compared. Any other value also compares alpha.
      /// </summary>
      bool ColorsAreEqual(Color color0, Color color1, int pixelFormatSize)
      {
        if (pixelFormatSize == 24)
          return (color0.R == color1.R && color0.G == color1.G && color0.B == color1.B);

        return (color0.R == color1.R && color0.G == color1.G && color0.B == color1.B && color0.A == color1.A);
      }

      /// <summary>
      /// Iterative four-way fill over the raw byte array, using a preallocated queue with one slot
      /// per pixel. pixelsPulled marks a neighbor as soon as it is examined, so no pixel is queued
      /// twice and the queue cannot overflow. Unused slots hold -1, and the loop stops at the first
      /// one. For a 3x1 white row with a click at x=1, pixel 1 is filled first, then 0 and 2 are
      /// queued and filled.
      /// </summary>
      void FloodFill(Point point, Color newColor, System.Drawing.Imaging.BitmapData bitmapData, ref byte[] colorTable)
      {
        int pixelPixelSize = Image.GetPixelFormatSize(bitmapData.PixelFormat);
        // Bytes per pixel: 3 for 24bpp, 4 for the 32bpp formats.
        int pixelSize = pixelPixelSize == 24 ? 3 : 4;

        int startY = point.Y;

        Color targetColor;
        GetPixel(ref colorTable, bitmapData, pixelSize, point.X, startY, out targetColor);

        // Nothing to do when the clicked pixel already has the new color. This also guarantees
        // that recolored pixels never match the target, so the seed, which is not marked in
        // pixelsPulled, cannot be queued again.
        if (ColorsAreEqual(targetColor, newColor, pixelPixelSize))
          return;

        var fillStack = new Point[bitmapData.Width * bitmapData.Height];
        var pixelsPulled = new bool[bitmapData.Width, bitmapData.Height];

        fillStack[0].X = point.X;
        fillStack[0].Y = startY;
        for (int i = 1; i < fillStack.Length; i++)
        {
          fillStack[i].X = fillStack[i].Y = -1;
        }

        int fillStackPointer = 1;

        for (int fillStackIndex = 0; fillStackIndex < fillStack.Length; fillStackIndex++)
        {
          int x = fillStack[fillStackIndex].X;
          int y = fillStack[fillStackIndex].Y;

          if (x < 0 || y < 0)
            break;

          if (rec_flood_fill(ref colorTable, bitmapData, pixelSize, x, y, newColor, targetColor))
          {
            if (x > 0 && !pixelsPulled[x - 1, y])
            {
              pixelsPulled[x - 1, y] = true;
              if (rec_flood_fill_test(ref colorTable, bitmapData, pixelSize, x - 1, y, targetColor))
                GrowFloodFillPointArray(x - 1, y, ref fillStackPointer, ref fillStack);
            }
            if (x < (bitmapData.Width - 1) && !pixelsPulled[x + 1, y])
            {
              pixelsPulled[x + 1, y] = true;
              if (rec_flood_fill_test(ref colorTable, bitmapData, pixelSize, x + 1, y, targetColor))
                GrowFloodFillPointArray(x + 1, y, ref fillStackPointer, ref fillStack);
            }
            if (y > 0 && !pixelsPulled[x, y - 1])
            {
              pixelsPulled[x, y - 1] = true;
              if (rec_flood_fill_test(ref colorTable, bitmapData, pixelSize, x, y - 1, targetColor))
                GrowFloodFillPointArray(x, y - 1, ref fillStackPointer, ref fillStack);
            }
            if (y < (bitmapData.Height - 1) && !pixelsPulled[x, y + 1])
            {
              pixelsPulled[x, y + 1] = true;
              if (rec_flood_fill_test(ref colorTable, bitmapData, pixelSize, x, y + 1, targetColor))
                GrowFloodFillPointArray(x, y + 1, ref fillStackPointer, ref fillStack);
            }
          }
        }
      }

      /// <summary>
      /// Appends (x, y) at index i and advances i. A full array silently ignores the point.
      /// </summary>
      void GrowFloodFillPointArray(int x, int y, ref int i, ref Point[] points)
      {
        if (i < 0 || i >= points.Length)
          return;

        points[i].X = x;
        points[i++].Y = y;
      }

      /// <summary>
      /// Recolors the pixel only if it still matches the target color, and reports whether it did.
      /// </summary>
      bool rec_flood_fill(ref byte[] colorTable, System.Drawing.Imaging.BitmapData bitmapData, int pixelSize, int x, int y, Color newColor, Color targetColor)
      {
        if (!rec_flood_fill_test(ref colorTable, bitmapData, pixelSize, x, y, targetColor))
          return false;
        return SetPixel(ref colorTable, bitmapData, pixelSize, x, y, newColor);
      }

      bool rec_flood_fill_test(ref byte[] colorTable, System.Drawing.Imaging.BitmapData bitmapData, int pixelSize, int x, int y, Color targetColor)
      {
        Color pixelColor;
        if (!GetPixel(ref colorTable, bitmapData, pixelSize, x, y, out pixelColor))
          return false;

        return ColorsAreEqual(pixelColor, targetColor, pixelSize);
      }

      /// <summary>
      /// Writes B, G, R and, for 4-byte pixels, A in GDI+ memory order at y*Stride + x*pixelSize.
      /// With a 32-pixel ARGB row (stride 128), (2,1) starts at byte 136. Offsets past the array
      /// return false.
      /// </summary>
      bool SetPixel(ref byte[] colorTable, System.Drawing.Imaging.BitmapData bitmapData, int pixelSize, int x, int y, Color color)
      {
        int start = y * bitmapData.Stride + x * pixelSize;
        if (start < 0 || start > colorTable.Length - pixelSize)
          return false;

        colorTable[start] = color.B;
        colorTable[start + 1] = color.G;
        colorTable[start + 2] = color.R;
        if (pixelSize > 3)
          colorTable[start + 3] = color.A;

        return true;
      }

      /// <summary>
      /// Reads the same byte layout as SetPixel. 3-byte pixels are reported as fully opaque.
      /// </summary>
      bool GetPixel(ref byte[] colorTable, System.Drawing.Imaging.BitmapData bitmapData, int pixelSize, int x, int y, out Color color)
      {
        int start = y * bitmapData.Stride + x * pixelSize;
        if (start < 0 || start > colorTable.Length - pixelSize)
        {
          color = Color.Empty;
          return false;
        }

        var colorB = colorTable[start];
        var colorG = colorTable[start + 1];
        var colorR = colorTable[start + 2];
        var colorA = (byte)255;
        if (pixelSize > 3)
          colorA = colorTable[start + 3];
        color = Color.FromArgb(colorA, colorR, colorG, colorB);

        return true;
      }

      /// <summary>
      /// Starts a modeless screen grab and returns immediately. It hides the owner form, snapshots
      /// the bitmap, and shows a VirtualDesktopMaskForm sized to the bitmap with mouse capture.
      /// Each mouse move copies the grab into the working bitmap as a live preview. A mouse down or
      /// key press ends the grab through EndScreenGrab. If setup throws, the image is restored and
      /// the grab form torn down.
      /// </summary>
      public bool ScreenGrab()
      {
        try
        {
          ShowOwnerForm(false);
          PushTemp();
          GrabForm = new VirtualDesktopMaskForm();
          GrabForm.SetGrabSize(Bitmap.Size);
          GrabForm.Show();

          GrabForm.MouseDown += ScreenGrab_MouseDown;
          GrabForm.MouseMove += GrabForm_MouseMove;
          GrabForm.KeyDown += ScreenGrab_KeyDown;
          Cursor.Current = Cursors.Cross;
          GrabForm.Capture = true;
          GrabForm.Refresh();
          return true;
        }
        catch (Exception ex)
        {
          PopTemp();
          ClearPushed();
          if (GrabForm != null)
          {
            GrabForm.Capture = false;
            if (GrabForm.Visible)
              GrabForm.Close();
            GrabForm.Dispose();
            GrabForm = null;
          }
          HostUtils.ExceptionReport(ex);
        }
        return false;
      }

      /// <summary>
      /// Copies the grab form's current capture into the working bitmap in place and refreshes the
      /// view. It does nothing until a grab bitmap exists.
      /// </summary>
      void ImageFromGrabForm()
      {
        if (GrabForm != null && GrabForm.GrabBitmap != null)
        {
          using (var scr = new BitmapRawBitsIterator(Bitmap))
          {
            scr.CopyFrom(GrabForm.GrabBitmap);
          }
          UpdateDisplayBitmap(true);
        }
      }

      void GrabForm_MouseMove(object sender, MouseEventArgs e)
      {
        ImageFromGrabForm();
      }

      /// <summary>
      /// Finishes a grab. Escape restores the snapshot; any other ending keeps the final capture,
      /// as the comment below explains. It then closes and disposes the grab form, shows the owner
      /// again, and returns focus to the editor even if cleanup threw.
      /// </summary>
      void EndScreenGrab(bool undoChanges)
      {
        try
        {
          GrabForm.Capture = false;
          GrabForm.MouseDown -= ScreenGrab_MouseDown;
          GrabForm.KeyDown += ScreenGrab_KeyDown;
          Cursor.Current = Cursors.Default;
          bool visible = GrabForm.Visible;
          if (visible)
            GrabForm.Visible = false;
          if (undoChanges)
          {
            PopTemp();
            UpdateDisplayBitmap(true);
          }
          else
          {
            // The snapshot taken when the grab started holds the pre-grab image and becomes the
            // undo record.
            PushHistoryRecord(Pushed);
            Pushed = null;
            ImageFromGrabForm();
          }
          if (visible)
            GrabForm.Close();
          GrabForm.Dispose();
          GrabForm = null;
          ShowOwnerForm(true);
        }
        catch (Exception ex)
        {
          HostUtils.ExceptionReport(ex);
        }
        Editor.BringToFront();
        Editor.Activate();
        Editor.Focus();
      }

      /// <summary>
      /// Any key ends the grab; only Escape discards it.
      /// </summary>
      void ScreenGrab_KeyDown(object sender, KeyEventArgs e)
      {
        var undoChanges = e.KeyCode == Keys.Escape;
        EndScreenGrab(undoChanges);
      }

      /// <summary>
      /// A click keeps the grabbed image.
      /// </summary>
      void ScreenGrab_MouseDown(object sender, MouseEventArgs e)
      {
        var undoChanges = false;
        EndScreenGrab(undoChanges);
      }

      /// <summary>
      /// Shifts by one step with wrap-around by drawing the snapshot twice: once offset by the
      /// shift and once a full width or height away on the same axis, so the edge pushed out
      /// reappears on the opposite side. With width 32 and shiftX -1, the copies land at x=31 and
      /// x=-1. It always returns true, which Control_PreviewKeyDown relies on.
      /// </summary>
      public bool Shift(int shiftX, int shiftY)
      {
        PushTemp();
        using (Graphics g = Graphics.FromImage(Bitmap))
        {
          g.Clear(Color.Transparent);
          if (shiftX < 0)
            DrawImageUnscaled(g, Pushed, Pushed.Width + shiftX, 0);
          else if (shiftY < 0)
            DrawImageUnscaled(g, Pushed, 0, Pushed.Height + shiftY);
          else if (shiftX > 0)
            DrawImageUnscaled(g, Pushed, -Pushed.Width + shiftX, 0);
          else if (shiftY > 0)
            DrawImageUnscaled(g, Pushed, 0, -Pushed.Height + shiftY);
          DrawImageUnscaled(g, Pushed, shiftX, shiftY);
        }
        PushHistoryRecord(Pushed);
        Pushed = null;
        UpdateDisplayBitmap(true);
        return true;
      }

      /// <summary>
      /// Rotates or flips in place after an undo snapshot. A 90-degree turn of a non-square bitmap
      /// swaps its width and height.
      /// </summary>
      public void Rotate(RotateFlipType rotateFlipType)
      {
        MakeHistoryRecord(Bitmap);
        Bitmap.RotateFlip(rotateFlipType);
        UpdateDisplayBitmap(true);
      }

      /// <summary>
      /// True while there is at least one undo record. EditBitmap uses it to decide which sizes to
      /// return.
      /// </summary>
      public bool IsModified
      {
        get { return History.Count > 0; }
      }
      public int RedoCount
      {
        get { return Redo.Count; }
      }

      /// <summary>
      /// Display pixels per bitmap pixel, set by CreateDisplayBitmap and used by BitmapPoint,
      /// UpdateDisplayBitmap and DrawGrid.
      /// </summary>
      public float GridSize { get; private set; }

      public Bitmap Bitmap { get; set; }

      /// <summary>
      /// Black-and-white coverage mask, the same size as Bitmap, written through TempGraphics.
      /// </summary>
      Bitmap TempBitmap { get; set; }
      Graphics TempGraphics { get; set; }

      Bitmap TempBitmap2 { get; set; }
      Graphics Temp2Graphics { get; set; }

      /// <summary>
      /// Snapshot owned by the item until it is either moved into History (then set to null) or
      /// disposed by ClearPushed or PushTemp.
      /// </summary>
      Bitmap Pushed { get; set; }
      public Bitmap DisplayBitmap { get; private set; }

      BitmapEditor Editor { get; set; }
    }

    /// <summary>
    /// Values stored in the tool checkboxes' Tag properties and switched on in
    /// pictureBoxDraw_MouseAction.
    /// </summary>
    internal enum DrawingTool
    {
      Pencil, FloodFill, Line, Rectangle, Circle, MatchColor
    }
    /// <summary>
    /// Column index of the custom palette slots, fixed in the constructor to the last column.
    /// </summary>
    readonly int CustomColorColumn;
    readonly int ColorColumns;
    readonly int ColorRows;

    /// <summary>
    /// Mouse phase passed from the picture box handlers to pictureBoxDraw_MouseAction and
    /// DrawShape.
    /// </summary>
    internal enum MouseAction
    {
      Down, Up, Move
    }

    /// <summary>
    /// Runs once the controls have their laid-out sizes. It sets the tool images, makes the pencil
    /// the active tool, splits the current-color box, lays out the palette cells, picks the first
    /// size to edit and sizes the canvas.
    /// </summary>
    void BitmapEditor_Load(object sender, EventArgs e)
    {
      SetCheckBoxImage(checkBoxPencil, RhUiBitmaps.BitmapEditor.Pencil);
      SetCheckBoxImage(checkBoxFill, RhUiBitmaps.BitmapEditor.Fill);
      SetCheckBoxImage(checkBoxDropper, RhUiBitmaps.BitmapEditor.Dropper);
      SetCheckBoxImage(checkBoxRectangle, RhUiBitmaps.BitmapEditor.Rectangle);
      SetCheckBoxImage(checkBoxCircle, RhUiBitmaps.BitmapEditor.Ellipse);
      SetCheckBoxImage(checkBoxLine, RhUiBitmaps.BitmapEditor.Line);
      Tool = DrawingTool.Pencil;

      CurrentColorRectangles[0] = pictureBoxCurrentColor.ClientRectangle;
      // Splits the box into two halves, and the right half takes any odd pixel: a 61-pixel-wide
      // box gives 30 and 31.
      CurrentColorRectangles[0].Width = CurrentColorRectangles[0].Width / 2;
      CurrentColorRectangles[1] = CurrentColorRectangles[0];
      CurrentColorRectangles[1].X += CurrentColorRectangles[0].Width;
      CurrentColorRectangles[1].Width = pictureBoxCurrentColor.ClientRectangle.Right - CurrentColorRectangles[1].Left;
      RefreshCurrentColorPictureBox();

      // Float cell sizes, so cells fill the box exactly. A 60x200 box with 3 columns and 10 rows
      // gives 20x20 cells.
      var height = (float)pictureBoxColorList.ClientRectangle.Height / (float)ColorRows;
      var width = (float)pictureBoxColorList.ClientRectangle.Width / (float)ColorColumns;
      // One rectangle per column despite the name. Each is moved down one cell height per row as
      // the grid is filled.
      var rows = new RectangleF[ColorColumns];
      var rect = (RectangleF)pictureBoxColorList.ClientRectangle;
      rect.Width = width;
      rect.Height = height;
      for (int i = 0; i < ColorColumns; i++)
      {
        rows[i] = rect;
        rect.Offset(rect.Width, 0);
      }
      for (int i = 0; i < ColorRows; i++)
      {
        for (int j = 0; j < ColorColumns; j++)
        {
          m_color_rectangles[i, j] = rows[j];
          rows[j].Offset(0, rows[j].Height);
        }
      }
      RefreshColorListPictureBox();

      // Items were added smallest first, so this selects the smallest size whose width and height
      // both reach the requested size. Setting SelectedItem raises
      // comboBoxSize_SelectedIndexChanged.
      if (DefaultBitmapSizeToEdit.Width > 0 && DefaultBitmapSizeToEdit.Height > 0)
      {
        foreach (var item in comboBoxSize.Items)
        {
          var sizeComboBoxItem = item as SizeComboBoxItem;
          if (sizeComboBoxItem != null && sizeComboBoxItem.Bitmap != null)
          {
            var itemSize = sizeComboBoxItem.Bitmap.Size;
            if (DefaultBitmapSizeToEdit.Width <= itemSize.Width && DefaultBitmapSizeToEdit.Height <= itemSize.Height)
            {
              comboBoxSize.SelectedItem = item;
              break;
            }
          }
        }
      }
      // With no match or no preference, the last and largest item is selected.
      if (comboBoxSize.SelectedIndex < 0)
        comboBoxSize.SelectedIndex = comboBoxSize.Items.Count - 1;


      // Must follow the selection, since it sizes the canvas from SelectedBitmap.
      ResizeDrawPictureBox();
    }

    /// <summary>
    /// Creates the swatch image once at the client size, then repaints both current colors over the
    /// checkerboard so translucent colors show, with a divider line and a border.
    /// </summary>
    void RefreshCurrentColorPictureBox()
    {
      if (pictureBoxCurrentColor.Image == null)
        pictureBoxCurrentColor.Image = new Bitmap(pictureBoxCurrentColor.ClientRectangle.Width, pictureBoxCurrentColor.ClientRectangle.Height, PixelFormat.Format24bppRgb);
      using (var g = Graphics.FromImage(pictureBoxCurrentColor.Image))
      {
        g.FillRectangle(ImageBackgroundBrush, pictureBoxCurrentColor.ClientRectangle);
        using (Brush brush = new SolidBrush(g_current_colors[0]))
        {
          g.FillRectangle(brush, CurrentColorRectangles[0]);
        }
        using (Brush brush = new SolidBrush(g_current_colors[1]))
        {
          g.FillRectangle(brush, CurrentColorRectangles[1]);
        }
        g.DrawLine(Pens.Black, CurrentColorRectangles[0].Right, 0, CurrentColorRectangles[0].Right, pictureBoxCurrentColor.Image.Height);
        g.DrawRectangle(Pens.Black, 0, 0, pictureBoxCurrentColor.Image.Width - 1, pictureBoxCurrentColor.Image.Height - 1);
      }
      pictureBoxCurrentColor.Refresh();
    }

    /// <summary>
    /// Creates the palette image once. It paints each cell, showing Empty slots as the control
    /// color and translucent colors over the checkerboard, then draws the grid lines and border.
    /// </summary>
    void RefreshColorListPictureBox()
    {
      var rect = pictureBoxColorList.ClientRectangle;
      if (pictureBoxColorList.Image == null)
        pictureBoxColorList.Image = new Bitmap(rect.Width, rect.Height, PixelFormat.Format24bppRgb);
      using (var g = Graphics.FromImage(pictureBoxColorList.Image))
      {
        g.Clear(SystemColors.Control);
        for (int i = 0; i < ColorRows; i++)
        {
          for (int j = 0; j < ColorColumns; j++)
          {
            Color color = g_color_list[i, j];
            if (color.IsEmpty)
              color = SystemColors.Control;
            if (color.A < 255)
              g.FillRectangle(ImageBackgroundBrush, m_color_rectangles[i, j]);
            using (Brush brush = new SolidBrush(color))
            {
              g.FillRectangle(brush, m_color_rectangles[i, j]);
            }
          }
        }
        var pen = Pens.Black;
        // Vertical lines go only between columns. Horizontal lines go below every row, including
        // the last.
        for (int j = 0; j < ColorColumns - 1; j++)
        {
          var x = m_color_rectangles[0, j].Right;
          g.DrawLine(pen, x, 0, x, rect.Bottom);
        }
        for (int i = 0; i < ColorRows; i++)
        {
          var y = m_color_rectangles[i, 0].Bottom;
          g.DrawLine(pen, 0, y, rect.Right, y);
        }
        rect.Width--;
        rect.Height--;
        g.DrawRectangle(pen, rect);
        pictureBoxColorList.Refresh();
      }
    }

    /// <summary>
    /// Integer cell sizes are used here, so results can differ slightly from the float rectangles
    /// near edges. A point whose computed index falls past the last row or column is rejected: with
    /// a 62-pixel width, cells are 20 wide and x=61 gives column 3, so false is returned.
    /// </summary>
    bool ColorListRowAndColumnFromPoint(Point pointInColorControl, out int row, out int column)
    {
      row = column = -1;
      if (pictureBoxColorList.ClientRectangle.Contains(pointInColorControl))
      {
        column = pointInColorControl.X / (pictureBoxColorList.ClientRectangle.Width / ColorColumns);
        row = pointInColorControl.Y / (pictureBoxColorList.ClientRectangle.Height / ColorRows);
      }
      return row >= 0 && column >= 0 && row < ColorRows && column < ColorColumns;
    }

    /// <summary>
    /// Returns the palette color under the point, or Empty for an unset custom slot or a point
    /// between cells.
    /// </summary>
    Color ColorFromPoint(Point pointInColorControl)
    {
      for (int i = 0; i < ColorRows; i++)
      {
        for (int j = 0; j < ColorColumns; j++)
        {
          if (m_color_rectangles[i, j].Contains(pointInColorControl))
            return g_color_list[i, j];
        }
      }
      return Color.Empty;
    }

    /// <summary>
    /// Empty colors are ignored, so clicking an unset slot never clears a current color. The swatch
    /// is redrawn only when the color actually changes.
    /// </summary>
    void SetCurrentColor(bool leftMouse, Color color)
    {
      if (!color.IsEmpty)
      {
        int i = leftMouse ? 0 : 1;
        if (g_current_colors[i] != color)
        {
          g_current_colors[i] = color;
          RefreshCurrentColorPictureBox();
        }
      }
    }



    /// <summary>
    /// Fits the canvas into the draw panel minus the picture box margins, keeping the bitmap's
    /// aspect ratio, using the same axis rule as CreateDisplayBitmap so the display bitmap fills
    /// the box. A 300x200 area with a 32x32 bitmap gives a factor of 200/32 = 6.25 and a 200x200
    /// box.
    /// </summary>
    void ResizeDrawPictureBox()
    {
      RectangleF main = tableLayoutPanelDraw.ClientRectangle;
      main.X += pictureBoxDraw.Margin.Left;
      main.Y += pictureBoxDraw.Margin.Top;
      main.Width -= (pictureBoxDraw.Margin.Left + pictureBoxDraw.Margin.Right);
      main.Height -= (pictureBoxDraw.Margin.Top + pictureBoxDraw.Margin.Bottom);
      var item = SelectedBitmap;
      if (item != null)
      {
        float factor;
        if ((main.Width - item.Bitmap.Width) < (main.Height - item.Bitmap.Height))
          factor = (float)main.Width / item.Bitmap.Width;
        else
          factor = (float)main.Height / item.Bitmap.Height;
        main.Width = factor * item.Bitmap.Width;
        main.Height = factor * item.Bitmap.Height;
        pictureBoxDraw.Size = new Size((int)main.Width, (int)main.Height);
        item.CreateDisplayBitmap(pictureBoxDraw.ClientRectangle.Size);
      }
      else
      {
        pictureBoxDraw.Image = null;
        pictureBoxDraw.Size = new Size((int)main.Width, (int)main.Height);
      }
      pictureBoxDraw.Refresh();
    }

    /// <summary>
    /// Sizes the preview button to the bitmap plus 10 DPI-scaled pixels and rebuilds the display at
    /// the picture box's current size. Each item keeps its own undo history across selection
    /// changes.
    /// </summary>
    void comboBoxSize_SelectedIndexChanged(object sender, EventArgs e)
    {
      try
      {
        SizeComboBoxItem item = SelectedBitmap;
        if (item != null)
        {
          // The preview button is kept a fixed DPI-scaled margin larger than the selected bitmap.
          buttonPreview.Size = item.Bitmap.Size + RhInteropServices.ScaleSizeForDpi(new Size(10, 10));
          item.CreateDisplayBitmap(pictureBoxDraw.ClientRectangle.Size);
        }
        else
        {
          pictureBoxDraw.Image = null;
          buttonPreview.BackgroundImage = null;
        }
      }
      catch (Exception ex)
      {
        HostUtils.ExceptionReport(ex);
      }
    }

    void tableLayoutPanelDraw_ClientSizeChanged(object sender, EventArgs e)
    {
      ResizeDrawPictureBox();
    }

    /// <summary>
    /// A click on an unset custom slot opens the color dialog for it. Any other cell sets the left
    /// or right current color, depending on the button.
    /// </summary>
    void pictureBoxColorList_MouseClick(object sender, MouseEventArgs e)
    {
      if (e.Button == MouseButtons.Left || e.Button == MouseButtons.Right)
      {
        Color color = ColorFromPoint(e.Location);
        if (color.IsEmpty)
        {
          int row;
          int column;
          if (ColorListRowAndColumnFromPoint(e.Location, out row, out column) && column == CustomColorColumn)
          {
            SetCustomColor(row, column);
            return;
          }
        }
        SetCurrentColor(e.Button == MouseButtons.Left, color);
      }
    }

    /// <summary>
    /// Double-clicking a fixed column acts as a click. Double-clicking a custom slot always opens
    /// the color dialog, even when the slot is already set.
    /// </summary>
    void pictureBoxColorList_MouseDoubleClick(object sender, MouseEventArgs e)
    {
      int row;
      int column;
      bool rc = ColorListRowAndColumnFromPoint(e.Location, out row, out column);
      if (rc && column < CustomColorColumn)
      {
        pictureBoxColorList_MouseClick(sender, e);
        return;
      }
      if (rc)
        SetCustomColor(row, column);
    }

    /// <summary>
    /// Edits a palette slot with the host color dialog, offering the control color when the slot is
    /// Empty. The result goes into the static palette and is saved when the form closes.
    /// </summary>
    void SetCustomColor(int row, int column)
    {
      var color = g_color_list[row, column];
      if (color.IsEmpty)
        color = SystemColors.Control;
      var c4f = new Color4f(color);
      if (Dialogs.ShowColorDialog(this, ref c4f, true))
      {
        color = c4f.AsSystemColor();
        g_color_list[row, column] = color;
        RefreshColorListPictureBox();
      }
    }

    /// <summary>
    /// Builds the palette tooltip: an unset custom slot invites a click, while other cells show the
    /// RGBA values, plus a double-click hint on custom slots. Rows are shown counting from 1. The
    /// tooltip is set only when its text changes.
    /// </summary>
    void pictureBoxColorList_MouseMove(object sender, MouseEventArgs e)
    {
      var column = e.X / (pictureBoxColorList.ClientRectangle.Width / ColorColumns);
      var row = e.Y / (pictureBoxColorList.ClientRectangle.Height / ColorRows);
      Color current = ColorFromPoint(e.Location);
      bool isCustom = column == (ColorColumns - 1);
      string text;
      if (isCustom && current.IsEmpty)
        text = string.Format(Localization.LocalizeString("Click to set custom color {0}", 87), row + 1);
      else
      {
        text = Localization.LocalizeString("Right or left click to set the current color", 88);
        if (isCustom)
          text += Environment.NewLine + string.Format(Localization.LocalizeString("Double click to set custom color {0}", 97), row + 1);
        text += Environment.NewLine;
        if (current.IsEmpty)
          text += Localization.LocalizeString("Unset color", 98);
        else
          text += string.Format(Localization.LocalizeString("Color R:{0},G:{1},B:{2},A:{3}", 99), current.R, current.G, current.B, current.A);
      }
      if (!toolTip1.GetToolTip(pictureBoxColorList).Equals(text))
        toolTip1.SetToolTip(pictureBoxColorList, text);
    }

    /// <summary>
    /// Tooltip naming which mouse button the hovered half belongs to and its RGBA values.
    /// </summary>
    void pictureBoxCurrentColor_MouseMove(object sender, MouseEventArgs e)
    {
      Color current;
      string text;
      if (CurrentColorRectangles[1].Contains(e.Location))
      {
        text = Localization.LocalizeString("Right Mouse", 100);
        current = g_current_colors[1];
      }
      else
      {
        text = Localization.LocalizeString("Left Mouse", 222);
        current = g_current_colors[0];
      }
      text += Environment.NewLine;
      if (current.IsEmpty)
        text += Localization.LocalizeString("Unset color", 243);
      else
        text += string.Format(Localization.LocalizeString("Color R:{0},G:{1},B:{2},A:{3}", 473), current.R, current.G, current.B, current.A);

      if (!toolTip1.GetToolTip(pictureBoxCurrentColor).Equals(text))
        toolTip1.SetToolTip(pictureBoxCurrentColor, text);
    }

    /// <summary>
    /// A left double-click on the left half edits the left color. A right double-click anywhere, or
    /// any double-click on the right half, edits the right color.
    /// </summary>
    void pictureBoxCurrentColor_MouseDoubleClick(object sender, MouseEventArgs e)
    {
      if (e.Button == MouseButtons.Left || e.Button == MouseButtons.Right)
      {
        bool isleftMouse = e.Button == MouseButtons.Left && !CurrentColorRectangles[1].Contains(e.Location);
        int index = isleftMouse ? 0 : 1;
        var current = g_current_colors[index];
        var c4f = new Color4f(current);
        if (Dialogs.ShowColorDialog(this, ref c4f, true))
        {
          current = c4f.AsSystemColor();
          SetCurrentColor(isleftMouse, current);
        }
      }
    }

    void helpToolStripMenuItem1_Click(object sender, EventArgs e)
    {
      buttonHelp_Click(sender, e);
    }

    void buttonHelp_Click(object sender, EventArgs e)
    {
      RhinoHelp.Show("ToolbarsAndMenus/Toolbar_button_editor.htm#Edit_Bitmap");
    }

    /// <summary>
    /// All six tool checkboxes share this handler. The tool comes from the checkbox Tag.
    /// </summary>
    void checkBoxDrawingTool_Click(object sender, EventArgs e)
    {
      var checkbox = sender as CheckBox;
      if (checkbox != null)
        Tool = (DrawingTool)checkbox.Tag;
    }

    /// <summary>
    /// Tool in use before the last change. The dropper switches back to it after one sample.
    /// </summary>
    DrawingTool PreviousTool
    {
      get
      {
        return m_prev_drawing_tool;
      }
    }
    /// <summary>
    /// The previous tool is recorded only on a real change, so reselecting the same tool keeps the
    /// way back. Every checkbox is then set from its Tag, which keeps exactly one checked even when
    /// a checked box is clicked, and the canvas cursor is matched to the tool.
    /// </summary>
    DrawingTool Tool
    {
      get
      {
        return m_drawing_tool;
      }
      set
      {
        if (value != m_drawing_tool)
          m_prev_drawing_tool = m_drawing_tool;
        var checkboxes = new[] { checkBoxPencil, checkBoxFill, checkBoxLine, checkBoxDropper, checkBoxCircle, checkBoxRectangle };
        for (int i = 0; i < checkboxes.Length; i++)
        {
          checkboxes[i].Checked = value == (DrawingTool)checkboxes[i].Tag;
        }
        m_drawing_tool = value;
        switch (m_drawing_tool)
        {
          case DrawingTool.FloodFill:
            SetDrawCursor(RhUiCursors.Bucket);
            break;
          case DrawingTool.Rectangle:
          case DrawingTool.Line:
          case DrawingTool.Circle:
            SetDrawCursor(Cursors.Cross);
            break;
          case DrawingTool.MatchColor:
            SetDrawCursor(RhUiCursors.Dropper);
            break;
          default:
            SetDrawCursor(RhUiCursors.Pencil);
            break;
        }
      }
    }
    /// <summary>
    /// A null cursor falls back to Cursors.Default.
    /// </summary>
    void SetDrawCursor(Cursor cursor)
    {
      if ((null != cursor))
        pictureBoxDraw.Cursor = cursor;
      else
        pictureBoxDraw.Cursor = pictureBoxDraw.Cursor = Cursors.Default;
    }

    DrawingTool m_prev_drawing_tool;
    DrawingTool m_drawing_tool;
    /// <summary>
    /// Button that started the current pencil stroke, or None once a different button is seen.
    /// </summary>
    MouseButtons MouseWentDown { get; set; }
    /// <summary>
    /// The left button draws with current color 0 and the right with color 1. The fill color
    /// follows the fill mode: Empty (no fill) for outline only, the same color for filled, or the
    /// other button's color for filled with outline. A left drag in that last mode outlines with
    /// color 0 and fills with color 1.
    /// </summary>
    void pictureBoxDraw_MouseAction(MouseEventArgs e, MouseAction mode)
    {
      if (e.Button != MouseButtons.Left && e.Button != MouseButtons.Right)
        return;
      bool is_left = e.Button == MouseButtons.Left;
      var currentColor = g_current_colors[is_left ? 0 : 1];
      var fillColor = Color.Empty;
      if (RuiSettings.BitmapEditorFillMode == RuiSettings.RectangleEllipseFillMode.Filled)
        fillColor = currentColor;
      else if (RuiSettings.BitmapEditorFillMode == RuiSettings.RectangleEllipseFillMode.FilledWithOutline)
        fillColor = g_current_colors[is_left ? 1 : 0];
      // The dropper samples on both down and up, then goes back to the previous tool, so each use
      // picks one color.
      switch (Tool)
      {
        case DrawingTool.MatchColor:
          if (mode == MouseAction.Down || mode == MouseAction.Up)
          {
            if (SelectedBitmap.GetDisplayBitmapPixelColor(e.Location, out currentColor))
              SetCurrentColor(is_left, currentColor);
          }
          if (mode == MouseAction.Up)
            Tool = PreviousTool;
          break;
        case DrawingTool.Pencil:
          if (mode == MouseAction.Down)
            MouseWentDown = e.Button;
          // A move or release reporting a different button than the one that started the stroke
          // ends painting until the next press. Moves with no button never reach this point.
          if ((mode == MouseAction.Move && MouseWentDown != e.Button) || (mode == MouseAction.Up && MouseWentDown != e.Button))
            MouseWentDown = MouseButtons.None;
          else
          {
            // Only the press makes an undo record, so each stroke undoes as one step.
            var makeHistoryRecord = mode == MouseAction.Down;
            SelectedBitmap.SetDisplayBitmapPixelColor(e.Location, currentColor, makeHistoryRecord);
          }
          break;
        case DrawingTool.Line:
        case DrawingTool.Rectangle:
        case DrawingTool.Circle:
          SelectedBitmap.DrawShape(Tool, e.Location, mode, currentColor, fillColor);
          break;
        case DrawingTool.FloodFill:
          // The fill acts once per press; moves and releases are ignored.
          if (mode == MouseAction.Down)
            SelectedBitmap.FloodFill(e.Location, currentColor);
          break;
      }
    }

    void pictureBoxDraw_MouseDown(object sender, MouseEventArgs e)
    {
      pictureBoxDraw_MouseAction(e, MouseAction.Down);
    }

    void pictureBoxDraw_MouseUp(object sender, MouseEventArgs e)
    {
      pictureBoxDraw_MouseAction(e, MouseAction.Up);
    }

    /// <summary>
    /// For the dropper, the tooltip shows the hovered bitmap pixel and its RGBA values. For every
    /// other tool the empty text clears the tooltip. The event is then handled as a Move.
    /// </summary>
    void pictureBoxDraw_MouseMove(object sender, MouseEventArgs e)
    {
      string text = string.Empty;
      Point bitmapPoint;
      if (Tool == DrawingTool.MatchColor && SelectedBitmap.BitmapPoint(e.Location, out bitmapPoint))
      {
        var currentPixel = SelectedBitmap.Bitmap.GetPixel(bitmapPoint.X, bitmapPoint.Y);
        text = string.Format(Localization.LocalizeString("Pixel {0},{1}", 471), bitmapPoint.X, bitmapPoint.Y);
        text += Environment.NewLine;
        if (currentPixel.IsEmpty)
          text += Localization.LocalizeString("Unset color", 223);
        else
          text += string.Format(Localization.LocalizeString("Color R:{0},G:{1},B:{2},A:{3}", 472), currentPixel.R, currentPixel.G, currentPixel.B, currentPixel.A);
      }
      if (!toolTip1.GetToolTip(pictureBoxDraw).Equals(text))
        toolTip1.SetToolTip(pictureBoxDraw, text);

      pictureBoxDraw_MouseAction(e, MouseAction.Move);
    }

    /// <summary>
    /// Seeds the open dialog with the last imported or exported file and its folder. A confirmed
    /// choice becomes the new default for both dialogs.
    /// </summary>
    bool GetImportFileName(out string fileName)
    {
      var dialog = new Rhino.UI.OpenFileDialog();
      if (!string.IsNullOrWhiteSpace(DefaultImporFileName))
      {
        dialog.FileName = DefaultImporFileName;
        dialog.DefaultExt = "png";
        dialog.InitialDirectory = Path.GetDirectoryName(DefaultImporFileName);
      }
      dialog.Title = Localization.LocalizeString("Bitmap to Import", 244);
      dialog.Filter = BitampDialogFilterString;
      if (dialog.ShowOpenDialog())
      {
        DefaultImporFileName = dialog.FileName;
        fileName = dialog.FileName;
        return true;
      }
      fileName = string.Empty;
      return false;
    }
    /// <summary>
    /// Description and pattern pairs for the import and export dialogs, with a final entry that
    /// combines all the patterns.
    /// </summary>
    string BitampDialogFilterString
    {
      get
      {
        return Localization.LocalizeString("PNG (*.png)|*.png|JPEG (*.jpg;*.jpeg)|*.jpg;jpeg|Targa (*.tga)|*.tga|TIFF (*.tif;*.tiff)|*.tif;*.tiff|Windows bitmap (*.bmp)|*.bmp|All compatible file types|*.png;*.jpg;*.jpeg;*.tga;*.tif;*.tiff;*.bmp||", 115);
      }
    }

    /// <summary>
    /// Save dialog counterpart of GetImportFileName, sharing the same remembered file.
    /// </summary>
    bool GetExportFileName(out string fileName)
    {
      var dialog = new Rhino.UI.SaveFileDialog();
      if (!string.IsNullOrWhiteSpace(DefaultImporFileName))
      {
        dialog.FileName = DefaultImporFileName;
        dialog.DefaultExt = "png";
        dialog.InitialDirectory = Path.GetDirectoryName(DefaultImporFileName);
      }
      dialog.Title = Localization.LocalizeString("Bitmap to Export", 247);
      dialog.Filter = BitampDialogFilterString;
      if (dialog.ShowSaveDialog())
      {
        DefaultImporFileName = dialog.FileName;
        fileName = dialog.FileName;
        return true;
      }
      fileName = string.Empty;
      return false;
    }

    /// <summary>
    /// Shared by the plain import and import-to-fit menu items; the sender decides whether to
    /// stretch. A failed import beeps instead of showing a message.
    /// </summary>
    void importBitmapToolStripMenuItem_Click(object sender, EventArgs e)
    {
      string fileName;
      if (GetImportFileName(out fileName))
      {
        if (!SelectedBitmap.Import(fileName, sender.Equals(importBitmapToFitToolStripMenuItem), true))
          System.Media.SystemSounds.Asterisk.Play();
      }
    }

    void exportBitmapToolStripMenuItem_Click(object sender, EventArgs e)
    {
      string fileName;
      if (GetExportFileName(out fileName))
      {
        if (!SelectedBitmap.Export(fileName))
          System.Media.SystemSounds.Asterisk.Play();
      }
    }

    /// <summary>
    /// Imports a strip holding every size side by side. The file must be exactly as wide as all
    /// sizes together and as tall as the tallest. Each item takes the slice at a running x,
    /// centered vertically, and gets its own undo record. With sizes 16, 24 and 32 the strip is
    /// 72x32, and the 24-pixel item reads from (16, 4).
    /// </summary>
    void importFromAllSizedBitmapToolStripMenuItem_Click(object sender, EventArgs e)
    {
      try
      {
        string fileName;
        if (GetImportFileName(out fileName))
        {
          using (var bitmap = System.Drawing.Image.FromFile(fileName) as Bitmap)
          {
            var allSize = CalculateAllBitmapsSize();
            if (bitmap == null || !bitmap.Size.Equals(allSize))
            {
              MessageBox.Show(this, Localization.LocalizeString("Image is not the correct size", 295), Localization.LocalizeString("Import From All Error", 296), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            else
            {
              var x = 0;
              foreach (SizeComboBoxItem item in comboBoxSize.Items)
              {
                if (item != null)
                {
                  var shiftY = (bitmap.Height - item.Bitmap.Height) / 2;
                  item.MakeHistoryRecord(item.Bitmap);
                  using (var g = Graphics.FromImage(item.Bitmap))
                  {
                    var prev = g.CompositingMode;
                    g.CompositingMode = CompositingMode.SourceCopy;
                    g.DrawImage(bitmap, Rectangle.FromLTRB(0, 0, item.Bitmap.Width, item.Bitmap.Height), new Rectangle(x, shiftY, item.Bitmap.Width, item.Bitmap.Height), GraphicsUnit.Pixel);
                    g.CompositingMode = prev;
                    g.Flush();
                  }
                  x += item.Bitmap.Width;
                }
              }
              // Only the selected item is redrawn now. Other items rebuild their view when
              // selected.
              SelectedBitmap.UpdateDisplayBitmap(true);
            }
          }
        }
      }
      catch (Exception ex)
      {
        HostUtils.ExceptionReport(ex);
        System.Media.SystemSounds.Asterisk.Play();
      }
    }

    /// <summary>
    /// Total width of all sizes and the tallest height: 16, 24 and 32 squares give 72x32.
    /// </summary>
    Size CalculateAllBitmapsSize()
    {
      var rc = new Size(0, 0);
      foreach (SizeComboBoxItem item in comboBoxSize.Items)
      {
        if (item != null)
        {
          rc.Width += item.Bitmap.Width;
          rc.Height = Math.Max(rc.Height, item.Bitmap.Height);
        }
      }
      return rc;
    }

    /// <summary>
    /// With one size this is a plain export. Otherwise all sizes are written side by side,
    /// vertically centered, into a transparent strip laid out exactly as
    /// importFromAllSizedBitmapToolStripMenuItem_Click expects.
    /// </summary>
    void exportAllToSingleBitmapToolStripMenuItem_Click(object sender, EventArgs e)
    {
      string fileName;
      if (GetExportFileName(out fileName))
      {
        if (comboBoxSize.Items.Count < 2)
        {
          if (!SelectedBitmap.Export(fileName))
          {
            System.Media.SystemSounds.Asterisk.Play();
            return;
          }
        }
        else
        {
          try
          {
            var allSize = CalculateAllBitmapsSize();
            using (var bitmap = new Bitmap(allSize.Width, allSize.Height, PixelFormat.Format32bppArgb))
            {
              using (var g = Graphics.FromImage(bitmap))
              {
                g.Clear(Color.Transparent);
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.CompositingMode = CompositingMode.SourceCopy;
                g.Flush();
                for (int i = 0, x = 0; i < comboBoxSize.Items.Count; i++)
                {
                  var item = comboBoxSize.Items[i] as SizeComboBoxItem;
                  if (item != null)
                  {
                    var shiftY = 0;
                    if (item.Bitmap.Height < allSize.Height)
                      shiftY += (allSize.Height - item.Bitmap.Height) / 2;
                    SizeComboBoxItem.DrawImageUnscaled(g, item.Bitmap, x, shiftY);
                    x += item.Bitmap.Width;
                  }
                }
                bitmap.Save(fileName, RhUiUtils.ImageFormatFromFileName(fileName));
              }
            }
          }
          catch (Exception ex)
          {
            HostUtils.ExceptionReport(ex);
            System.Media.SystemSounds.Asterisk.Play();
          }
        }
      }
    }

    /// <summary>
    /// Enables undo, redo and paste from the selected item's stacks and the clipboard contents each
    /// time the Edit menu opens, and syncs the antialias check mark.
    /// </summary>
    void editToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
    {
      undoToolStripMenuItem.Enabled = SelectedBitmap.IsModified;
      redoToolStripMenuItem.Enabled = SelectedBitmap.RedoCount > 0;
      var containsData = Clipboard.ContainsImage() || Clipboard.ContainsData("PNG");
      pasteAndStretchToolStripMenuItem.Enabled = pasteToolStripMenuItem.Enabled = containsData;
      antialiasToolStripMenuItem.Checked = RuiSettings.BitmapEditorAntialias;
    }

    void undoToolStripMenuItem_Click(object sender, EventArgs e)
    {
      if (!SelectedBitmap.PopHistoryRecord(true))
        System.Media.SystemSounds.Asterisk.Play();
    }

    void redoToolStripMenuItem_Click(object sender, EventArgs e)
    {
      if (!SelectedBitmap.PopRedoRecord(true))
        System.Media.SystemSounds.Asterisk.Play();
    }
    void clearToolStripMenuItem_Click(object sender, EventArgs e)
    {
      SelectedBitmap.Clear(true);
    }

    /// <summary>
    /// Copies the selected bitmap as a PNG stream under the "PNG" format name, which keeps alpha
    /// and is the first format Paste looks for.
    /// </summary>
    void copyToolStripMenuItem_Click(object sender, EventArgs e)
    {
      using (var dibBitmap = new MemoryStream())
      {
        SelectedBitmap.Bitmap.Save(dibBitmap, ImageFormat.Png);
        var obj = new DataObject();
        obj.SetData("PNG", true, dibBitmap);
        Clipboard.SetDataObject(obj, true);
      }
    }

    /// <summary>
    /// Shared by the paste and paste-and-stretch items; the sender decides whether to stretch.
    /// </summary>
    void pasteToolStripMenuItem_Click(object sender, EventArgs e)
    {
      if (!SelectedBitmap.Paste(sender.Equals(pasteAndStretchToolStripMenuItem), true))
        System.Media.SystemSounds.Asterisk.Play();
    }

    void grabToolStripMenuItem_Click(object sender, EventArgs e)
    {
      SelectedBitmap.ScreenGrab();
    }

    /// <summary>
    /// Flips the stored setting. Shapes pick it up at their next drag, and the menu check mark is
    /// refreshed when the Edit menu opens.
    /// </summary>
    void antialiasToolStripMenuItem_Click(object sender, EventArgs e)
    {
      RuiSettings.BitmapEditorAntialias = !RuiSettings.BitmapEditorAntialias;
    }

    void leftToolStripMenuItem_Click(object sender, EventArgs e)
    {
      SelectedBitmap.Shift(-1, 0);
    }

    void rightToolStripMenuItem_Click(object sender, EventArgs e)
    {
      SelectedBitmap.Shift(1, 0);
    }

    void upToolStripMenuItem_Click(object sender, EventArgs e)
    {
      SelectedBitmap.Shift(0, -1);
    }

    void downToolStripMenuItem_Click(object sender, EventArgs e)
    {
      SelectedBitmap.Shift(0, 1);
    }

    /// <summary>
    /// Wired to the form and most controls. Arrow keys shift the selected bitmap one pixel with
    /// wrap-around. IsInputKey is then set so the key is treated as input instead of moving focus.
    /// </summary>
    void Control_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
    {
      var changed = false;
      switch (e.KeyCode)
      {
        case Keys.Left:
          changed = SelectedBitmap.Shift(-1, 0);
          break;
        case Keys.Right:
          changed = SelectedBitmap.Shift(1, 0);
          break;
        case Keys.Up:
          changed = SelectedBitmap.Shift(0, -1);
          break;
        case Keys.Down:
          changed = SelectedBitmap.Shift(0, 1);
          break;
      }
      if (changed)
        e.IsInputKey = true;
    }

    /// <summary>
    /// RotateFlip turns in place and clockwise, so Rotate270FlipNone is the counter-clockwise case.
    /// </summary>
    void rotate90ClockwiseToolStripMenuItem_Click(object sender, EventArgs e)
    {
      SelectedBitmap.Rotate(RotateFlipType.Rotate90FlipNone);
    }

    void rotate90CounterClockwiseToolStripMenuItem_Click(object sender, EventArgs e)
    {
      SelectedBitmap.Rotate(RotateFlipType.Rotate270FlipNone);
    }

    void rotate180ToolStripMenuItem_Click(object sender, EventArgs e)
    {
      SelectedBitmap.Rotate(RotateFlipType.Rotate180FlipNone);
    }

    void horizontalToolStripMenuItem_Click(object sender, EventArgs e)
    {
      SelectedBitmap.Rotate(RotateFlipType.RotateNoneFlipX);
    }

    void verticalToolStripMenuItem_Click(object sender, EventArgs e)
    {
      // Rotate180FlipX is equivalent to a vertical flip.
      SelectedBitmap.Rotate(RotateFlipType.Rotate180FlipX);
    }

    /// <summary>
    /// Checks the menu item that matches the stored fill mode each time the submenu opens.
    /// </summary>
    void fillColorToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
    {
      var mode = RuiSettings.BitmapEditorFillMode;
      outlinedToolStripMenuItem.Checked = mode == RuiSettings.RectangleEllipseFillMode.Outline;
      filledToolStripMenuItem.Checked = mode == RuiSettings.RectangleEllipseFillMode.Filled;
      filledWithOutlineToolStripMenuItem.Checked = mode == RuiSettings.RectangleEllipseFillMode.FilledWithOutline;
    }

    void outlinedToolStripMenuItem_Click(object sender, EventArgs e)
    {
      RuiSettings.BitmapEditorFillMode = RuiSettings.RectangleEllipseFillMode.Outline;
    }

    void filledToolStripMenuItem_Click(object sender, EventArgs e)
    {
      RuiSettings.BitmapEditorFillMode = RuiSettings.RectangleEllipseFillMode.Filled;
    }

    void filledWithOutlineToolStripMenuItem_Click(object sender, EventArgs e)
    {
      RuiSettings.BitmapEditorFillMode = RuiSettings.RectangleEllipseFillMode.FilledWithOutline;
    }

    /// <summary>
    /// The item shown in the canvas, or null when nothing is selected. BitmapEditor_Load selects an
    /// item whenever the combo has any.
    /// </summary>
    SizeComboBoxItem SelectedBitmap
    {
      get { return comboBoxSize.SelectedItem as SizeComboBoxItem; }
    }

    #region dispose
    /// <summary>
    /// The combo box does not dispose its items, so each SizeComboBoxItem is disposed before the
    /// list is cleared. The checkerboard brush and the generated swatch and palette images are
    /// released too.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        foreach (var obj in comboBoxSize.Items)
        {
          var item = obj as SizeComboBoxItem;
          if (item != null)
            item.Dispose();
        }
        comboBoxSize.Items.Clear();
        components.Dispose();

        if (ImageBackgroundBrush != null)
        {
          ImageBackgroundBrush.Dispose();
          ImageBackgroundBrush = null;
        }
        var images = new[] { pictureBoxCurrentColor, pictureBoxColorList };
        foreach (var picture in images)
        {
          if (picture.Image != null)
          {
            picture.Image.Dispose();
            picture.Image = null;
          }
        }
      }
      base.Dispose(disposing);
    }

    #endregion

    #region designer
    /// <summary>
    /// Controls created and wired by InitializeComponent. Most controls share
    /// Control_PreviewKeyDown for the arrow-key shift.
    /// </summary>
    private System.ComponentModel.IContainer components;
    private MenuStrip menuStrip1;
    private ToolStripMenuItem fileToolStripMenuItem;
    private ToolStripMenuItem editToolStripMenuItem;
    private ToolStripMenuItem helpToolStripMenuItem;
    private TableLayoutPanel tableLayoutPanelMain;
    private Label labelSize;
    /// <summary>
    /// Holds one SizeComboBoxItem per bitmap size. Its selection decides which item the canvas,
    /// menus and keys act on.
    /// </summary>
    private ComboBox comboBoxSize;
    private Button buttonPreview;
    private PictureBox pictureBoxColorList;
    private TableLayoutPanel tableLayoutPanelOkCancelHelp;
    private Button buttonOK;
    private Button buttonCancel;
    private Button buttonHelp;
    private CheckBox checkBoxLine;
    private CheckBox checkBoxFill;
    private CheckBox checkBoxPencil;
    private CheckBox checkBoxDropper;
    private ToolTip toolTip1;
    private ToolStripMenuItem importBitmapToolStripMenuItem;
    private ToolStripMenuItem exportBitmapToolStripMenuItem;
    private ToolStripMenuItem undoToolStripMenuItem;
    private ToolStripSeparator toolStripSeparator1;
    private ToolStripMenuItem copyToolStripMenuItem;
    private ToolStripMenuItem pasteToolStripMenuItem;
    private ToolStripMenuItem clearToolStripMenuItem;
    private ToolStripSeparator toolStripSeparator2;
    private ToolStripMenuItem grabToolStripMenuItem;
    private ToolStripMenuItem shiftToolStripMenuItem;
    private ToolStripMenuItem leftToolStripMenuItem;
    private ToolStripMenuItem rightToolStripMenuItem;
    private ToolStripMenuItem upToolStripMenuItem;
    private ToolStripMenuItem downToolStripMenuItem;
    private ToolStripMenuItem helpToolStripMenuItem1;
    private ToolStripMenuItem pasteAndStretchToolStripMenuItem;
    private TableLayoutPanel tableLayoutPanelDraw;
    /// <summary>
    /// The drawing canvas. Its Image is the selected item's DisplayBitmap, and its mouse events
    /// drive pictureBoxDraw_MouseAction.
    /// </summary>
    private PictureBox pictureBoxDraw;
    private Label labelCurrent;
    private PictureBox pictureBoxCurrentColor;
    private ToolStripMenuItem importBitmapToFitToolStripMenuItem;
    private ToolStripSeparator toolStripSeparator3;
    private ToolStripMenuItem exportAllToSingleBitmapToolStripMenuItem;
    private ToolStripMenuItem importFromAllSizedBitmapToolStripMenuItem;
    private CheckBox checkBoxRectangle;
    private CheckBox checkBoxCircle;
    private ToolStripMenuItem antialiasToolStripMenuItem;
    private ToolStripSeparator toolStripSeparator5;
    private ToolStripMenuItem rotateToolStripMenuItem;
    private ToolStripMenuItem flipToolStripMenuItem;
    private ToolStripMenuItem rotate90ClockwiseToolStripMenuItem;
    private ToolStripMenuItem rotate90CounterClockwiseToolStripMenuItem;
    private ToolStripMenuItem rotate180ToolStripMenuItem;
    private ToolStripMenuItem horizontalToolStripMenuItem;
    private ToolStripMenuItem verticalToolStripMenuItem;
    private ToolStripMenuItem fillColorToolStripMenuItem;
    private ToolStripMenuItem outlinedToolStripMenuItem;
    private ToolStripMenuItem filledToolStripMenuItem;
    private ToolStripMenuItem filledWithOutlineToolStripMenuItem;
    private ToolStripMenuItem redoToolStripMenuItem;
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BitmapEditor));
      this.menuStrip1 = new System.Windows.Forms.MenuStrip();
      this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.importBitmapToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.importBitmapToFitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.exportBitmapToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
      this.exportAllToSingleBitmapToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.importFromAllSizedBitmapToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.editToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.undoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.redoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
      this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.pasteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.pasteAndStretchToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.clearToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
      this.grabToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.shiftToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.leftToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.rightToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.upToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.downToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.rotateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.rotate90ClockwiseToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.rotate90CounterClockwiseToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.rotate180ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.flipToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.horizontalToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.verticalToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
      this.antialiasToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.fillColorToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.outlinedToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.filledToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.filledWithOutlineToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.helpToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
      this.tableLayoutPanelMain = new System.Windows.Forms.TableLayoutPanel();
      this.checkBoxFill = new System.Windows.Forms.CheckBox();
      this.labelSize = new System.Windows.Forms.Label();
      this.comboBoxSize = new System.Windows.Forms.ComboBox();
      this.buttonPreview = new System.Windows.Forms.Button();
      this.pictureBoxColorList = new System.Windows.Forms.PictureBox();
      this.tableLayoutPanelOkCancelHelp = new System.Windows.Forms.TableLayoutPanel();
      this.buttonOK = new System.Windows.Forms.Button();
      this.buttonCancel = new System.Windows.Forms.Button();
      this.buttonHelp = new System.Windows.Forms.Button();
      this.checkBoxPencil = new System.Windows.Forms.CheckBox();
      this.tableLayoutPanelDraw = new System.Windows.Forms.TableLayoutPanel();
      this.pictureBoxDraw = new System.Windows.Forms.PictureBox();
      this.pictureBoxCurrentColor = new System.Windows.Forms.PictureBox();
      this.labelCurrent = new System.Windows.Forms.Label();
      this.checkBoxLine = new System.Windows.Forms.CheckBox();
      this.checkBoxDropper = new System.Windows.Forms.CheckBox();
      this.checkBoxRectangle = new System.Windows.Forms.CheckBox();
      this.checkBoxCircle = new System.Windows.Forms.CheckBox();
      this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
      this.menuStrip1.SuspendLayout();
      this.tableLayoutPanelMain.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBoxColorList)).BeginInit();
      this.tableLayoutPanelOkCancelHelp.SuspendLayout();
      this.tableLayoutPanelDraw.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBoxDraw)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBoxCurrentColor)).BeginInit();
      this.SuspendLayout();
      // 
      // menuStrip1
      // 
      this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.editToolStripMenuItem,
            this.helpToolStripMenuItem});
      resources.ApplyResources(this.menuStrip1, "menuStrip1");
      this.menuStrip1.Name = "menuStrip1";
      // 
      // fileToolStripMenuItem
      // 
      this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.importBitmapToolStripMenuItem,
            this.importBitmapToFitToolStripMenuItem,
            this.exportBitmapToolStripMenuItem,
            this.toolStripSeparator3,
            this.exportAllToSingleBitmapToolStripMenuItem,
            this.importFromAllSizedBitmapToolStripMenuItem});
      this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
      resources.ApplyResources(this.fileToolStripMenuItem, "fileToolStripMenuItem");
      // 
      // importBitmapToolStripMenuItem
      // 
      this.importBitmapToolStripMenuItem.Name = "importBitmapToolStripMenuItem";
      resources.ApplyResources(this.importBitmapToolStripMenuItem, "importBitmapToolStripMenuItem");
      this.importBitmapToolStripMenuItem.Click += new System.EventHandler(this.importBitmapToolStripMenuItem_Click);
      // 
      // importBitmapToFitToolStripMenuItem
      // 
      this.importBitmapToFitToolStripMenuItem.Name = "importBitmapToFitToolStripMenuItem";
      resources.ApplyResources(this.importBitmapToFitToolStripMenuItem, "importBitmapToFitToolStripMenuItem");
      this.importBitmapToFitToolStripMenuItem.Click += new System.EventHandler(this.importBitmapToolStripMenuItem_Click);
      // 
      // exportBitmapToolStripMenuItem
      // 
      this.exportBitmapToolStripMenuItem.Name = "exportBitmapToolStripMenuItem";
      resources.ApplyResources(this.exportBitmapToolStripMenuItem, "exportBitmapToolStripMenuItem");
      this.exportBitmapToolStripMenuItem.Click += new System.EventHandler(this.exportBitmapToolStripMenuItem_Click);
      // 
      // toolStripSeparator3
      // 
      this.toolStripSeparator3.Name = "toolStripSeparator3";
      resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
      // 
      // exportAllToSingleBitmapToolStripMenuItem
      // 
      this.exportAllToSingleBitmapToolStripMenuItem.Name = "exportAllToSingleBitmapToolStripMenuItem";
      resources.ApplyResources(this.exportAllToSingleBitmapToolStripMenuItem, "exportAllToSingleBitmapToolStripMenuItem");
      this.exportAllToSingleBitmapToolStripMenuItem.Click += new System.EventHandler(this.exportAllToSingleBitmapToolStripMenuItem_Click);
      // 
      // importFromAllSizedBitmapToolStripMenuItem
      // 
      this.importFromAllSizedBitmapToolStripMenuItem.Name = "importFromAllSizedBitmapToolStripMenuItem";
      resources.ApplyResources(this.importFromAllSizedBitmapToolStripMenuItem, "importFromAllSizedBitmapToolStripMenuItem");
      this.importFromAllSizedBitmapToolStripMenuItem.Click += new System.EventHandler(this.importFromAllSizedBitmapToolStripMenuItem_Click);
      // 
      // editToolStripMenuItem
      // 
      this.editToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.undoToolStripMenuItem,
            this.redoToolStripMenuItem,
            this.toolStripSeparator1,
            this.copyToolStripMenuItem,
            this.pasteToolStripMenuItem,
            this.pasteAndStretchToolStripMenuItem,
            this.clearToolStripMenuItem,
            this.toolStripSeparator2,
            this.grabToolStripMenuItem,
            this.shiftToolStripMenuItem,
            this.rotateToolStripMenuItem,
            this.flipToolStripMenuItem,
            this.toolStripSeparator5,
            this.antialiasToolStripMenuItem,
            this.fillColorToolStripMenuItem});
      this.editToolStripMenuItem.Name = "editToolStripMenuItem";
      resources.ApplyResources(this.editToolStripMenuItem, "editToolStripMenuItem");
      this.editToolStripMenuItem.DropDownOpening += new System.EventHandler(this.editToolStripMenuItem_DropDownOpening);
      // 
      // undoToolStripMenuItem
      // 
      this.undoToolStripMenuItem.Name = "undoToolStripMenuItem";
      resources.ApplyResources(this.undoToolStripMenuItem, "undoToolStripMenuItem");
      this.undoToolStripMenuItem.Click += new System.EventHandler(this.undoToolStripMenuItem_Click);
      // 
      // redoToolStripMenuItem
      // 
      this.redoToolStripMenuItem.Name = "redoToolStripMenuItem";
      resources.ApplyResources(this.redoToolStripMenuItem, "redoToolStripMenuItem");
      this.redoToolStripMenuItem.Click += new System.EventHandler(this.redoToolStripMenuItem_Click);
      // 
      // toolStripSeparator1
      // 
      this.toolStripSeparator1.Name = "toolStripSeparator1";
      resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
      // 
      // copyToolStripMenuItem
      // 
      this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
      resources.ApplyResources(this.copyToolStripMenuItem, "copyToolStripMenuItem");
      this.copyToolStripMenuItem.Click += new System.EventHandler(this.copyToolStripMenuItem_Click);
      // 
      // pasteToolStripMenuItem
      // 
      this.pasteToolStripMenuItem.Name = "pasteToolStripMenuItem";
      resources.ApplyResources(this.pasteToolStripMenuItem, "pasteToolStripMenuItem");
      this.pasteToolStripMenuItem.Click += new System.EventHandler(this.pasteToolStripMenuItem_Click);
      // 
      // pasteAndStretchToolStripMenuItem
      // 
      this.pasteAndStretchToolStripMenuItem.Name = "pasteAndStretchToolStripMenuItem";
      resources.ApplyResources(this.pasteAndStretchToolStripMenuItem, "pasteAndStretchToolStripMenuItem");
      this.pasteAndStretchToolStripMenuItem.Click += new System.EventHandler(this.pasteToolStripMenuItem_Click);
      // 
      // clearToolStripMenuItem
      // 
      this.clearToolStripMenuItem.Name = "clearToolStripMenuItem";
      resources.ApplyResources(this.clearToolStripMenuItem, "clearToolStripMenuItem");
      this.clearToolStripMenuItem.Click += new System.EventHandler(this.clearToolStripMenuItem_Click);
      // 
      // toolStripSeparator2
      // 
      this.toolStripSeparator2.Name = "toolStripSeparator2";
      resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
      // 
      // grabToolStripMenuItem
      // 
      this.grabToolStripMenuItem.Name = "grabToolStripMenuItem";
      resources.ApplyResources(this.grabToolStripMenuItem, "grabToolStripMenuItem");
      this.grabToolStripMenuItem.Click += new System.EventHandler(this.grabToolStripMenuItem_Click);
      // 
      // shiftToolStripMenuItem
      // 
      this.shiftToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.leftToolStripMenuItem,
            this.rightToolStripMenuItem,
            this.upToolStripMenuItem,
            this.downToolStripMenuItem});
      this.shiftToolStripMenuItem.Name = "shiftToolStripMenuItem";
      resources.ApplyResources(this.shiftToolStripMenuItem, "shiftToolStripMenuItem");
      // 
      // leftToolStripMenuItem
      // 
      this.leftToolStripMenuItem.Name = "leftToolStripMenuItem";
      resources.ApplyResources(this.leftToolStripMenuItem, "leftToolStripMenuItem");
      this.leftToolStripMenuItem.Click += new System.EventHandler(this.leftToolStripMenuItem_Click);
      // 
      // rightToolStripMenuItem
      // 
      this.rightToolStripMenuItem.Name = "rightToolStripMenuItem";
      resources.ApplyResources(this.rightToolStripMenuItem, "rightToolStripMenuItem");
      this.rightToolStripMenuItem.Click += new System.EventHandler(this.rightToolStripMenuItem_Click);
      // 
      // upToolStripMenuItem
      // 
      this.upToolStripMenuItem.Name = "upToolStripMenuItem";
      resources.ApplyResources(this.upToolStripMenuItem, "upToolStripMenuItem");
      this.upToolStripMenuItem.Click += new System.EventHandler(this.upToolStripMenuItem_Click);
      // 
      // downToolStripMenuItem
      // 
      this.downToolStripMenuItem.Name = "downToolStripMenuItem";
      resources.ApplyResources(this.downToolStripMenuItem, "downToolStripMenuItem");
      this.downToolStripMenuItem.Click += new System.EventHandler(this.downToolStripMenuItem_Click);
      // 
      // rotateToolStripMenuItem
      // 
      this.rotateToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.rotate90ClockwiseToolStripMenuItem,
            this.rotate90CounterClockwiseToolStripMenuItem,
            this.rotate180ToolStripMenuItem});
      this.rotateToolStripMenuItem.Name = "rotateToolStripMenuItem";
      resources.ApplyResources(this.rotateToolStripMenuItem, "rotateToolStripMenuItem");
      // 
      // rotate90ClockwiseToolStripMenuItem
      // 
      this.rotate90ClockwiseToolStripMenuItem.Name = "rotate90ClockwiseToolStripMenuItem";
      resources.ApplyResources(this.rotate90ClockwiseToolStripMenuItem, "rotate90ClockwiseToolStripMenuItem");
      this.rotate90ClockwiseToolStripMenuItem.Click += new System.EventHandler(this.rotate90ClockwiseToolStripMenuItem_Click);
      // 
      // rotate90CounterClockwiseToolStripMenuItem
      // 
      this.rotate90CounterClockwiseToolStripMenuItem.Name = "rotate90CounterClockwiseToolStripMenuItem";
      resources.ApplyResources(this.rotate90CounterClockwiseToolStripMenuItem, "rotate90CounterClockwiseToolStripMenuItem");
      this.rotate90CounterClockwiseToolStripMenuItem.Click += new System.EventHandler(this.rotate90CounterClockwiseToolStripMenuItem_Click);
      // 
      // rotate180ToolStripMenuItem
      // 
      this.rotate180ToolStripMenuItem.Name = "rotate180ToolStripMenuItem";
      resources.ApplyResources(this.rotate180ToolStripMenuItem, "rotate180ToolStripMenuItem");
      this.rotate180ToolStripMenuItem.Click += new System.EventHandler(this.rotate180ToolStripMenuItem_Click);
      // 
      // flipToolStripMenuItem
      // 
      this.flipToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.horizontalToolStripMenuItem,
            this.verticalToolStripMenuItem});
      this.flipToolStripMenuItem.Name = "flipToolStripMenuItem";
      resources.ApplyResources(this.flipToolStripMenuItem, "flipToolStripMenuItem");
      // 
      // horizontalToolStripMenuItem
      // 
      this.horizontalToolStripMenuItem.Name = "horizontalToolStripMenuItem";
      resources.ApplyResources(this.horizontalToolStripMenuItem, "horizontalToolStripMenuItem");
      this.horizontalToolStripMenuItem.Click += new System.EventHandler(this.horizontalToolStripMenuItem_Click);
      // 
      // verticalToolStripMenuItem
      // 
      this.verticalToolStripMenuItem.Name = "verticalToolStripMenuItem";
      resources.ApplyResources(this.verticalToolStripMenuItem, "verticalToolStripMenuItem");
      this.verticalToolStripMenuItem.Click += new System.EventHandler(this.verticalToolStripMenuItem_Click);
      // 
      // toolStripSeparator5
      // 
      this.toolStripSeparator5.Name = "toolStripSeparator5";
      resources.ApplyResources(this.toolStripSeparator5, "toolStripSeparator5");
      // 
      // antialiasToolStripMenuItem
      // 
      this.antialiasToolStripMenuItem.Name = "antialiasToolStripMenuItem";
      resources.ApplyResources(this.antialiasToolStripMenuItem, "antialiasToolStripMenuItem");
      this.antialiasToolStripMenuItem.Click += new System.EventHandler(this.antialiasToolStripMenuItem_Click);
      // 
      // fillColorToolStripMenuItem
      // 
      this.fillColorToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.outlinedToolStripMenuItem,
            this.filledToolStripMenuItem,
            this.filledWithOutlineToolStripMenuItem});
      this.fillColorToolStripMenuItem.Name = "fillColorToolStripMenuItem";
      resources.ApplyResources(this.fillColorToolStripMenuItem, "fillColorToolStripMenuItem");
      this.fillColorToolStripMenuItem.DropDownOpening += new System.EventHandler(this.fillColorToolStripMenuItem_DropDownOpening);
      // 
      // outlinedToolStripMenuItem
      // 
      this.outlinedToolStripMenuItem.Name = "outlinedToolStripMenuItem";
      resources.ApplyResources(this.outlinedToolStripMenuItem, "outlinedToolStripMenuItem");
      this.outlinedToolStripMenuItem.Click += new System.EventHandler(this.outlinedToolStripMenuItem_Click);
      // 
      // filledToolStripMenuItem
      // 
      this.filledToolStripMenuItem.Name = "filledToolStripMenuItem";
      resources.ApplyResources(this.filledToolStripMenuItem, "filledToolStripMenuItem");
      this.filledToolStripMenuItem.Click += new System.EventHandler(this.filledToolStripMenuItem_Click);
      // 
      // filledWithOutlineToolStripMenuItem
      // 
      this.filledWithOutlineToolStripMenuItem.Name = "filledWithOutlineToolStripMenuItem";
      resources.ApplyResources(this.filledWithOutlineToolStripMenuItem, "filledWithOutlineToolStripMenuItem");
      this.filledWithOutlineToolStripMenuItem.Click += new System.EventHandler(this.filledWithOutlineToolStripMenuItem_Click);
      // 
      // helpToolStripMenuItem
      // 
      this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.helpToolStripMenuItem1});
      this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
      resources.ApplyResources(this.helpToolStripMenuItem, "helpToolStripMenuItem");
      // 
      // helpToolStripMenuItem1
      // 
      this.helpToolStripMenuItem1.Name = "helpToolStripMenuItem1";
      resources.ApplyResources(this.helpToolStripMenuItem1, "helpToolStripMenuItem1");
      this.helpToolStripMenuItem1.Click += new System.EventHandler(this.helpToolStripMenuItem1_Click);
      // 
      // tableLayoutPanelMain
      // 
      resources.ApplyResources(this.tableLayoutPanelMain, "tableLayoutPanelMain");
      this.tableLayoutPanelMain.Controls.Add(this.checkBoxFill, 3, 5);
      this.tableLayoutPanelMain.Controls.Add(this.labelSize, 0, 0);
      this.tableLayoutPanelMain.Controls.Add(this.comboBoxSize, 1, 0);
      this.tableLayoutPanelMain.Controls.Add(this.buttonPreview, 2, 0);
      this.tableLayoutPanelMain.Controls.Add(this.pictureBoxColorList, 2, 2);
      this.tableLayoutPanelMain.Controls.Add(this.tableLayoutPanelOkCancelHelp, 0, 8);
      this.tableLayoutPanelMain.Controls.Add(this.checkBoxPencil, 2, 5);
      this.tableLayoutPanelMain.Controls.Add(this.tableLayoutPanelDraw, 0, 1);
      this.tableLayoutPanelMain.Controls.Add(this.pictureBoxCurrentColor, 2, 3);
      this.tableLayoutPanelMain.Controls.Add(this.labelCurrent, 2, 4);
      this.tableLayoutPanelMain.Controls.Add(this.checkBoxLine, 2, 7);
      this.tableLayoutPanelMain.Controls.Add(this.checkBoxDropper, 3, 7);
      this.tableLayoutPanelMain.Controls.Add(this.checkBoxRectangle, 2, 6);
      this.tableLayoutPanelMain.Controls.Add(this.checkBoxCircle, 3, 6);
      this.tableLayoutPanelMain.Name = "tableLayoutPanelMain";
      // 
      // checkBoxFill
      // 
      resources.ApplyResources(this.checkBoxFill, "checkBoxFill");
      this.checkBoxFill.Image = global::Toolbars.Properties.Resources.fill;
      this.checkBoxFill.Name = "checkBoxFill";
      this.toolTip1.SetToolTip(this.checkBoxFill, resources.GetString("checkBoxFill.ToolTip"));
      this.checkBoxFill.UseVisualStyleBackColor = true;
      this.checkBoxFill.Click += new System.EventHandler(this.checkBoxDrawingTool_Click);
      this.checkBoxFill.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.Control_PreviewKeyDown);
      // 
      // labelSize
      // 
      resources.ApplyResources(this.labelSize, "labelSize");
      this.labelSize.Name = "labelSize";
      this.labelSize.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.Control_PreviewKeyDown);
      // 
      // comboBoxSize
      // 
      this.comboBoxSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBoxSize.FormattingEnabled = true;
      resources.ApplyResources(this.comboBoxSize, "comboBoxSize");
      this.comboBoxSize.Name = "comboBoxSize";
      this.comboBoxSize.SelectedIndexChanged += new System.EventHandler(this.comboBoxSize_SelectedIndexChanged);
      // 
      // buttonPreview
      // 
      resources.ApplyResources(this.buttonPreview, "buttonPreview");
      this.tableLayoutPanelMain.SetColumnSpan(this.buttonPreview, 2);
      this.buttonPreview.Name = "buttonPreview";
      this.tableLayoutPanelMain.SetRowSpan(this.buttonPreview, 2);
      this.toolTip1.SetToolTip(this.buttonPreview, resources.GetString("buttonPreview.ToolTip"));
      this.buttonPreview.UseVisualStyleBackColor = true;
      this.buttonPreview.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.Control_PreviewKeyDown);
      // 
      // pictureBoxColorList
      // 
      resources.ApplyResources(this.pictureBoxColorList, "pictureBoxColorList");
      this.tableLayoutPanelMain.SetColumnSpan(this.pictureBoxColorList, 2);
      this.pictureBoxColorList.Name = "pictureBoxColorList";
      this.pictureBoxColorList.TabStop = false;
      this.pictureBoxColorList.MouseClick += new System.Windows.Forms.MouseEventHandler(this.pictureBoxColorList_MouseClick);
      this.pictureBoxColorList.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.pictureBoxColorList_MouseDoubleClick);
      this.pictureBoxColorList.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pictureBoxColorList_MouseMove);
      this.pictureBoxColorList.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.Control_PreviewKeyDown);
      // 
      // tableLayoutPanelOkCancelHelp
      // 
      resources.ApplyResources(this.tableLayoutPanelOkCancelHelp, "tableLayoutPanelOkCancelHelp");
      this.tableLayoutPanelMain.SetColumnSpan(this.tableLayoutPanelOkCancelHelp, 4);
      this.tableLayoutPanelOkCancelHelp.Controls.Add(this.buttonOK, 0, 0);
      this.tableLayoutPanelOkCancelHelp.Controls.Add(this.buttonCancel, 1, 0);
      this.tableLayoutPanelOkCancelHelp.Controls.Add(this.buttonHelp, 2, 0);
      this.tableLayoutPanelOkCancelHelp.Name = "tableLayoutPanelOkCancelHelp";
      // 
      // buttonOK
      // 
      resources.ApplyResources(this.buttonOK, "buttonOK");
      this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.buttonOK.Name = "buttonOK";
      this.buttonOK.UseVisualStyleBackColor = true;
      this.buttonOK.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.Control_PreviewKeyDown);
      // 
      // buttonCancel
      // 
      this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      resources.ApplyResources(this.buttonCancel, "buttonCancel");
      this.buttonCancel.Name = "buttonCancel";
      this.buttonCancel.UseVisualStyleBackColor = true;
      this.buttonCancel.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.Control_PreviewKeyDown);
      // 
      // buttonHelp
      // 
      resources.ApplyResources(this.buttonHelp, "buttonHelp");
      this.buttonHelp.Name = "buttonHelp";
      this.buttonHelp.UseVisualStyleBackColor = true;
      this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
      this.buttonHelp.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.Control_PreviewKeyDown);
      // 
      // checkBoxPencil
      // 
      resources.ApplyResources(this.checkBoxPencil, "checkBoxPencil");
      this.checkBoxPencil.Image = global::Toolbars.Properties.Resources.pencil;
      this.checkBoxPencil.Name = "checkBoxPencil";
      this.toolTip1.SetToolTip(this.checkBoxPencil, resources.GetString("checkBoxPencil.ToolTip"));
      this.checkBoxPencil.UseVisualStyleBackColor = true;
      this.checkBoxPencil.Click += new System.EventHandler(this.checkBoxDrawingTool_Click);
      this.checkBoxPencil.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.Control_PreviewKeyDown);
      // 
      // tableLayoutPanelDraw
      // 
      resources.ApplyResources(this.tableLayoutPanelDraw, "tableLayoutPanelDraw");
      this.tableLayoutPanelDraw.BackColor = System.Drawing.SystemColors.ControlDark;
      this.tableLayoutPanelMain.SetColumnSpan(this.tableLayoutPanelDraw, 2);
      this.tableLayoutPanelDraw.Controls.Add(this.pictureBoxDraw, 0, 0);
      this.tableLayoutPanelDraw.Name = "tableLayoutPanelDraw";
      this.tableLayoutPanelMain.SetRowSpan(this.tableLayoutPanelDraw, 7);
      this.tableLayoutPanelDraw.ClientSizeChanged += new System.EventHandler(this.tableLayoutPanelDraw_ClientSizeChanged);
      this.tableLayoutPanelDraw.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.Control_PreviewKeyDown);
      // 
      // pictureBoxDraw
      // 
      resources.ApplyResources(this.pictureBoxDraw, "pictureBoxDraw");
      this.pictureBoxDraw.BackColor = System.Drawing.SystemColors.Window;
      this.pictureBoxDraw.Name = "pictureBoxDraw";
      this.pictureBoxDraw.TabStop = false;
      this.pictureBoxDraw.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureBoxDraw_MouseDown);
      this.pictureBoxDraw.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pictureBoxDraw_MouseMove);
      this.pictureBoxDraw.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pictureBoxDraw_MouseUp);
      this.pictureBoxDraw.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.Control_PreviewKeyDown);
      // 
      // pictureBoxCurrentColor
      // 
      resources.ApplyResources(this.pictureBoxCurrentColor, "pictureBoxCurrentColor");
      this.tableLayoutPanelMain.SetColumnSpan(this.pictureBoxCurrentColor, 2);
      this.pictureBoxCurrentColor.Name = "pictureBoxCurrentColor";
      this.pictureBoxCurrentColor.TabStop = false;
      this.pictureBoxCurrentColor.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.pictureBoxCurrentColor_MouseDoubleClick);
      this.pictureBoxCurrentColor.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pictureBoxCurrentColor_MouseMove);
      this.pictureBoxCurrentColor.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.Control_PreviewKeyDown);
      // 
      // labelCurrent
      // 
      resources.ApplyResources(this.labelCurrent, "labelCurrent");
      this.tableLayoutPanelMain.SetColumnSpan(this.labelCurrent, 2);
      this.labelCurrent.Name = "labelCurrent";
      // 
      // checkBoxLine
      // 
      resources.ApplyResources(this.checkBoxLine, "checkBoxLine");
      this.checkBoxLine.Image = global::Toolbars.Properties.Resources.line;
      this.checkBoxLine.Name = "checkBoxLine";
      this.toolTip1.SetToolTip(this.checkBoxLine, resources.GetString("checkBoxLine.ToolTip"));
      this.checkBoxLine.UseVisualStyleBackColor = true;
      this.checkBoxLine.Click += new System.EventHandler(this.checkBoxDrawingTool_Click);
      this.checkBoxLine.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.Control_PreviewKeyDown);
      // 
      // checkBoxDropper
      // 
      resources.ApplyResources(this.checkBoxDropper, "checkBoxDropper");
      this.checkBoxDropper.Image = global::Toolbars.Properties.Resources.dropper;
      this.checkBoxDropper.Name = "checkBoxDropper";
      this.toolTip1.SetToolTip(this.checkBoxDropper, resources.GetString("checkBoxDropper.ToolTip"));
      this.checkBoxDropper.UseVisualStyleBackColor = true;
      this.checkBoxDropper.Click += new System.EventHandler(this.checkBoxDrawingTool_Click);
      this.checkBoxDropper.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.Control_PreviewKeyDown);
      // 
      // checkBoxRectangle
      // 
      resources.ApplyResources(this.checkBoxRectangle, "checkBoxRectangle");
      this.checkBoxRectangle.Image = global::Toolbars.Properties.Resources.rectangle;
      this.checkBoxRectangle.Name = "checkBoxRectangle";
      this.toolTip1.SetToolTip(this.checkBoxRectangle, resources.GetString("checkBoxRectangle.ToolTip"));
      this.checkBoxRectangle.UseVisualStyleBackColor = true;
      this.checkBoxRectangle.Click += new System.EventHandler(this.checkBoxDrawingTool_Click);
      this.checkBoxRectangle.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.Control_PreviewKeyDown);
      // 
      // checkBoxCircle
      // 
      resources.ApplyResources(this.checkBoxCircle, "checkBoxCircle");
      this.checkBoxCircle.Image = global::Toolbars.Properties.Resources.ellipse;
      this.checkBoxCircle.Name = "checkBoxCircle";
      this.toolTip1.SetToolTip(this.checkBoxCircle, resources.GetString("checkBoxCircle.ToolTip"));
      this.checkBoxCircle.UseVisualStyleBackColor = true;
      this.checkBoxCircle.Click += new System.EventHandler(this.checkBoxDrawingTool_Click);
      this.checkBoxCircle.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.Control_PreviewKeyDown);
      // 
      // BitmapEditor
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.tableLayoutPanelMain);
      this.Controls.Add(this.menuStrip1);
      this.KeyPreview = true;
      this.MainMenuStrip = this.menuStrip1;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "BitmapEditor";
      this.ShowInTaskbar = false;
      this.Load += new System.EventHandler(this.BitmapEditor_Load);
      this.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.Control_PreviewKeyDown);
      this.menuStrip1.ResumeLayout(false);
      this.menuStrip1.PerformLayout();
      this.tableLayoutPanelMain.ResumeLayout(false);
      this.tableLayoutPanelMain.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBoxColorList)).EndInit();
      this.tableLayoutPanelOkCancelHelp.ResumeLayout(false);
      this.tableLayoutPanelDraw.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.pictureBoxDraw)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBoxCurrentColor)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion
  }
}
