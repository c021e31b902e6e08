/*
 * Holds the module version id that identifies the module whose symbols are read.
 */
using System;

namespace Debugger.Common.ManagedSymbols
{
  public class SymbolModuleInfo : ISymbolModuleInfo
  {
    public Guid Mvid { get; }

    public SymbolModuleInfo(Guid mvid)
    {
      Mvid = mvid;
    }
  }
}
