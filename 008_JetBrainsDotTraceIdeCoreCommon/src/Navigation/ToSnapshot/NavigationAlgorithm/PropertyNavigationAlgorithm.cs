using System.Collections.Generic;
using JetBrains.DotTrace.Features.SnapshotSelector.Selectors.DalAdapters;
using JetBrains.ReSharper.Psi;

namespace JetBrains.DotTrace.Ide.Core.Common.Navigation.ToSnapshot.NavigationAlgorithm
{
  /// <summary>
  /// A property runs as its accessors: the getter is preferred, the setter is the fallback.
  /// </summary>
  public class PropertyNavigationAlgorithm : FunctionNavigationAlgorithm
  {
    public PropertyNavigationAlgorithm(INavigationInfoProviderMerged navigationInfoProvider)
      : base(navigationInfoProvider)
    {
    }

    protected override IEnumerable<string> GetMethodNames(IDeclaredElement declaredElement)
    {
      yield return "get_" + declaredElement.ShortName;
      yield return "set_" + declaredElement.ShortName;
    }
  }
}
