using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Render;
using Rhino.Render.DataSources;
using Rhino.UI;
using static Rhino.UI.Controls.DataSource;
using EventArgs = System.EventArgs;
using RDK.Utilities;
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Linq;
#if RHINO_8
using Rhino.Render.Fields;
#endif

namespace RDK.RenderContent
{
  #region Bitmap Texture ViewModel
  [System.Runtime.InteropServices.Guid("17AEB555-F4EA-4388-993C-A4E43CE22DF3")]
  class RdkBitmapTextureViewModel : RdkSectionViewModel
  {
    #region fields

    private bool m_original_image;
    private bool? m_mirror_alternate_tiles;
    private bool? m_enable_filtering;
    private bool? m_treat_as_linear;

    private bool? has_trans_color;
    private bool? m_alpha_channel;
    private double? m_trans_color_sensitivity;

    private UInt32 m_doc_serial;

    #endregion

    #region Events
    public delegate void ItemImageUpdateHandler(object sender, EventArgs e);
    public event ItemImageUpdateHandler OnItemImageUpdate;
    #endregion

    #region properties

    public Bitmap Preview { get; set; }
    public string ImageInfo { get; set; }
    public string OriginalFileName { get; set; }


    public bool OriginalImage
    {
      get => m_original_image;
      set
      {
        if (value != m_original_image)
        {
          m_original_image = value;
          ApplySettingsToImageFileInfo();
          DisplayImage();
        }
      }
    }

    public double? TransparentColorSensitivity
    {
      get => m_trans_color_sensitivity;
      set
      {
        if (value == null || m_trans_color_sensitivity == null)
        {
          if (m_trans_color_sensitivity != value)
          {
            m_trans_color_sensitivity = value;
            OnImagePropertyChanged(nameof(TransparentColorSensitivity));
          }
        }
        else if (!RdkUtilities.Equals4DigitPrecision((double)value, (double)m_trans_color_sensitivity))
        {
          m_trans_color_sensitivity = value;
          OnImagePropertyChanged(nameof(TransparentColorSensitivity));
        }
      }
    }

    public bool? HasTransparentColor
    {
      get => has_trans_color;
      set
      {
        if (value != has_trans_color)
        {
          has_trans_color = value;
          OnImagePropertyChanged(nameof(HasTransparentColor));
        }
      }
    }

    public bool? AlphaChannel
    {
      get => m_alpha_channel;
      set
      {
        if (value != m_alpha_channel)
        {
          m_alpha_channel = value;
          OnImagePropertyChanged(nameof(AlphaChannel));
        }
      }
    }

    public bool? Filter
    {
      get => m_enable_filtering;
      set
      {
        if (value != m_enable_filtering)
        {
          m_enable_filtering = value;
          OnImagePropertyChanged(nameof(Filter));
        }
      }
    }

    public bool? MirrorAlternateTiles
    {
      get => m_mirror_alternate_tiles;
      set
      {
        if (value != m_mirror_alternate_tiles)
        {
          m_mirror_alternate_tiles = value;
          OnImagePropertyChanged(nameof(MirrorAlternateTiles));
        }
      }
    }

    public bool? TreatAsLinear
    {
      get => m_treat_as_linear;
      set
      {
        if (value != m_treat_as_linear)
        {
          m_treat_as_linear = value;
          OnImagePropertyChanged(nameof(TreatAsLinear));
        }
      }
    }

    public string FoundFileName => ImageFileInfoReader != null ? ImageFileInfoReader.FoundFileName(m_doc_serial, OriginalFileName) : "";

    #endregion

    #region Constructor
    public RdkBitmapTextureViewModel() : base()
    {
      m_type_id = ContentUuids.BitmapTextureType;
    }

    #endregion

    #region OnPropertyChanged Method
    private void OnImagePropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string memberName = null)
    {
      ApplySettingsToImageFileInfo();
      OnPropertyChanged(memberName);
    }

    private void ApplySettingsToImageFileInfo()
    {
      var writer = ImageFileInfoWriter;
      if (writer == null)
        return;

      var docSerial = m_doc_serial;
      var filename = OriginalFileName;
      writer.SetOriginalImage(docSerial, filename, m_original_image);

      if (m_mirror_alternate_tiles != null)
        writer.SetMirrorAlternateTiles(docSerial, filename, (bool)m_mirror_alternate_tiles);

      if (m_enable_filtering != null)
        writer.SetEnableFiltering(docSerial, filename, (bool)m_enable_filtering);

      if (m_treat_as_linear != null)
        writer.SetTreatAsLinear(docSerial, filename, (bool)m_treat_as_linear);

      if (has_trans_color != null)
        writer.SetHasTransparentColor(docSerial, filename, (bool)has_trans_color);

      if (m_trans_color_sensitivity != null)
        writer.SetTransparentColorSensitivity(docSerial, filename, (double)m_trans_color_sensitivity);

      if (m_alpha_channel != null)
        writer.SetUseAlphaChannel(docSerial, filename, (bool)m_alpha_channel);

      Commit(ProviderIds.ImageFileInfo_V8);
    }

    #endregion

    #region end user events

    public override void OnDataChanged(object sender, EventInfoArgs args)
    {
      if (args.DataType == ProviderIds.ImageFileInfo_V8)
      {
        DisplayImage();
      }
      base.OnDataChanged(sender, args);
    }

    public void SetTextureFileName(string filename)
    {
      OriginalFileName = filename;

      var set = ContentSelectionForSetParamsWriter;

      var i = set.Iterator();
      var content = i.First();
      using (var undo = this.NewUndoHelper(Rhino.UI.Localization.LocalizeString("Bitmap texture changed", 1229)))
      {
        while (content != null)
        {
#pragma warning disable RH12100
          if (content is RenderTexture texture)
#pragma warning restore RH12100
          {
            texture.SetParameter("filename", filename); // Change Render Engines Parameter
            texture.Name = System.IO.Path.GetFileNameWithoutExtension(filename); // Keep the names in sync
          }
          content = i.Next();
        }
        Commit(ProviderIds.ContentSelectionForSetParams);
      }
      i?.Dispose();
    }

    private List<RenderMaterial.ChildSlotUsage> TopLevelSlots()
    {
      var slots = new List<RenderMaterial.ChildSlotUsage>();

      var set = ContentSelectionForSetParamsReader;

      var i = set.Iterator();
      var content = i.First();

      while (content != null)
      {
#pragma warning disable RH12100
        if (content.TopLevelParent is RenderMaterial parent)
#pragma warning restore RH12100
        {
          var child_slot_usage = parent.TextureUsage(content.ChildSlotName);

          slots.Add(child_slot_usage);
        }
        content = i.Next();
      }
      i?.Dispose();
      return (slots);
    }

    private bool IsColorSlot(RenderMaterial.ChildSlotUsage slot)
    {
      var color_slots = new List<RenderMaterial.ChildSlotUsage>
      {
        RenderMaterial.ChildSlotUsage.DiffuseColor,
        RenderMaterial.ChildSlotUsage.TransparencyColor,
        RenderMaterial.ChildSlotUsage.EmissionColor,
        RenderMaterial.ChildSlotUsage.EnvironmentColor
      };

      foreach (var child_slot_usage in color_slots)
        if (child_slot_usage == slot)
          return (true);

      return (false);
    }

    public bool HasColorSlotAtTopLevelParent()
    {
      var slots = TopLevelSlots();
      var color_slot = false;

      foreach (var item in slots)
      {
        if (IsColorSlot(item))
        {
          color_slot = true;
          break;
        }
      }
      return (color_slot);
    }

    #endregion

    #region override Display and Update data

    public override void DisplayData()
    {
      UnRegisterControlEvents();
      try
      {
        var i = RenderContentCollectionReader.Iterator();
        var content = i?.First();

        var filename = "";
        m_doc_serial = GetDocSerialAndFilename(ref filename);

        OriginalFileName = filename;

        MirrorAlternateTiles = GetValue<bool>("mirror-alternate-tiles");
        Filter = GetValue<bool>("filter");

        bool is_color = false;
        if (content != null)
        {
#pragma warning disable RH12100
          if (content.TopLevelParent is RenderMaterial parent)
#pragma warning restore RH12100
          {
            RenderMaterial.ChildSlotUsage child_slot_usage = parent.TextureUsage(content.ChildSlotName);

            if (IsColorSlot(child_slot_usage))
              is_color = true;
          }
        }

        bool? treat_as_linear = false;
        treat_as_linear = GetValue<bool>("treat-as-linear");
        if (treat_as_linear == null || (bool)treat_as_linear)
        {
          TreatAsLinear = treat_as_linear;
        }
        else
        {
          TreatAsLinear = !is_color ? true : false;
        }

        HasTransparentColor = GetValue<bool>("has-transparent-color");
        AlphaChannel = GetValue<bool>("use-alpha-channel");

        double scale = 100;
        TransparentColorSensitivity = GetValue<double>("transparent-color-sensitivity") == null ? (double?)null : scale * (double)(GetValue<double>("transparent-color-sensitivity"));

        DisplayImage();
      }
      catch { }
      finally
      {
        RegisterControlEvents();
      }
    }

    private void DisplayImage()
    {
      var file_name = "";
      var doc_serial = GetDocSerialAndFilename(ref file_name);

      if (file_name != null)
      {
        var color = GetValue<Color>("transparent-color");
        if (color != null)
        {
          var temp_color = (Color)color;
          var new_color = new Color4f(temp_color.R / 255.5f, temp_color.G / 255.5f, temp_color.B / 255.5f, temp_color.A / 255.5f);
          ImageFileInfoReader?.SetTransparentColor(doc_serial, file_name, new_color);
        }
        GetPreviewImage(doc_serial, file_name);
      }
    }

    private void GetPreviewImage(UInt32 doc_serial, string filename)
    {
      Preview = ImageFileInfoReader?.GetPreviewImage(doc_serial, filename);
      ImageInfo = ImageFileInfoReader?.GetImageInfo(doc_serial, filename);
      OnImageUpdate();
    }

    private void OnImageUpdate()
    {
      if (OnItemImageUpdate == null)
        return;

      OnItemImageUpdate(this, new EventArgs());
    }

    protected override void UpdateDataSource(string memberName)
    {
      var set = ContentSelectionForSetParamsWriter;

      // UndoRecord for Undo to be enabled in the Panels.
      var i = set.Iterator();

      if (memberName.ToString().CompareTo(nameof(Filter)) == 0)
      {
        if (Filter != null)
        {
          var content = i.First();
          using (var undo = this.NewUndoHelper(Rhino.UI.Localization.LocalizeString("Filter changed", 337)))
          {
            while (content != null)
            {
              if (content.TypeId.Equals(m_type_id))
              {
                content.SetParameter("filter", Filter);
              }
              content = i.Next();
            }
          }
        }
      }

      if (memberName.ToString().CompareTo(nameof(MirrorAlternateTiles)) == 0)
      {
        if (MirrorAlternateTiles != null)
        {
          var content = i.First();
          using (var undo = this.NewUndoHelper(Rhino.UI.Localization.LocalizeString("Mirror Alternate Tiles", 338)))
          {
            while (content != null)
            {
              if (content.TypeId.Equals(m_type_id))
              {
                content.SetParameter("mirror-alternate-tiles", MirrorAlternateTiles);
              }
              content = i.Next();
            }
          }
        }
      }

      if (memberName.ToString().CompareTo(nameof(TreatAsLinear)) == 0)
      {
        if (TreatAsLinear != null)
        {
          var content = i.First();
          using (var undo = this.NewUndoHelper(Rhino.UI.Localization.LocalizeString("Treat as linear", 1546)))
          {
            while (content != null)
            {
              if (content.TypeId.Equals(m_type_id))
              {
                content.SetParameter("treat-as-linear", TreatAsLinear);
              }
              content = i.Next();
            }
          }
        }
      }

      if (memberName.ToString().CompareTo(nameof(HasTransparentColor)) == 0)
      {
        if (HasTransparentColor != null)
        {
          var content = i.First();
          using (var undo = this.NewUndoHelper(Rhino.UI.Localization.LocalizeString("Has Transparent Color changed", 339)))
          {
            while (content != null)
            {
              if (content.TypeId.Equals(m_type_id))
              {
                content.SetParameter("has-transparent-color", HasTransparentColor);
              }
              content = i.Next();
            }
          }
        }
      }

      if (memberName.ToString().CompareTo(nameof(AlphaChannel)) == 0)
      {
        if (AlphaChannel != null)
        {
          var content = i.First();
          using (var undo = this.NewUndoHelper(Rhino.UI.Localization.LocalizeString("Use Alpha channel changed", 340)))
          {
            while (content != null)
            {
              if (content.TypeId.Equals(m_type_id))
              {
                content.SetParameter("use-alpha-channel", AlphaChannel);
              }
              content = i.Next();
            }
          }
        }
      }

      if (memberName.ToString().CompareTo(nameof(TransparentColorSensitivity)) == 0)
      {
        // Don't apply anything to the content if TransparentColorSensitivity is null (Varies)
        if (TransparentColorSensitivity != null)
        {
          var content = i.First();
          while (content != null)
          {
            if (content.TypeId.Equals(m_type_id))
            {
              content.SetParameter("transparent-color-sensitivity", TransparentColorSensitivity / 100);
            }
            content = i.Next();
          }
        }
      }

      Commit(ProviderIds.ContentSelectionForSetParams);

      i?.Dispose();
    }

    public override void Dispose()
    {
      base.Dispose();
    }
    #endregion
  }

  #endregion
}
