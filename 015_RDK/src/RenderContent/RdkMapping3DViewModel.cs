/*
 * Keeps a view model of the 3D texture mapping settings for the selected contents: projection
 * mode, offset, repeat or size, rotation, mapping channel and preview flags. DisplayData reads
 * each parameter from the contents into nullable properties. UpdateDataSource writes one changed
 * property back to every content in the set-params selection and then commits. Each property
 * setter raises PropertyChanged only when the value actually changes. Repeat is shown as a size
 * for top-level textures with WCS projection, so it is inverted on both read and write, and
 * CheckMappingSectionState decides from the first content whether the mapping section is hidden.
 */
using Rhino.Render;
using Rhino.UI.Controls;
using Rhino.UI;
using System;
using System.Runtime.InteropServices;
using Rhino.Geometry;
using System.Linq;
using System.Collections.Generic;
using Rhino.Commands;
using RDK.Controls;

namespace RDK.RenderContent
{
  using RenderContent = Rhino.Render.RenderContent;
  /// <summary>
  /// typeof(RdkMapping3DViewModel).GUID returns this attribute's value, the same way
  /// RdkMarbleTextureSection.ViewModelId reads the GUID of its view model type.
  /// </summary>
  [Guid("A5D1B9F6-F9F8-4F78-8A0C-5DBA98172275")]
  class RdkMapping3DViewModel : RdkSectionViewModel

  {

    Vector3d? m_offset;
    bool? m_offset_locked;

    /// <summary>
    /// Holds either the repeat counts or, for top-level Wcs and WcsBox textures, their reciprocals
    /// shown as a size. It is null when GetRepeatValue finds that the selected contents disagree.
    /// </summary>
    Vector3d? m_repeat_or_size;
    bool? m_repeat_locked;
    public Vector3d? RepeatOrSize
    {
      get { return m_repeat_or_size; }
      set
      {
        // Comparing nullables treats two nulls as equal, so setting null over null raises no
        // event. The same rule holds in every setter in this class.
        if (value != m_repeat_or_size)
        {
          m_repeat_or_size = value;
          OnPropertyChanged(nameof(RepeatOrSize));
        }
      }
    }

    TextureProjectionMode? m_projection_mode;
    public TextureProjectionMode? ProjectionMode
    {
      get { return m_projection_mode; }
      set
      {
        if (value != m_projection_mode)
        {
          m_projection_mode = value;
          OnPropertyChanged(nameof(ProjectionMode));
        }
      }
    }

    public Vector3d? Offset
    {
      get { return m_offset; }
      set
      {
        if (value != m_offset)
        {
          m_offset = value;
          OnPropertyChanged(nameof(Offset));
        }
      }
    }

    public bool? OffsetLocked
    {
      get { return m_offset_locked; }
      set
      {
        if (value != m_offset_locked)
        {
          m_offset_locked = value;
          OnPropertyChanged(nameof(OffsetLocked));
        }
      }
    }

    bool? m_preview_3d;
    public bool? PreviewIn3D
    {
      get { return m_preview_3d; }
      set
      {
        if (value != m_preview_3d)
        {
          m_preview_3d = value;
          OnPropertyChanged(nameof(PreviewIn3D));
        }
      }
    }

    bool? m_IsSubTexture;
    public bool? IsSubTexture
    {
      get { return m_IsSubTexture; }
      set
      {
        if (value != m_IsSubTexture)
        {
          m_IsSubTexture = value;
          OnPropertyChanged(nameof(IsSubTexture));
        }
      }
    }

    public bool? RepeatLocked
    {
      get { return m_repeat_locked; }
      set
      {
        if (value != m_repeat_locked)
        {
          m_repeat_locked = value;
          OnPropertyChanged(nameof(RepeatLocked));
        }
      }
    }

    Vector3d? m_rotation;
    public Vector3d? Rotation
    {
      get { return m_rotation; }
      set
      {
        if (value != m_rotation)
        {
          m_rotation = value;
          OnPropertyChanged(nameof(Rotation));
        }
      }
    }

    /// <summary>
    /// True means the mapping section is hidden. It starts out hidden until
    /// CheckMappingSectionState finds a 3D-mapped texture.
    /// </summary>
    bool m_section_hidden = true;

    public bool MappingSectionState
    {
      get { return m_section_hidden; }
      set
      {
        if (value != m_section_hidden)
        {
          m_section_hidden = value;
          OnPropertyChanged(nameof(MappingSectionState));
        }
      }
    }

    public RdkMapping3DViewModel()
    {
      m_type_id = Guid.Empty;
    }

    /// <summary>
    /// Looks only at the first content of the collection. The section stays hidden for a
    /// non-texture, for a texture whose local mapping is not 3D, and for a texture in a basic
    /// material's environment-texture slot; any other texture shows it.
    /// </summary>
    public void CheckMappingSectionState()
    {
      var contents = RenderContentCollectionReader;
      var iter = contents.Iterator();
      var content = iter.First();
      iter?.Dispose();
      RenderTexture tex = content as RenderTexture;
      if (tex is null)
      {
        MappingSectionState = true;
        return;
      }
      if (tex.GetLocalMappingType() != RenderTexture.eLocalMappingType.lmt_3d)
      {
        MappingSectionState = true;
        return;
      }
      var parent = content.Parent;
      if (parent != null)
      {
        if (parent.TypeId == ContentUuids.BasicMaterialType && content.ChildSlotName.Equals("environment-texture"))
        {
          MappingSectionState = true;
          return;
        }
      }

      MappingSectionState = false;
    }

    bool? m_preview_local_mapping;
    public bool? PreviewLocalMapping
    {
      get { return m_preview_local_mapping; }
      set
      {
        if (value != m_preview_local_mapping)
        {
          m_preview_local_mapping = value;
          OnPropertyChanged(nameof(PreviewLocalMapping));
        }
      }
    }

    int? m_mapping_channel;
    public int? MappingChannel
    {
      get { return m_mapping_channel; }
      set
      {
        if (value != m_mapping_channel)
        {
          m_mapping_channel = value;
          OnPropertyChanged(nameof(MappingChannel));
        }
      }
    }

    public override void DisplayData()
    {
      // Control events are unhooked while the properties are loaded. The finally block hooks them
      // again, and it runs even when a read throws and the catch swallows the exception.
      UnRegisterControlEvents();
      try
      {
        // Stored codes 0 to 5 map to six projection modes. Any other integer leaves ProjectionMode
        // as it was, while a null value clears it.
        int? m = (int?)GetValue<int>("rdk-texture-projection-mode");
        if (m != null)
        {
          if (0 == m)
            ProjectionMode = TextureProjectionMode.MappingChannel;
          if (1 == m)
            ProjectionMode = TextureProjectionMode.View;
          if (2 == m)
            ProjectionMode = TextureProjectionMode.Wcs;
          if (3 == m)
            ProjectionMode = TextureProjectionMode.EnvironmentMap;
          if (4 == m)
            ProjectionMode = TextureProjectionMode.WcsBox;
          if (5 == m)
            ProjectionMode = TextureProjectionMode.Screen;
        }
        else
          ProjectionMode = null;

        OffsetLocked = (bool?)GetValue<bool>("rdk-texture-offset-locked");
        Offset = (Vector3d?)GetValue<Vector3d>("rdk-texture-offset");
        RepeatLocked = (bool?)GetValue<bool>("rdk-texture-repeat-locked");
        // Repeat is read through GetRepeatValue rather than GetValue, because WCS textures need
        // their stored repeat inverted into a size.
        RepeatOrSize = (Vector3d?)GetRepeatValue();
        Rotation = (Vector3d?)GetValue<Vector3d>("rdk-texture-rotation");
        PreviewLocalMapping = (bool?)GetValue<bool>("rdk-texture-preview-local-mapping");
        MappingChannel = (int?)GetValue<int>("rdk-texture-mapping-channel");
        PreviewIn3D = (bool?)GetValue<bool>("rdk-texture-preview-in-3D");
        IsSubTexture = (bool?)GetIsSubTexture();

        return;
      }
      catch
      {
        return;
      }
      finally
      {
        RegisterControlEvents();
      }
    }

    /// <summary>
    /// Collects the repeat vector of every content, inverting it for WCS textures. It returns the
    /// vector boxed only if all collected vectors are equal; otherwise, or when nothing was
    /// collected, it returns null, meaning there is no single value. Example: a stored repeat of
    /// (2, 4, 0.5) on a WCS texture becomes a size of (0.5, 0.25, 2).
    /// </summary>
    object GetRepeatValue()
    {
      var repeat_values = new List<object>();
      var contents = RenderContentCollectionReader;
      if (contents != null)
      {
        var iter = contents.Iterator();
        var content = iter.First();
        try
        {
          while (content != null)
          {
            var v = content.GetParameter("rdk-texture-repeat");
            // Contents whose parameter is not a Variant are skipped and take no part in the
            // agreement check.
            if (v is Variant variant)
            {
              var vec = variant.ToVector3d();
              if (Wcs(content))
              {
                vec.X = 1.0 / vec.X;
                vec.Y = 1.0 / vec.Y;
                vec.Z = 1.0 / vec.Z;
              }
              repeat_values.Add(vec);
            }
            content = iter.Next();
          }
        }
        finally
        {
          iter?.Dispose();
        }
        if (repeat_values.Count > 0)
        {
          // Distinct().Skip(1).Any() is false exactly when there is at most one distinct value. So
          // two contents with (1,1,1) give (1,1,1), but (1,1,1) and (2,2,2) give null.
          var singular = repeat_values.Distinct().Skip(1).Any() == false;
          if (singular)
            return repeat_values[0];
        }
      }
      return null;
    }

    /// <summary>
    /// Applies the same agreement rule as GetRepeatValue to the sub-texture flag. It returns a
    /// boxed true or false when all contents agree, and null when they are mixed or the collection
    /// is null or empty.
    /// </summary>
    object GetIsSubTexture()
    {
      var is_sub_texture = new List<object>();
      var contents = RenderContentCollectionReader;
      if (contents != null)
      {
        var iter = contents.Iterator();
        var content = iter.First();
        try
        {
          while (content != null)
          {
            if (content != null)
            {
              is_sub_texture.Add(IsContentSubTexture(content));
            }
            content = iter.Next();
          }
        }
        finally
        {
          iter?.Dispose();
        }
        if (is_sub_texture.Count > 0)
        {
          var singular = is_sub_texture.Distinct().Skip(1).Any() == false;
          if (singular)
            return is_sub_texture[0];
          else
            return null;
        }
      }
      return null;
    }

    /// <summary>
    /// A content counts as a sub-texture when its direct parent is itself a texture.
    /// </summary>
    bool IsContentSubTexture(RenderContent content)
    {
      if (content.Parent is RenderTexture rt)
      {
        return true;
      }
      return false;
    }

    /// <summary>
    /// Decides whether repeat is shown as a size. Sub-textures never are; top-level textures are
    /// only when their projection is Wcs or WcsBox; non-textures return false.
    /// </summary>
    bool Wcs(RenderContent content)
    {
      if (content.Parent is RenderTexture)
      {
        return false;
      }
      if (content is RenderTexture wcs_check)
      {
        var mode = wcs_check.GetProjectionMode();
        return (mode == TextureProjectionMode.Wcs || mode == TextureProjectionMode.WcsBox);
      }
      return false;
    }

    /// <summary>
    /// Returns true when the first content's top-level parent is an environment. The other contents
    /// in the collection are not examined.
    /// </summary>
    public bool ParentIsEnvironment()
    {
      bool is_relative = false;
      var contents = RenderContentCollectionReader;
      var iter = contents.Iterator();
      var content = iter.First();
      try
      {
        RenderEnvironment env = content.TopLevelParent as RenderEnvironment;
        if (env is not null)
        {
          is_relative = true;
        }
      }
      finally
      {
        iter?.Dispose();
      }
      return is_relative;
    }

    /// <summary>
    /// Writes back only the property named by memberName, applying it to each content of the
    /// set-params selection, then commits that provider. One iterator serves all branches, and each
    /// branch restarts it with First. A null property writes nothing, which leaves differing values
    /// on the contents untouched. Commit runs even when memberName matches no branch.
    /// </summary>
    protected override void UpdateDataSource(string memberName)
    {
      var contents = ContentSelectionForSetParamsWriter;
      var iter = contents.Iterator();

      if (memberName.ToString().CompareTo(nameof(Offset)) == 0)
      {
        var content__ = iter.First();
        if (Offset.HasValue)
        {
          while (content__ != null)
          {
            content__.SetParameter("rdk-texture-offset", Offset);
            content__ = iter.Next();
          }
        }
      }

      if (memberName.ToString().CompareTo(nameof(OffsetLocked)) == 0)
      {
        var content__ = iter.First();
        // The writes run inside the scope returned by NewUndoHelper with a localized description,
        // and that scope is disposed when the using block ends.
        using (NewUndoHelper(LocalizeString("Offset locked changed")))
        {
          if (OffsetLocked.HasValue)
          {
            while (content__ != null)
            {
              content__.SetParameter("rdk-texture-offset-locked", OffsetLocked);
              content__ = iter.Next();
            }
          }
        }
      }
      // For WCS textures the size is turned back into a repeat. The Math.Max clamp keeps the
      // divisor positive: size 0.5 gives repeat 2, while a size of 0 or below gives 10000.
      if (memberName.ToString().CompareTo(nameof(RepeatOrSize)) == 0)
      {
        if (RepeatOrSize.HasValue)
        {
          var content__ = iter.First();
          while (content__ != null)
          {
            // Vector3d is a struct, so the value is copied fresh for each content. An inversion
            // applied for one WCS texture therefore does not carry over to the next content.
            var r = RepeatOrSize.Value;
            if (Wcs(content__))
            {
              r.X = 1.0 / Math.Max(0.0001, r.X);
              r.Y = 1.0 / Math.Max(0.0001, r.Y);
              r.Z = 1.0 / Math.Max(0.0001, r.Z);
            }
            content__.SetParameter("rdk-texture-repeat", r);
            content__ = iter.Next();
          }
        }
      }
      if (memberName.ToString().CompareTo(nameof(RepeatLocked)) == 0)
      {
        var content__ = iter.First();
        using (NewUndoHelper(LocalizeString("Repeat locked changed")))
        {
          if (RepeatLocked.HasValue)
          {
            while (content__ != null)
            {
              content__.SetParameter("rdk-texture-repeat-locked", RepeatLocked);
              content__ = iter.Next();
            }
          }
        }
      }

      if (memberName.ToString().CompareTo(nameof(Rotation)) == 0)
      {
        var content__ = iter.First();
        using (NewUndoHelper(LocalizeString("Rotation changed")))
        {
          if (Rotation.HasValue)
          {
            while (content__ != null)
            {
              content__.SetParameter("rdk-texture-rotation", Rotation);
              content__ = iter.Next();
            }
          }
        }
      }
      if (memberName.ToString().CompareTo(nameof(PreviewLocalMapping)) == 0)
      {
        var content__ = iter.First();
        using (NewUndoHelper(LocalizeString("Preview local mapping changed")))
        {
          if (PreviewLocalMapping.HasValue)
          {
            while (content__ != null)
            {
              content__.SetParameter("rdk-texture-preview-local-mapping", PreviewLocalMapping.Value);
              content__ = iter.Next();
            }
          }
        }
      }

      if (memberName.ToString().CompareTo(nameof(MappingChannel)) == 0)
      {
        var content__ = iter.First();
        using (NewUndoHelper(LocalizeString("Mapping channel changed")))
        {
          if (MappingChannel.HasValue)
          {
            while (content__ != null)
            {
              content__.SetParameter("rdk-texture-mapping-channel", MappingChannel.Value);
              content__ = iter.Next();
            }
          }
        }
      }

      if (memberName.ToString().CompareTo(nameof(ProjectionMode)) == 0)
      {
        var content__ = iter.First();
        using (NewUndoHelper(LocalizeString("Projection mode changed")))
        {
          if (ProjectionMode.HasValue)
          {
            while (content__ != null)
            {
              // The enum is stored as its integer value in the same parameter that DisplayData
              // reads back as an int.
              content__.SetParameter("rdk-texture-projection-mode", (int)ProjectionMode.Value);
              content__ = iter.Next();
            }
          }
        }
      }

      if (memberName.ToString().CompareTo(nameof(PreviewIn3D)) == 0)
      {
        var content__ = iter.First();
        using (NewUndoHelper(LocalizeString("Preview in 3d changed")))
        {
          if (PreviewIn3D.HasValue)
          {
            while (content__ != null)
            {
              content__.SetParameter("rdk-texture-preview-in-3D", PreviewIn3D.Value);
              content__ = iter.Next();
            }
          }
        }
      }

      Commit(DataSource.ProviderIds.ContentSelectionForSetParams);
      iter?.Dispose();
    }
  }
}
