/*
 * Holds the blend factor and texture-on state for the blend texture section and writes them to
 * render contents. DisplayData fills both from the "blend-factor" and "texture-on" parameters; a
 * null value can mean the selected contents differ. Setters raise OnPropertyChanged only on a real
 * change. UpdateDataSource, given a property name, writes that value to each selected content
 * whose type is the blend texture and commits the selection. SetTextureOn targets contents by id
 * through the lookup instead.
 */
using Rhino.Render;
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using static Rhino.UI.Controls.DataSource;
using Rhino.Render.DataSources;
using RDK.Utilities;

namespace RDK.RenderContent
{
  #region Slider Link to Blend texture amount
  [System.Runtime.InteropServices.Guid("D464DA6E-FE03-49DC-8865-02779887987C")]
  class RdkBlendTextureViewModel : RdkSectionViewModel
  {
    #region Fields
    private double? m_blend_factor;
    private bool? m_texture_on;
    #endregion

    #region Properties
    public bool? TextureOn
    {
      get => m_texture_on;
      set
      {
        if (value != m_texture_on)
        {
          m_texture_on = value;
          OnPropertyChanged(nameof(TextureOn));
        }
      }
    }
    /// <summary>
    /// A change to or from null compares directly; two non-null values that Equals4DigitPrecision
    /// treats as equal raise no notification.
    /// </summary>
    public double? BlendFactor
    {
      get => m_blend_factor;
      set
      {
        if (value == null || m_blend_factor == null)
        {
          if (m_blend_factor != value)
          {
            m_blend_factor = value;
            OnPropertyChanged(nameof(BlendFactor));
          }
        }
        else if (!RdkUtilities.Equals4DigitPrecision((double)value, (double)m_blend_factor))
        {
          m_blend_factor = value;
          OnPropertyChanged(nameof(BlendFactor));
        }
      }
    }
    #endregion

    #region Constructor
    public RdkBlendTextureViewModel() : base()
    {
      m_type_id = ContentUuids.BlendTextureType;
    }
    #endregion

    #region Display and Update data

    public override void DisplayData()
    {
      UnRegisterControlEvents();
      try
      {
        BlendFactor = this.GetValue<double>("blend-factor");
        TextureOn = this.GetValue<bool>("texture-on");
      }
      catch { }
      finally
      {
        RegisterControlEvents();
      }
    }
    /// <summary>
    /// Ids that the lookup cannot find, and contents of other types, are skipped. Nothing is
    /// written while TextureOn is null, but the lookup is still committed whenever the writer
    /// exists, all inside one undo step.
    /// </summary>
    public void SetTextureOn(bool on, List<Guid> parent_contents_id)
    {
      using (var undo = this.NewUndoHelper(Rhino.UI.Localization.LocalizeString("Texture On/Off changed", 345)))
      {
        var lookup = RenderContentLookupWriter;
        if (lookup != null)
        {
          foreach (Guid node_id in parent_contents_id)
          {
            var node = lookup.LookUpContent(node_id);
            if (node != null)
            {
              if (TextureOn != null)
              {
                if (node.TypeId.Equals(m_type_id))
                {
                  node.SetParameter("texture-on", on);
                }
              }
            }
          }
          Commit(ProviderIds.ContentLookup);
        }
      }
    }
    protected override void UpdateDataSource(string memberName)
    {
      var set = ContentSelectionForSetParamsWriter;

      // UndoRecord for Undo/Redo to be enabled in the Panels.
      var i = set.Iterator();

      if (memberName.ToString().CompareTo(nameof(BlendFactor)) == 0)
      {
        var content = i.First();
        while (content != null)
        {
          if (content.TypeId.Equals(m_type_id))
          {
            content.SetParameter("blend-factor", BlendFactor);
          }
          content = i.Next();
        }
        Commit(ProviderIds.ContentSelectionForSetParams);
        i?.Dispose();
      }

      if (memberName.ToString().CompareTo(nameof(TextureOn)) == 0)
      {
        var content = i.First();
        using (var undo = this.NewUndoHelper(Rhino.UI.Localization.LocalizeString("Texture On/Off changed", 345)))
        {
          // With TextureOn null the contents are left untouched, though the selection is still
          // committed inside the undo helper.
          if (TextureOn != null)
          {
            while (content != null)
            {
              if (content.TypeId.Equals(m_type_id))
              {
                content.SetParameter("texture-on", (bool)TextureOn);
              }
              content = i.Next();
            }
          }
          Commit(ProviderIds.ContentSelectionForSetParams);
        }
        i?.Dispose();
      }
    }
    #endregion
  }
  #endregion
}
