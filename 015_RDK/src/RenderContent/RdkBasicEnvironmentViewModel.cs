/*
 * Shows and edits a basic environment's background projection, its texture child's azimuth and its
 * intensity multiplier across the current content selection. DisplayData runs CheckSectionState to
 * read values and decide which sections to hide, then syncs Child from the first selected content.
 * It does this with control events unregistered, and re-registers them in a finally block.
 * UpdateDataSource receives a changed member name and writes that one value into each selected
 * content or its texture child, then commits. OnDataChanged triggers a refresh when a child of a
 * selected content reports a parameter change.
 */
using Rhino.Render.DataSources;
using System;
using System.Xml.Serialization;

using Rhino.Render;
using static Rhino.UI.Controls.DataSource;

using RDK.Utilities;


namespace RDK.RenderContent
{
  using SDK = Rhino.UI.Localization;

  [System.Runtime.InteropServices.Guid("DC8B4EBF-923C-4C1C-BFF5-B6E0C8A0457A")]
  class RdkBasicEnvironmentViewModel : RdkSectionViewModel
  {
    private string m_projection;
    /// <summary>
    /// Null is a distinct state here: the setters below store and notify on any change between null
    /// and a number.
    /// </summary>
    private double? m_azimuth, m_multiplier;
    private bool m_rotation_section_hidden, m_intensity_section_hidden;

    private Rhino.Render.RenderContent m_child;
    public Rhino.Render.RenderContent Child
    {
      get { return m_child; }
      set
      {
        // Unlike the other properties, Child raises a notification even when the same value is
        // assigned again.
        m_child = value;
        OnPropertyChanged("Child");
      }
    }

    public bool RotationSectionHidden
    {
      get { return m_rotation_section_hidden; }
      set
      {
        if (m_rotation_section_hidden != value)
        {
          m_rotation_section_hidden = value;
          OnPropertyChanged("RotationSectionHidden");
        }
      }
    }
    public bool IntensitySectionHidden
    {
      get { return m_intensity_section_hidden; }
      set
      {
        if (m_intensity_section_hidden != value)
        {
          m_intensity_section_hidden = value;
          OnPropertyChanged("IntensitySectionHidden");
        }
      }
    }

    public double? Multiplier
    {
      get { return m_multiplier; }
      set
      {
        // When old and new values are both present, values that Equals4DigitPrecision judges equal
        // are ignored: nothing is stored and no notification is raised. Any change to or from null
        // goes through the plain inequality branch instead.
        if ((value != null) && (m_multiplier != null))
        {
          if (!RdkUtilities.Equals4DigitPrecision((double)value, (double)m_multiplier))
          {
            m_multiplier = value;
            OnPropertyChanged("Multiplier");
          }
        }
        else
        {
          if (value != m_multiplier)
          {
            m_multiplier = value;
            OnPropertyChanged("Multiplier");
          }
        }
      }
    }
    public double? Azimuth
    {
      get { return m_azimuth; }
      set
      {
        // Same comparison rule as Multiplier: near-equal values keep the stored azimuth and raise
        // no notification.
        if ((value != null) && (m_azimuth != null))
        {
          if (!RdkUtilities.Equals4DigitPrecision((double)value, (double)m_azimuth))
          {
            m_azimuth = value;
            OnPropertyChanged("Azimuth");
          }
        }
        else 
        {
          if (value != m_azimuth)
          {
            m_azimuth = value;
            OnPropertyChanged("Azimuth");
          }
        }
      }
    }
    public string Projection
    {
      get { return m_projection; }
      set
      {
        // string.Equals is case-sensitive, so "Sphere" replacing "sphere" counts as a change and
        // notifies.
        if ((m_projection != null) && (value != null))
        { 
          if (!value.Equals(m_projection))
          {
            m_projection = value;
            OnPropertyChanged("Projection");
          }
        }
        else
        {
          if( m_projection != value)
          { 
            m_projection = value;
            OnPropertyChanged("Projection");
          }
        }
      }
    }

    /// <summary>
    /// Fetched from GetData on every access, and may be null when no content lookup provider is
    /// available.
    /// </summary>
    protected RdkContentLookup RenderContentLookupReader => GetData(ProviderIds.ContentLookup, false, false) as RdkContentLookup;
    public Rhino.Render.RenderContent LookUpRenderContent(Guid texture_id)
    {
      // Returns null rather than throwing when no lookup reader exists.
      if (RenderContentLookupReader == null)
        return null;

      return RenderContentLookupReader.LookUpContent(texture_id);
    }

    public RdkBasicEnvironmentViewModel()
    {
      // m_type_id lets GetValueForHidden and UpdateDataSource skip contents of other types.
      m_type_id = ContentUuids.BasicEnvironmentType;
    }
    public void CheckSectionState()
    {
      // Rotation starts out hidden when the first selected content has no texture child.
      RotationSectionHidden = !HasChild();

      Projection = (string)GetValue<string>("background-projection");

      // Prevents the later "multiplier" read from overwriting a value already loaded from
      // "rdk-texture-adjust-multiplier".
      bool multiplier_already_set = false;
      IntensitySectionHidden = GetValueForHidden<double>("intensity", true, RdkTextureGeneralSectionViewModel.TextureKey);//check if intensity is null (ALL) -> section hide
      // Intensity is shown if any texture child has "intensity". Failing that,
      // "rdk-texture-adjust-multiplier" is tried, and in that case the multiplier is loaded from
      // it.
      if (IntensitySectionHidden)
      {
        IntensitySectionHidden = GetValueForHidden<double>("rdk-texture-adjust-multiplier", true, RdkTextureGeneralSectionViewModel.TextureKey);//check if rdk_texture_adjust_multiplier is null (ALL) -> section hide
        if (!IntensitySectionHidden)
        {
          Multiplier = (double?)GetValue<double>("rdk-texture-adjust-multiplier", true, RdkTextureGeneralSectionViewModel.TextureKey);
          multiplier_already_set = true;
        }
      }

      if (!RotationSectionHidden)
      {
        Azimuth = (double?)GetValue<double>("azimuth", true, RdkTextureGeneralSectionViewModel.TextureKey);
        if (!multiplier_already_set) 
          Multiplier = (double?)GetValue<double>("multiplier", true, RdkTextureGeneralSectionViewModel.TextureKey); 
        bool check_azimuth = GetValueForHidden<double>("azimuth", true, RdkTextureGeneralSectionViewModel.TextureKey);
        bool check_multiplier = GetValueForHidden<double>("multiplier", true, RdkTextureGeneralSectionViewModel.TextureKey);

        // The rotation section stays visible if either parameter exists on any child. For example,
        // azimuth on one child and no multiplier anywhere gives check_azimuth false, so the
        // section is shown.
        if (check_azimuth && check_multiplier)
          RotationSectionHidden = true;
        else
          RotationSectionHidden = false;
      }
    }

    public override void DisplayData()
    {
      // Skips a second load within the same broadcast.
      if (LoadedEarlierInThisBroadcast())
        return;

      UnRegisterControlEvents();

      try
      {
        // Any exception from here on is discarded by the empty catch. The finally block still
        // re-registers control events.
        CheckSectionState();

        var collection = RenderContentCollectionReader;

        var iterator = collection.Iterator();

        var content = iterator.First();
        if (content != null)
        {
          // Only the first selected content's texture child is considered. A missing child maps to
          // Guid.Empty, so going from null to null raises no notification.
          var child = content.FindChild(RdkTextureGeneralSectionViewModel.TextureKey);
          var curr = (m_child == null) ? Guid.Empty : m_child.Id;
          var new_selection = (child == null) ? Guid.Empty : child.Id;
          if (curr != new_selection)
          {
            m_child = child;
            OnPropertyChanged("Child");
          }
        }
        iterator?.Dispose();
      }
      catch
      {
      }
      finally
      {
        RegisterControlEvents();
      }
      
    }
    
    /// <summary>
    /// Returns true ("hidden") unless at least one content has a non-null parameter named by type.
    /// With check_type, only contents of m_type_id count. With child, the check is made on the
    /// child in childslotname instead of the content itself. An empty or missing collection returns
    /// true.
    /// </summary>
    protected bool GetValueForHidden<T>(string type, bool child = false, string childslotname = "", bool check_type = true)
    {
      bool is_hidden = true;
      var collection = RenderContentCollectionReader;
      if (collection != null)
      {
        var iterator = collection.Iterator();
        try
        {
          for (var content = iterator.First(); content != null; content = iterator.Next())
          {
            if (check_type)
            {
              if (!content.TypeId.Equals(m_type_id))
                continue;
            }
            if (child)
            {
              // Reassigning content to its child does not disturb the loop, because the next item
              // comes from iterator.Next().
              content = content.FindChild(childslotname);
            }

            if (content != null)
            {
              var value = content.GetParameter(type);
              if (value != null)
                is_hidden = false;
            }
          }
        }
        finally
        {
          // The iterator is disposed even if GetParameter throws.
          iterator?.Dispose();
        }
      }

      return is_hidden;
    }

    /// <summary>
    /// Looks only at the first content; an empty selection yields false.
    /// </summary>
    private bool HasChild()
    {
      var collection = RenderContentCollectionReader;
      var iterator = collection.Iterator();
      var content = iterator.First();
      if (content == null)
      {
        iterator?.Dispose();
        return false;
      }
      var hasChild = (content.FindChild(RdkTextureGeneralSectionViewModel.TextureKey) != null);
      iterator?.Dispose();

      return hasChild;
    }

    public override void OnDataChanged(object sender, EventInfoArgs args)
    {
      // Only child-type content parameter events are handled here. Every event is still passed on
      // to base.OnDataChanged afterwards.
      if (ProviderIds.ContentParam == args.DataType)
      {
        using (var cargs = new ContentParamEventInfo(args.EventInfoPtr))
        {
          // A null cargs falls back to a full refresh.
          if (cargs == null)
          {
            DisplayData();
            return;
          }

          var ps_content = cargs.Content();
          if (cargs.Type() == ContentParamEventInfo.Types.Child)//Child of content with certain Id has changed
          {
            var collection = RenderContentCollectionReader;
            if (ps_content != null && collection != null)//if the child changed
            {
              foreach (var content in collection)
              {
                // The changed content itself is skipped; only its parent being in the collection
                // counts.
                if (!content.Id.Equals(ps_content.Id))//check if it not is the same content, altough I cant imagine why that should be possible
                {
                  if (ps_content.Parent != null)//check if that content has a parent
                  {
                    if (ps_content.Parent.Id.Equals(content.Id))//check if the parent id of the childs content is the same as the content we look at 
                    {
                      // After the refresh, "ChildParamChanged" is raised with control events
                      // unregistered. The loop then stops at the first matching parent.
                      DisplayData();//if so --> the child is our content
                      UnRegisterControlEvents();
                      OnPropertyChanged("ChildParamChanged");
                      RegisterControlEvents();

                      break;
                    }
                  }
                }
              }
            }
          }
        }
      }

      base.OnDataChanged(sender, args);
    }
    protected override void UpdateDataSource(string memberName)
    {
      // One iterator serves every branch. Each branch restarts it with First() and disposes it
      // when done.
      var write_collection = ContentSelectionForSetParamsWriter;
      var iterator = write_collection.Iterator();
      if (memberName.ToString().Equals("Projection"))
      {
        var content = iterator.First();
        // The projection change is grouped in one undo step. The value is lowercased and written
        // only to contents of m_type_id. A null Projection writes nothing.
        using (NewUndoHelper(SDK.LocalizeString("Projection changed", 325)))
        {
          if (Projection != null)
          {
            while (content != null)
            {
              if (content.TypeId.Equals(m_type_id))//double check
              {
                content.SetParameter("background-projection", Projection.ToLower());
              }
              content = iterator.Next();
            }
          }
        }
        iterator?.Dispose();
      }

      if (memberName.ToString().CompareTo("Azimuth") == 0)
      {
        var content = iterator.First();
        // Azimuth is written to each selected content's texture child, resolved through the lookup
        // writer. The lookup provider is committed only when Azimuth is non-null.
        using (NewUndoHelper(SDK.LocalizeString("Azimuth changed", 326)))
        {
          if (Azimuth != null)
          {
            var lookUp = RenderContentLookupWriter; 
            while (content != null)
            {
              var texture_content = content.FindChild(RdkTextureGeneralSectionViewModel.TextureKey);
              if (texture_content != null)
              {
                var tex = lookUp.LookUpContent(texture_content.Id);
                {
                  tex.SetParameter("azimuth", (double)Azimuth);
                }
              }

              content = iterator.Next();
            }
            Commit(ProviderIds.ContentLookup);
          }
        }
        iterator?.Dispose();
      }
      // This branch opens no undo helper, unlike the Projection and Azimuth branches.
      if (memberName.ToString().CompareTo("Multiplier") == 0)
      {
        var content = iterator.First();

        if (Multiplier != null)
        {
          var lookUp = RenderContentLookupWriter;
          while (content != null)
          {
            var texture_content = content.FindChild(RdkTextureGeneralSectionViewModel.TextureKey);
            if (texture_content != null)
            {
              var tex = lookUp.LookUpContent(texture_content.Id);//tex is address (no memory creation)

              bool has_multiplier = false;
              var value = tex.GetParameter("multiplier");
              if (value != null)
                has_multiplier = true;

              // The value goes to "multiplier" if the texture already has it, otherwise to
              // "rdk-texture-adjust-multiplier" if that exists. A texture with neither parameter
              // is left unchanged.
              if (has_multiplier)
              {
                tex.SetParameter("multiplier", (double)Multiplier);
              }
              else
              {
                bool has_adj_mult = false;
                value = tex.GetParameter("rdk-texture-adjust-multiplier");
                if (value != null)
                  has_adj_mult = true;
                if (has_adj_mult)
                {
                  tex.SetParameter("rdk-texture-adjust-multiplier", (double)Multiplier);
                }
              }
            }

            content = iterator.Next();
          }
          Commit(ProviderIds.ContentLookup);
        }
        iterator?.Dispose();
      }

      // The selection writer is committed for every member name, including ones that matched no
      // branch.
      Commit(ProviderIds.ContentSelectionForSetParams);
    }
  }
}
