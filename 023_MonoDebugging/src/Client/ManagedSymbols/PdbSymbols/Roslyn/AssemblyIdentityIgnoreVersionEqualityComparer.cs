/*
 * Equality comparers that let Roslyn assembly identities key hash sets and dictionaries by
 * delegating to the desktop identity comparer. The abstract base stores one comparison result that
 * counts as a match alongside full equivalence. One subclass accepts only equivalence, while the
 * other also accepts identities that differ only in version. Hashing uses the name alone, so
 * identities that differ only in version share a bucket.
 */
using System.Collections.Generic;
using Microsoft.CodeAnalysis;

namespace Mono.Debugging.Client.ManagedSymbols.PdbSymbols.Roslyn {
	public abstract class AssemblyIdentityEqualityComparerBase : IEqualityComparer<AssemblyIdentity> {
		/// <summary>
		/// Extra comparer outcome treated as equal; when it is Equivalent, the two checks in Equals
		/// coincide.
		/// </summary>
		private readonly AssemblyIdentityComparer.ComparisonResult myComparisonResult;

		public AssemblyIdentityEqualityComparerBase(AssemblyIdentityComparer.ComparisonResult comparisonResult) {
			myComparisonResult = comparisonResult;
		}

		public bool Equals(AssemblyIdentity x, AssemblyIdentity y) {
			// Equality is whatever the desktop comparer reports, and it must give the configured
			// result or plain equivalence; any other outcome counts as unequal.
			var result = DesktopAssemblyIdentityComparer.Default.Compare(x, y);
			return result == myComparisonResult || result == AssemblyIdentityComparer.ComparisonResult.Equivalent;
		}

		/// <summary>
		/// Only the simple name feeds the hash, so the version never affects which bucket an
		/// identity lands in.
		/// </summary>
		public int GetHashCode(AssemblyIdentity obj) {
			return obj.Name.GetHashCode();
		}
	}

	public class AssemblyIdentityEqualityComparer : AssemblyIdentityEqualityComparerBase {
		/// <summary>
		/// The comparer holds only a readonly result, so this one shared instance can be reused
		/// everywhere.
		/// </summary>
		public static AssemblyIdentityEqualityComparer Instance { get; } = new AssemblyIdentityEqualityComparer ();

		public AssemblyIdentityEqualityComparer () : base (AssemblyIdentityComparer.ComparisonResult.Equivalent) {}
	}

	public class AssemblyIdentityIgnoreVersionEqualityComparer : AssemblyIdentityEqualityComparerBase {
		public static AssemblyIdentityIgnoreVersionEqualityComparer Instance = new AssemblyIdentityIgnoreVersionEqualityComparer ();

		/// <summary>
		/// For example, the same name with versions 1.0 and 2.0 typically compares as
		/// EquivalentIgnoringVersion, which this comparer accepts.
		/// </summary>
		public AssemblyIdentityIgnoreVersionEqualityComparer() : base(AssemblyIdentityComparer.ComparisonResult.EquivalentIgnoringVersion) { }
	}
}
