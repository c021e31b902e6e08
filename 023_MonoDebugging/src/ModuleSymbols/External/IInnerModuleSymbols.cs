/*
 * A symbols reader that also exposes a reader-writer lock, possibly null.
 */
using JetBrains.Annotations;
using JetBrains.Util.Threading;

namespace Mono.Debugging.ModuleSymbols.External
{
  public interface IInnerModuleSymbols : ISymbolsReader
  {
    [CanBeNull]
    IReaderWriterLock GetLock();
  }
}
