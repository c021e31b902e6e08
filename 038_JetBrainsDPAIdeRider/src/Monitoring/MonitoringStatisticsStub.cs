/*
 * Defines a component type with no behaviour, holding only a static logger created for its own
 * type.
 */
using DPA.Core.ShellComponents;
using DPA.Core.SolutionComponents;
using JetBrains.Annotations;
using JetBrains.ProjectModel;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace JetBrains.DPA.Ide.Rider.Monitoring
{
  [UsedImplicitly]
  public class MonitoringStatisticsStub
  {
    private static readonly ILogger ourLogger = Logger.GetLogger<MonitoringStatisticsStub>();
  }
}
