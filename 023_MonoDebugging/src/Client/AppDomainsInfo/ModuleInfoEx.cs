using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using JetBrains.Diagnostics;
using JetBrains.Util;
using Debugger.Common;
using Debugger.Common.ManagedSymbols;
using JetBrains.Metadata.Reader.API;
using JetBrains.Metadata.Reader.Impl;
using JetBrains.Metadata.Utils;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.MetadataLite.JetMetadataLite;
using Mono.Debugging.Tools;

namespace Mono.Debugging.Client.AppDomainsInfo;

public static class ModuleInfoEx
{
  /// <summary>
  /// Yields the JIT tracking flag of the first DebuggableAttribute found, or null when the assembly
  /// has none.
  /// </summary>
  public static bool? IsRoslynCompiledAsDebugFriendly(this IModuleInfo info)
  {
    var attributeInfo = info.GetAssemblyAttributes(typeof(DebuggableAttribute).FullName!).ToArray().FirstOrDefault()?.ToLite().TryParseKnownAttribute();
    return ((DebuggableAttribute)attributeInfo)?.IsJITTrackingEnabled;
  }

  /// <summary>The assembly's attributes of the type from the module's own metadata; none without it.</summary>
  public static IEnumerable<IMetadataCustomAttribute> GetAssemblyAttributes(this IModuleInfo info, string attributeFullName) =>
    info.Metadata?.MetadataAssembly.GetCustomAttributes(attributeFullName) ?? [];

  /// <summary>
  /// Never throws for missing metadata; an empty sequence is returned instead, with a warning
  /// logged.
  /// </summary>
  public static IEnumerable<IMetadataCustomAttribute> GetAssemblyAttributes(this IModuleInfo info, string attributeFullName, ILogger logger, IMetadataStorage metadataStorage)
  {
    var moduleMetadata = info.Metadata;
    if (moduleMetadata == null)
    {
      logger.Warn($"Can't obtain metadata of {info.Mvid} module");
      return [];
    }

    if (moduleMetadata.IsFullAssembly)
    {
      //no need of additional caching: loaded assembly caches its attributes
      return moduleMetadata.MetadataAssembly.GetCustomAttributes(attributeFullName);
    }

    //in some cases (in KeterClient) we can not wait for the result, so we expect metadata to come from Assembly when it's a framework assembly (which is probably loaded)
    var foundAssembly = metadataStorage.MetadataLoader.TryLoadFrom(moduleMetadata.AssemblyLocation, name =>
    {
      // The callback answers true only for the core library names below; every other assembly name
      // gets false.
      switch (name.Name)
      {
        //core and runtime are added to context in case we are debugging .NET 7 Core Application
        case "mscorlib" or "System.Private.CoreLib" or "System.Runtime":
          {
            return true;
          }

        default:
          {
            return false;
          }
      }
    }, true);

    // An assembly loaded from its location is preferred over the module's own metadata.
    if (foundAssembly != null)
    {
      return foundAssembly.GetCustomAttributes(attributeFullName);
    }

    //it's not evident though that we are able to extract attributes from here
    //in remote scenario usually we get here with assembly in state "loading"
    var attributes = moduleMetadata.MetadataAssembly.GetCustomAttributes(attributeFullName);
    // This fallback is not expected to produce results, so a warning is logged even when it does.
    if (attributes.Any())
    {
      logger.Warn("It's not expected that we can obtain attributes from already loaded assemblies here");
      return attributes;
    }

    // Falls back to the module Mvid when the assembly name is unavailable.
    logger.Warn($"Can't process assembly attributes on {moduleMetadata.MetadataAssembly.AssemblyName?.FullName ?? info.Mvid.ToString()} assembly");
    return [];
  }
}
