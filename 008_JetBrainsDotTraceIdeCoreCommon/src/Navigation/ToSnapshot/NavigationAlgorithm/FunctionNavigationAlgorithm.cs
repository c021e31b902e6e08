/*
 * Matches a code element to snapshot functions in two steps. GetSearchNames builds "Type.Method"
 * strings, and GetMatchedNavigationPoints keeps the nodes whose function id resolves to navigation
 * info with the same CLR type name and one of the method names. Both steps go through the virtual
 * GetMethodNames and TypeName, so an override changes the search names and the match together.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Common.Util.SignatureTree;
using JetBrains.DotTrace.Features.SnapshotSelector.Selectors.DalAdapters;
using JetBrains.ReSharper.Psi;

namespace JetBrains.DotTrace.Ide.Core.Common.Navigation.ToSnapshot.NavigationAlgorithm
{
  /// <summary>
  /// Finds the snapshot functions of a method: the function nodes named "Type.Method" whose navigation
  /// info names the method's type and name.
  /// </summary>
  public class FunctionNavigationAlgorithm : INavigationAlgorithm
  {
    private readonly INavigationInfoProviderMerged myNavigationInfoProvider;

    public FunctionNavigationAlgorithm(INavigationInfoProviderMerged navigationInfoProvider)
    {
      myNavigationInfoProvider = navigationInfoProvider;
    }

    public IEnumerable<string> GetSearchNames(IDeclaredElement declaredElement)
    {
      // For a method Foo of type N.C this yields "N.C.Foo", one entry per name from
      // GetMethodNames.
      return GetMethodNames(declaredElement).Select(name => TypeName(declaredElement) + "." + name);
    }

    public IEnumerable<NavigationPoint> GetMatchedNavigationPoints(IDeclaredElement declaredElement,
      IEnumerable<INamespaceTreeNode> nodes)
    {
      var typeName = TypeName(declaredElement);
      // Materialized once so the filter below doesn't re-run the iterator for every node.
      var methodNames = GetMethodNames(declaredElement).ToList();
      // Nodes with no function id are skipped first, so Fuid.Value below is only read where it has
      // a value.
      return nodes.Where(node => node.Fuid != null).Where(node =>
      {
        var info = myNavigationInfoProvider.GetNavigationInfo(node.Fuid.Value);
        // A null info, meaning no navigation info for that id, never matches.
        return info != null && info.TypeName == typeName && methodNames.Contains(info.MethodName);
      }).Select(node => new NavigationPoint(node.FullName, node.Fuid.Value));
    }

    /// <summary>
    /// The names the compiled member has in a snapshot.
    /// </summary>
    protected virtual IEnumerable<string> GetMethodNames(IDeclaredElement declaredElement)
    {
      yield return declaredElement.ShortName;
    }

    protected virtual string TypeName(IDeclaredElement declaredElement)
    {
      // The cast throws InvalidCastException for an element that is not a type member.
      return ((ITypeMember) declaredElement).GetContainingType().ClrName;
    }
  }
}
