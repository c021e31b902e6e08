/*
 * Groups the monitoring usage collector and the fully-qualified-name navigator into one solution
 * component, so consumers take a single dependency.
 */
using DPA.Core.ShellComponents;
using JetBrains.ProjectModel;
using JetBrains.ReSharper.Feature.Services.Navigation.FqnNavigation;

namespace JetBrains.DPA.Ide.Core.SolutionComponents
{
  [SolutionComponent]
  public class FrontendMonitoringComponents
  {
    public IMonitoringUsagesCollector MonitoringUsagesCollector { get; }
    public FqnNavigator FqnNavigator { get; }
    public  FrontendMonitoringComponents(
      IMonitoringUsagesCollector monitoringUsagesCollector, 
      FqnNavigator fqnNavigator)
    {
      // Both values are stored as given, with no null checks.
      MonitoringUsagesCollector = monitoringUsagesCollector;
      FqnNavigator = fqnNavigator;
    }
  }
}
