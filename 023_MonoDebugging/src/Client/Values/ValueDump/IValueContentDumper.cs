/*
 * Turns one value entity into a read-only list of dump entries under the given presentation
 * options, stoppable through the token.
 */
using System.Collections.Generic;
using System.Threading;
using Mono.Debugging.Client.Values.Render;

namespace Mono.Debugging.Client.Values.ValueDump
{
  public interface IValueContentDumper
  {
    IReadOnlyList<ValueEntityDumpInfo> DumpValue(IValueEntity value, IPresentationOptions options, CancellationToken token);
 }
}
