using System.Collections.Generic;
using System.Linq;
using JetBrains.Common.Util.SignatureTree;
using JetBrains.DotTrace.Features.SnapshotSelector.Selectors.DalAdapters;
using JetBrains.ReSharper.Psi;

namespace JetBrains.DotTrace.Ide.Core.Common.Navigation.ToSnapshot.NavigationAlgorithm
{
  /// <summary>
  /// A lambda is compiled into a method named "&lt;Member&gt;b__..." of its type's closure class
  /// ("Type+&lt;&gt;c"), of a display class ("Type+&lt;&gt;c__DisplayClass...") or of the type itself. The
  /// search starts from the containing type and matches the functions of the containing member's lambdas.
  /// </summary>
  public class LambdaNavigationAlgorithm : INavigationAlgorithm
  {
    private readonly INavigationInfoProviderMerged myNavigationInfoProvider;

    public LambdaNavigationAlgorithm(INavigationInfoProviderMerged navigationInfoProvider)
    {
      myNavigationInfoProvider = navigationInfoProvider;
    }

    public IEnumerable<string> GetSearchNames(IDeclaredElement declaredElement)
    {
      yield return ContainingType(declaredElement);
    }

    public IEnumerable<NavigationPoint> GetMatchedNavigationPoints(IDeclaredElement declaredElement,
      IEnumerable<INamespaceTreeNode> nodes)
    {
      var typeName = ContainingType(declaredElement);
      var member = ((IAnonymousMethod) declaredElement).GetContainingTypeMember();
      var prefixes = member is IProperty
        ? new[] { "<get_" + member.ShortName + ">b__", "<set_" + member.ShortName + ">b__" }
        : new[] { "<" + member.ShortName + ">b__" };
      return nodes.SelectMany(Functions).Where(node =>
      {
        var info = myNavigationInfoProvider.GetNavigationInfo(node.Fuid.Value);
        return info != null && (info.TypeName == typeName || info.TypeName.StartsWith(typeName + "+<>c")) &&
               prefixes.Any(prefix => info.MethodName.StartsWith(prefix));
      }).Select(node => new NavigationPoint(node.FullName, node.Fuid.Value));
    }

    private static string ContainingType(IDeclaredElement declaredElement)
    {
      return ((IAnonymousMethod) declaredElement).GetContainingTypeMember().GetContainingType().ClrName;
    }

    private static IEnumerable<INamespaceTreeNode> Functions(INamespaceTreeNode node)
    {
      return node.Fuid != null ? new[] { node } : node.Children.SelectMany(Functions);
    }
  }
}
