// Stands in for the IDE AI assistant's declarations a C# reference depends on; resolving is not modelled, so there are none.
using System.Collections.Generic;
using JetBrains.ReSharper.Psi.Resolve;
using JetBrains.ReSharper.Psi.Tree;

namespace JetBrains.ReSharper.Feature.Services.AI.CSharp.CodeSetsProviding;

public static class CSharpReferenceDependenciesEx
{
  public static IEnumerable<ITreeNode> GetDependenciesByCSharpReference(this IReference reference) => [];
}
