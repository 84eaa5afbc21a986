/*
 * Two hidden commands move toolbar macro text in and out of CSV files, one per RUI file alias.
 * Export writes every loaded RUI file to a folder on the desktop as a header row and one row per
 * macro. Import reads a CSV whose file name matches a loaded alias and stores the tool-tip,
 * button, help and menu columns into the macros found by id, as text for the current language.
 * CsvFileWriter quotes every value, doubles embedded quotes and stores CR and LF as backslash
 * escapes, so each row stays on one line and CsvFileReader can read it with ReadLine.
 */
using System;
using System.IO;
using Rhino;
using Rhino.Commands;
using Rhino.UI;
using System.Windows.Forms;
using OpenFileDialog = System.Windows.Forms.OpenFileDialog;
using Rhino.UI.Controls;
using RhinoWindows.Controls;
using System.Collections.Generic;
using System.Text;

namespace Toolbars.Commands
{
  [CommandStyle(Style.Hidden)]
  public class ExtractMacroStringsCommand : Command
  {
    public override string EnglishName { get { return LOC.COMMANDNAME("TestExtractToolbarMacroStrings"); } }
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      // The folder on the desktop is named after the command's LocalName; CreateDirectory also
      // succeeds when it already exists.
      string folder = Path.Combine( Environment.GetFolderPath(Environment.SpecialFolder.Desktop), LocalName);
      try
      {
        Directory.CreateDirectory(folder);
      }
      catch( Exception ex)
      {
        RhinoApp.WriteLine(ex.Message);
        RhinoApp.WriteLine(Localization.LocalizeString("Unable to create folder " + EnglishName + " on desktop", 280));
        return Result.Failure;
      }
      int i = 0;
      RuiFile f;
      // i advances on every call, and File returns null past the last file, which ends the loop.
      while( null != (f = RuiEnvironment.FileCollection.File(i++)))
      {
        // Naming the CSV by alias lets the import command map it back to its RUI file.
        string filename = Path.Combine(folder, f.FileAlias + ".csv");
        RhinoApp.WriteLine(Localization.LocalizeString("Extracting strings for tool-bar file " + f.FileAlias + " to CSV " + filename, 281));
        try
        {
          using (CsvFileWriter writer = new CsvFileWriter(filename))
          {
            // Column order here must match the data rows and the import constants: id at 0,
            // tool-tip at 3, menu text at 6.
            writer.WriteRow(new CsvRow 
            { 
              Localization.LocalizeString("Macro ID",282), 
              Localization.LocalizeString("Name",283), 
              Localization.LocalizeString("Macro",289),
              Localization.LocalizeString("Tool-tip Text",290), 
              Localization.LocalizeString("Button Text",291),
              Localization.LocalizeString("Help Text",331),
              Localization.LocalizeString("Menu Text",332)
            });
            foreach (Macro m in f.Macros)
              writer.WriteRow(new CsvRow { m.ID.ToString(), m.TextString, m.Script ?? string.Empty, m.ToolTip.Text ?? string.Empty, m.ButtonText.Text ?? string.Empty, m.HelpText.Text ?? string.Empty, m.MenuText.Text ?? string.Empty });
          }
        }
        catch(Exception ex)
        {
          RhinoApp.WriteLine(ex.Message);
          RhinoApp.WriteLine(Localization.LocalizeString("Error writing file \"" + filename + "\"", 333));
        }
      }
      return Result.Success;
    }
  }

  [CommandStyle(Style.Hidden)]
  public class ImportMacroStringsCommand : Command
  {
    /// <summary>
    /// Indexes follow the export layout; name and macro columns 1 and 2 are read but never applied.
    /// </summary>
    const int COLUMN_COUNT = 7;
    const int COLUMN_TOOL_TIP = 3;
    const int COLUMN_BUTTON_TEXT = 4;
    const int COLUMN_HELP_TEXT = 5;
    const int COLUMN_MENU_TEXT = 6;

    public override string EnglishName { get { return LOC.COMMANDNAME("TestImportToolbarMacroStrings"); } }
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      OpenFileDialog dlg = new OpenFileDialog { Title = Localization.LocalizeString("Tool-bar String CSV File to Import", 334), Filter = "*.csv|*.csv" };
      if (DialogResult.OK != dlg.ShowDialog())
        return Result.Cancel;
      // The target RUI file is found from the CSV's file name, so a renamed CSV is reported as not
      // found.
      string alias = Path.GetFileNameWithoutExtension(dlg.FileName);
      int fileIndex = RuiEnvironment.FileCollection.FileAliasIndex(alias);
      if (fileIndex < 0)
      {
        RhinoApp.WriteLine(Localization.LocalizeString("Can't find tool bar file \"" + alias + "\"",335));
        return Result.Failure;
      }

      try
      {
        RuiFile file = RuiEnvironment.FileCollection.File(fileIndex);
        using (CsvFileReader reader = new CsvFileReader(dlg.FileName))
        {
          CsvRow r = new CsvRow();
          CsvRow row;
          // The first row is the header and is discarded; an empty first line is reported as an
          // empty file.
          if (!reader.ReadRow(r))
          {
            RhinoApp.WriteLine(Localization.LocalizeString("File is empty", 336));
            return Result.Failure;
          }
          while (!reader.EndOfStream)
          {
            // Blank lines make ReadRow return false and are skipped.
            if (reader.ReadRow(row = new CsvRow()))
            {
              try
              {
                // Short rows are ignored, an unknown id skips the row, and a malformed guid throws
                // into the empty catch, which also just skips the row.
                if (row.Count >= COLUMN_COUNT)
                {
                  Macro m = file.Macros.ItemFrom(new Guid(row[0]));
                  if (null == m)
                    continue;
                  TextFromColumn(m.ToolTip, row, COLUMN_TOOL_TIP);
                  TextFromColumn(m.ButtonText, row, COLUMN_BUTTON_TEXT);
                  TextFromColumn(m.HelpText, row, COLUMN_HELP_TEXT);
                  TextFromColumn(m.MenuText, row, COLUMN_MENU_TEXT);
                }
              }
              catch { }
            }
          }
        }
      }
      catch (Exception ex)
      {
        RhinoApp.WriteLine(Localization.LocalizeString("Error reading file \"" + dlg.FileName + "\"", 337));
        RhinoApp.WriteLine(ex.Message);
        return Result.Failure;
      }
      RhinoApp.WriteLine(Localization.LocalizeString("Successfully read file \"" + alias + "\"", 338));
      return Result.Success;
    }

    /// <summary>
    /// Stores the column into text for the current RuiSettings language; a missing column stores an
    /// empty string, and a null text or row does nothing.
    /// </summary>
    void TextFromColumn(LocalizedText text, CsvRow row, int column)
    {
      if( (null != text) && (null != row))
      {
        text.SetLocaleText(RuiSettings.LanguageIdentifier, row.Count > column ? row[column] : (string.Empty ?? string.Empty));
      }
    }
  }

  public class CsvRow : List<string>
  {
    /// <summary>
    /// Raw line last written or read for this row.
    /// </summary>
    public string LineText { get; set; }
  }

  public class CsvFileWriter : StreamWriter
  {
    public CsvFileWriter(Stream stream)
      : base(stream)
    {
    }

    public CsvFileWriter(string filename)
      : base(filename,false, Encoding.UTF8)
    {
    }

    public CsvFileWriter(string filename, bool append, Encoding encoding)
      : base(filename, append, encoding)
    {
    }

    /// <summary>
    /// Every value is quoted: values a"b and x produce "a""b","x", and a line break inside a value
    /// becomes the two characters \n.
    /// </summary>
    public void WriteRow(CsvRow row)
    {
      StringBuilder builder = new StringBuilder();
      bool first = true;
      foreach( string value in row )
      {
        if( !first )
          builder.Append(',');
        builder.AppendFormat("\"{0}\"", value.Replace("\"", "\"\"").Replace("\r","\\r").Replace("\n", "\\n"));
        first = false;
      }
      row.LineText = builder.ToString();
      WriteLine(row.LineText);
    }
  }

  public class CsvFileReader : StreamReader
  {
    public CsvFileReader(Stream stream)
      : base(stream)
    {
    }

    public CsvFileReader(string filename)
      : base(filename)
    {
    }

    /// <summary>
    /// Parses one line into row in place, reusing existing entries; returns false at end of stream
    /// or on a blank line.
    /// </summary>
    public bool ReadRow(CsvRow row)
    {
      row.LineText = ReadLine();
      if (string.IsNullOrEmpty(row.LineText))
        return false;

      int pos = 0;
      int rows = 0;
      while (pos < row.LineText.Length)
      {
        string value;
        // Quoted field: for "a""b",x the scan passes the doubled quote at index 2 and stops on the
        // closing quote at index 4, giving a"b after unescaping.
        if (row.LineText[pos] == '"')
        {
          pos++;
          int start = pos;
          for (; pos < row.LineText.Length; pos++)
          {
            if (row.LineText[pos] == '"')
            {
              pos++;

              if (pos >= row.LineText.Length || row.LineText[pos] != '"')
              {
                // Steps back so pos rests on the closing quote, keeping it out of the substring.
                pos--;
                break;
              }
            }
          }
          value = row.LineText.Substring(start, pos - start);
          value = value.Replace("\"\"", "\"");
          value = value.Replace("\\r", "\r");
          value = value.Replace("\\n", "\n");
        }
        else
        {
          // Unquoted fields run to the next comma and are not unescaped.
          int start = pos;
          for (; pos < row.LineText.Length && row.LineText[pos] != ','; pos++) ;
          value = row.LineText.Substring(start, pos - start);
        }

        if (rows < row.Count)
          row[rows] = value;
        else
          row.Add(value);

        rows++;

        // Moves past the next comma; any text between a closing quote and that comma is dropped.
        for (; pos < row.LineText.Length && row.LineText[pos] != ','; pos++) ;
        if (pos < row.LineText.Length)
          pos++;
      }
      // Drops leftover entries from a longer row read earlier into the same object.
      while (row.Count > rows)
        row.RemoveAt(rows);

      // A trailing comma adds no empty value, since the loop stops at the end of the line.
      return row.Count > 0;
    }
  }
}
