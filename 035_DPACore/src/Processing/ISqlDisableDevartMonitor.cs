/*
 * Holds a writable, observable bool property named IsSqlDisabled.
 */
using DPA.Core.DataCollector.Dal.Sql;
using JetBrains.DataFlow;

namespace DPA.Core.Processing
{
  public interface ISqlDisableDevartMonitor
  {
    IProperty<bool> IsSqlDisabled { get; }
  }
}
