// Stands in for the platform's point in physical screen pixels.
namespace JetBrains.Util.Media
{
  public struct JetPhysicalPoint
  {
  }
}
