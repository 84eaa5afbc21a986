/*
 * Presents the 2D texture mapping settings of the selected render contents as bindable nullable
 * properties: offset, repeat or size, rotation, projection and environment mapping mode, wrap,
 * mapping channel and local preview. DisplayData reads each parameter from the selection while
 * control events are suspended, and GetRepeatValue and GetIsSubTexture reduce several contents to
 * one shared value or null. Every property setter goes through OnImagePropertyChanged, which
 * pushes the non-null values to the image file info provider when GL preview is enabled and then
 * raises the change notification. UpdateDataSource writes the changed property back to every
 * content in the set-params selection, turns size back into repeat for world-projected textures,
 * and commits once at the end.
 */
using Eto.Forms;
using Rhino;
using Rhino.Render;
using Rhino.Geometry;
using Rhino.UI;
using Rhino.UI.Controls;
using RDK.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace RDK.RenderContent
{
  /// <summary>
  /// A null value in any nullable property means there is no single value to show. Such values are
  /// skipped both when feeding the image preview and when writing parameters back.
  /// </summary>
  [System.Runtime.InteropServices.Guid("58494BA1-A11F-4420-8CF7-16E7B01F75F7")]
  class RdkMapping2DViewModel : RdkSectionViewModel
  {
    bool m_section_hidden = true; // CheckMappingSectionState() determines the value

    Vector3d? m_offset = null;
    bool? m_offset_locked = null;

    Vector3d? m_repeat_or_size = null;
    bool? m_repeat_locked = null;

    bool? m_preview_local_mapping = null;

    int? m_mapping_channel = null;

    bool? m_repeat = null;

    Vector3d? m_rotation = null;

    TextureProjectionMode? m_projection_mode = null;

    TextureEnvironmentMappingMode? m_env_mapping_mode = null;

    bool? m_IsSubTexture = null;

    public RdkMapping2DViewModel() : base()
    {
      m_type_id = Guid.Empty;
    }

    public TextureEnvironmentMappingMode? EnvironmentMappingMode
    {
      get
      {
        return m_env_mapping_mode;
      }
      set
      {
        // Each setter compares before assigning, so setting the same value again raises no
        // notification and no preview update.
        if (value != m_env_mapping_mode)
        {
          m_env_mapping_mode = value;
          OnImagePropertyChanged();
        }
      }
    }

    public TextureProjectionMode? ProjectionMode
    {
      get
      {
        return m_projection_mode;
      }
      set
      {
        if (value != m_projection_mode)
        {
          m_projection_mode = value;
          OnImagePropertyChanged();
        }
      }
    }

    public Vector3d? Offset
    {
      get
      {
        return m_offset;
      }
      set
      {
        // Clearing to null only updates the field. No preview push or notification follows, so the
        // last offset pushed stays in the image info.
        if (value == null)
        {
          m_offset = null;
          return;
        }
        // Z is forced to 0 so only X and Y matter: an incoming (0.2, 0.3, 5) is stored as (0.2,
        // 0.3, 0). The comparison below is exact, unlike the tolerant one used by RepeatOrSize.
        var v = new Vector3d(value.Value.X, value.Value.Y, 0);
        if (v != m_offset)
        {
          m_offset = v;
          OnImagePropertyChanged();
        }
      }
    }

    public bool? OffsetLocked
    {
      get
      {
        return m_offset_locked;
      }
      set
      {
        if (value != m_offset_locked)
        {
          m_offset_locked = value;
          OnImagePropertyChanged();
        }
      }
    }

    private bool IsDoubleEqual(double f1, double f2)
    {
      // The tolerance is one millionth: 1.0 and 1.0000005 compare equal, while 1.0 and 1.00001 do
      // not.
      return Math.Abs(f1 - f2) < 0.000001;
    }

    private bool IsVectorEqual(Vector3d? v1, Vector3d? v2)
    {
      if (v1 == null)
      {
        return v2 == null;
      }

      // This point is reached only with v1 non-null, so it returns false whenever v2 is null.
      if (v2 == null)
      {
        return v1 == null;
      }

      Vector3d v1vec = v1.Value;
      Vector3d v2vec = v2.Value;

      return IsDoubleEqual(v1vec.X, v2vec.X)
        && IsDoubleEqual(v1vec.Y, v2vec.Y)
        && IsDoubleEqual(v1vec.Z, v2vec.Z);
    }

    public Vector3d? RepeatOrSize
    {
      get
      {
        return m_repeat_or_size;
      }
      set
      {
        if (value == null)
        {
          m_repeat_or_size = null;
          return;
        }
        // Z is forced to 1, and a change in X or Y smaller than the tolerance is ignored. For
        // example, setting (2.0000001, 3, 7) over a stored (2, 3, 1) does nothing.
        var v = new Vector3d(value.Value.X, value.Value.Y, 1);
        if (!IsVectorEqual(v, m_repeat_or_size))
        {
          m_repeat_or_size = v;
          OnImagePropertyChanged();
        }
      }
    }

    public bool? RepeatLocked
    {
      get
      {
        return m_repeat_locked;
      }
      set
      {
        if (value != m_repeat_locked)
        {
          m_repeat_locked = value;
          OnImagePropertyChanged();
        }
      }
    }

    public Vector3d? Rotation
    {
      get
      {
        return m_rotation;
      }
      set
      {
        if (value != m_rotation)
        {
          m_rotation = value;
          OnImagePropertyChanged();
        }
      }
    }

    /// <summary>
    /// Exposes the hidden flag directly, so true hides the mapping section.
    /// </summary>
    public bool MappingSectionState
    {
      get
      {
        return m_section_hidden;
      }
      set
      {
        if (value != m_section_hidden)
        {
          m_section_hidden = value;
          OnImagePropertyChanged();
        }
      }
    }

    public bool? PreviewLocalMapping
    {
      get
      {
        return m_preview_local_mapping;
      }
      set
      {
        if (value != m_preview_local_mapping)
        {
          m_preview_local_mapping = value;
          OnImagePropertyChanged();
        }
      }
    }

    public bool? Repeat
    {
      get
      {
        return m_repeat;
      }
      set
      {
        if (value != m_repeat)
        {
          m_repeat = value;
          OnImagePropertyChanged();
        }
      }
    }

    public bool? IsSubTexture
    {
      get
      {
        return m_IsSubTexture;
      }
      set
      {
        if (value != m_IsSubTexture)
        {
          m_IsSubTexture = value;
          OnImagePropertyChanged();
        }
      }
    }

    public int? MappingChannel
    {
      get
      {
        return m_mapping_channel;
      }
      set
      {
        if (value != m_mapping_channel)
        {
          m_mapping_channel = value;
          OnImagePropertyChanged();
        }
      }
    }

    /// <summary>
    /// CallerMemberName supplies the calling property's name, e.g. "Repeat", so the notification
    /// carries the same name that UpdateDataSource compares against. The preview is updated before
    /// listeners hear of the change.
    /// </summary>
    void OnImagePropertyChanged([CallerMemberName] string memberName = null)
    {
      ApplySettingsToImageFileInfo();
      OnPropertyChanged(memberName);
    }

    void ApplySettingsToImageFileInfo()
    {
      // Runs only when GL preview is enabled; otherwise nothing is pushed and nothing is
      // committed.
      if (RdkUtilities.EnableGLPreview())
      {
        var image_info = ImageFileInfoWriter;
        if (image_info == null)
          return;

        // GetDocSerialAndFilename fills filename through the ref argument and returns the document
        // serial number. Both of these key every setter call below.
        string filename = "";
        uint sn = GetDocSerialAndFilename(ref filename);

        // Null fields are skipped so a mixed selection does not overwrite preview values. The two
        // lock flags and IsSubTexture are never sent here.
        if (m_offset != null)
          image_info.SetOffset(sn, filename, m_offset.Value);

        if (m_repeat_or_size != null)
          image_info.SetRepeatOrSize(sn, filename, m_repeat_or_size.Value);

        if (m_rotation != null)
          image_info.SetRotation(sn, filename, m_rotation.Value);

        if (m_repeat != null)
          image_info.SetRepeat(sn, filename, m_repeat.Value);

        // Enum values are passed across in their integer form.
        if (m_projection_mode != null)
          image_info.SetProjectionMode(sn, filename, (int)m_projection_mode);

        if (m_env_mapping_mode != null)
          image_info.SetEnvMappingMode(sn, filename, (int)m_env_mapping_mode);

        if (m_mapping_channel != null)
          image_info.SetMappingChannel(sn, filename, m_mapping_channel.Value);

        if (m_preview_local_mapping != null)
          image_info.SetPreviewLocalMapping(sn, filename, m_preview_local_mapping.Value);

        // A single commit after all the setters publishes the batch under the image file info
        // provider id.
        Commit(DataSource.ProviderIds.ImageFileInfo_V8);
      }
    }

    /// <summary>
    /// Examines only the first content of the selection. The section stays hidden when that content
    /// is not a texture, when its local mapping type is anything but Enabled, or when it sits in
    /// the environment-texture slot of a basic material. In all other cases the section is shown.
    /// </summary>
    public void CheckMappingSectionState()
    {
      var collection = RenderContentCollectionReader;
      var iterator = collection.Iterator();
      var content = iterator.First();
      // The iterator is disposed right after taking the first item, since no further items are
      // read.
      iterator.Dispose();

      var tex = content as RenderTexture;
      if (tex == null)
      {
        MappingSectionState = true;
        return;
      }

      if (tex.GetLocalMappingType() != RenderTexture.eLocalMappingType.Enabled)
      {
        MappingSectionState = true;
        return;
      }

      var parent = content.Parent;
      if (parent != null)
      {
        // Both conditions must hold: an environment-texture child of any other parent type still
        // shows the section.
        if (parent.TypeId == ContentUuids.BasicMaterialType && content.ChildSlotName.Equals("environment-texture"))
        {
          MappingSectionState = true;
          return;
        }
      }

      MappingSectionState = false;
    }

    public override void DisplayData()
    {
      // Control events are detached while loading so the setters below do not write values back to
      // the contents. The finally block reattaches them even if reading throws.
      UnRegisterControlEvents();

      try
      {
        // Runs first so that visibility is settled before the property values are refreshed.
        CheckMappingSectionState();

        var projection_mode = (int?)GetValue<int>("rdk-texture-projection-mode");

        // Stored integers 0 to 5 map in order to MappingChannel, View, Wcs, WcsBox, EnvironmentMap
        // and Screen. Any other integer leaves ProjectionMode as it was.
        if (projection_mode != null)
        {
          if (projection_mode == 0)
            ProjectionMode = TextureProjectionMode.MappingChannel;
          if (projection_mode == 1)
            ProjectionMode = TextureProjectionMode.View;
          if (projection_mode == 2)
            ProjectionMode = TextureProjectionMode.Wcs;
          if (projection_mode == 3)
            ProjectionMode = TextureProjectionMode.WcsBox;
          if (projection_mode == 4)
            ProjectionMode = TextureProjectionMode.EnvironmentMap;
          if (projection_mode == 5)
            ProjectionMode = TextureProjectionMode.Screen;
        }
        else
          ProjectionMode = null;

        var environment_mapping_mode = (int?)GetValue<int>("rdk-texture-environment-mapping-mode");

        // Integers 0 to 3 and 5 to 9 are mapped. Any integer without a branch, 4 included, leaves
        // EnvironmentMappingMode unchanged.
        if (environment_mapping_mode != null)
        {
          if (environment_mapping_mode == 0)
            EnvironmentMappingMode = TextureEnvironmentMappingMode.Automatic;
          if (environment_mapping_mode == 1)
            EnvironmentMappingMode = TextureEnvironmentMappingMode.Spherical;
          if (environment_mapping_mode == 2)
            EnvironmentMappingMode = TextureEnvironmentMappingMode.EnvironmentMap;
          if (environment_mapping_mode == 3)
            EnvironmentMappingMode = TextureEnvironmentMappingMode.Box;
          if (environment_mapping_mode == 5)
            EnvironmentMappingMode = TextureEnvironmentMappingMode.LightProbe;
          if (environment_mapping_mode == 6)
            EnvironmentMappingMode = TextureEnvironmentMappingMode.Cube;
          if (environment_mapping_mode == 7)
            EnvironmentMappingMode = TextureEnvironmentMappingMode.VerticalCrossCube;
          if (environment_mapping_mode == 8)
            EnvironmentMappingMode = TextureEnvironmentMappingMode.HorizontalCrossCube;
          if (environment_mapping_mode == 9)
            EnvironmentMappingMode = TextureEnvironmentMappingMode.Hemispherical;
        }
        else
          EnvironmentMappingMode = null;

        OffsetLocked = (bool?)GetValue<bool>("rdk-texture-offset-locked");

        // read vectors
        Offset = (Vector3d?)GetValue<Vector3d>("rdk-texture-offset");

        RepeatLocked = (bool?)GetValue<bool>("rdk-texture-repeat-locked");

        // Takes its value from GetRepeatValue rather than GetValue, because world-projected
        // textures show a size, which is the reciprocal of the stored repeat.
        RepeatOrSize = (Vector3d?)GetRepeatValue();

        Rotation = (Vector3d?)GetValue<Vector3d>("rdk-texture-rotation");

        PreviewLocalMapping = (bool?)GetValue<bool>("rdk-texture-preview-local-mapping");

        var repeat = (int?)GetValue<int>("rdk-texture-wrap-type");
        // The wrap type integer becomes a flag: 0 gives false, and any other value such as 1 or 2
        // gives true. UpdateDataSource writes it back as 1 or 0.
        Repeat = repeat == null ?  null : (bool?) (repeat != 0);

        MappingChannel = (int?)GetValue<int>("rdk-texture-mapping-channel");

        // Holds true or false only when every selected content agrees; otherwise it is null.
        IsSubTexture = (bool?)GetIsSubTexture();
      }
      catch {}
      finally
      {
        RegisterControlEvents();
      }
    }

    /// <summary>
    /// Looks only at the first content and reports whether its top-level parent is a render
    /// environment.
    /// </summary>
    public bool ParentIsEnvironment()
    {
      bool is_environment = false;
      var collection = RenderContentCollectionReader;
      var iterator = collection.Iterator();
      var content = iterator.First();

      try
      {
        if (content.TopLevelParent is RenderEnvironment)
        {
          is_environment = true;
        }
      }
      finally
      {
        iterator?.Dispose();
      }

      return is_environment;
    }

    /// <summary>
    /// Collects the repeat vector, in display form, of every selected content that has a Variant
    /// repeat parameter. It returns that vector only if all of them are identical.
    /// </summary>
    object GetRepeatValue()
    {
      List<object> ret = new List<object>();
      var collection = RenderContentCollectionReader;
      if (collection != null)
      {
        var iterator = collection.Iterator();

        var content = iterator.First();

        try
        {
          while (content != null)
          {
            if (content != null)
            {
              var par = content.GetParameter("rdk-texture-repeat");
              var variant = par as Variant;
              if (variant != null)
              {
                var vec = variant.ToVector3d();

                // For world-projected textures the stored repeat is shown as a size, so a stored
                // (0.5, 0.25) becomes (2, 4). Z is left as stored.
                if (Wcs(content))
                {
                  vec.X = 1.0 / vec.X;
                  vec.Y = 1.0 / vec.Y;
                }

                ret.Add(vec);
              }
            }
            content = iterator.Next();
          }
        }
        finally
        {
          iterator?.Dispose();
        }

        // Distinct().Skip(1).Any() is true when at least two different vectors exist, and then
        // null is returned to mark a mixed selection. Equality here is the exact Vector3d Equals.
        // An empty list also yields null.
        if (ret.Count > 0)
        {
          if (!ret.Distinct().Skip(1).Any())
            return ret[0];
          return null;
        }
      }

      return null;
    }

    /// <summary>
    /// Applies the same single-or-null reduction as GetRepeatValue to whether each content's parent
    /// is a texture. For example, one top-level texture and one child texture give null.
    /// </summary>
    object GetIsSubTexture()
    {
      List<object> ret = new List<object>();

      var collection = RenderContentCollectionReader;
      if (collection != null)
      {
        var iterator = collection.Iterator();

        var content = iterator.First();
        try
        {
          while (content != null)
          {
            if (content != null)
            {
              ret.Add(IsContentSubTexture(content));
            }
            content = iterator.Next();
          }
        }
        finally
        {
          iterator?.Dispose();
        }

        if (ret.Count > 0)
        {
          if (!ret.Distinct().Skip(1).Any())
          {
            return ret[0];
          }

          return null;
        }
      }

      return null;
    }

    bool IsContentSubTexture(Rhino.Render.RenderContent content)
    {
      return content.Parent is RenderTexture;
    }

    /// <summary>
    /// A child of another texture is never treated as world-projected, even with a Wcs mode, so its
    /// repeat is shown and written directly. Only the Wcs and WcsBox modes count.
    /// </summary>
    bool Wcs(Rhino.Render.RenderContent content)
    {
      if (IsContentSubTexture(content))
        return false;

      var tex = content as RenderTexture;
      if (tex != null)
      {
        var proj = tex.GetProjectionMode();
        return proj == TextureProjectionMode.Wcs || proj == TextureProjectionMode.WcsBox;
      }
      return false;
    }

    /// <summary>
    /// Writes only the parameter whose property name matches memberName, to every content in the
    /// set-params selection, restarting the shared iterator with First() in each branch. A null
    /// value writes nothing. Offset and RepeatOrSize are written without an undo helper, while the
    /// other branches group their writes under one named undo record.
    /// </summary>
    protected override void UpdateDataSource(string memberName)
    {
      var collection = ContentSelectionForSetParamsWriter;
      var iterator = collection.Iterator();

      if (memberName.ToString().CompareTo(nameof(Offset)) == 0)
      {
        if (Offset != null)
        {
          var content = iterator.First();

          while (content != null)
          {
            content.SetParameter("rdk-texture-offset", Offset);
            content = iterator.Next();
          }
        }
      }

      if (memberName.ToString().CompareTo(nameof(OffsetLocked)) == 0)
      {
        if (OffsetLocked != null)
        {
          using (NewUndoHelper(Localization.LocalizeString("Offset locked changed", 507)))
          {
            var content = iterator.First();

            while (content != null)
            {
              content.SetParameter("rdk-texture-offset-locked", OffsetLocked);
              content = iterator.Next();
            }
          }
        }
      }

      if (memberName.ToString().CompareTo(nameof(ProjectionMode)) == 0)
      {
        if (ProjectionMode != null)
        {
          using (NewUndoHelper(Localization.LocalizeString("Projection mode changed", 508)))
          {
            var content = iterator.First();

            while (content != null)
            {
              content.SetParameter("rdk-texture-projection-mode", (int) ProjectionMode.Value);
              content = iterator.Next();
            }
          }
        }
      }

      if (memberName.ToString().CompareTo(nameof(RepeatOrSize)) == 0)
      {
        if (RepeatOrSize != null)
        {
          var content = iterator.First();

          while (content != null)
          {
						// Each content gets a fresh copy of the vector, so the reciprocal taken
						// for one world-projected content does not carry over to the next.
						var rpt = RepeatOrSize.Value;
						if (Wcs(content))
						{
							// Size is turned back into repeat, clamped at 0.0001 before dividing.
							// A size of 4 writes 0.25, and a size of 0 or a negative size writes
							// 10000.
							rpt.X = 1.0 / Math.Max(0.0001, rpt.X);
							rpt.Y = 1.0 / Math.Max(0.0001, rpt.Y);
						}

						content.SetParameter("rdk-texture-repeat", rpt);
            content = iterator.Next();
          }
        }
      }

      if (memberName.ToString().CompareTo(nameof(RepeatLocked)) == 0)
      {
        if (RepeatLocked != null)
        {
          using (NewUndoHelper(Localization.LocalizeString("Repeat locked changed", 510)))
          {
            var content = iterator.First();

            while (content != null)
            {
              content.SetParameter("rdk-texture-repeat-locked", RepeatLocked);
              content = iterator.Next();
            }
          }
        }
      }

      if (memberName.ToString().CompareTo(nameof(Rotation)) == 0)
      {
        if (Rotation != null)
        {
          using (NewUndoHelper(Localization.LocalizeString("Rotation changed", 511)))
          {
            var content = iterator.First();

            while (content != null)
            {
              content.SetParameter("rdk-texture-rotation", Rotation);
              content = iterator.Next();
            }
          }
        }
      }

      if (memberName.ToString().CompareTo(nameof(PreviewLocalMapping)) == 0)
      {
        if (PreviewLocalMapping != null)
        {
          using (NewUndoHelper(Localization.LocalizeString("Preview local mapping changed", 512)))
          {
            var content = iterator.First();
            while (content != null)
            {
              content.SetParameter("rdk-texture-preview-local-mapping", PreviewLocalMapping.Value);
              content = iterator.Next();
            }
          }
        }
      }

      if (memberName.ToString().CompareTo(nameof(Repeat)) == 0)
      {
        if (Repeat != null)
        {
          using (NewUndoHelper(Localization.LocalizeString("Repeat changed", 475)))
          {
            var content = iterator.First();
            while (content != null)
            {
              // The flag maps to wrap type 1 for true and 0 for false.
              int rep = Repeat.Value ? 1 : 0;
              content.SetParameter("rdk-texture-wrap-type", rep);
              content = iterator.Next();
            }
          }
        }
      }

      if (memberName.ToString().CompareTo(nameof(MappingChannel)) == 0)
      {
        if (MappingChannel != null)
        {
          using (NewUndoHelper(Localization.LocalizeString("Mapping channel changed", 514)))
          {
            var content = iterator.First();
            while (content != null)
            {
              content.SetParameter("rdk-texture-mapping-channel", MappingChannel.Value);
              content = iterator.Next();
            }
          }
        }
      }

      if (memberName.ToString().CompareTo(nameof(EnvironmentMappingMode)) == 0)
      {
        if (EnvironmentMappingMode != null)
        {
          using (NewUndoHelper(Localization.LocalizeString("Environment mapping mode changed", 515)))
          {
            var content = iterator.First();
            while (content != null)
            {
              content.SetParameter("rdk-texture-environment-mapping-mode", (int) EnvironmentMappingMode.Value);
              content = iterator.Next();
            }
          }
        }
      }

      // Commit runs even when memberName matched no branch, and the iterator is disposed only
      // afterwards.
      Commit(DataSource.ProviderIds.ContentSelectionForSetParams);

      iterator?.Dispose();
    }
  }
}
