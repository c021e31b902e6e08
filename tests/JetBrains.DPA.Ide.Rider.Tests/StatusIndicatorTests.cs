using System.Collections.Generic;
using System.Linq;
using DPA.Core.Model;
using DPA.Core.Processing;
using BeatyBit.Armature;
using Host.Jobs;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;
using JetBrains.Rider.Model;

namespace JetBrains.DPA.Ide.Rider.Tests
{
  public class StatusIndicatorTests
  {
    [Fact]
    public void StatusBarFollowsTheIssuesOfARun()
    {
      var frontend = new List<StatusBarInfo>();
      var job = new DpaIdeJob();
      using var definition = new LifetimeDefinition();
      job.RunIndicator(definition.Lifetime, frontend);
      var issues = (DpaIdeJob.FedIssues) job.Builder.Build<ICodebaseFilterService>();
      Assert.Equal(StatusBarState.Success, frontend.Last().State);

      issues.Run((1, IssueType.AllocationLoh), (2, IssueType.SqlCommandCount));
      var found = frontend.Last();
      Assert.Equal((StatusBarState.Warn, 2, 1, 1), (found.State, found.IssuesCount, found.AllocationIssuesCount, found.SqlIssuesCount));

      issues.Fix(1, 2);
      Assert.Equal((StatusBarState.Success, 0), (frontend.Last().State, frontend.Last().IssuesCount));
      definition.Terminate();
      Assert.Equal(StatusBarState.Default, frontend.Last().State);
    }

    [Fact]
    public void CollectorHostNotRunningShowsErrorWhateverTheIssues()
    {
      var frontend = new List<StatusBarInfo>();
      var job = new DpaIdeJob();
      using var definition = new LifetimeDefinition();
      job.RunIndicator(definition.Lifetime, frontend);
      var issues = (DpaIdeJob.FedIssues) job.Builder.Build<ICodebaseFilterService>();
      issues.Run((1, IssueType.AllocationLoh));

      ((ViewableProperty<bool>) issues.HostIsRunning).Value = false;
      Assert.Equal((StatusBarState.Error, 1), (frontend.Last().State, frontend.Last().IssuesCount));
    }
  }
}
