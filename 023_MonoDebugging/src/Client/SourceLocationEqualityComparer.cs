/*
 * Value equality for source locations, used as a set or dictionary comparer. Two locations match
 * when they have the same runtime type and equal method name, symbol URL, start and end line and
 * column, and file hash. The hash mixes those same fields except the type, so equal locations
 * always hash alike.
 */
using System.Collections.Generic;

namespace Mono.Debugging.Client {
	public sealed class SourceLocationEqualityComparer : IEqualityComparer<SourceLocation> {
		public static SourceLocationEqualityComparer Instance = new SourceLocationEqualityComparer ();

		public bool Equals(SourceLocation x, SourceLocation y) {
			if (ReferenceEquals(x, y)) return true;
			if (ReferenceEquals(x, null)) return false;
			if (ReferenceEquals(y, null)) return false;
			// The exact runtime type must match, so a derived location never equals a base one
			// even when every field matches.
			if (x.GetType() != y.GetType()) return false;
			return string.Equals(x.MethodName, y.MethodName) && Equals(x.SymbolUrl, y.SymbolUrl) && x.Line == y.Line && x.Column == y.Column && x.EndLine == y.EndLine && x.EndColumn == y.EndColumn && Equals(x.FileHash, y.FileHash);
		}

		public int GetHashCode(SourceLocation obj) {
#pragma warning disable RS0030
			// Unchecked lets the multiplications wrap on overflow instead of throwing.
			unchecked {
				var hashCode = obj.MethodName.GetHashCode();
				hashCode = (hashCode * 397) ^ (obj.SymbolUrl != null ? obj.SymbolUrl.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ obj.Line;
				hashCode = (hashCode * 397) ^ obj.Column;
				hashCode = (hashCode * 397) ^ obj.EndLine;
				hashCode = (hashCode * 397) ^ obj.EndColumn;
				hashCode = (hashCode * 397) ^ (obj.FileHash != null ? obj.FileHash.GetHashCode() : 0);
				return hashCode;
			}
#pragma warning restore RS0030
		}
	}
}
