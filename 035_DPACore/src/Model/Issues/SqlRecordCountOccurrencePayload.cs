/*
 * Summarizes row counts for an occurrence: max and total records, command counts and the threshold
 * used, with MaxRecordCount as its Metric.
 */
using DPA.Core.Model.Session;

namespace DPA.Core.Model.Issues
{
  public readonly struct SqlRecordCountOccurrencePayload : IOccurrencePayload
  {
    public SqlRecordCountOccurrencePayload(
      long maxRecordCount,
      long totalRecordCount,
      int commandsCount,
      int commandsCountOverThreshold,
      long actualThreshold)
    {
      MaxRecordCount = maxRecordCount;
      TotalRecordCount = totalRecordCount;
      CommandsCount = commandsCount;
      CommandsCountOverThreshold = commandsCountOverThreshold;
      ActualThreshold = actualThreshold;
    }

    public long MaxRecordCount { get; }
    public long TotalRecordCount { get; }
    public int CommandsCount { get; }
    public int CommandsCountOverThreshold { get; }
    public long ActualThreshold { get; }

    /// <summary>
    /// Truncating long division: 10 records over 4 commands gives 2; CommandsCount 0 throws
    /// DivideByZeroException.
    /// </summary>
    public long AverageRecordCount => TotalRecordCount / CommandsCount;

    public long Metric => MaxRecordCount;
  }
}
