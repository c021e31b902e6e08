/*
 * Holds one module's extension methods keyed by method name, where one name may map to several
 * overloads.
 */
using JetBrains.Metadata.Reader.API;
using JetBrains.Util;

namespace Mono.Debugging.Win32 {
  public class MethodTable {
    public OneToListMap<string, IMetadataMethod> ExtensionMethods { get; internal set; }

    public MethodTable() {
      ExtensionMethods = new OneToListMap<string, IMetadataMethod>();
    }
  }
}
