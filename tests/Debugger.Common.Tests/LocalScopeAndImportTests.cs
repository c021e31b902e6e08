/*
 * Checks two helpers of managed symbols: walking a local scope tree to collect variables (all of
 * them, or only those of scopes covering an IL offset), and a comparer that treats imports as
 * equal only when they share a class and every field.
 */
using System.Collections.Generic;
using System.Linq;
using Debugger.Common.ManagedSymbols;
using JetBrains.Metadata.Access;

namespace Debugger.Common.Tests
{
  public class LocalScopeAndImportTests
  {
    private sealed record Variable(string Name) : IManagedLocalVariable;

    /// <summary>
    /// A positional record supplies offsets, variables and children directly, so a scope tree can
    /// be built without a symbol file.
    /// </summary>
    private sealed record Scope(int StartOffset, int EndOffset, IEnumerable<IManagedLocalVariable> LocalVariables,
      IEnumerable<IManagedLocalScope> Children) : IManagedLocalScope;

    [Fact]
    public void OffsetSkipsScopesOutsideItWithTheirChildren()
    {
      var inner = new Scope(4, 8, new[] { new Variable("inner") }, new IManagedLocalScope[0]);
      var other = new Scope(10, 20, new[] { new Variable("other") }, new[] { new Scope(0, 30, new[] { new Variable("nested") }, new IManagedLocalScope[0]) });
      var root = new Scope(0, 20, new[] { new Variable("root") }, new IManagedLocalScope[] { inner, other });

      // The full walk is depth-first in declaration order, with a parent's variables before its
      // children's.
      Assert.Equal(new[] { "root", "inner", "other", "nested" }, root.GetLocalVariablesRecursive().Select(v => v.Name));
      // Offset 8 lies in root (0 to 20) and in inner (4 to 8), so an end offset counts as inside.
      // other (10 to 20) is skipped, and nested with it, even though nested's own range of 0 to 30
      // covers 8.
      Assert.Equal(new[] { "root", "inner" }, root.GetLocalVariablesRecursiveForOffset(8).Select(v => v.Name));
    }

    /// <summary>
    /// Same field values as the imports below but a different class, so field values alone must not
    /// make two imports equal.
    /// </summary>
    private sealed class OtherImport : IManagedImport
    {
      public string Alias => "A";
      public string TargetNamespace => "N";
      public string TargetTypeString => null;
      public MetadataToken TargetTypeToken => default;
    }

    [Fact]
    public void ImportsAreEqualOnlyWithSameClassAndFields()
    {
      var comparer = ManagedImportComparer.Instance;
      var a = new ManagedImport("A", "N", null, default);
      var b = new ManagedImport("A", "N", null, default);

      Assert.True(comparer.Equals(a, b));
      Assert.Equal(comparer.GetHashCode(a), comparer.GetHashCode(b));
      // Differs from a only in the type token.
      Assert.False(comparer.Equals(a, new ManagedImport("A", "N", null, new MetadataToken(0x01000001))));
      Assert.False(comparer.Equals(a, new OtherImport()));
      Assert.False(comparer.Equals(a, null));
    }
  }
}
