/*
 * A Grasshopper parameter that draws the one matrix it receives as a grid of formatted numbers
 * inside its own resizable canvas box. DisplayMatrix holds the data and a Digits setting (clamped
 * to 0–10, default 3), and creates DisplayMatrixAttributes for drawing. The attributes cache
 * grid-line positions and cell text, which LayoutMatrix builds on the first render after
 * ExpireLayout clears them. Picking a digit count from the context menu expires that layout and
 * redraws the canvas. When there are zero or several items, one message cell fills the box instead
 * of a grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Attributes;

using Rhino.Geometry;

namespace XformComponents
{
  public class DisplayMatrixAttributes : GH_ResizableAttributes<DisplayMatrix>
  {
    internal DisplayMatrixAttributes(DisplayMatrix owner)
      : base(owner)
    {
      Pivot = new System.Drawing.PointF(0.0f, 0.0f);
      // The box starts at 150 by 100 at the origin; resizing later changes Bounds and expires the
      // layout.
      Bounds = new System.Drawing.RectangleF(Pivot, new System.Drawing.SizeF(150.0f, 100.0f));
    }

    protected override System.Drawing.Size MinimumSize
    {
      get
      {
        return new System.Drawing.Size(40, 40);
      }
    }

    protected override System.Windows.Forms.Padding SizingBorders => new System.Windows.Forms.Padding(8);

    public override void ExpireLayout()
    {
      base.ExpireLayout();

      // Render rebuilds the layout only when m_cells is null, so clearing it makes a resize or a
      // digit change take effect on the next draw.
      m_cells = null;
      m_columns = null;
      m_rows = null;
    }

    void LayoutMatrix()
    {
      m_columns = new List<int>();
      m_rows = new List<int>();
      m_cells = new List<Cell>();

      var bounds = GH_Convert.ToRectangle(this.Bounds);
      // DataCount counts items across all branches, so a grid is drawn only when exactly one item
      // exists in total.
      var itemCount = this.Owner.VolatileData.DataCount;

      if (itemCount == 1)
      {
        // Single matrix
        var mx = this.Owner.VolatileData.get_Branch(0)[0] as GH_Matrix;
        if (mx == null || mx.Value == null)
        {
          // No matrix
          var cell = new Cell();
          cell.Row = -1;
          cell.Column = -1;
          cell.Rectangle = bounds;
          cell.Content = "Null Matrix";
          m_cells.Add(cell);
          return;
        }
        Matrix m = mx.Value;
        int rows = m.RowCount;
        int cols = m.ColumnCount;

        // Initialise rows
        for (int r = 1; r < rows; r++)
        {
          // Only interior lines are stored, for r from 1 to rows−1, because the capsule draws the
          // outer edge. With Y=10, Height=100 and rows=3, the lines fall at floor(43.3)=43 and
          // floor(76.7)=76.
          double pos = bounds.Y + (double)r / rows * bounds.Height;
          m_rows.Add(Convert.ToInt32(System.Math.Floor(pos)));
        }

        // Initialise columns
        for (int col = 1; col < m.ColumnCount; col++)
        {
          double pos = bounds.X + (double)col / cols * bounds.Width;
          m_columns.Add(Convert.ToInt32(System.Math.Floor(pos)));
        }

        string format;
        if (this.Owner.Digits == 0)
        {
          format = "{0:0}";
        }
        else
        {
          // With Digits=2 this builds "{0:0.00}", so 1.5 shows as "1.50"; with 0 the value is
          // rounded to a whole number.
          format = "{0:0." + new string('0', this.Owner.Digits) + "}";
        }

        // Initialise cells
        for (int r = 0; r < rows; r++)
        {
          for (int col = 0; col < cols; col++)
          {
            var value = m[r, col];
            var left = bounds.X + (double)col / cols * bounds.Width;
            var right = bounds.X + ((double)col + 1) / cols * bounds.Width;
            var top = bounds.Y + (double)r / rows * bounds.Height;
            var bottom = bounds.Y + ((double)r + 1) / rows * bounds.Height;
            var cell = new Cell();
            // Cell edges use the same floored formula as the grid lines, so each text rectangle
            // fits exactly between its neighbouring lines.
            cell.Rectangle = System.Drawing.Rectangle.FromLTRB(Convert.ToInt32(Math.Floor(left)), Convert.ToInt32(Math.Floor(top)), Convert.ToInt32(Math.Floor(right)), Convert.ToInt32(Math.Floor(bottom)));
            cell.Column = col;
            cell.Row = r;
            cell.Content = String.Format(format, value);
            m_cells.Add(cell);
          }
        }
      }
      else
      {
        // No matrices or multiple matrices
        Cell cell;
        // Row and Column of −1 mark a message cell rather than a matrix entry. m_rows and
        // m_columns stay empty here, so no grid lines are drawn.
        cell.Row = -1;
        cell.Column = -1;
        cell.Rectangle = bounds;
        if (itemCount == 0)
        {
          cell.Content = "No Matrices";
        }
        else
        {
          cell.Content = "Multiple Matrices";
        }
        m_cells.Add(cell);
      }
    }

    protected override void Render(GH_Canvas canvas, System.Drawing.Graphics graphics, GH_CanvasChannel channel)
    {
      if (channel == GH_CanvasChannel.Wires)
      {
        RenderIncomingWires(canvas.Painter, Owner.Sources, Owner.WireDisplay);
      }
      if (channel == GH_CanvasChannel.Objects)
      {
        // Display object background
        var bounds = Grasshopper.Kernel.GH_Convert.ToRectangle(this.Bounds);
        var capsule = GH_Capsule.CreateCapsule(bounds, GH_Palette.Normal, 0, 0);
        capsule.AddInputGrip(InputGrip);
        capsule.Render(graphics, Selected, Owner.Locked, false);
        capsule.Dispose();

        var zoom = GH_Canvas.ZoomFadeLow;
        // ZoomFadeLow is used below as the alpha for lines and text. At zero they would be
        // invisible, so layout and text drawing are skipped entirely.
        if (zoom <= 0) return;

        canvas.SetSmartTextRenderingHint();

        // After LayoutMatrix runs, all three lists are non-null, so the returns below only matter
        // if the layout was not built.
        if (m_cells == null) LayoutMatrix();
        if (m_rows == null) return;
        if (m_columns == null) return;
        if (m_cells == null) return;

        var style = GH_CapsuleRenderEngine.GetImpliedStyle(GH_Palette.Normal, Selected, Owner.Locked, false);
        var pen = new System.Drawing.Pen(System.Drawing.Color.FromArgb(zoom, style.Edge));
        var brush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(zoom, style.Text));

        // Draw columns
        foreach (var col in m_columns)
        {
          graphics.DrawLine(pen, col, bounds.Top, col, bounds.Bottom);
        }

        // Draw rows
        foreach (var row in m_rows)
        {
          graphics.DrawLine(pen, bounds.Left, row, bounds.Right, row);
        }

        // Draw cells
        foreach (var cell in m_cells)
        {
          graphics.DrawString(cell.Content, GH_FontServer.ConsoleSmallAdjusted, brush, cell.Rectangle, GH_TextRenderingConstants.CenterCenter);
        }
      }
    }

    /// <summary>
    /// One piece of text and the rectangle it is centred in. Row and Column are −1 for the single
    /// message cell.
    /// </summary>
    struct Cell
    {
      public System.Drawing.Rectangle Rectangle;
      public string Content;
      public int Row;
      public int Column;
    }

    List<Cell> m_cells;
    List<int> m_columns;
    List<int> m_rows;
  }

  public class DisplayMatrix : GH_Param<GH_Matrix>
  {
    public DisplayMatrix()
      : base(new GH_InstanceDescription("Display Matrix", "Matrix", "Display a matrix", "Maths", "Matrix"))
    {
    }

    public override void CreateAttributes()
    {
      m_attributes = new DisplayMatrixAttributes(this);
    }

    public override Guid ComponentGuid
    {
      get
      {
        return new Guid("{B6D27AA4-A61F-4d08-B76E-1105FEF0E9E4}");
      }
    }

    public override GH_Exposure Exposure
    {
      get
      {
        return GH_Exposure.primary;
      }
    }

    protected override System.Drawing.Bitmap Icon
    {
      get
      {
        return Properties.Resources.DisplayMatrix_24x24;
      }
    }

    public int Digits
    {
      get { return m_digits; }
      set
      {
        // Values are clamped to the range 0–10, so 12 becomes 10 and −1 becomes 0. The menu itself
        // only offers 0 to 8.
        m_digits = value;
        m_digits = Math.Min(m_digits, 10);
        m_digits = Math.Max(m_digits, 0);
      }
    }

    public Matrix CurrentMatrix
    {
      get
      {
        // Returns the value of the first item in the parameter's data, or null when the data is
        // empty or that item is null.
        if (m_data.IsEmpty) return null;

        var mx = m_data.get_FirstItem(true);
        if (mx == null) return null;
        return mx.Value;
      }
    }

    public override void AppendAdditionalMenuItems(System.Windows.Forms.ToolStripDropDown menu)
    {
      Menu_AppendWireDisplay(menu);
      Menu_AppendDisconnectWires(menu);

      GH_DocumentObject.Menu_AppendSeparator(menu);
      GH_DocumentObject.Menu_AppendItem(menu, "No digits", Menu_DigitsClicked, true, m_digits == 0);
      GH_DocumentObject.Menu_AppendItem(menu, "1 digit", Menu_DigitsClicked, true, m_digits == 1);
      GH_DocumentObject.Menu_AppendItem(menu, "2 digits", Menu_DigitsClicked, true, m_digits == 2);
      GH_DocumentObject.Menu_AppendItem(menu, "3 digits", Menu_DigitsClicked, true, m_digits == 3);
      GH_DocumentObject.Menu_AppendItem(menu, "4 digits", Menu_DigitsClicked, true, m_digits == 4);
      GH_DocumentObject.Menu_AppendItem(menu, "5 digits", Menu_DigitsClicked, true, m_digits == 5);
      GH_DocumentObject.Menu_AppendItem(menu, "6 digits", Menu_DigitsClicked, true, m_digits == 6);
      GH_DocumentObject.Menu_AppendItem(menu, "7 digits", Menu_DigitsClicked, true, m_digits == 7);
      GH_DocumentObject.Menu_AppendItem(menu, "8 digits", Menu_DigitsClicked, true, m_digits == 8);
      GH_DocumentObject.Menu_AppendSeparator(menu);
    }

    void Menu_DigitsClicked(Object sender, EventArgs e)
    {
      System.Windows.Forms.ToolStripMenuItem item = sender as System.Windows.Forms.ToolStripMenuItem;
      if (item == null) return;

      // "3 digits" splits into "3" and "digits", and "No digits" into "No" and "digits". Text that
      // does not split into exactly two words is ignored.
      string[] parts = item.Text.Split(" ".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
      if (parts.Length != 2) return;

      int newValue;
      if (parts[0].Equals("No", StringComparison.OrdinalIgnoreCase))
        newValue = 0;
      else if (!int.TryParse(parts[0], out newValue))
        return;

      if (m_digits == newValue) return;

      // The undo event is recorded before Digits changes, so undoing restores the previous digit
      // count.
      RecordUndoEvent("Matrix Digits");
      Digits = newValue;
      // The cell text is cached with the old format, so the layout must be expired before the
      // canvas repaints.
      Attributes.ExpireLayout();
      Grasshopper.Instances.InvalidateCanvas();
    }

    public override bool Write(GH_IO.Serialization.GH_IWriter writer)
    {
      // The default of 3 is not written, which keeps files unchanged for parameters left at the
      // default.
      if (m_digits != 3)
        writer.SetInt32("Digits", m_digits);
      return base.Write(writer);
    }

    public override bool Read(GH_IO.Serialization.GH_IReader reader)
    {
      // Resetting to 3 first means a file without a "Digits" entry loads with the default rather
      // than the current value.
      m_digits = 3;
      reader.TryGetInt32("Digits", ref m_digits);
      return base.Read(reader);
    }

    int m_digits = 3;
  }
}
