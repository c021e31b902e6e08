/*
 * Offers a context navigation action that takes the lambda, function or property selected in C#
 * code and locates its entries in the open profiling snapshot. The provider hands execution to the
 * first search it receives. The search gathers the function viewer, the namespace tree manager and
 * the navigation info provider from the data context, and picks a navigation algorithm by element
 * kind. It then looks up nodes by search name inside the namespace tree. A single match opens
 * directly in the function viewer; otherwise a popup menu lets the user choose, or reports that
 * nothing was found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Application;
using JetBrains.Application.DataContext;
using JetBrains.Application.Parts;
using JetBrains.Application.UI.Controls.JetPopupMenu;
using JetBrains.Application.UI.DataContext;
using JetBrains.Application.UI.PopupLayout;
using JetBrains.Common.Util.SignatureTree;
using JetBrains.DataFlow;
using JetBrains.DotTrace.DataStructures;
using JetBrains.DotTrace.DataStructures.Resources;
using JetBrains.DotTrace.Features.NamespaceTree;
using JetBrains.DotTrace.Features.SnapshotSelector.Selectors.DalAdapters;
using JetBrains.DotTrace.Ide.Core.Common.Actions.Navigation;
using JetBrains.DotTrace.Ide.Core.Common.Navigation.Extensions;
using JetBrains.DotTrace.Ide.Core.Common.Navigation.ToSnapshot;
using JetBrains.DotTrace.Ide.Core.Common.Navigation.ToSnapshot.NavigationAlgorithm;
using JetBrains.DotTrace.Ide.Core.Common.Resources;
using JetBrains.DotTrace.Ide.Core.Common.SolutionComponents.Navigation;
using JetBrains.ReSharper.Feature.Services.Navigation.ContextNavigation;
using JetBrains.ReSharper.Psi;
using JetBrains.ReSharper.Psi.CSharp.DeclaredElements;
using JetBrains.ReSharper.Resources.Shell;
using JetBrains.Util;
using IDataContext = JetBrains.Application.DataContext.IDataContext;

namespace JetBrains.DotTrace.Ide.Core.Common.ShellComponents.Navigation
{
  [ContextNavigationProvider(Instantiation.ContainerAsyncPrimaryThread)]
  public class NavigateToSnapshotProvider :
    ContextNavigationProviderBase<ISnapshotContextSearch, LocateInSnapshotAction>
  {
    public NavigateToSnapshotProvider(IFeaturePartsContainer manager)
      : base(manager)
    {
    }

    protected override NavigationActionGroup ActionGroup => NavigationActionGroup.Other;


    protected override string GetNavigationMenuTitle(IDataContext dataContext)
    {
      return LocateInSnapshotAction.Title;
    }

    /// <summary>
    /// Only the first search is run and any others are ignored; an empty sequence does nothing.
    /// </summary>
    protected override void Execute(IDataContext dataContext, IEnumerable<ISnapshotContextSearch> searches,
      INavigationExecutionHost host)
    {
      searches.FirstOrDefault()?.Execute(dataContext);
    }
  }

  [ShellFeaturePart(Instantiation.ContainerAsyncPrimaryThread)]
  public class SnapshotContextSearch : ISnapshotContextSearch
  {
    /// <summary>
    /// Bundles the components resolved from one data context; each lookup may yield null, so
    /// callers check IsValid before navigating.
    /// </summary>
    private struct NavigationData
    {
      private readonly IDataContext myDataContext;
      private readonly FunctionViewer myFunctionViewer;
      private readonly INamespaceTreeBuildingManager myNamespaceTreeBuildingManager;
      private readonly INavigationInfoProviderMerged myNavigationInfoProvider;

      public NavigationData(IDataContext dataContext)
      {
        myDataContext = dataContext;
        myFunctionViewer = dataContext.TryGetDotTraceComponent<FunctionViewer>();
        myNamespaceTreeBuildingManager = dataContext.TryGetDotTraceComponent<INamespaceTreeBuildingManager>();
        myNavigationInfoProvider = dataContext.TryGetDotTraceComponent<INavigationInfoProviderMerged>();

      }

      /// <summary>
      /// True only when all three components resolved; Execute reports the false case to the user
      /// as no active snapshot.
      /// </summary>
      public bool IsValid()
      {
        return myFunctionViewer != null && myNamespaceTreeBuildingManager != null &&
               myNavigationInfoProvider != null;
      }

      public void Navigate(IDeclaredElement element)
      {
        if (!IsValid())
          return;
        // GetAlgorithm throws ArgumentException for element kinds it has no algorithm for, so this
        // runs only after the validity check above.
        var algorithm = GetAlgorithm(element, myNavigationInfoProvider);
        var windowContext = myDataContext.GetData(UIDataConstants.PopupWindowContextSource);
        // The viewer field is copied into a local because a lambda inside a struct cannot capture
        // this, and so cannot read instance fields directly.
        var functionViewer = myFunctionViewer;
        myNamespaceTreeBuildingManager.ExecuteWithNamespaceTree(tree =>
        {
          NavigateToElementsImpl(tree, windowContext, functionViewer, algorithm, element);
        });
      }
    }

    /// <summary>
    /// Available only when a lambda, function or property declaration is selected and all three
    /// navigation components resolve from the context.
    /// </summary>
    public bool IsAvailable(IDataContext context)
    {
      if (GetNavigationSource(context) == null)
        return false;
      var navigationData = new NavigationData(context);
      return navigationData.IsValid();
    }

    /// <summary>
    /// No extra filtering happens here; availability is decided by IsAvailable and Execute.
    /// </summary>
    public bool IsContextApplicable(IDataContext context)
    {
      return true;
    }

    public void Execute(IDataContext context)
    {
      var element = GetNavigationSource(context);
      if (element == null)
        return;
      // Abstract functions are rejected with a message before any snapshot lookup is attempted.
      if (element is IFunction {IsAbstract: true})
      {
        context.ShowContextMessage(Strings.NavigationToSnapshot_CantNavigateToAbstract);
        return;
      }
      var navigationData = new NavigationData(context);
      if (!navigationData.IsValid())
      {
        context.ShowContextMessage(Strings.NavigationToSnapshot_NoActiveSnapshot);
        return;
      }

      ExecuteImpl(navigationData, element);
    }

    private static void ExecuteImpl(NavigationData navigationData, IDeclaredElement element)
    {
      navigationData.Navigate(element);
    }

    /// <summary>
    /// Checks run in a fixed order (function, then property, then anonymous method), so an element
    /// matching several interfaces gets the first algorithm that applies.
    /// </summary>
    [NotNull]
    private static INavigationAlgorithm GetAlgorithm(IDeclaredElement element,
      INavigationInfoProviderMerged navigationInfoProvider)
    {
      if (element is IFunction)
      {
        return new FunctionNavigationAlgorithm(navigationInfoProvider);
      }

      if (element is IProperty)
      {
        return new PropertyNavigationAlgorithm(navigationInfoProvider);
      }

      if (element is IAnonymousMethod)
      {
        return new LambdaNavigationAlgorithm(navigationInfoProvider);
      }

      throw new ArgumentException($"Do not know how to navigate from {element}");
    }


    /// <summary>
    /// Tries the lambda kind first, so a lambda inside a method navigates to the lambda rather than
    /// to the enclosing method, and functions win over properties.
    /// </summary>
    [CanBeNull]
    private static IDeclaredElement GetNavigationSource(IDataContext dataContext)
    {
      return GetContainingDecalaredElement<ReSharper.Psi.CSharp.Tree.ILambdaExpression>(dataContext) ??
             GetContainingDecalaredElement<ReSharper.Psi.Tree.IFunctionDeclaration>(dataContext) ??
             GetContainingDecalaredElement<ReSharper.Psi.CSharp.Tree.IPropertyDeclaration>(dataContext);
    }

    [CanBeNull]
    private static IDeclaredElement GetContainingDecalaredElement<TDeclaration>(IDataContext dataContext)
      where TDeclaration : class, ReSharper.Psi.Tree.IDeclaration
    {
      // Returns null both when no declaration of this type is selected and when its declared
      // element is unresolved, which lets the caller fall through to the next kind.
      var declaration = ContextNavigationUtil.GetSelectedTreeNode<TDeclaration>(dataContext);
      if (declaration?.DeclaredElement != null)
        return declaration.DeclaredElement;
      return null;
    }
   
    private static void NavigateToElementsImpl(ISnapshotNamespaceTree namespaceTree,
      PopupWindowContextSource windowContext, FunctionViewer functionViewer,
      INavigationAlgorithm algorithm, IDeclaredElement element)
    {
      // The tree may return null for a name; ToSafeEnumerable turns that into an empty sequence so
      // SelectMany does not fail.
      var nodes = algorithm.GetSearchNames(element)
        .SelectMany(name => ToSafeEnumerable(namespaceTree.GetNodes(name)));
      var found = algorithm.GetMatchedNavigationPoints(element, nodes).ToList();
      // Exactly one match skips the menu. Zero or several matches go to ShowMenu, which shows the
      // nothing-found banner when the list is empty.
      if (found.Count == 1)
      {
        functionViewer.Show(found[0].Fuid);
        return;
      }

      ShowMenu(windowContext, functionViewer, found);
    }

    private static void ShowMenu(PopupWindowContextSource windowContext, FunctionViewer functionViewer,
      IEnumerable<NavigationPoint> points)
    {
      var popupMenus = ReSharper.Resources.Shell.Shell.Instance.GetComponent<JetPopupMenus>();
      var menu = popupMenus.Create();
      // The caption and banner come from resource strings; the menu keys are the NavigationPoint
      // objects themselves, cast back in the handlers below.
      menu.Caption.Value = Application.UI.Controls.WindowlessControlAutomation.Create(UIResources.CallTree_Navigate_Disambiguate);
      menu.ItemKeys.AddRange(points);
      menu.PopupWindowContextSource = windowContext;
      menu.NoItemsBanner = Application.UI.Controls.WindowlessControlAutomation.Create(Strings.NavigationToSnapshot_NothingFound);
      // Each item is labelled with its point's name and is always shown as enabled.
      menu.DescribeItem.Advise(item =>
      {
        var point = (NavigationPoint) item.Key;
        item.Descriptor.Text = point.Name;
        item.Descriptor.Style = MenuItemStyle.Enabled;
      });
      // Choosing an item opens that point's function id in the function viewer, the same action as
      // the single-match path.
      menu.ItemClicked.Advise(key => { functionViewer.Show(((NavigationPoint) key).Fuid); });
      // The modal menu is shown while a read lock is held; the lock is released when ShowModal
      // returns.
      using (ReadLockCookie.Create())
      {
        // AutoExecuteIfSingleItem opens a lone item without the menu, and NoItemsBannerIfNoItems
        // shows the banner instead of an empty list.
        popupMenus.ShowModal(menu,
          JetPopupMenu.ShowWhen.AutoExecuteIfSingleItem | JetPopupMenu.ShowWhen.NoItemsBannerIfNoItems);
      }
    }

    /// <summary>
    /// Maps a null sequence to a shared empty list and passes any other sequence through unchanged.
    /// </summary>
    private static IEnumerable<T> ToSafeEnumerable<T>(IEnumerable<T> val)
    {
      return val ?? EmptyList<T>.Instance;
    }
  }
}
