/*
 * Describes, for each allocation and SQL count issue type, how a threshold is stored, shown and
 * defaulted. The allocation classes keep thresholds in bytes and present them as whole megabytes.
 * They share units and conversions through the abstract base, and each subclass supplies only a
 * display name and a default. The SQL count classes use the same number for the model value and
 * the presented value.
 */
using DPA.Core.Util;
using JetBrains.Annotations;

using Strings = DPA.Core.Resources.Strings;
using IssueTypeEx = DPA.Core.Model.IssueTypeEx;
using IssueType = DPA.Core.Model.IssueType;

namespace DPA.Core.Presentation.Impl
{
  public abstract class AllocationIssueThresholdSettings : IIssueThresholdSettings
  {
    public static string OurUnits => Strings.MegaBytesShort;
    public string Units => OurUnits;
    public string Name { get; }

    /// <summary>
    /// Display rounds up while the ignore threshold floors and adds one, so a floor of 49 gives an
    /// ignore threshold of 50.
    /// </summary>
    public int ConvertModel2Present(long value) => value.BytesToMBCeiling();
    public long ConvertPresent2Model(int value) => value.MBToBytes();
    public int ConvertModel2IgnoreThreshold(long value) => value.BytesToMBFloor() + 1;

    public abstract long DefaultValue { get; }

    protected AllocationIssueThresholdSettings(string name) => Name = name;
  }

  [UsedImplicitly]
  public class ClosureAllocationIssueThresholdSettings : AllocationIssueThresholdSettings
  {
    public ClosureAllocationIssueThresholdSettings()
      : base(IssueTypeEx.PresentName(IssueType.AllocationClosure))
    {
    }

    /// <summary>
    /// Defaults are held in bytes, the same unit as the stored model value, so they go through
    /// MBToBytes rather than being plain megabyte counts.
    /// </summary>
    public override long DefaultValue => 50.MBToBytes();
  }

  [UsedImplicitly]
  public class LohAllocationIssueThresholdSettings : AllocationIssueThresholdSettings
  {
    public LohAllocationIssueThresholdSettings()
      : base(IssueTypeEx.PresentName(IssueType.AllocationLoh))
    {
    }

    public override long DefaultValue => 50.MBToBytes();
  }

  [UsedImplicitly]
  public class TopSohAllocationIssueThresholdSettings : AllocationIssueThresholdSettings
  {
    public TopSohAllocationIssueThresholdSettings()
      : base(IssueTypeEx.PresentName(IssueType.AllocationTopSoh))
    {
    }

    public override long DefaultValue => 100.MBToBytes();
  }

  [UsedImplicitly]
  public class SqlCommandCountIssueThresholdSettings : IIssueThresholdSettings
  {
    public string Units { get; }
    public string Name => IssueTypeEx.PresentName(IssueType.SqlCommandCount);
    /// <summary>
    /// Counts need no unit conversion, so the model and presented values are the same number and
    /// the ignore threshold is one above it: 50 gives 51.
    /// </summary>
    public int ConvertModel2Present(long value) => (int) value;
    public long ConvertPresent2Model(int value) => value;
    public int ConvertModel2IgnoreThreshold(long value) => (int) value + 1;
    public long DefaultValue => 50L;
  }

  [UsedImplicitly]
  public class SqlRecordCountIssueThresholdSettings : IIssueThresholdSettings
  {
    public string Units { get; }
    public string Name => IssueTypeEx.PresentName(IssueType.SqlRecordCount);
    public int ConvertModel2Present(long value) => (int) value;
    public long ConvertPresent2Model(int value) => value;
    public int ConvertModel2IgnoreThreshold(long value) => (int) value + 1;
    public long DefaultValue => 100L;
  }

  [UsedImplicitly]
  public class SqlConnectionCountIssueThresholdSettings : IIssueThresholdSettings
  {
    public string Units { get; }
    public string Name => IssueTypeEx.PresentName(IssueType.SqlConnectionCount);
    public int ConvertModel2Present(long value) => (int) value;
    public long ConvertPresent2Model(int value) => value;
    public int ConvertModel2IgnoreThreshold(long value) => (int) value + 1;
    public long DefaultValue => 10L;
  }
}
