using System.Collections.Generic;
using JetBrains.Annotations;
using JetBrains.Common.Util.SignatureTree;
using JetBrains.ReSharper.Psi;

namespace JetBrains.DotTrace.Ide.Core.Common.Navigation.ToSnapshot.NavigationAlgorithm
{
  /// <summary>
  /// This maps a declared code element to names and points inside a snapshot's namespace tree.
  /// Callers may rely on non-null results.
  /// </summary>
  public interface INavigationAlgorithm
  {
    /// <summary>
    /// First string in the result array is preferred to be a candidate for highlighting.
    /// Others are fallbacks.
    /// </summary>
    [NotNull]
    IEnumerable<string> GetSearchNames(IDeclaredElement declaredElement);

    /// <summary>
    /// Converts declared element to a collection of navigation points to be searched for inside snapshot.
    /// </summary>
    [NotNull]
    IEnumerable<NavigationPoint> GetMatchedNavigationPoints(IDeclaredElement declaredElement,
      IEnumerable<INamespaceTreeNode> nodes);
  }
}
