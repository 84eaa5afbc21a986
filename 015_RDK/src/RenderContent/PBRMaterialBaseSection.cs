/*
 * Abstract section base whose ViewModel is null unless the base view model is an
 * RdkPBRMaterialViewModel.
 */
namespace RDK.RenderContent
{
  abstract class PBRMaterialBaseSection : Section
  {
    internal new RdkPBRMaterialViewModel ViewModel => base.ViewModel as RdkPBRMaterialViewModel;

    protected PBRMaterialBaseSection()
    {
    }
  }
}
