/*
 * Fills and clears the AppUserModelId of a Metro application's profile configuration around an
 * edit. BeforeConfigurationEdit asks a short-lived local host for installed packages. It copies
 * the ID of the first application in the package whose full name matches. AfterConfigurationEdit
 * sets the ID back to null. Both return early for a null configuration or a non-Metro argument.
 */
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Application;
using JetBrains.Application.Parts;
using JetBrains.Lifetimes;
using JetBrains.Profiler;
using JetBrains.Profiler.Configuration;
using JetBrains.Profiler.Host;
using JetBrains.Profiler.Windows.Argument;
using JetBrains.Profiler.Windows.HostParameters;
using JetBrains.Util;

namespace JetBrains.DotTrace.Ide.Core.Common.ShellComponents.Profiling
{
  [ShellComponent(Instantiation.ContainerAsyncAnyThreadSafe)]
  public class MetroAppUserModelIdHelper
  {
    private readonly IHostManager myHostManager;

    public MetroAppUserModelIdHelper(IHostManager hostManager)
    {
      myHostManager = hostManager;
    }

    /// <summary>
    /// Метод ищет AppUserModelId по полному имени пакета (PackageFullName) и записывает его в конфигурацию.
    /// </summary>
    public void BeforeConfigurationEdit([CanBeNull] ProfileConfiguration configuration)
    {
      if (configuration == null)
        return;

      var metroArg = configuration.Argument as MetroArgument;
      if (metroArg == null)
        return;

      var packageFullName = metroArg.PackageFullName;
      if (packageFullName == null)
        return;

      var hostParameters = new LocalHostParameters();

      // The host exists only inside Lifetime.Using and ends when the lambda returns; a null
      // package list is replaced by an empty one, so no match leaves the ID unchanged.
      var application = (Lifetime.Using(lifetime =>
          {
            var host = HostUtil.CreateHost(hostParameters, lifetime, myHostManager);

            return host.GetMetroPackages(false);
          }) ?? EmptyArray<PackageInfo>.Instance)
        .FirstOrDefault(x => x.FullName == packageFullName)
        ?.Applications.FirstOrDefault();

      if (application == null)
        return;

      metroArg.AppUserModelId = application.AppUserModelId;
    }

    public void AfterConfigurationEdit([CanBeNull] ProfileConfiguration configuration)
    {
      if (configuration == null)
        return;

      var metroArg = configuration.Argument as MetroArgument;
      if (metroArg == null)
        return;

      metroArg.AppUserModelId = null;
    }
  }
}
