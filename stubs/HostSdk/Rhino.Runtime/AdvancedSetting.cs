// Stand-in for the host SDK's names of the host's advanced settings.
namespace Rhino.Runtime
{
  public enum AdvancedSetting
  {
    ExportPdfLayersAsOcgGroups,
    EnableDraftAngleAnalysisModeAccents,
  }
}
