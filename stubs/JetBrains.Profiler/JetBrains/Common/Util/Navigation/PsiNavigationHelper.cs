// Stands in for the profiler libraries' search of the IDE's code model for a snapshot function's declaration.
using System.Collections.Generic;
using System.Linq;
using JetBrains.ProjectModel;
using JetBrains.ReSharper.Psi;

namespace JetBrains.Common.Util.Navigation;

public static class PsiNavigationHelper
{
  /// <summary>The members named in the container, of the types with its name; with <paramref name="exactMatch"/> false, the types themselves when no member matches.</summary>
  public static IList<IDeclaredElement> GetDeclaredElementsByNavigationInfo(ISolution solution, NavigationInfoContainer container, bool exactMatch) =>
    GetDeclaredElementsByNavigationInfo(solution.GetComponent<ISymbolScope>().GetTypeElementsByCLRName(container.TypeName), container, exactMatch);

  /// <summary>The same search among the given types.</summary>
  public static IList<IDeclaredElement> GetDeclaredElementsByNavigationInfo(IEnumerable<ITypeElement> elements, NavigationInfoContainer container, bool exactMatch = true)
  {
    var types = elements.Where(t => t.ClrName == container.TypeName).ToList();
    var members = types.SelectMany(t => t.GetMembers()).Where(m => m.ShortName == container.MemberName).Cast<IDeclaredElement>().ToList();
    return members.Count > 0 || exactMatch ? members : types.Cast<IDeclaredElement>().ToList();
  }

  public static IEnumerable<DeclaredElementTextRange> GetProjectFileTextRangesByDeclaredElement(ISolution solution, IDeclaredElement element)
  {
    yield return new DeclaredElementTextRange(solution, element);
  }
}
