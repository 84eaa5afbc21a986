/*
 * Defines two automatic UI kinds, Generic and ForContent, with explicit values 0 and 1.
 */
namespace RDK.AutomaticUI
{
  enum AutomaticUIType
  {
    Generic = 0,
    ForContent = 1
  }
}
