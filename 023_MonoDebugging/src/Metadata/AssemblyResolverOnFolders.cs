using System.Collections.Generic;
using JetBrains.Util;

namespace Mono.Debugging.Metadata
{
  /// <summary>
  /// Finds an assembly by name as "Name.dll" or "Name.exe" in the folders of the debuggee's modules, which are added as
  /// the modules' metadata is read.
  /// </summary>
  public class AssemblyResolverOnFolders : JetBrains.Metadata.Utils.AssemblyResolverOnFolders
  {
    public AssemblyResolverOnFolders(IEnumerable<VirtualFileSystemPath> folders) : base(null, folders, _ => true)
    {
    }
  }
}
