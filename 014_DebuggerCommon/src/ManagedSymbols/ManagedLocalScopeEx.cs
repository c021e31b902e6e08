/*
 * Flattens the local variables of a scope tree, depth first, with each parent's variables before
 * its children's. It can optionally follow only the scopes whose IL range holds a given offset.
 */
using System.Collections.Generic;
using JetBrains.Util;

namespace Debugger.Common.ManagedSymbols
{
  public static class ManagedLocalScopeEx
  {
    public static IList<IManagedLocalVariable> GetLocalVariablesRecursive(this IManagedLocalScope scope)
    {
      var result = new List<IManagedLocalVariable>();
      scope.CollectVariablesRecursive(result, null);

      return result;
    }

    public static IList<IManagedLocalVariable> GetLocalVariablesRecursiveForOffset(this IManagedLocalScope scope, int onlyForOffset)
    {
      var result = new List<IManagedLocalVariable>();
      scope.CollectVariablesRecursive(result, onlyForOffset);

      return result;
    }

    private static void CollectVariablesRecursive(this IManagedLocalScope scope, IList<IManagedLocalVariable> result, int? onlyForIlOffset)
    {
      // Both bounds are inclusive, and a scope outside the range prunes its whole subtree. For
      // offset 12, a scope 0–20 with a child 5–10 yields only the parent's variables.
      if (onlyForIlOffset is { } ilOffset && (ilOffset < scope.StartOffset || ilOffset > scope.EndOffset))
      {
        return;
      }

      result.AddRange(scope.LocalVariables);

      foreach (var child in scope.Children)
      {
        child.CollectVariablesRecursive(result, onlyForIlOffset);
      }
    }
  }
}
