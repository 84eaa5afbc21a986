/*
 * Supplies the name, type, kind, instancing state and content of the render contents handled by
 * the name-and-type section. DisplayData reads each value from the content collections and reduces
 * it to one value: the common value when every content agrees, otherwise null, None or an empty
 * id. Property setters raise change notifications only on real changes, and the section refreshes
 * its controls from those. Writes go the other way through UpdateDataSource for names,
 * UnGroupContent for instancing and ChangeType, which passes the type choice to native code; the
 * first two record an undo step and commit to the selection for set-params.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Rhino.UI.Controls;
using Rhino.Render;
using Rhino.Render.DataSources;
using Rhino;
using RDK.Utilities;
using EventInfoArgs = Rhino.UI.Controls.DataSource.EventInfoArgs;
using ProviderIds = Rhino.UI.Controls.DataSource.ProviderIds;

namespace RDK.RenderContent
{
  [Guid("DCF9A0C6-5529-4E7A-82CE-3980C81FA130")]
  class RdkNameTypeViewModel : RdkSectionViewModel
  {
    public RenderContentCollection RenderContentCollection
    {
      get
      {
        return this.RenderContentCollectionReader;
      }
    }
    public Rhino.Render.RenderContent RenderContent
    {
      get
      {
        return m_render_content;
      }
      set
      {
        m_render_content = value;
        OnPropertyChanged("RenderContent");
      }
    }
    /// <summary>
    /// Notifies only when the value actually changes.
    /// </summary>
    public bool IsInstanced
    {
      get
      {
        return m_is_instanced;
      }
      set
      {
        if (value.CompareTo(m_is_instanced) != 0)
        {
          m_is_instanced = value;
          OnPropertyChanged("IsInstanced");
        }
      }
    }

    public string Name
    {
      get
      {
        return this.m_name;
      }
      set
      {
        if (value != m_name)
        {
          m_name = value;
          OnPropertyChanged("Name");
        }
      }
    }

    /// <summary>
    /// Setting null always raises a notification, even when the type was already null; a non-null
    /// value notifies only when it differs.
    /// </summary>
    public string Type
    {
      get
      {
        return this.m_type;
      }
      set
      {
        if (value == null)
        {
          m_type = null;
          OnPropertyChanged("Type");
        }
        else if (!value.Equals(m_type))
        {
          m_type = value;
          OnPropertyChanged("Type");
        }
      }
    }

    public RenderContentKind Kind
    {
      get
      {
        return m_kind;
      }
      set
      {
        if (value != m_kind)
        {
          m_kind = value;
          OnPropertyChanged("Kind");
        }
      }
    }

    /// <summary>
    /// Passes the chosen type id and flags to native code: the More Types task id sets the
    /// moreTypesFlags bits, and any other id passes 0.
    /// </summary>
    public void ChangeType(Guid type_uuid)
    {
      const uint moreTypesFlags = 3;
      uint flags = 0;
      if( RdkUUIDs.uuidTaskMoreTypes == type_uuid)
      {
        flags |= moreTypesFlags; 
      }
      UnsafeNativeMethods.Rdk_Globals_HandleChangeType(this.CppPointer, type_uuid, flags);
    }

    public RdkNameTypeViewModel() : base()
    {
    }

    /// <summary>
    /// Reloads everything for a null provider id, a selection change, a changed content parameter
    /// (for example an undo or redo of a color) or a chooser change in the content database; other
    /// events are ignored.
    /// </summary>
    public override void OnDataChanged(object sender, EventInfoArgs args)
    {
      if (args.DataType.Equals(ProviderIds.NullGuid))
      {
        DisplayData();
      }
      if (args.DataType.Equals(ProviderIds.ContentSelection))
      {
        DisplayData();
      }
      //Undo redo from color change
      if (args.DataType.Equals(ProviderIds.ContentParam))
      {
        using (var paramEvent = new ContentParamEventInfo(args.EventInfoPtr))
        {
          if(paramEvent.Type() == ContentParamEventInfo.Types.Changed)
          {
            DisplayData();
          }
        }
      }

      if (args.DataType.Equals(ProviderIds.ContentDatabase))
      {
        using (var paramEvent = new ContentDatabaseEventInfo(args.EventInfoPtr))
        {
          //Chooser changed
          if (paramEvent.Type() == ContentDatabaseEventInfo.Types.ChooserChanged)
          {
            DisplayData();
          }
        }
      }
    }
    /// <summary>
    /// Any exception while reading is swallowed, and the properties already set keep their new
    /// values. Control events are re-registered in finally in every case.
    /// </summary>
    public override void DisplayData()
    {
      this.UnRegisterControlEvents();
      try
      {
        RenderContent = GetRenderContent();
        this.Name = (string)this.GetName();
        this.Kind = GetContentKind();
        this.Type = GetContentType();
        Guid groupId = GetGroupID();
        // Counts as instanced when the selected contents share one non-empty group id; mixed ids
        // give Guid.Empty and so count as not instanced.
        IsInstanced = !groupId.Equals(Guid.Empty);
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
    /// Returns the name shared by all contents, or null when the names differ or there are none.
    /// Convert.ToString turns a null name into an empty string, so a content without a name reads
    /// as "".
    /// </summary>
    object GetName()
    {
      List<object> names = new List<object>();

      RenderContentCollection rcc_ = RenderContentCollectionReader;
      using (var it_ = rcc_.Iterator())
      {
        Rhino.Render.RenderContent rc_ = it_.First();
        while (rc_ != null)
        {
          object name_ = rc_.Name;
          names.Add(Convert.ToString(name_));
          rc_ = it_.Next();
        }
      }
      if (names.Count > 0)
      {
        // If all are the same, return it
        bool bAllSame = names.Distinct().Skip(1).Any();
        if (!bAllSame)
        {
          return names[0];
        }
        else
        {
          return null;
        }
      }
      return null;
    }

    /// <summary>
    /// Returns the single content when the collection reduces to one distinct item under Distinct's
    /// default equality, otherwise null.
    /// </summary>
    Rhino.Render.RenderContent GetRenderContent()
    {
      List<object> names = new List<object>();
      RenderContentCollection rcc_ = RenderContentCollectionReader;
      if (rcc_ != null)
      {
        using (var it_ = rcc_.Iterator())
        {
          Rhino.Render.RenderContent rc_ = it_.First();
          while (rc_ != null)
          {
            names.Add(rc_);
            rc_ = it_.Next();
          }
        }
        if (names.Count > 0)
        {
          // If all are the same, return it
          bool bAllSame = names.Distinct().Skip(1).Any();
          if (!bAllSame)
          {
            return (Rhino.Render.RenderContent)names[0];
          }
          else
          {
            return null;
          }
        }
      }
      return null;
    }

    /// <summary>
    /// Reads group ids from the selection collection, not the one used for name and content.
    /// </summary>
    Guid GetGroupID()
    {
      List<object> names = new List<object>();
      RenderContentCollection rcc_ = RenderContentCollectionSelectionReader;
      if (rcc_ != null)
      {
        using (var it_ = rcc_.Iterator())
        {
          Rhino.Render.RenderContent rc_ = it_.First();
          while (rc_ != null)
          {
            Guid id_ = Guid.Empty;
            id_ = rc_.GroupId;
            names.Add(id_);
            rc_ = it_.Next();
          }
        }
        if (names.Count > 0)
        {
          // If all are the same, return it
          bool bAllSame = names.Distinct().Skip(1).Any();
          if (!bAllSame)
          {
            return (Guid)names[0];
          }
          else
          {
            return Guid.Empty;
          }
        }
      }
      return Guid.Empty;
    }

    /// <summary>
    /// Kind comes from the selection collection; a mixed or empty selection gives
    /// RenderContentKind.None.
    /// </summary>
    RenderContentKind GetContentKind()
    {
      List<object> names = new List<object>();
      RenderContentCollection rcc_ = RenderContentCollectionSelectionReader;
      if (rcc_ != null)
      {
        using (var it_ = rcc_.Iterator())
        {
          Rhino.Render.RenderContent rc_ = it_.First();
          while (rc_ != null)
          {
            RenderContentKind kind_ = RenderContentKind.None;
            kind_ = RdkUtilities.GetKindFromContent(rc_);
            names.Add(kind_);
            rc_ = it_.Next();
          }
        }
        if (names.Count > 0)
        {
          // If all are the same, return it
          bool bAllSame = names.Distinct().Skip(1).Any();
          if (!bAllSame)
          {
            return (RenderContentKind)names[0];
          }
          else
          {
            return RenderContentKind.None;
          }
        }
      }
      return RenderContentKind.None;
    }

    /// <summary>
    /// Type name shared by the selected contents, or null when they differ; the section shows null
    /// as no drop-down selection.
    /// </summary>
    string GetContentType()
    {
      List<object> names = new List<object>();
      RenderContentCollection rcc_ = RenderContentCollectionSelectionReader;
      if (rcc_ != null)
      {
        using (var it_ = rcc_.Iterator())
        {
          Rhino.Render.RenderContent rc_ = it_.First();
          while (rc_ != null)
          {
            string name_ = rc_.TypeName;
            names.Add(name_);
            rc_ = it_.Next();
          }
        }
        if (names.Count > 0)
        {
          // If all are the same, return it
          bool bAllSame = names.Distinct().Skip(1).Any();
          if (!bAllSame)
          {
            return (string)names[0];
          }
          else
          {
            return null;
          }
        }
      }
      return null;
    }

    /// <summary>
    /// Ungroups each selected content recursively inside one undo record, commits, then reloads so
    /// IsInstanced reflects the result.
    /// </summary>
    public void UnGroupContent()
    {
      RenderContentCollection rcc_ = this.ContentSelectionForSetParamsWriter;
      var it_ = rcc_.Iterator();
      using (base.NewUndoHelper(Rhino.UI.Localization.LocalizeString("Remove instancing of content", 2067)))
      {
        Rhino.Render.RenderContent rc_ = it_.First();
        while (rc_ != null)
        {
          rc_.SmartUngroupRecursive();
          rc_ = it_.Next();
        }
        base.Commit(ProviderIds.ContentSelectionForSetParams);
      }
      it_?.Dispose();
      this.DisplayData();
    }

    /// <summary>
    /// Writes a changed name to every selected content. A null m_name, which GetName produces for
    /// differing names, never writes. An empty name is refused when more than one content is
    /// selected. Only the Name member leads to a write.
    /// </summary>
    protected override void UpdateDataSource(string memberName)
    {
      //to prevent renaming of multiple swatches
      if (m_name == null)
      {
        return;
      }
      RenderContentCollection rcc_b = this.ContentSelectionForSetParamsReader;
      // Counts the selected contents by walking a separate reader iterator.
      var it = rcc_b.Iterator();
      Rhino.Render.RenderContent rc_counter_ = it.First();
      int count_ = 0;
      //count
      while (rc_counter_ != null)
      {
        count_++;
        rc_counter_ = it.Next();
      }
      it?.Dispose();
      if (count_ > 1)
      {
        if (m_name.Equals(string.Empty))
        {
          return;
        }
      }
      

      // OnDataChanged is detached during the write so the commit does not cause a reload in the
      // middle of the loop; it is reattached afterwards and DisplayData runs once at the end.
      base.DataChanged -= new EventHandler<EventInfoArgs>(OnDataChanged);
      RenderContentCollection rcc_ = this.ContentSelectionForSetParamsWriter;
      var it_ = rcc_.Iterator();
      if (memberName.ToString().CompareTo("Name") == 0)
      {
        using (base.NewUndoHelper(Rhino.UI.Localization.LocalizeString("Content name changed", 117)))
        {
          Rhino.Render.RenderContent rc_ = it_.First();
          string name_ = this.m_name;
          while (rc_ != null)
          {
            rc_.SetName(name_, true, true);
            rc_ = it_.Next();
          }
          base.Commit(ProviderIds.ContentSelectionForSetParams);
        }
        it_?.Dispose();
      }

      this.DataChanged += new EventHandler<EventInfoArgs>(OnDataChanged);
      DisplayData();
    }
    Rhino.Render.RenderContent m_render_content;
    string m_name;
    string m_type;
    bool m_is_instanced;
    RenderContentKind m_kind;
  }
}
