/*
 * Tests that the frontend setter services copy the threshold and ASP outdate-timeout settings into
 * the protocol solution model. They do so on creation and on each later change, and stop once
 * their lifetime ends. Settings is a minimal settings source whose properties the test changes
 * directly.
 */
using System;
using System.Collections.Generic;
using DPA.Core.Model;
using DPA.Core.Presentation;
using JetBrains.Collections.Viewable;
using JetBrains.DPA.Ide.Core.DpaSolutionScope.Backend;
using JetBrains.DPA.Protocol.Core;
using JetBrains.Lifetimes;
using JetBrains.Rd.Reflection;

namespace JetBrains.DPA.Ide.Core.Tests
{
  public class SettingsSetterTests
  {
    private sealed class Settings : IThresholdSettings, IOutdateSettings
    {
      /// <summary>
      /// Starts with one threshold, SqlCommandCount at 20, and a seven-day timeout.
      /// </summary>
      public ViewableProperty<IReadOnlyDictionary<IssueType, long>> ThresholdValues { get; } = new(new Dictionary<IssueType, long> { [IssueType.SqlCommandCount] = 20 });
      public ViewableProperty<TimeSpan?> Timeout { get; } = new(TimeSpan.FromDays(7));
      public IReadonlyProperty<IReadOnlyDictionary<IssueType, long>> Thresholds => ThresholdValues;
      public IReadonlyProperty<TimeSpan?> AspIssuesOutdateTimeout => Timeout;
      /// <summary>
      /// Replaces the whole dictionary so that only the given type remains, which fires the
      /// property's change.
      /// </summary>
      public void SetThreshold(IssueType type, long modelValue) => ThresholdValues.Value = new Dictionary<IssueType, long> { [type] = modelValue };
      public bool TryGetOutdateTimeout(IssueType issueType, out TimeSpan timeout) => throw new NotSupportedException();
    }

    [Fact]
    public void ChangedSettingsReachTheBackendThroughTheSetters()
    {
      // The reflection activator creates the protocol solution model directly for the setters to
      // write to.
      var solution = new ReflectionSerializersFacade().Activator.Activate<DpaProtocolSolution>();
      var settings = new Settings();
      using var definition = new LifetimeDefinition();
      new FrontendThresholdSetterService(settings, solution, definition.Lifetime);
      new FrontendOutdateSettingSetterService(settings, solution, definition.Lifetime);
      // The setters push the current values as soon as they are created, so 20 is present before
      // any change.
      Assert.Equal(20, Assert.Single(solution.Thresholds.Value).Threshold);

      settings.SetThreshold(IssueType.SqlCommandCount, 50);
      // A null timeout is carried through to the model as null.
      settings.Timeout.Value = null;
      var threshold = Assert.Single(solution.Thresholds.Value);
      Assert.Equal((IssueType.SqlCommandCount, 50L), (threshold.IssueType, threshold.Threshold));
      Assert.Null(solution.AspIssuesOutdateTimeout.Value);

      // Once the lifetime ends, later edits stay in the frontend.
      definition.Terminate();
      settings.SetThreshold(IssueType.SqlCommandCount, 70);
      Assert.Equal(50, Assert.Single(solution.Thresholds.Value).Threshold);
    }
  }
}
