/*
 * Hidden test command that captures Rhino's main menu tree to an XML file, keeps macro assignments
 * from an earlier copy of that file, and then opens the bitmap assignment dialog. RunCommand fills
 * m_menus from the running menus; WriteNewHandler and WriteMenu serialize it through FileWriter as
 * nested rhino_menu and rhino_menu_item elements. If the file already existed, the new tree goes
 * to a temp file. ProcessNode then walks it, copying macro_file and macro attributes from matching
 * items in the old document, and the result replaces the file after a _bak copy is made. m_menus
 * is read by WriteNewHandler and cleared at the end of the run.
 */
using System;
using System.Windows.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.DocObjects;
using Rhino.Geometry.Intersect;
using Toolbars.InteropWrappers;
using Rhino.Runtime;
using Rhino.UI.XML;
using System.Xml;
using System.IO;
using RhinoWindows.Controls;

namespace Toolbars.Commands
{
  [CommandStyle(Style.Hidden)]
	public class CommandTestMenuAssignBitmaps : Rhino.Commands.Command
	{
	  /// <summary>
	  /// Root of the captured menu tree; its own items are the top-level menus.
	  /// </summary>
	  private MRuiCreateMenu m_menus;

		public override string EnglishName
		{
			get { return "TestMenuAssignBitmaps"; }
		}

    /// <summary>
    /// Opens an element and writes only the attributes that hold a value: a positive runtime id, a
    /// non-negative item index, non-empty guids, and separator only when true. The caller must
    /// close the element.
    /// </summary>
    private void WriteMenuStartElement(XmlWriter writer, string sElement, MRuiCreateMenu menu)
    {
      writer.WriteStartElement(sElement);

      // An empty converted text omits the text attribute, which later makes ProcessNode skip the
      // item.
      String sMenuString = StringParse.MenuStringToXmlString(menu.m_sMenuString);
      if (!string.IsNullOrEmpty(sMenuString))
        writer.WriteAttributeString("text", sMenuString);

      if (menu.m_RuntimeMenuItemID > 0)
        writer.WriteAttributeString("runtime_id", menu.m_RuntimeMenuItemID.ToString());

      if (menu.m_iMenuItemIndex >= 0)
        writer.WriteAttributeString("item_index", menu.m_iMenuItemIndex.ToString());

      if (Guid.Empty != menu.m_idFile)
        writer.WriteAttributeString("file_guid", menu.m_idFile.ToString());

      if (Guid.Empty != menu.m_idMenu)
        writer.WriteAttributeString("menu_guid", menu.m_idMenu.ToString());

      if (Guid.Empty != menu.m_idMenuItem)
        writer.WriteAttributeString("menu_item_guid", menu.m_idMenuItem.ToString());

      if (menu.m_bIsSeporator) 
        writer.WriteAttributeString("separator", menu.m_bIsSeporator.ToString());
    }

    /// <summary>
    /// Recursive: an item with a submenu is written as a nested rhino_menu from the submenu
    /// object's own fields, and any other item becomes an empty rhino_menu_item.
    /// </summary>
    private void WriteMenu(XmlWriter writer, MRuiCreateMenu menu)
    {
      WriteMenuStartElement(writer, "rhino_menu", menu);

      foreach (MRuiCreateMenu subMenu in menu.m_MenuItems)
      {
        if (null != subMenu.m_SubMenu)
          WriteMenu(writer, subMenu.m_SubMenu);
        else
        {
          WriteMenuStartElement(writer, "rhino_menu_item", subMenu);
          writer.WriteEndElement();
        }
      }

      writer.WriteEndElement();
    }

    /// <summary>
    /// Callback for FileWriter.WriteNew; it writes nothing when m_menus is null, otherwise one
    /// rhino_menus root holding each top-level menu.
    /// </summary>
    private void WriteNewHandler(XmlWriter writer)
    {
      if (null != m_menus)
      {
        writer.WriteStartElement("rhino_menus");
        foreach (MRuiCreateMenu menu in m_menus.m_MenuItems)
          WriteMenu(writer, menu);
        writer.WriteEndElement();
      }
    }

    private string FileName { get { return RhinoXmlUiRuiManager.RhinoMenuBitmapsFromMacroFileName; } }
    /// <summary>
    /// The temp file sits beside the real one, with "_temp" appended to the full name.
    /// </summary>
    private string TempFileName { get { return FileName + "_temp"; } }

    /// <summary>
    /// Visits node and all its descendants in the new document, copying macro data from the item
    /// with the same text path in doc, the old document. Items without text or marked as separators
    /// are skipped, but their children are still visited.
    /// </summary>
    private void ProcessNode(XmlNode rhinoMenusTemp, XmlNode node, XmlDocument doc)
    {
      if (null != node)
      {
        try
        {
          if (0 == string.Compare(node.Name, "rhino_menu_item", StringComparison.InvariantCultureIgnoreCase))
          {
            string text = string.Empty;
            if (StringParse.GetNodeAttributeString(node, "text", ref text) && !string.IsNullOrEmpty(text))
            {
              bool separator = false;
              StringParse.GetNodeAttributeBool(node, "separator", ref separator);
              if (!separator)
              {
                // Builds an absolute path such as
                // /rhino_menus/rhino_menu[@text='File']/rhino_menu_item[@text='Open'] to find the same item in
                // the old file. A text holding an apostrophe makes the XPath invalid; the catch
                // below reports it.
                string xPath = "/" + node.Name + "[@text='" + text + "']";

                // The walk stops at rhinoMenusTemp, so the root is added by name below.
                for (XmlNode p = node.ParentNode; p != rhinoMenusTemp && null != p; p = p.ParentNode)
                {
                  string pText = string.Empty;
                  // Ancestors without text are matched by element name alone.
                  bool hasText = StringParse.GetNodeAttributeString(p, "text", ref pText) && !string.IsNullOrEmpty(pText);
                  xPath = "/" + p.Name + (hasText ? "[@text='" + pText + "']" : string.Empty) + xPath;
                }

                xPath = "/" + rhinoMenusTemp.Name + xPath;

                // If the old file holds several items on the same path, the first one supplies the
                // data.
                XmlNode match = doc.SelectSingleNode(xPath);

                if (null != match)
                {
                  string macro_file = string.Empty;
                  string macro = string.Empty;

                  // Attributes are copied only when the old item has them; otherwise the new node
                  // stays unchanged.
                  if (StringParse.GetNodeAttributeString(match, "macro_file", ref macro_file))
                  {
                    SetNodeAttribute(node, "macro_file", macro_file);
                  }
                  if (StringParse.GetNodeAttributeString(match, "macro", ref macro))
                  {
                    SetNodeAttribute(node, "macro", macro);
                  }
                }
              }
            }
          }
        }
        catch (Exception ex)
        {
          Rhino.Runtime.HostUtils.ExceptionReport(ex);
        }

        // Children are visited outside the try, so an error on one item is reported without
        // stopping the walk below it.
        if (null != node.FirstChild)
          foreach (XmlNode child in node)
            ProcessNode(rhinoMenusTemp, child, doc);
      }
    }

    /// <summary>
    /// Sets an attribute, creating it only when the value is non-empty; an existing attribute is
    /// overwritten even by an empty value. A null node or one without an attributes collection is
    /// left alone.
    /// </summary>
    private void SetNodeAttribute(XmlNode node, string sAttr, string sValue)
    {
      XmlNode attr = (null == node || null == node.Attributes) ? null : node.Attributes.GetNamedItem(sAttr);
      if (null == attr && !string.IsNullOrEmpty(sValue) && null != node && null != node.OwnerDocument && null != node.Attributes)
      {
        XmlAttribute createAttr = node.OwnerDocument.CreateAttribute(sAttr);
        attr = node.Attributes.Append(createAttr);
      }
      if (null != attr)
      {
        attr.Value = sValue;
      }
    }

	  protected override Result RunCommand(RhinoDoc rhinodoc, RunMode mode)
	  {
      m_menus = new MRuiCreateMenu();
      RuiUtilities.GetRhinoMainMenus(ref m_menus);

      // With no menus captured, no file is written, but the dialog below is still shown.
      if (m_menus.m_MenuItems.Count > 0)
      {
        bool bExists = System.IO.File.Exists(FileName);

        // When a file exists, the new tree goes to the temp file so the old one can still be read
        // for merging.
        FileWriter.WriteNew(bExists ? TempFileName : FileName, System.Text.Encoding.UTF8, WriteNewHandler);

        if (bExists)
        {
          try
          {
            XmlDocument newMenuDoc = new XmlDocument();
            newMenuDoc.Load(TempFileName);
            // Selecting from the document node returns the root element, which WriteNewHandler
            // named rhino_menus.
            XmlNode rhinoMenusTemp = newMenuDoc.SelectSingleNode("rhino_menus");
            
            XmlDocument existingMenuDoc = new XmlDocument();
            existingMenuDoc.Load(FileName);
            XmlNode rhinoMenus = existingMenuDoc.SelectSingleNode("rhino_menus");

            if (null != rhinoMenusTemp && null != rhinoMenus)
            {
              foreach (XmlNode parent in rhinoMenusTemp)
              {
                ProcessNode(rhinoMenusTemp, parent, existingMenuDoc);
              }
            }

            // The backup is overwritten on each run; then the merged tree replaces the file and
            // the temp file is removed.
            File.Copy(FileName, FileName + "_bak", true);
            newMenuDoc.Save(FileName);
            File.Delete(TempFileName);
          }
          catch(Exception ex)
          {
            Rhino.Runtime.HostUtils.ExceptionReport(ex);
          }
        }
      }

      // Shown modally over the main window whatever happened above.
      AssignRhinoMenuBitmaps dlg = new AssignRhinoMenuBitmaps();
      dlg.ShowDialog(RhinoWindows.RhinoWinApp.MainWindow);
      dlg.Dispose();
      // Drops the tree so it is not held between runs.
      m_menus = null;

			return Result.Success;
		}
	}
}
