// Stand-in for the host SDK's dense matrix: rows × columns of doubles with plain linear algebra.
using System;

namespace Rhino.Geometry
{
  public class Matrix
  {
    double[,] m_items;

    public Matrix(int rowCount, int columnCount)
    {
      m_items = new double[rowCount, columnCount];
    }

    public int RowCount => m_items.GetLength(0);
    public int ColumnCount => m_items.GetLength(1);
    bool IsSquare => RowCount == ColumnCount && RowCount > 0;

    public double this[int row, int column]
    {
      get => m_items[row, column];
      set => m_items[row, column] = value;
    }

    public Matrix Duplicate()
    {
      var m = new Matrix(RowCount, ColumnCount);
      Array.Copy(m_items, m.m_items, m_items.Length);
      return m;
    }

    public void SetDiagonal(double value)
    {
      for (int i = 0; i < Math.Min(RowCount, ColumnCount); i++)
        m_items[i, i] = value;
    }

    /// <summary>Transposes in place.</summary>
    public bool Transpose()
    {
      var t = new double[ColumnCount, RowCount];
      for (int r = 0; r < RowCount; r++)
        for (int c = 0; c < ColumnCount; c++)
          t[c, r] = m_items[r, c];
      m_items = t;
      return true;
    }

    public bool SwapRows(int rowA, int rowB)
    {
      if (rowA < 0 || rowB < 0 || rowA >= RowCount || rowB >= RowCount)
        return false;
      for (int c = 0; c < ColumnCount; c++)
      {
        var t = m_items[rowA, c]; m_items[rowA, c] = m_items[rowB, c]; m_items[rowB, c] = t;
      }
      return true;
    }

    public bool SwapColumns(int columnA, int columnB)
    {
      if (columnA < 0 || columnB < 0 || columnA >= ColumnCount || columnB >= ColumnCount)
        return false;
      for (int r = 0; r < RowCount; r++)
      {
        var t = m_items[r, columnA]; m_items[r, columnA] = m_items[r, columnB]; m_items[r, columnB] = t;
      }
      return true;
    }

    /// <summary>Inverts a square matrix in place by Gauss-Jordan elimination; false when a pivot is within zeroTolerance.</summary>
    public bool Invert(double zeroTolerance)
    {
      if (!IsSquare)
        return false;
      int n = RowCount;
      var a = (double[,])m_items.Clone();
      var inv = new double[n, n];
      for (int i = 0; i < n; i++) inv[i, i] = 1;
      for (int col = 0; col < n; col++)
      {
        int pivot = col;
        for (int r = col + 1; r < n; r++)
          if (Math.Abs(a[r, col]) > Math.Abs(a[pivot, col])) pivot = r;
        if (Math.Abs(a[pivot, col]) <= zeroTolerance)
          return false;
        for (int c = 0; c < n; c++)
        {
          var t = a[col, c]; a[col, c] = a[pivot, c]; a[pivot, c] = t;
          t = inv[col, c]; inv[col, c] = inv[pivot, c]; inv[pivot, c] = t;
        }
        double p = a[col, col];
        for (int c = 0; c < n; c++) { a[col, c] /= p; inv[col, c] /= p; }
        for (int r = 0; r < n; r++)
        {
          if (r == col) continue;
          double f = a[r, col];
          if (f == 0) continue;
          for (int c = 0; c < n; c++) { a[r, c] -= f * a[col, c]; inv[r, c] -= f * inv[col, c]; }
        }
      }
      Array.Copy(inv, m_items, inv.Length);
      return true;
    }

    public static Matrix operator *(Matrix a, Matrix b)
    {
      if (a.ColumnCount != b.RowCount)
        throw new ArgumentException("Matrix sizes do not match for multiplication");
      var m = new Matrix(a.RowCount, b.ColumnCount);
      for (int r = 0; r < a.RowCount; r++)
        for (int c = 0; c < b.ColumnCount; c++)
        {
          double s = 0;
          for (int k = 0; k < a.ColumnCount; k++) s += a[r, k] * b[k, c];
          m[r, c] = s;
        }
      return m;
    }

    public static Matrix operator +(Matrix a, Matrix b)
    {
      if (a.RowCount != b.RowCount || a.ColumnCount != b.ColumnCount)
        throw new ArgumentException("Matrix sizes do not match for addition");
      var m = new Matrix(a.RowCount, a.ColumnCount);
      for (int r = 0; r < a.RowCount; r++)
        for (int c = 0; c < a.ColumnCount; c++)
          m[r, c] = a[r, c] + b[r, c];
      return m;
    }
  }
}
