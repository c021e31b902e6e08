// Stands in for the IDE's context navigation provider: runs the feature parts' searches that are available in the context.
using System.Collections.Generic;
using System.Linq;
using JetBrains.Application;
using JetBrains.Application.DataContext;

namespace JetBrains.ReSharper.Feature.Services.Navigation.ContextNavigation;

public abstract class ContextNavigationProviderBase<TSearch, TAction> : IContextNavigationProvider where TSearch : class, IContextSearch
{
  private readonly IFeaturePartsContainer myManager;

  protected ContextNavigationProviderBase(IFeaturePartsContainer manager) => myManager = manager;

  protected abstract NavigationActionGroup ActionGroup { get; }

  protected abstract string GetNavigationMenuTitle(IDataContext dataContext);

  protected abstract void Execute(IDataContext dataContext, IEnumerable<TSearch> searches, INavigationExecutionHost host);

  private List<TSearch> Searches(IDataContext context) =>
    myManager.GetFeatureParts<TSearch>().Where(s => s.IsContextApplicable(context) && s.IsAvailable(context)).ToList();

  public bool IsAvailable(IDataContext context) => Searches(context).Count > 0;

  /// <summary>
  /// This stub passes a null host to the derived Execute, while the IDE hands it a host that shows
  /// the results.
  /// </summary>
  public void Execute(IDataContext context) => Execute(context, Searches(context), null!);
}
