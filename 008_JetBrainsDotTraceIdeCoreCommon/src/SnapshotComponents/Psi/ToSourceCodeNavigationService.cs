/*
 * Navigates from a profiled function to its declaration in the open solution. Both public entry
 * points queue their work through the threading service, bound to the component lifetime. Each
 * resolves the function to navigation info, then looks up declared elements through
 * GetDeclaredElements under a read lock. Navigate hands every candidate to the declared-element
 * navigation service. NavigateToSingleMatchSilently proceeds only for exactly one element with
 * exactly one text range, and otherwise reports none or several on the status bar. The solution
 * reference is dropped when the lifetime ends, after which lookups find nothing.
 */
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Application.Parts;
using JetBrains.Application.Threading;
using JetBrains.Application.UI.Components;
using JetBrains.Application.UI.Controls.JetPopupMenu;
using JetBrains.Application.UI.PopupLayout;
using JetBrains.Common.Util.Metadata;
using JetBrains.Common.Util.Metadata.Navigation;
using JetBrains.Common.Util.Navigation;
using JetBrains.Common.Util.Shell.Settings;
using JetBrains.DotTrace.DataStructures.Snapshot;
using JetBrains.DotTrace.Features.SnapshotSelector.Selectors;
using JetBrains.DotTrace.Features.SnapshotSelector.Selectors.DalAdapters;
using JetBrains.DotTrace.Ide.Core.Common.Helpers.Actions;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.ReSharper.Feature.Services.Navigation;
using JetBrains.ReSharper.Feature.Services.Navigation.NavigationExtensions;
using JetBrains.ReSharper.Psi;
using JetBrains.ReSharper.Resources.Shell;
using JetBrains.Util;

using JetBrains.Application.StdApplicationUI.StatusBars;
namespace JetBrains.DotTrace.Ide.Core.Common.SnapshotComponents.Psi
{
  [SnapshotComponent(Instantiation.ContainerAsyncPrimaryThread)]
  public class ToSourceCodeNavigationService : NavigateToCodeBase
  {
    private readonly JetPopupMenus myJetPopupMenus;
    private readonly IMainWindowPopupWindowContext myMainWindowPopupWindowContext;
    private readonly Lifetime myLifetime;

    private ISolution mySolution;
    private readonly IStatusBar myStatusBar;
    private readonly IThreading myThreading;
    private readonly INavigationInfoProviderMerged myNavigationInfoProvider;
    private readonly IDeclaredElementNavigationService myDeclaredElementNavigationService;

    public ToSourceCodeNavigationService(Lifetime lifetime, ISolution solution, IMainWindowPopupWindowContext mainWindowPopupWindowContext, JetPopupMenus jetPopupMenus, IStatusBar statusBar, IThreading threading, INavigationInfoProviderMerged navigationInfoProvider, IDeclaredElementNavigationService declaredElementNavigationService)
      : base(jetPopupMenus)
    {
      myLifetime = lifetime;
      mySolution = solution;
      // After lifetime end, GetDeclaredElements returns empty and NavigateFirstTextRange does
      // nothing for any work still running.
      lifetime.AddAction(() => mySolution = null);

      myMainWindowPopupWindowContext = mainWindowPopupWindowContext;
      myJetPopupMenus = jetPopupMenus;
      myStatusBar = statusBar;
      myThreading = threading;
      myNavigationInfoProvider = navigationInfoProvider;
      myDeclaredElementNavigationService = declaredElementNavigationService;
    }

    public override void NavigateToSingleMatchSilently(FunctionUIDm fuid)
    {
      myThreading.ExecuteOrQueue(myLifetime, "ToSourceCodeNavigationService.NavigateToSingleMatchSilently", () =>
      {
        var navigationInfo = myNavigationInfoProvider.GetNavigationInfo(fuid);
        if (navigationInfo == null)
        {
          NavigationMessages.ShowNoSourceFound(myStatusBar);
          return;
        }

        // Interruption checks are disabled and a read lock is held across both the element lookup
        // and the final navigation.
        using (ReadAccessInterruptionGuard.DisableChecks("DTRC-31191"))
        {
          using (ReadLockCookie.Create())
          {
            var declaredElements = GetDeclaredElements(navigationInfo);
            if (!declaredElements.Any())
            {
              NavigationMessages.ShowNoSourceFound(myStatusBar);
              return;
            }

            // Several matching elements abort with a status bar message instead of choosing one.
            if (declaredElements.Length > 1)
            {
              NavigationMessages.ShowMultipleDestinations(myStatusBar);
              return;
            }

            // Example: one element with two text ranges still ends with the multiple-destinations
            // message, raised inside NavigateFirstTextRange.
            NavigateFirstTextRange(declaredElements.First());
          }
        }
      });
    }

    public override void Navigate(FunctionUIDm fuid, bool transferFocus)
    {
      myThreading.ExecuteOrQueue(myLifetime, "ToSourceCodeNavigationService.Navigate", () =>
      {
        var navigationInfo = myNavigationInfoProvider.GetNavigationInfo(fuid);
        if (navigationInfo == null)
        {
          // Unlike the silent variant, failures here are reported through popup menus rather than
          // the status bar.
          NavigationMessages.ShowNoSourceFound(myJetPopupMenus);
          return;
        }

        using (ReadAccessInterruptionGuard.DisableChecks("DTRC-31191"))
        {
          using (ReadLockCookie.Create())
          {
            // Sets a universal compilation context only if none is already set, covering the
            // lookup and the handoff below.
            using (CompilationContextCookie.GetExplicitUniversalContextIfNotSet())
            {
              var declaredElements = GetDeclaredElements(navigationInfo);
              if (!declaredElements.Any())
              {
                NavigationMessages.ShowNoSourceFound(myJetPopupMenus);
                return;
              }

              // All candidates are passed on, however many; transferFocus is forwarded unchanged.
              myDeclaredElementNavigationService.ExecuteCandidates(
                declaredElements, myMainWindowPopupWindowContext.Source, transferFocus);
            }
          }
        }
      });
    }

    [NotNull]
    private IDeclaredElement[] GetDeclaredElements(CallTreeNavigationInfo navigationInfo)
    {
      // Returns a non-null empty array after the lifetime ends, which callers treat as no source
      // found.
      if (mySolution == null)
        return EmptyArray<IDeclaredElement>.Instance;

      var container = NavigationInfoContainerBuilder.Build(navigationInfo);
      return PsiNavigationHelper.GetDeclaredElementsByNavigationInfo(mySolution, container, true)
        .ToArray();
    }

    private void NavigateFirstTextRange(IDeclaredElement declaredElement)
    {
      if (mySolution == null)
        return;

      // Materialized so the count can be checked twice without enumerating the ranges again.
      var descriptors = PsiNavigationHelper.GetProjectFileTextRangesByDeclaredElement(mySolution, declaredElement).ToArray();
      if (!descriptors.Any())
      {
        NavigationMessages.ShowNoSourceFound(myStatusBar);
        return;
      }

      if (descriptors.Length > 1)
      {
        NavigationMessages.ShowMultipleDestinations(myStatusBar);
        return;
      }

      // Focus is never transferred on this path.
      descriptors.First().Navigate(myMainWindowPopupWindowContext.Source, false);
    }
  }
}
