/*
 * Writes an XML document to a file. The caller's delegate supplies everything between the XML
 * declaration and the end of the document. Missing arguments throw before any file is touched. A
 * failure while writing is sent to the command line, the exception report and a message box, and
 * gives false. Success gives true.
 */
using System;
using System.Xml;
using System.IO;
using System.Text;
using Toolbars;

namespace Rhino.UI.XML
{
  static class FileWriter
  {
    public static bool WriteNew(string sFileName, Encoding encoding, Action<XmlWriter> write)
    {
      if(string.IsNullOrEmpty(sFileName)) {
        throw new ArgumentNullException("sFileName");
      }

      if(null == write) {
        throw new ArgumentNullException("write");
      }

      try
      {
        // The writer uses two-space indentation and keeps the XML declaration. The encoding is
        // whatever the caller passes.
        XmlWriterSettings settings = new XmlWriterSettings
        {
          Encoding = encoding,
          Indent = true,
          IndentChars = "  ",
          OmitXmlDeclaration = false,
          NewLineOnAttributes = false,
          CloseOutput = false,
        };
        // FileMode.Create replaces an existing file, so a failure partway through can leave it
        // truncated.
        using(FileStream fs = new FileStream(sFileName, FileMode.Create, FileAccess.Write)) {
          using(XmlWriter writer = XmlWriter.Create(fs, settings)) {
            writer.WriteStartDocument();
            write(writer); // write document
            writer.WriteEndDocument();
            writer.Flush();
            writer.Close();
            fs.Flush();
            fs.Close();
            return true;
          }
        }
      }
      catch (UnauthorizedAccessException ue)
      {
        string msg = string.Format(
          Localization.LocalizeString("Unable to open file \"{0}\" for writing, access was denied.\nException message: {1}", 284),
          sFileName, ue.Message);
        Rhino.RhinoApp.WriteLine(msg);
        Rhino.Runtime.HostUtils.ExceptionReport(ue);
        RhinoXmlUiRuiManager.ErrorMessageBox(msg, Localization.LocalizeString("Error Writing XML File", 285));
      }
      catch (Exception exception)
      {
        string msg = string.Format(
          Localization.LocalizeString("Error writing file \"{0}\".\nException message: {1}", 286),
          sFileName, exception.Message);
        Rhino.RhinoApp.WriteLine(msg);
        Rhino.Runtime.HostUtils.ExceptionReport(exception);
        RhinoXmlUiRuiManager.ErrorMessageBox(msg + Localization.LocalizeString("\n\nThis error message has been written to the command history window, press F2 to see the message.", 287),
          Localization.LocalizeString("Error Writing XML File", 288));
      }
      return false;
    }
  }
}
