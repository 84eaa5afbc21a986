/*
 * Abstract base for sections that read their view model as an RdkPBRMaterialViewModel.
 */
namespace RDK.RenderContent;

abstract class PBRMaterialSection : Section
{
  /// <summary>
  /// Hides the base property and yields null unless the base view model is an
  /// RdkPBRMaterialViewModel.
  /// </summary>
  internal new RdkPBRMaterialViewModel ViewModel => base.ViewModel as RdkPBRMaterialViewModel;

  protected PBRMaterialSection() { }
}
