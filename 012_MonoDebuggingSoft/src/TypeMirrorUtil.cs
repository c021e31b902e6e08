using System;
using System.Collections.Generic;
using Debugger.Common.ManagedSymbols;
using Debugger.Common.PathResolution;
using JetBrains.Annotations;
using Mono.Debugger.Soft;
using Mono.Debugging.Client.AppDomainsInfo;
using Mono.Debugging.Soft.SoftDebuggerAppDomainsInfo;
using Lookups = Mono.Debugging.Soft.Utils.TypeMirrorUtil;

namespace Mono.Debugging.Soft
{
  /// <summary>
  /// Type helpers of this engine's namespace; the lookups in the domains' loaded types, which callers in this namespace
  /// reach by this class's name, hand on to <see cref="Lookups"/>.
  /// </summary>
  public static class TypeMirrorUtil
  {
    /// <summary>
    /// The generic definition of a generic type; the type itself when it isn't generic or the runtime
    /// (protocol before 2.12) can't give its definition, so the result is never null.
    /// </summary>
    [NotNull]
    public static TypeMirror GetGenericTypeDefinitionSafe([NotNull] this TypeMirror type)
    {
      if (!type.IsGenericType || type.IsGenericTypeDefinition || !type.VirtualMachine.Version.AtLeast(2, 12))
        return type;
      return type.GetGenericTypeDefinition();
    }

    public static IEnumerable<TypeMirror> GetTypes(SoftDebuggerAppDomainsManager manager, ISymbolUrl url, bool shouldUpdateTypes) =>
      Lookups.GetTypes(manager, url, shouldUpdateTypes);

    /// <summary>The loaded types of that name in the module of that version id, recorded in their module infos.</summary>
    public static IEnumerable<TypeMirror> ForceGetTypesForNameAndMvid(SoftDebuggerAppDomainsManager manager, string name, Guid mvid) =>
      Lookups.ForceGetTypesForNameAndMvid(manager, name, mvid, false, true);

    /// <summary>The loaded types of that name, recorded in their module infos.</summary>
    public static IEnumerable<TypeMirror> ForceGetTypesForName(SoftDebuggerAppDomainsManager manager, string name, bool ignoreCase) =>
      Lookups.ForceGetTypesForName(manager, name, ignoreCase, true);

    public static IReadOnlyList<MethodMirror> GetOpenTypeMethods(SoftDebuggerAppDomainsManager manager, IReadOnlyList<IManagedSymbolDocument> symbolDocuments,
      IModuleInfo<ModuleMirror> moduleInfo, bool shouldUpdateTypes, Func<MethodMirror, bool> methodsFilter, JetBrains.Util.ILogger logger) =>
      Lookups.GetOpenTypeMethods(manager, symbolDocuments, moduleInfo, shouldUpdateTypes, methodsFilter, logger);

    public static List<TypeMirror> GetOpenAndClosedTypes(SoftDebuggerAppDomainsManager manager, string typeName) => Lookups.GetOpenAndClosedTypes(manager, typeName);

    public static void UpdateTypesForPath(SoftDebuggerSession session, ShortName shortName) => Lookups.UpdateTypesForPath(session, shortName);
  }
}
