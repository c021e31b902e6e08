// The coverage plug-in's protocol model between the backend and the IDE frontend, one per solution.
using JetBrains.Rd.Impl;
using JetBrains.Rd.Reflection;

namespace JetBrains.Rider.Model
{
  [RdExt]
  public class DotCoverModel : RdExtReflectionBindableBase
  {
    public RdDotCoverLicenseHost LicenseHost { get; }

    public RdDotCoverSettingsHost SettingsHost { get; }

    public RdDotCoverStatusBarIndicatorHost StatusBarIndicatorHost { get; }

    public RdDotCoverIdeActionsNotifier IdeActionsNotifier { get; }

    public RdDotCoverDocumentSummaryHost DocumentSummaryHost { get; }

    public RdDotCoverCoveringTestsPopupsHost CoveringTestsPopupsHost { get; }

    public RdDotCoverSolutionCoverageBrowserViewModel SolutionCoverageBrowser { get; }

    public RdMap<string, RdDotCoverWorkspace> Workspaces { get; }
  }
}
