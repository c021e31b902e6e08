/*
 * Finds external debug data by Mvid: the module path (which may be null), a method by token and a
 * document by path (both nullable), plus a cache reset for one Mvid.
 */
using System;
using Debugger.Common;
using Debugger.Common.PathResolution;
using JetBrains.Annotations;
using JetBrains.Metadata.Debug;
using JetBrains.Util;

namespace Mono.Debugging.ModuleSymbols.External
{
  public interface IDebugDataProvider
  {
    [CanBeNull]
    FileSystemPath TryGetModulePath(Guid mvid);

    ExternalSymbol<DebugMethod>? GetMethod(Guid mvid, uint token, ExternalSymbols symbolsType);

    ExternalSymbol<DebugDocument>? GetDocument([NotNull] IUserDebugPath path, ExternalSymbols symbolsType);

    void CleanCacheForMvid(Guid mvid);
  }
}
