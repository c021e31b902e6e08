using JetBrains.Metadata.Reader.API;
using JetBrains.Metadata.Utils.PE;

namespace Debugger.Common.Utils
{
  public static class MetadataHelpers
  {
    /// <summary>
    /// Reads the metadata header of the assembly at the location; null when it can't be read.
    /// </summary>
    public static MetadataHeader TryGetMetadataHeader(IAssemblyLocation location)
    {
      try
      {
        using (var stream = location.OpenForReading())
          return MetadataHeader.Read(stream);
      }
      catch (System.Exception)
      {
        return null;
      }
    }
  }
}
