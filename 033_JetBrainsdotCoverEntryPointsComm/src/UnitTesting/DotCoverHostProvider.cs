/*
 * Exposes the coverage host to the unit test framework as both a provider and its descriptor. It
 * decides for each test element whether coverage is offered, and creates a DotCoverHostController
 * for each launch. It passes on the process wrapper and start info patcher it receives, and
 * supplies the icon and text shown for the host.
 */
using JetBrains.Annotations;
using JetBrains.Application.Components;
using JetBrains.Application.Parts;
using JetBrains.Application.Processes;
using JetBrains.dotCover.Core.Util;
using JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Model.SolutionCoverage;
using JetBrains.dotCover.Resources;
using JetBrains.ReSharper.UnitTestFramework.Elements;
using JetBrains.ReSharper.UnitTestFramework.Execution.Hosting;
using JetBrains.ReSharper.UnitTestFramework.Execution.Launch;
using JetBrains.UI.Icons;
using JetBrains.Util;

namespace JetBrains.dotCover.EntryPoints.Common.UnitTesting
{
  [UnitTestHostProvider(Instantiation.DemandAnyThreadUnsafe)]
  [UnitTestHostProviderDescriptor(Instantiation.DemandAnyThreadUnsafe)]
  public class DotCoverHostProvider : IHostProvider, IHostProviderDescriptor
  {
    public const string ProviderId = "Cover";
    private readonly IUnitTestProcessWrapper myUnitTestProcessWrapper;
    private readonly IProcessStartInfoPatcher myProcessStartInfoPatcher;

    public string ID => ProviderId;

    public DotCoverHostProvider([NotNull] IUnitTestProcessWrapper unitTestProcessWrapper, [NotNull] IProcessStartInfoPatcher processStartInfoPatcher)
    {
      myUnitTestProcessWrapper = unitTestProcessWrapper.AssertNotNull(nameof(unitTestProcessWrapper));
      myProcessStartInfoPatcher = processStartInfoPatcher.AssertNotNull(nameof(processStartInfoPatcher));
    }

    public virtual HostProviderAvailability GetAvailability()
    {
      return HostProviderAvailability.Available;
    }

    /// <summary>
    /// Any result other than Available from the parameterless overload is passed straight through.
    /// A null element counts as Available, and an element whose provider does not support this host
    /// is hidden.
    /// </summary>
    public virtual HostProviderAvailability GetAvailability(IUnitTestElement element)
    {
      var availability = GetAvailability();
      if (availability != HostProviderAvailability.Available)
        return availability;

      if (element == null)
        return HostProviderAvailability.Available;

      if (!element.Provider.IsSupported(this, element.Project, element.TargetFrameworkId))
        return HostProviderAvailability.Hidden;

      var targetFrameworkId = element.TargetFrameworkId;
      // .NET Framework targets are always shown, and .NET Core targets are shown except version
      // 1.x away from Windows. For example, netcoreapp1.1 on Linux is hidden, but on Windows it is
      // shown. Targets of any other kind are hidden.
      if (!targetFrameworkId.IsNetFramework && (!targetFrameworkId.IsNetCoreApp || (!PlatformUtil.IsRunningUnderWindows && targetFrameworkId.Version.Major <= 1)))
        return HostProviderAvailability.Hidden;

      return HostProviderAvailability.Available;
    }

    public bool SuppressBuild()
    {
      return false;
    }

    /// <summary>
    /// A new controller is made for each launch and shares the provider's two dependencies.
    /// </summary>
    public ITaskRunnerHostController CreateHostController(IUnitTestLaunch launch)
    {
      return new DotCoverHostController(launch, myProcessStartInfoPatcher, myUnitTestProcessWrapper);
    }

    public int Priority => -1;

    public IHostProvider Provider => this;

    public IconId Icon => DotCoverThemedIcons.UnitTestingCover.Id;

    public string Format => Strings.UnitTestHostProvider_Cover_Format;

    public string ShortText => Strings.UnitTestHostProvider_Cover;
  }
}
