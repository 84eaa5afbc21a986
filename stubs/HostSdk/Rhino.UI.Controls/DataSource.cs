// Stand-in for the host SDK's DataSource: the data provider ids and the event types of the UI data sources.
using System;
using System.Collections.Generic;

namespace Rhino.UI.Controls
{
  public static class DataSource
  {
    public class BindableAttribute
    {
    }

    public class CurveInfo : IDisposable
    {
      public Eto.Drawing.Color ColorSegments { get; set; }
      public bool DrawBoldName { get; set; }

      public void Dispose() { }
    }

    public class DocumentChangedEventArgs
    {
    }

    /// <summary>What a curve control draws, as its data source lays it out: grid lines, curve segments, points and ruler numbers.</summary>
    public class DrawGridLine
    {
      public Eto.Drawing.PointF PointFrom { get; set; }
      public Eto.Drawing.PointF PointTo { get; set; }
      public Eto.Drawing.Color Color { get; set; }
    }

    public class DrawSegment
    {
      public Eto.Drawing.PointF PointFrom { get; set; }
      public Eto.Drawing.PointF PointTo { get; set; }
      public int Thickness { get; set; } = 1;
      public Eto.Drawing.Color Color { get; set; }
    }

    public class DrawPoint
    {
      public Eto.Drawing.Color ColorBody { get; set; }
      public Eto.Drawing.Color ColorOutline { get; set; }
      public Eto.Drawing.Color ColorText { get; set; }
      public string Text { get; set; }
      public Eto.Drawing.Rectangle PixelRect { get; set; }
    }

    public class DrawRulerNumber
    {
      public Eto.Drawing.Color Color { get; set; }
      public string Text { get; set; }
      public Eto.Drawing.Rectangle TextRect { get; set; }
    }

    /// <summary>A list of drawing items (filled by the native data source: empty here).</summary>
    public class DrawArray<T>
    {
      readonly List<T> m_items = new List<T>();

      public T At(int i) => i >= 0 && i < m_items.Count ? m_items[i] : default;

      public int Count() => m_items.Count;
    }

    public class DrawGridLinesArray : DrawArray<DrawGridLine> { }

    public class DrawSegmentsArray : DrawArray<DrawSegment> { }

    public class DrawPointsArray : DrawArray<DrawPoint> { }

    public class DrawRulerNumbersArray : DrawArray<DrawRulerNumber> { }

    /// <summary>Which data source's data changed.</summary>
    public class EventArgs : System.EventArgs
    {
      public EventArgs(Guid uuidData) { DataType = uuidData; }

      public Guid DataType { get; }
    }

    /// <summary>Which data source's data changed, with the native event's details (none here).</summary>
    public class EventInfoArgs : System.EventArgs
    {
      public EventInfoArgs(Guid uuidData) { DataType = uuidData; }

      /// <summary>An event with its details: the host's event info object, by its pointer (a handle the host frees).</summary>
      internal EventInfoArgs(Guid uuidData, IntPtr eventInfo) : this(uuidData) { EventInfoPtr = eventInfo; }

      public IntPtr EventInfoPtr { get; }

      public Guid DataType { get; }
    }

    /// <summary>The ids of the data providers: each names one kind of data a view model asks its controller for.</summary>
    public static class ProviderIds
    {
      public static readonly Guid ColorData = new Guid("00000000-0000-0000-0000-000000000001");

      public static readonly Guid ContentChildSlot = new Guid("00000000-0000-0000-0000-000000000002");

      public static readonly Guid ContentCtrlInfo = new Guid("00000000-0000-0000-0000-000000000003");

      public static readonly Guid ContentDatabase = new Guid("00000000-0000-0000-0000-000000000004");

      public static readonly Guid ContentDisplayCollection = new Guid("00000000-0000-0000-0000-000000000005");

      public static readonly Guid ContentEditorSettings = new Guid("00000000-0000-0000-0000-000000000006");

      public static readonly Guid ContentLookup = new Guid("00000000-0000-0000-0000-000000000007");

      public static readonly Guid ContentManipulator = new Guid("00000000-0000-0000-0000-000000000008");

      public static readonly Guid ContentParam = new Guid("00000000-0000-0000-0000-000000000009");

      public static readonly Guid ContentPreviewRendered = new Guid("00000000-0000-0000-0000-00000000000a");

      public static readonly Guid ContentSelection = new Guid("00000000-0000-0000-0000-00000000000b");

      public static readonly Guid ContentSelectionForChangeType = new Guid("00000000-0000-0000-0000-00000000000c");

      public static readonly Guid ContentSelectionForPreview = new Guid("00000000-0000-0000-0000-00000000000d");

      public static readonly Guid ContentSelectionForSetParams = new Guid("00000000-0000-0000-0000-00000000000e");

      public static readonly Guid ContentSelectionOverride = new Guid("00000000-0000-0000-0000-00000000000f");

      public static readonly Guid ContentUIs = new Guid("00000000-0000-0000-0000-000000000010");

      public static readonly Guid ContentUpdatePreview = new Guid("00000000-0000-0000-0000-000000000011");

      public static readonly Guid ContentUpdatePreviewMarkersEventInfo = new Guid("00000000-0000-0000-0000-000000000012");

      public static readonly Guid CurrentEnvironment = new Guid("00000000-0000-0000-0000-000000000013");

      public static readonly Guid Decals = new Guid("00000000-0000-0000-0000-000000000014");

      public static readonly Guid Dithering = new Guid("00000000-0000-0000-0000-000000000015");

      public static readonly Guid DragDropColor = new Guid("00000000-0000-0000-0000-000000000016");

      public static readonly Guid DragDropLibraries = new Guid("00000000-0000-0000-0000-000000000017");

      public static readonly Guid DragDropNamedItems = new Guid("00000000-0000-0000-0000-000000000018");

      public static readonly Guid DragDropPostEffects = new Guid("00000000-0000-0000-0000-000000000019");

      public static readonly Guid DragDropSubNode = new Guid("00000000-0000-0000-0000-00000000001a");

      public static readonly Guid DragDropTopLevel = new Guid("00000000-0000-0000-0000-00000000001b");

      public static readonly Guid GroundPlane = new Guid("00000000-0000-0000-0000-00000000001c");

      public static readonly Guid IORMenuData = new Guid("00000000-0000-0000-0000-00000000001d");

      public static readonly Guid ImageFileInfo_V8 = new Guid("00000000-0000-0000-0000-00000000001e");

      public static readonly Guid Libraries = new Guid("00000000-0000-0000-0000-00000000001f");

      public static readonly Guid LinearWorkflow = new Guid("00000000-0000-0000-0000-000000000020");

      public static readonly Guid NamedItem = new Guid("00000000-0000-0000-0000-000000000021");

      public static readonly Guid NewContentControlAssignBy = new Guid("00000000-0000-0000-0000-000000000022");

      public static readonly Guid NullGuid = Guid.Empty;

      public static readonly Guid ParamBlock = new Guid("00000000-0000-0000-0000-000000000023");

      public static readonly Guid PreviewProperties = new Guid("00000000-0000-0000-0000-000000000024");

      public static readonly Guid PreviewSettings = new Guid("00000000-0000-0000-0000-000000000025");

      public static readonly Guid RdkEdit = new Guid("00000000-0000-0000-0000-000000000026");

      public static readonly Guid RdkRenderWindowSidePaneUI = new Guid("00000000-0000-0000-0000-000000000027");

      public static readonly Guid RdkRendering = new Guid("00000000-0000-0000-0000-000000000028");

      public static readonly Guid RdkRenderingGamma = new Guid("00000000-0000-0000-0000-000000000029");

      public static readonly Guid RdkRenderingHistogram = new Guid("00000000-0000-0000-0000-00000000002a");

      public static readonly Guid RdkRenderingPostEffectDOF = new Guid("00000000-0000-0000-0000-00000000002b");

      public static readonly Guid RdkRenderingPostEffectFog = new Guid("00000000-0000-0000-0000-00000000002c");

      public static readonly Guid RdkRenderingPostEffectGlare = new Guid("00000000-0000-0000-0000-00000000002d");

      public static readonly Guid RdkRenderingPostEffectGlow = new Guid("00000000-0000-0000-0000-00000000002e");

      public static readonly Guid RdkRenderingPostEffectProgress = new Guid("00000000-0000-0000-0000-00000000002f");

      public static readonly Guid RdkRenderingPostEffects = new Guid("00000000-0000-0000-0000-000000000030");

      public static readonly Guid RdkRenderingProgress = new Guid("00000000-0000-0000-0000-000000000031");

      public static readonly Guid RdkRenderingToneMapping = new Guid("00000000-0000-0000-0000-000000000032");

      public static readonly Guid RenderChannels = new Guid("00000000-0000-0000-0000-000000000033");

      public static readonly Guid RhinoSettings = new Guid("00000000-0000-0000-0000-000000000034");

      public static readonly Guid SelectionNavigator = new Guid("00000000-0000-0000-0000-000000000035");

      public static readonly Guid Skylight = new Guid("00000000-0000-0000-0000-000000000036");

      public static readonly Guid Sun = new Guid("00000000-0000-0000-0000-000000000037");

      public static readonly Guid TextureMapping = new Guid("00000000-0000-0000-0000-000000000038");

      public static readonly Guid TextureMapping_Channels = new Guid("00000000-0000-0000-0000-000000000039");

      public static readonly Guid TextureMapping_Mappings = new Guid("00000000-0000-0000-0000-00000000003a");

      public static readonly Guid TinyIcons = new Guid("00000000-0000-0000-0000-00000000003b");

      public static readonly Guid Undo = new Guid("00000000-0000-0000-0000-00000000003c");

      public static Guid CustomCurve { get; set; }
    }

    /// <summary>The view model of a new-content control the native side makes (its data come from the native controller).</summary>
    public class RdkNewContentCtrlViewModel : InternalRdkViewModel
    {
    }
  }
}
