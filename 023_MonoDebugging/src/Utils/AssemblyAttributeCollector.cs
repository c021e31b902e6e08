using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Metadata.Reader.API;
using JetBrains.Util;
using Mono.Debugging.Client.AppDomainsInfo;
using Mono.Debugging.Tools;

namespace Mono.Debugging.Utils
{
  /// <summary>
  /// Collects a domain's assembly-level attributes of one type over its modules, each read from the
  /// module's metadata or, while that is incomplete, from its assembly file through the storage's loader.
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
    public IEnumerable<IMetadataCustomAttribute> GetAttributes([NotNull] string attributeFullName, [NotNull] IReadOnlyList<IModuleInfo> modules) =>
      modules.SelectMany(module => module.GetAssemblyAttributes(attributeFullName, myLogger, myMetadataStorage)).ToArray();
  }
}
