// Stand-in for the host metadata reader's assembly location: where an assembly image can be opened from.
using System.IO;

namespace JetBrains.Metadata.Reader.API
{
  public interface IAssemblyLocation
  {
    Stream OpenForReading();
  }
}
