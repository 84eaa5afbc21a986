/*
 * Calls parse on the node and then on each following sibling in order. A null node does nothing.
 */
using System;
using Rhino.Collections;
using System.Xml;

namespace Rhino.UI.XML
{
  static class NodeIterator
  {
    public static void IterateSiblings(XmlNode node, Action<XmlNode> parse)
    {
      if (null != node)
      {
        for (XmlNode sib = node; null != sib; sib = sib.NextSibling)
        {
          parse(sib);
        }
      }
    }
  }
}
