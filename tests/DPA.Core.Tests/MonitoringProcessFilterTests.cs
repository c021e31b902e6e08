using System;
using DPA.Core.Processing;
using DPA.Core.Processing.Impl.ProcessTree;
using DPA.Core.Session;
using JetBrains.Lifetimes;

namespace DPA.Core.Tests
{
  public class MonitoringProcessFilterTests
  {
    private static MonitoringProcessInfo Process(string image) =>
      new MonitoringProcessInfo(Lifetime.Eternal, new ProcessStartInfo(1, DateTime.UtcNow, 0, image, false, null, DpaMode.Auto));

    // A root process is one whose image contains a filter, ignoring case; a filter for the first process only is used up
    // by its first match, while the others keep matching.
    [Fact]
    public void MatchesImagesByFilterAndUsesUpFirstProcessOnlyFilters()
    {
      var filter = new MonitoringProcessFilter("MyApp", profileOnlyFirstProcess: true);
      filter.Add("worker");

      Assert.False(filter.IsValidProcess(Process("/usr/bin/dotnet")));
      Assert.True(filter.IsValidProcess(Process("/app/myapp.dll")));
      Assert.False(filter.IsValidProcess(Process("/app/MyApp.dll")));
      Assert.True(filter.IsValidProcess(Process("/app/Worker")));
      Assert.True(filter.IsValidProcess(Process("/app/worker")));
    }
  }
}
