// Stands in for the protocol framework's location names: the last segment of a bound object's dotted location is its local name.
namespace JetBrains.Rd.Base
{
  public static class RdBindableLocationEx
  {
    extension(string location)
    {
      public string LocalName => location.Substring(location.LastIndexOf('.') + 1);
    }
  }
}
