/*
 * Gives the duration issue types one shared threshold scheme: values are stored as TimeSpan ticks
 * and shown as whole milliseconds, and each subclass supplies only its name and default. The base
 * converts between the two units, rounding up for display and flooring plus one for the ignore
 * threshold.
 */
using System;
using DPA.Core.Util;
using JetBrains.Annotations;

using Strings = DPA.Core.Resources.Strings;
using IssueTypeEx = DPA.Core.Model.IssueTypeEx;
using IssueType = DPA.Core.Model.IssueType;

namespace DPA.Core.Presentation.Impl
{
  [UsedImplicitly]
  public abstract class DurationIssueThresholdSettingsBase : IIssueThresholdSettings
  {
    public abstract string Name { get; }
    public abstract long DefaultValue { get; }
    public string Units => Strings.MillisecondsShort;
    public int ConvertModel2Present(long value) => TimeSpan.FromTicks(value).ToMsCeiling();
    /// <summary>
    /// One millisecond is 10,000 ticks, so entering 500 stores 5,000,000 ticks.
    /// </summary>
    public long ConvertPresent2Model(int value) => TimeSpan.FromMilliseconds(value).Ticks;
    public int ConvertModel2IgnoreThreshold(long value) => TimeSpan.FromTicks(value).ToMsFloor() + 1;
  }

  [UsedImplicitly]
  public class SqlCommandDurationIssueThresholdSettings : DurationIssueThresholdSettingsBase
  {
    public override string Name => IssueTypeEx.PresentName(IssueType.SqlCommandDuration);
    public override long DefaultValue => TimeSpan.FromMilliseconds(500).Ticks;
  }

  [UsedImplicitly]
  public class AspControllerActionDurationIssueThresholdSettings : DurationIssueThresholdSettingsBase
  {
    public override string Name => IssueTypeEx.PresentName(IssueType.AspControllerActionDuration);
    public override long DefaultValue => TimeSpan.FromMilliseconds(500).Ticks;
  }

  [UsedImplicitly]
  public class AspHandlerDurationIssueThresholdSettings : DurationIssueThresholdSettingsBase
  {
    public override string Name => IssueTypeEx.PresentName(IssueType.AspHandlerDuration);
    public override long DefaultValue => TimeSpan.FromMilliseconds(500).Ticks;
  }

  [UsedImplicitly]
  public class AspViewComponentDurationIssueThresholdSettings : DurationIssueThresholdSettingsBase
  {
    public override string Name => IssueTypeEx.PresentName(IssueType.AspViewComponentDuration);
    /// <summary>
    /// View components default to a lower limit, 300 ms, than the 500 ms used by the other three
    /// duration types.
    /// </summary>
    public override long DefaultValue => TimeSpan.FromMilliseconds(300).Ticks;
  }
}
