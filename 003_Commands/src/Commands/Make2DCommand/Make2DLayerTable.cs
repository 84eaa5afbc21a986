using System;
using System.Collections.Generic;
using System.Reflection;
using Rhino;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.UI;

namespace Commands.Commands.Make2DCommand
{
  internal class Make2DLayerTable
  {
    static readonly Assembly g_assembly = typeof(Make2DLayerTable).Assembly;
    public OutputProperties OutputProperties { get; private set; }
    public bool                  ShowTangents      { get; private set; }
    public bool                  CreateHidden      { get; private set; }
    public bool                  CreateSceneSilhouette { get; private set; }

    readonly RhinoDoc m_doc;
    readonly string   m_layer_name;
    /// <summary>
    /// One parent layer index per curve type, indexed by the enum value, so the enum must stay
    /// within 0 to 12; -1 means not yet created.
    /// </summary>
    readonly int[]    m_layer_parent_index = new int[13];
    readonly SortedDictionary<Tuple<HiddenLineCurveOutputType, int>, int> m_li_map;

    public Make2DLayerTable(RhinoDoc doc, Make2DProperties props)
    {
      m_doc = doc;
      m_li_map = new SortedDictionary<Tuple<HiddenLineCurveOutputType, int>, int>();
      for (int i = 0; i <= 12; i++)
        m_layer_parent_index[i] = -1;
      OutputProperties = props.OutputProperties;
      ShowTangents = props.ShowTangents;
      CreateHidden = props.CreateHidden;
      CreateSceneSilhouette = props.CreateSceneSilhouette;
      m_layer_name = props.LayerName;
    }

    int FindOrAddLayer(string fullName, bool isHidden, int inputLayerIndex)
    {
      LayerTable tbl = m_doc.Layers;

      // An existing layer with the full path is reused as is, so its colour and linetype are never
      // changed here.
      int index = tbl.FindByFullPath(fullName, -1);
      if (index >= 0)
        return index;

      List<string> list_new_parts = new List<string>();
      List<int> list_new_parts_src = new List<int>();

      string current_fullname = fullName;
      Layer input_layer = null;
      if (inputLayerIndex >= 0)
        input_layer = tbl[inputLayerIndex];

      for (; ; )
      {
        // this is a top level layer name and it is not in the document, so add it

        string parent_name = Layer.GetParentName(current_fullname);
        // A name without a parent ends the walk; the remaining name is then created as a top-level
        // layer below.
        if (string.IsNullOrEmpty(parent_name))
          break;

        if (input_layer != null)
          list_new_parts_src.Add(input_layer.Index);
        else
          list_new_parts_src.Add(-1);

        // remove the last part of the fullname and add it to the top of new items
        string leaf_name = Layer.GetLeafName(current_fullname);
        // An empty leaf means the path cannot be split, so no layer is created.
        if (string.IsNullOrEmpty(leaf_name))
          return -1;
        list_new_parts.Add(leaf_name);

        // The walk climbs until it finds an existing ancestor; each missing level is queued as a
        // leaf name.
        index = tbl.FindByFullPath(parent_name, -1);
        if (index >= 0)
          break; // found our first existing parent

        current_fullname = parent_name;
        if (input_layer != null)
          input_layer = tbl.FindId(input_layer.ParentLayerId);
      }

      // Only reached when no ancestor exists, so the topmost queued level is added as a root
      // layer.
      if (index < 0)
      {
        // just in case we are adding a top level layer
        Layer layer = new Rhino.DocObjects.Layer { Name = current_fullname };
        layer.Color = ApplicationSettings.AppearanceSettings.DefaultLayerColor;
        index = tbl.Add(layer);
      }
      if (list_new_parts.Count > 0)
      {
        for (int i = list_new_parts.Count; i > 0 && index >= 0; i--)
        {
          // The leaf nearest the existing ancestor was added last, so taking the last entry
          // creates the hierarchy top-down; each created layer becomes the parent of the next.
          string new_name = list_new_parts[list_new_parts.Count - 1];
          if (!string.IsNullOrEmpty(new_name))
          {
            Layer parent_layer = tbl[index];
            Layer src_layer = null;
            // Source indices were recorded in the same order as the leaf names, so slot i-1 pairs
            // with the name being created.
            if (list_new_parts_src[i - 1] >= 0)
              src_layer = tbl[list_new_parts_src[i - 1]];

            Layer new_layer = new Rhino.DocObjects.Layer();

            if (src_layer != null)
              new_layer.CopyAttributesFrom(src_layer);
            else
              new_layer.Color = ApplicationSettings.AppearanceSettings.DefaultLayerColor;

            if (isHidden)
            {
              // Hidden layers are grey and dashed whatever the source layer's attributes were.
              new_layer.Color = System.Drawing.Color.FromArgb(255, 140, 140, 140);
              new_layer.PlotColor = System.Drawing.Color.FromArgb(255, 140, 140, 140);
              int hidden_ltindex = m_doc.Linetypes.Find(Localization.LocalizeString("Hidden", g_assembly, 807));
              // Falls back to the non-localized linetype name; if neither exists the linetype is
              // left unchanged.
              if (hidden_ltindex < 0)
                hidden_ltindex = m_doc.Linetypes.Find("Hidden");
              if (hidden_ltindex >= 0)
                new_layer.LinetypeIndex = hidden_ltindex;
            }

            new_layer.Name = new_name;
            new_layer.ParentLayerId = parent_layer.Id;

            // Set the above intent layers to be 0.5mm
            if (new_layer.Name.Equals(Localization.LocalizeString("SceneSilhouetteCurves", g_assembly, 801))
              || new_layer.Name.Equals(Localization.LocalizeString("ClippingPlaneIntersections", g_assembly, 810)))
            {
              new_layer.PlotWeight = 0.5;
            }

            index = tbl.Add(new_layer);
            // Removing the entry just used makes the next pass read the following leaf from the
            // end of the list.
            list_new_parts.RemoveAt(i - 1);
            if (list_new_parts_src.Count > i - 1)
              list_new_parts_src.RemoveAt(i - 1);
          }
        }
      }
      return index;
    }

    public int GetLayerIndex(int srcLayerInd, HiddenLineCurveOutputType otype)
    {
      // Without source-layer matching every source collapses to index 0, so one cache entry serves
      // each curve type.
      if (OutputProperties != OutputProperties.MaintainSourceLayers)
        srcLayerInd = 0;
      int new_li;

      Tuple<HiddenLineCurveOutputType, int> key = new Tuple<HiddenLineCurveOutputType, int>(otype, srcLayerInd);
      // A curve type counts as hidden when its enum value is even and below 8; such layers get the
      // grey dashed style.
      bool ishidden = (((int)otype & 1) == 0) && (int)otype < 8;

      // Layer indices are cached in the member SortedDictionary m_li_map.
      // The key is a tuple representing the HiddenLineCurveOutputType and source layer index.
      //
      // When first output of a given curve type is encountered, FindOrAddLayer() is called which
      // checks if the layer already exists and if not creates the necessary layer and parent
      // layers. The layer index is then stored in the member array m_layer_parent_index.
      //
      // In the future when a curve of the same type is output, FindOrAddLayer() is skipped
      // and the stored layer index is used with a lookup in the array.
      if (!m_li_map.ContainsKey(key))
      {
        // Create a layer based on the individual output type.
        if (m_layer_parent_index[(int)otype] < 0)
        {
          // Add parent layer. We need to create layers regardless of maintain source
          // for case of outlines which never maintains source.
          string final_name = m_layer_name;
          if (otype != HiddenLineCurveOutputType.None)
          {
            string suffix = Make2DProperties.GetLayerNames(otype);
            if (suffix.Length > 0)
            {
              final_name += Layer.PathSeparator;
              final_name += Make2DProperties.GetLayerNames(otype);
            }
          }
          // A parent index of -1 is stored when creation fails, and the check above then retries
          // on the next call.
          m_layer_parent_index[(int)otype] = FindOrAddLayer(final_name, ishidden, -1);
        }
        new_li = m_layer_parent_index[(int)otype];
        // The cache is only filled on this path; otherwise the parent index is returned and the
        // map lookup misses each time.
        if (OutputProperties == OutputProperties.MaintainSourceLayers
         && otype != HiddenLineCurveOutputType.Rectangle)
        {
          // Also create source layers as necessary
          LayerTable tbl = m_doc.Layers;
          // For example, parent "Make2D::Visible" with source "Walls::Doors" gives
          // "Make2D::Visible::Walls::Doors".
          string src_path = tbl[srcLayerInd].FullPath;
          string parent_path = tbl[new_li].FullPath;
          parent_path += Layer.PathSeparator;
          parent_path += src_path;

          new_li = FindOrAddLayer(parent_path, ishidden, srcLayerInd);
          m_li_map[key] = new_li;
        }
      }
      else
        m_li_map.TryGetValue(key, out new_li);
      return new_li;
    }
  }
}
