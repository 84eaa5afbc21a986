/*
 * Wraps page drawing so that each Rhino object's output lands inside PDF optional content groups
 * for its layer and for all of that layer's parents, then builds the document's layer panel from
 * the groups that were used. BeginPage hooks the display pipeline's per-object events and a named
 * callback. SetCurrentLayer opens and closes nested groups on the page graphics through a stack,
 * and EndPage closes every open group and unhooks. Groups are cached per layer index in _ocgDict
 * and reused across pages. After the last page, AddLayersToPdf turns that cache into a display
 * tree ordered by layer sort index through LayerNode.Build.
 */
using System;
using System.Collections.Generic;
using Rhino;
using Rhino.Runtime;
using Xfinium.Pdf.Graphics;
using Xfinium.Pdf.Graphics.OptionalContent;

namespace ExportPDF
{
    /// <summary>
    /// One node of the layer forest: a Rhino layer index and the child nodes beneath it, kept in
    /// the order they were first added.
    /// </summary>
    class LayerNode
    {
        public int LayerIndex { get; set; }
        public List<LayerNode> Children { get; set; } = new List<LayerNode>();

        /// <summary>
        /// Orders the cached layers by ascending Layer.SortIndex and inserts the path from each
        /// one's top-level ancestor down to it. List.Sort is unstable, so layers with equal
        /// SortIndex keep no guaranteed order. The returned list holds only the top-level nodes.
        /// </summary>
        public static List<LayerNode> Build(Dictionary<int, NodeData> dict, RhinoDoc doc)
        {
            var nodes = new List<NodeData>(dict.Values);

            // Sort layer nodes by sort index
            nodes.Sort((NodeData a, NodeData b) =>
            {
                var aa = a.Layer.SortIndex;
                var bb = b.Layer.SortIndex;
                if (aa < bb)
                    return -1;
                else if (aa > bb)
                    return 1;
                return 0;
            });
            // The builder does all insertion in its constructor, so its roots are complete as soon
            // as it exists.
            var builder = new NodeBuilder(nodes, doc);
            return builder._roots;
        }

        private class NodeBuilder
        {
            public List<LayerNode> _roots = new List<LayerNode>();
            public NodeBuilder(List<NodeData> nodes, RhinoDoc doc)
            {
                foreach (var node in nodes)
                {
                    AddNode(node.Layer, doc);
                }
            }

            /// <summary>
            /// Walks parent ids upward until FindId returns null, then merges the resulting
            /// root-to-layer path into the forest, reusing any node already present at each level.
            /// For example, layer C under B under A gives indexes {A, B, C}. If A and B already
            /// exist, only C is appended under B, and adding the same layer twice changes nothing.
            /// </summary>
            void AddNode(Rhino.DocObjects.Layer layer, RhinoDoc doc)
            {
                var stack = new Stack<int>();

                while (layer != null)
                {
                    stack.Push(layer.Index);
                    layer = doc.Layers.FindId(layer.ParentLayerId);
                }

                // Stack.ToArray returns items in pop order, so indexes[0] is the top-level
                // ancestor and the last entry is the layer itself.
                var indexes = stack.ToArray();

                // search or add
                LayerNode layerNode = null;
                foreach (var root in _roots)
                {
                    if (root.LayerIndex == indexes[0])
                    {
                        layerNode = root;
                        break;
                    }
                }
                if (layerNode == null)
                {
                    layerNode = new LayerNode { LayerIndex = indexes[0] };
                    _roots.Add(layerNode);
                }

                // Each later index is looked up only among the children of the node matched for
                // the index before it.
                LayerNode nodeParent = layerNode;

                // create optional content layer
                for (int i = 1; i < indexes.Length; i++)
                {
                    LayerNode childNode = null;
                    int layerIndex = indexes[i];

                    // search child in optioncontent
                    foreach (var child in nodeParent.Children)
                    {
                        if (layerIndex == child.LayerIndex)
                        {
                            childNode = child;
                            break;
                        }
                    }

                    if (childNode == null)
                    {
                        childNode = new LayerNode { LayerIndex = layerIndex };
                        nodeParent.Children.Add(childNode);
                    }
                    nodeParent = childNode;
                }
            }
        }
    }

    /// <summary>
    /// Holds per-export state: the target PDF, the current page's graphics and writer, the cache of
    /// groups by layer index, and the stack of groups currently open on the page.
    /// </summary>
    class OptionalContent
    {
        Xfinium.Pdf.PdfFixedDocument _pdfDocument;
        PdfPageGraphics _graphics;
        PdfPageWriter _pageWriter;
        bool _eventsAttached = false;
        RhinoDoc _rhinoDoc;
        Dictionary<int, NodeData> _ocgDict = new Dictionary<int, NodeData>();
        /// <summary>
        /// Each entry pairs a layer index with its open group. The bottom entry is a top-level
        /// layer and each entry above it is a child of the one below, mirroring the nested
        /// BeginOptionalContentGroup calls.
        /// </summary>
        Stack<Tuple<int, PdfOptionalContentGroup>> _currentStack = new Stack<Tuple<int, PdfOptionalContentGroup>>();

        public OptionalContent(Xfinium.Pdf.PdfFixedDocument pdf, RhinoDoc rhinoDoc)
        {
            _pdfDocument = pdf;
            _rhinoDoc = rhinoDoc;
        }

        // Initializes or resets state for the start of a new Page.
        // Should be called before drawing the content for a page.
        public void BeginPage(PdfPageWriter pageWriter, PdfPageGraphics graphics)
        {
            // Graphics and writer are replaced on every page, but the group cache is not, so a
            // layer keeps one group for the whole document.
            _graphics = graphics;
            _pageWriter = pageWriter;
            if(_pdfDocument.OptionalContentProperties == null)
                _pdfDocument.OptionalContentProperties = new PdfOptionalContentProperties();
            // The flag stops a second subscription if BeginPage runs again before EndPage.
            if (!_eventsAttached)
            {
                Rhino.Display.DisplayPipeline.PreDrawObject += DisplayPipeline_PreDrawObject;
                Rhino.Display.DisplayPipeline.PostDrawObject += DisplayPipeline_PostDrawObject;
                HostUtils.RegisterNamedCallback("ExportPDF:SetCurrentLayer", SetCurrentLayerCallback);
                _eventsAttached = true;
            }
        }

        // Clean up state and set the current layer to null
        public void EndPage(RhinoDoc rhinoDoc)
        {
            Rhino.Display.DisplayPipeline.PreDrawObject -= DisplayPipeline_PreDrawObject;
            Rhino.Display.DisplayPipeline.PostDrawObject -= DisplayPipeline_PostDrawObject;
            _eventsAttached = false;
            HostUtils.RemoveNamedCallback("ExportPDF:SetCurrentLayer");
            // Closing every open group here keeps the page's begin and end group calls balanced
            // before the caller finishes the page.
            SetCurrentLayer(null, rhinoDoc);
            // Save for future use
            _rhinoDoc = rhinoDoc;
        }

        /// <summary>
        /// Needs both a document serial number and a layer index. The call is silently ignored when
        /// either is missing or when the document or layer can't be found.
        /// </summary>
        private void SetCurrentLayerCallback(object sender, NamedParametersEventArgs args)
        {
            if (!args.TryGetUnsignedInt("documentSerialNumber", out uint serial))
                return;
            if (args.TryGetInt("layerIndex", out int index))
            {
                var doc = RhinoDoc.FromRuntimeSerialNumber(serial);
                var layer = doc?.Layers.FindIndex(index);
                if (doc != null && layer != null)
                    SetCurrentLayer(layer, doc);
            }
        }

        // This method must be called after the last page has been drawn to
        // add the list of PDF optional content group (OCG) layers to the
        // PDF document
        public void AddLayersToPdf()
        {
            // Adds nothing if no document was supplied at construction.
            if (_rhinoDoc == null)
                return;
            // Build a tree of LayerNodes starting from the root node.
            List<LayerNode> layertreeNodes = LayerNode.Build(_ocgDict, _rhinoDoc);

            // Recursively add the Layer Nodes to PDF optional content
            for (int i = 0; i < layertreeNodes.Count; i++)
            {
                LayerNode layerNode = layertreeNodes[i];
                PdfOptionalContentGroup ocg = null;
                // SetCurrentLayer caches every layer of each chain it opens, so this lookup finds
                // the group used on the pages; the new group below covers any index missing from
                // the cache.
                if (_ocgDict.TryGetValue(layerNode.LayerIndex, out NodeData v))
                    ocg = v.OCG;
                if (ocg == null)
                {
                    var layer = _rhinoDoc.Layers.FindIndex(layerNode.LayerIndex);
                    ocg = new PdfOptionalContentGroup
                    {
                        Name = layer.Name
                    };
                }
                // Reusing the same group object ties this panel entry to the content marked with
                // it on the pages.
                var ocgNode = new PdfOptionalContentDisplayTreeNode(ocg);
                _pdfDocument.OptionalContentProperties.DisplayTree.Nodes.Add(ocgNode);
                BuildTree(ocgNode, layerNode, _rhinoDoc);
            }
        }

        /// <summary>
        /// Makes the open groups match the given layer's chain. Nothing changes if the layer is
        /// already on top, or if both the layer and the stack are empty. Otherwise groups are
        /// popped and ended until the layer is found on the stack or the stack is empty; in the
        /// empty case the whole chain is begun again. Moving from A/B/C to A/D ends C, B and A,
        /// then begins A and D. Moving from A/B/C to A ends only C and B. Passing null ends
        /// everything.
        /// </summary>
        private void SetCurrentLayer(Rhino.DocObjects.Layer layer, RhinoDoc doc)
        {
            int currentLayerIndex = -1;
            if (_currentStack.Count > 0)
                currentLayerIndex = _currentStack.Peek().Item1;

            // If current layer is already null then don't need to pop off
            // whole stack
            if (currentLayerIndex == -1 && layer == null)
                return;

            // If the layer is same then don't change
            if (layer != null && currentLayerIndex == layer.Index)
                return;

            while (_currentStack.Count > 0)
            {
                if (layer != null)
                {
                    var peek = _currentStack.Peek();
                    if (peek.Item1 == layer.Index)
                        return;
                }
                _currentStack.Pop();
                _graphics.EndOptionalContentGroup();
            }
            if (layer == null)
                return;

            // Groups are created on first use, named after the layer and cached. The chain is
            // begun root first, so each child group nests inside its parent.
            var layerChain = GetLayerChain(layer, doc);
            foreach (var layerIndex in layerChain)
            {
                if(!_ocgDict.TryGetValue(layerIndex, out NodeData node))
                {
                    node = new NodeData();
                    node.Layer = doc.Layers.FindIndex(layerIndex);
                    node.OCG = new PdfOptionalContentGroup();
                    node.OCG.Name = node.Layer.Name;
                    _ocgDict.Add(layerIndex, node);
                }
                _graphics.BeginOptionalContentGroup(node.OCG);
                _currentStack.Push(new Tuple<int, PdfOptionalContentGroup>(layerIndex, node.OCG));
            }
        }

        /// <summary>
        /// Returns layer indexes from the top-level ancestor down to the layer itself, following
        /// parent ids until FindId gives null.
        /// </summary>
        static int[] GetLayerChain(Rhino.DocObjects.Layer layer, RhinoDoc doc)
        {
            var chain = new List<int>();
            while (layer!=null)
            {
                chain.Add(layer.Index);
                layer = doc.Layers.FindId(layer.ParentLayerId);
            }
            chain.Reverse();

            return chain.ToArray();
        }

        // Use the current object's layer as the current layer to add to
        // PDF optional content group (OCG)
        private void DisplayPipeline_PreDrawObject(object sender, Rhino.Display.DrawObjectEventArgs e)
        {
            // Runs before each object draws and switches the open groups to that object's layer.
            // It does nothing until a page's graphics have been set.
            var rhObj = e.RhinoObject;
            if (rhObj != null && _graphics != null)
            {
                var layer = e.RhinoDoc.Layers.FindIndex(rhObj.Attributes.LayerIndex);
                SetCurrentLayer(layer, e.RhinoDoc);
            }
        }

        /// <summary>
        /// Runs after each object draws, flushing the display and the page writer. This object's
        /// output is therefore emitted before the next object's PreDrawObject can change the open
        /// groups.
        /// </summary>
        private void DisplayPipeline_PostDrawObject(object sender, Rhino.Display.DrawObjectEventArgs e)
        {
            e.Display.Flush();
            if (_pageWriter != null)
                _pageWriter.FlushHelper();
        }

        /// <summary>
        /// Recursively mirrors the layer node's children under the PDF tree node, reusing cached
        /// groups as AddLayersToPdf does, so the panel nests like the Rhino layer tree.
        /// </summary>
        private void BuildTree(PdfOptionalContentDisplayTreeNode treeNode, LayerNode layernode, RhinoDoc doc)
        {
            for (int i = 0; i < layernode.Children.Count; i++)
            {
                LayerNode child = layernode.Children[i];
                PdfOptionalContentGroup ocg = null;
                if (_ocgDict.TryGetValue(child.LayerIndex, out NodeData v))
                    ocg = v.OCG;
                if (ocg == null)
                {
                    var layer = doc.Layers.FindIndex(child.LayerIndex);
                    ocg = new PdfOptionalContentGroup
                    {
                        Name = layer.Name
                    };
                }
                var childNode = new PdfOptionalContentDisplayTreeNode(ocg);
                treeNode.Nodes.Add(childNode); 
                BuildTree(childNode, child, doc);
            }
        }

    }
}
