using JetBrains.Annotations;
using Mono.Debugging.Client.AppDomainsInfo;

namespace Mono.Debugging.Win32
{
  public static class ModuleFullNameEx
  {
    /// <summary>The full name of the module's assembly; null while its metadata can't be read.</summary>
    [CanBeNull]
    public static string GetFullName([NotNull] this IModuleInfo module) => module.Metadata?.MetadataAssembly?.AssemblyName?.FullName;
  }
}
