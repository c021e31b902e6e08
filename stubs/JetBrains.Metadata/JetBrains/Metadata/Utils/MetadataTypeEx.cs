// Stand-in for the host metadata reader's checks on a type reference by its name.
using JetBrains.Metadata.Reader.API;

namespace JetBrains.Metadata.Utils
{
  public static class MetadataTypeEx
  {
    public static bool IsVoid(this IMetadataType type) => type?.FullName == "System.Void";

    /// <summary>Whether the class derives from System.Delegate.</summary>
    public static bool IsDelegate(this IMetadataType type)
    {
      for (var info = (type as IMetadataClassType)?.Type; info != null; info = info.Base?.Type)
        if (info.FullName is "System.Delegate" or "System.MulticastDelegate")
          return true;
      return false;
    }
  }
}
