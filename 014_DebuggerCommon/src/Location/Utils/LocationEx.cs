/*
 * Extension methods that wrap a file path or a byte array in the matching symbols location, and a
 * file path in an assembly location.
 */
using JetBrains.Metadata.Reader.API;
using JetBrains.Util;

namespace Debugger.Common.Location.Utils
{
  public static class LocationEx
  {
    public static ISymbolsLocation ToSymbolsLocation(this FileSystemPath path) => new FileSystemSymbolsLocation(path);

    public static ISymbolsLocation ToSymbolsLocation(this byte[] bytes) => new InMemorySymbolsLocation(bytes);

    public static IAssemblyLocation ToAssemblyLocation(this FileSystemPath path) => new AssemblyLocation(path.ToVirtualFileSystemPath());
  }
}
