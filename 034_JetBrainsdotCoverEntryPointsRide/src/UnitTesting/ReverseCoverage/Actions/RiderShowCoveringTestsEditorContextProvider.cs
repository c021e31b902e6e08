/*
 * Gives editor navigation the test viewer of the active workspace presentation, so the inherited
 * provider can offer covering tests; the provider is created asynchronously for use from any
 * thread.
 */
using JetBrains.Application.DataContext;
using JetBrains.Application.Parts;
using JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.ReverseCoverage;
using JetBrains.dotCover.EntryPoints.Legacy.Workspaces.Model;
using JetBrains.ReSharper.Feature.Services.Navigation.ContextNavigation;

namespace JetBrains.dotCover.EntryPoints.Rider.Backend.UnitTesting.ReverseCoverage.Actions
{
  [ContextNavigationProvider(Instantiation.ContainerAsyncAnyThreadSafe)]
  internal class RiderShowCoveringTestsEditorContextProvider : ShowCoveringTestsEditorContextProviderBase
  {
    protected override TestViewerBase GetTestViewer(IDataContext context)
    {
      // Null when no workspace presentation is active.
      return DataContextExtension.TryGetActiveWorkspacePresentation(context)?.GetComponent<TestViewerBase>();
    }
  }
}
