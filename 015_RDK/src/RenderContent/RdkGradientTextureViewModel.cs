/*
 * Backs the gradient texture's section with three properties: gradient type, custom curve and flip
 * alternate. DisplayData loads them from the content, and OnDataChanged asks for a reload whenever
 * a content parameter changes. UpdateDataSource and WriteGraphXML push edits back to selected
 * contents whose type matches m_type_id, each inside a named undo record and followed by a commit
 * of the selection.
 */
using RDK.Utilities;
using Rhino.UI;
using Rhino.Render;
using static Rhino.UI.Controls.DataSource;
using System.Runtime.InteropServices;

#pragma warning disable 1591
namespace RDK.RenderContent
{
  using RenderContent = Rhino.Render.RenderContent;

  [Guid("26C83091-B623-4D21-B4F6-792D520F4AC1")]
  class RdkGradientTextureViewModel : RdkSectionViewModel
  {
    #region Data Access

    #region GradientType
    public int? GradientType
    {
      get { return m_gradient_type; }
      set
      {
        if (m_gradient_type != value)
        {
          m_gradient_type = value;
          OnPropertyChanged(nameof(GradientType));
        }
      }
    }
    private int? m_gradient_type;
    #endregion

    #region CustomCurve
    /// <summary>
    /// Unlike the other setters, this one stores the value and raises PropertyChanged on every
    /// assignment, even when the value is unchanged.
    /// </summary>
    public bool? CustomCurve
    {
      get { return m_custom_curve; }
      set
      {
        m_custom_curve = value;
        OnPropertyChanged(nameof(CustomCurve));
      }
    }
    private bool? m_custom_curve;
    #endregion

    #region FlipAlternate
    public bool? FlipAlternate
    {
      get { return m_flip_alternate; }
      set
      {
        if (m_flip_alternate != value)
        {
          m_flip_alternate = value;
          OnPropertyChanged(nameof(FlipAlternate));
        }
      }
    }
    private bool? m_flip_alternate;
    #endregion
    // Return null as default, in an edge case
    public RenderContent RenderContent
    {
      // Returns the first content in the selection, or null when ri.First() finds none. The
      // iterator is disposed before returning.
      get
      {
        RenderContentCollection rcc = GetData(ProviderIds.ContentSelectionForSetParams, false, false) as RenderContentCollection;
        ContentCollectionIterator ri = rcc.Iterator();
        RenderContent rc = ri.First();
        ri?.Dispose();

        return rc;
      }
    }
    #endregion

    #region Constructor
    public RdkGradientTextureViewModel()
    {
      // Restricts the parameter writes below to gradient textures.
      m_type_id = ContentUuids.GradientTextureType;
    }
    #endregion

    #region Data methods
    public override void DisplayData()
    {
      // This load is superfluous
      if (LoadedEarlierInThisBroadcast())
        return; // saves doing LoadProfileFromFile() for every child on every section.

      UnRegisterControlEvents();

      try
      {
        // Values are read with control events switched off, and the finally block restores the
        // events even when a read throws.
        GradientType = this.GetValue<int>("gradient-type");
        CustomCurve = this.GetValue<bool>("custom-curve");
        FlipAlternate = this.GetValue<bool>("flip-alternate");
      }
      catch { }
      finally
      {
        RegisterControlEvents();
      }
    }

    public override void OnDataChanged(object sender, EventInfoArgs args)
    {
      base.OnDataChanged(sender, args);
      // After a parameter edit on the content, the displayed values are re-read so the controls
      // stay in step with it.
      if (args.DataType == ProviderIds.ContentParam)
      {
        RequestDisplayData();
      }
    }

    /// <summary>
    /// Communicate xml to content
    /// </summary>
    public void WriteGraphXML(string xml)
    {
      RenderContentCollection rcc = ContentSelectionForSetParamsWriter; // Create once. (Expensive)
      ContentCollectionIterator ri = rcc.Iterator();
      RenderContent rc = ri.First();

      // The curve XML goes into "custom-curve-data" on each matching content, and the commit
      // happens inside the named undo record.
      using (NewUndoHelper(Localization.LocalizeString("Custom graph changed", 2095)))
      {
        while (rc != null)
        {
          if (rc.TypeId.Equals(m_type_id))
            rc.SetParameter("custom-curve-data", xml);

          rc = ri.Next();
        }

        Commit(ProviderIds.ContentSelectionForSetParams);
      }
      ri?.Dispose();
    }

    protected override void UpdateDataSource(string memberName)
    {
      RenderContentCollection rcc = ContentSelectionForSetParamsWriter; // Create once. (Expensive)
      ContentCollectionIterator ri = rcc.Iterator();

      // CompareTo(...) == 0 matches the member name against each property name in turn.
      if (memberName.ToString().CompareTo(nameof(GradientType)) == 0)
      {
        RenderContent rc = ri.First();
        using (NewUndoHelper(Localization.LocalizeString("Gradient Texture Gradient Type change", 2096)))
        {
          while (rc != null)
          {
            if (rc.TypeId.Equals(m_type_id))
              rc.SetParameter("gradient-type", GradientType.Value);

            rc = ri.Next();
          }

          Commit(ProviderIds.ContentSelectionForSetParams);
        }
        ri?.Dispose();
      }

      if (memberName.ToString().CompareTo(nameof(FlipAlternate)) == 0)
      {
        RenderContent rc = ri.First();
        using (NewUndoHelper(Localization.LocalizeString("Dot Gradient FlipAlternate ON/Off", 2097)))
        {
          // A null FlipAlternate writes nothing and skips the commit.
          if (FlipAlternate.HasValue)
          {
            while (rc != null)
            {
              if (rc.TypeId.Equals(m_type_id))
                rc.SetParameter("flip-alternate", FlipAlternate.Value);

              rc = ri.Next();
            }

            Commit(ProviderIds.ContentSelectionForSetParams);
          }
        }
        ri?.Dispose();
      }

      if (memberName.ToString().CompareTo(nameof(CustomCurve)) == 0)
      {
        RenderContent rc = ri.First();
        using (NewUndoHelper(Localization.LocalizeString("Dot Gradient CustomCurve ON/Off", 2098)))
        {
          // A null CustomCurve skips the writes, but Commit below still runs inside the undo
          // scope.
          if (CustomCurve.HasValue)
          {
            while (rc != null)
            {
              if (rc.TypeId.Equals(m_type_id))
                rc.SetParameter("custom-curve", CustomCurve.Value);

              rc = ri.Next();
            }

          }
          Commit(ProviderIds.ContentSelectionForSetParams);
        } 
        ri?.Dispose();
      }
    }
    #endregion
  }
}
#pragma warning restore 1591
