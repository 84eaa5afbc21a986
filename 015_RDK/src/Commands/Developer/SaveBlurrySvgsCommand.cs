/*
 * Developer-only test command plus XML helpers. RunCommand renders an SVG icon resource to a small
 * bitmap and passes it through native DIB, System.Drawing and Eto bitmap conversions, saving a
 * numbered file after each stage in a desktop folder so the outputs can be compared. The other
 * methods test saving tree expansion state as XML. One pair walks an Eto tree, or the object
 * manager's head nodes, into nested elements under panels/_<panel id>/tree-nodes. Another pair
 * prints or flattens that XML. TextXmlDocDataSerialization chains these helpers and round-trips
 * the XML string through a 3dm binary archive.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using Eto.Forms;
using Rhino.FileIO;
using Rhino.ObjectManager;
using Rhino.DocObjects.Tables;
using Rhino.UI;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input.Custom;
using Rhino;

namespace RDK.Commands.Developer
{
  [CommandStyle(Style.Hidden)]
  public class SaveBlurrySvgsCommand : Rhino.Commands.Command
  {
    public override string EnglishName => "TestBlurrySvgs";

    /// <summary>
    /// Post-order walk that emits an element, named by the item's string Tag, only for items that
    /// lead to expanded content. An item whose children produced elements wraps them. An expanded
    /// item with children that produced nothing is added as an empty element. Leaves and collapsed
    /// items with nothing below add nothing. With the tree built in TestXmlHandling the result is
    /// Layer1/Layer2/{Layer3, Layer6}: Layer5 and Layer7 are leaves, Layer4 is collapsed, and
    /// collapsed Layer2 still appears because it wraps Layer3 and Layer6.
    /// </summary>
    void TravelBackwardsThroughTree(XmlDocument xml_doc, TreeGridItem node, List<XmlNode> xml_nodes)
    {
      if (null == node)
        return;

      var child_xml_nodes = new List<XmlNode>();
      foreach( TreeGridItem child_item in node.Children )
        TravelBackwardsThroughTree(xml_doc, child_item, child_xml_nodes);
      if( child_xml_nodes.Count > 0 )
      {
        // The Tag string becomes the element name, so it has to be a valid XML name.
        var xml_node = xml_doc.CreateElement((node as GridItem).Tag as string);
        foreach (var child_xml_node in child_xml_nodes)
          xml_node.AppendChild(child_xml_node);

        // Clearing replaces whatever the caller's list already held, so afterwards it contains
        // only this item's element.
        xml_nodes.Clear();
        xml_nodes.Add(xml_node);
      }
      else if( node.Children.Count > 0 && node.Expanded)
        xml_nodes.Add(xml_doc.CreateElement((node as GridItem).Tag as string));

      // Logged after the children are visited, so output runs bottom-up, e.g. Layer5, Layer4,
      // Layer3, Layer7, Layer6, Layer2, Layer1.
      RhinoApp.WriteLine("++++++ Node: {0}", (node as GridItem).Tag as string);
    }

    /// <summary>
    /// Same steps and output as TravelBackwardsThroughTree.
    /// </summary>
    void TravelBackwardsThroughTreeX(XmlDocument xml_doc, TreeGridItem node, List<XmlNode> xml_nodes)
    {
      if (null == node)
        return;

      var child_xml_nodes = new List<XmlNode>();
      foreach (TreeGridItem child_item in node.Children)
        TravelBackwardsThroughTreeX(xml_doc, child_item, child_xml_nodes);
      if (child_xml_nodes.Count > 0)
      {
        var xml_node = xml_doc.CreateElement((node as GridItem).Tag as string);
        foreach (var child_xml_node in child_xml_nodes)
          xml_node.AppendChild(child_xml_node);

        xml_nodes.Clear();
        xml_nodes.Add(xml_node);
      }
      else if (node.Children.Count > 0 && node.Expanded)
        xml_nodes.Add(xml_doc.CreateElement((node as GridItem).Tag as string));

      RhinoApp.WriteLine("++++++ Node: {0}", (node as GridItem).Tag as string);
    }

    /// <summary>
    /// Recursively logs every node name depth-first, parent before its children.
    /// </summary>
    void PrinXmlNodes(XmlNodeList nodes)
    {
      if (null == nodes)
        return;

      foreach( var node_obj in nodes )
      {
        var node = node_obj as XmlNode;
        if (null == node)
          continue;

        string name = node.Name;
        // Drops the first character, which for the id elements is the "_" prefix added when they
        // were created.
        name = name.Remove(0, 1);
        RhinoApp.WriteLine("****** Xml Node: {0}", name);

        PrinXmlNodes(node.ChildNodes);
      }
    }

    /// <summary>
    /// Flattens the XML into slash-separated paths, one per node at any depth, parent before
    /// children, e.g. panels, panels/_&lt;id&gt;, panels/_&lt;id&gt;/tree-nodes, then each tree
    /// node's path below that.
    /// </summary>
    void ExpandedNodesFromXml(XmlNodeList xml_nodes, string prefix, List<string> nodes)
    {
      foreach (var item in xml_nodes)
      {
        var node = item as XmlNode;
        if (null == node)
          continue;

        nodes.Add(prefix + node.Name);
        ExpandedNodesFromXml(node.ChildNodes, prefix + node.Name + "/", nodes);
      }
    }

    /// <summary>
    /// Recursively mirrors an object manager node's children as nested elements named "_" plus the
    /// child Id. The prefix keeps the name valid when an id starts with a digit, which XML element
    /// names may not. A child with a null or empty Id is skipped together with its whole subtree.
    /// </summary>
    void ExpandedNodeFromXml(XmlDocument xml_doc, XmlNode xml_node, ObjectManagerNode node)
    {
      if (null == node)
        return;

      var children = node.Children;
      if (null == children)
        return;

      foreach (var child_node in children)
      {
        var id = child_node.Id;
        if (string.IsNullOrEmpty(id))
          continue;

        var new_xml_node = xml_node.AppendChild(xml_doc.CreateElement("_" + child_node.Id));

        ExpandedNodeFromXml(xml_doc, new_xml_node, child_node);
      }
    }

    /// <summary>
    /// Builds panels/_&lt;panel id&gt;/tree-nodes and adds one element per object manager head
    /// node, each filled in by ExpandedNodeFromXml. It needs an empty document, because an
    /// XmlDocument allows only one root element.
    /// </summary>
    void TestExtensionsToXml(RhinoDoc doc, XmlDocument xml_doc)
    {
      var panel_id = new Guid("3AFD2E7C-0789-4776-94DE-0E67912FD6AA");

      xml_doc.CreateComment("Object Manager UI data");
      XmlNode root_node = xml_doc.AppendChild(xml_doc.CreateElement("panels"));
      XmlNode panel_node = root_node.AppendChild(xml_doc.CreateElement("_" + panel_id.ToString()));

      XmlNode tree_node = panel_node.AppendChild(xml_doc.CreateElement("tree-nodes"));

      var head_nodes = ObjectManager.HeadNodes;
      foreach (var head_node in head_nodes)
      {
        var xml_node = tree_node.AppendChild(xml_doc.CreateElement("_" + head_node.Id.ToString()));
        ExpandedNodeFromXml(xml_doc, xml_node, head_node);

        // Each head node is disposed only after its subtree has been written.
        head_node.Dispose();
      }
    }

    /// <summary>
    /// Same XML layout as TestExtensionsToXml, but filled from a fixed seven-item Eto tree through
    /// TravelBackwardsThroughTree instead of from live object manager nodes.
    /// </summary>
    void TestXmlHandling(RhinoDoc doc, XmlDocument xml_doc)
    {
      var panel_id = new Guid("3AFD2E7C-0789-4776-94DE-0E67912FD6AA");

      var ctrl = new TreeGridItemCollection();
      TreeGridItem layer1 = new TreeGridItem(new object[] { "Layer1" }) { Tag = "Layer1", Expanded = true };
      TreeGridItem layer2 = new TreeGridItem(new object[] { "Layer2" }) { Tag = "Layer2", Expanded = false };
      TreeGridItem layer3 = new TreeGridItem(new object[] { "Layer3" }) { Tag = "Layer3", Expanded = true };
      TreeGridItem layer4 = new TreeGridItem(new object[] { "Layer4" }) { Tag = "Layer4", Expanded = false };
      TreeGridItem layer5 = new TreeGridItem(new object[] { "Layer5" }) { Tag = "Layer5", Expanded = true };
      TreeGridItem layer6 = new TreeGridItem(new object[] { "Layer6" }) { Tag = "Layer6", Expanded = true };
      TreeGridItem layer7 = new TreeGridItem(new object[] { "Layer7" }) { Tag = "Layer7", Expanded = true };

      layer1.Children.Add(layer2);
      layer2.Children.Add(layer3);
      layer3.Children.Add(layer4);
      layer4.Children.Add(layer5);
      layer2.Children.Add(layer6);
      layer6.Children.Add(layer7);

      ctrl.Add(layer1);

      xml_doc.CreateComment("Object Manager UI data");
      XmlNode root_node = xml_doc.AppendChild(xml_doc.CreateElement("panels"));
      XmlNode panel_node = root_node.AppendChild(xml_doc.CreateElement("_" + panel_id.ToString()));

      XmlNode tree_node = panel_node.AppendChild(xml_doc.CreateElement("tree-nodes"));

      var xml_nodes = new List<XmlNode>();
      foreach( var item in ctrl )
        TravelBackwardsThroughTree(xml_doc, item as TreeGridItem, xml_nodes);

      if( xml_nodes.Count > 0 )
      {
        foreach (var xml_node in xml_nodes)
          tree_node.AppendChild(xml_node);
      }
    }

    /// <summary>
    /// Round-trip check: builds the object manager XML and logs its names and paths. It then writes
    /// OuterXml to a 3dm archive, reads it back and logs the reloaded names, so the two name
    /// listings can be compared.
    /// </summary>
    void TextXmlDocDataSerialization(RhinoDoc doc)
    {
      var xml_doc = new XmlDocument();
      TestExtensionsToXml(doc, xml_doc);
      PrinXmlNodes(xml_doc.ChildNodes);

      var expanded_nodes = new List<string>();
      ExpandedNodesFromXml(xml_doc.ChildNodes, "", expanded_nodes);
      foreach (var node in expanded_nodes)
        RhinoApp.WriteLine("------ Extended Node: {0}", node);

      var archiveOut = new BinaryArchiveFile(@"C:\Users\user-pc\Desktop\XmlNodes.3dm", BinaryArchiveMode.Write3dm);
      archiveOut.Open();
      // The reader consumes the chunk version before the string, in the same order they are
      // written here.
      archiveOut.Writer.Write3dmChunkVersion(3, 8);
      archiveOut.Writer.WriteString(xml_doc.OuterXml);
      archiveOut.Close();

      var archiveIn = new BinaryArchiveFile(@"C:\Users\user-pc\Desktop\XmlNodes.3dm", BinaryArchiveMode.Read3dm);
      archiveIn.Open();
      archiveIn.Reader.Read3dmChunkVersion(out int major_version, out int minor_version);
      var string_data = archiveIn.Reader.ReadString();
      archiveIn.Close();

      // LoadXml replaces the document's whole content with the string read back.
      xml_doc.LoadXml(string_data);
      PrinXmlNodes(xml_doc.ChildNodes);
    }

    /// <summary>
    /// Developer test command to save blurry SVGs out.
    /// </summary>
    /// <param name="doc">Current RhinoDoc</param>
    /// <param name="mode">Command execution mode</param>
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      // width is used for both dimensions, giving a 16 by 16 bitmap; type is only appended as each
      // file's extension.
      int width = 16;
      string type = "bmp";
      string svgString = Rhino.UI.ImageResources.SvgFromResourceId(Rhino.Resources.ResourceIds.Svg_namedItemSaveHotSvg, typeof(ImageResources).Assembly);
      if (string.IsNullOrEmpty(svgString))
        return Result.Cancel;

      // Every failure check returns Cancel before the folder is created, so a failed run leaves
      // nothing on disk.
      var bm = Rhino.UI.DrawingUtilities.BitmapFromSvg(svgString, width, width, false);
      if (null == bm)
        return Result.Cancel;

      // GetHbitmap creates a GDI bitmap handle from the managed bitmap, which is the form the
      // native DIB setter takes.
      var hBITMAP = bm.GetHbitmap();
      if (IntPtr.Zero == hBITMAP)
        return Result.Cancel;

      var pDib = UnsafeNativeMethods.CRhinoDib_New();
      if( IntPtr.Zero == pDib )
        return Result.Cancel;

      UnsafeNativeMethods.CRhinoDib_SetFromHBitmap(pDib, hBITMAP, true);
      string directory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + "\\RH-69987";
      // CreateDirectory does nothing if the folder already exists, so repeated runs reuse the same
      // folder.
      System.IO.Directory.CreateDirectory(directory);

      UnsafeNativeMethods.CRhinoDib_WriteToFile(pDib, directory + "\\01_SystemBitmapToCRhinoDib." + type);


      // Converts the native DIB back to a System.Drawing bitmap and replaces bm, so the second and
      // third files show what survived the round trip.
      bm = Rhino.Runtime.InteropWrappers.RhinoDib.ToBitmap(pDib, true);
      bm.Save(directory + "\\02_CRhinoDibToSystemBitmap." + type);


      var etoBitmap = bm.ToEto();
      // The Eto save uses the PNG format passed here, whatever the extension says.
      etoBitmap.Save(directory + $"\\03_SystemBitmapToEtoBitmap." + type, Eto.Drawing.ImageFormat.Png);
      return Result.Success;
    }
  }

}
