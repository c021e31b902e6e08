using System.Collections.Generic;
using JetBrains.Annotations;
using JetBrains.Metadata.Reader.API;
using JetBrains.Util;
using Mono.Debugging.Client.AppDomainsInfo;
using Mono.Debugging.Tools;

namespace Mono.Debugging.Utils
{
  /// <summary>
  /// Collects a domain's assembly-level attributes of one type from the metadata of its modules. A
  /// module whose metadata can't be read yet is read from its assembly file through the storage's loader.
  /// </summary>
  public class AssemblyAttributeCollector
  {
    [NotNull] private readonly IMetadataStorage myMetadataStorage;
    [NotNull] private readonly ILogger myLogger;

    public AssemblyAttributeCollector([NotNull] IMetadataStorage metadataStorage, [NotNull] ILogger logger)
    {
      myMetadataStorage = metadataStorage;
      myLogger = logger;
    }

    [NotNull]
    public IEnumerable<IMetadataCustomAttribute> GetAttributes([NotNull] string attributeFullName, [NotNull] IReadOnlyList<IModuleInfo> modules)
    {
      var attributes = new List<IMetadataCustomAttribute>();
      foreach (var module in modules)
      {
        var assembly = module.Metadata?.MetadataAssembly;
        if (assembly == null && module.AssemblyPath.ExistsFile)
          assembly = myMetadataStorage.MetadataLoader.TryLoadFrom(module.AssemblyPath.ToVirtualFileSystemPath());
        if (assembly == null)
        {
          myLogger.Warn($"Can't obtain metadata of {module.Mvid} module");
          continue;
        }

        attributes.AddRange(assembly.GetCustomAttributes(attributeFullName));
      }

      return attributes;
    }
  }
}
