/*
 * Builds type identities: named or open generic ones from a name, wrapped ones such as arrays,
 * by-refs and pointers around an element type, and, through TryParse, ones read from text.
 * TryParse peels the trailing suffixes off the bare name and then reapplies them to it.
 */
using System;
using System.Collections.Generic;

namespace Microsoft.DotNet.DesignTools.Protocol.Types;

public partial class TypeIdentity
{
	public TypeIdentity(string typeName, int[]? typeNameArity, string? assemblyName, TypeIdentity? declaringType)
	{
		Parsed = true;
		Kind = typeNameArity is null ? TypeIdentityKind.Named : TypeIdentityKind.OpenGeneric;
		TypeName = typeName;
		AssemblyName = assemblyName;
		DeclaringType = declaringType;
		// The last arity entry sets how many argument slots there are, so arity [1, 2] gives two.
		TypeArguments = typeNameArity is null ? null : new TypeIdentity[typeNameArity[typeNameArity.Length - 1]];
	}

	public TypeIdentity(TypeIdentity elementType, TypeIdentityKind kind, int rank = 0)
	{
		Parsed = true;
		// A rank-1 Array is stored as SzArray.
		Kind = kind is TypeIdentityKind.Array && rank == 1 ? TypeIdentityKind.SzArray : kind;
		ElementType = elementType;
		ArrayRank = rank;
		Flags = kind is TypeIdentityKind.ByRef ? TypeIdentityFlags.ByRef : TypeIdentityFlags.None;
	}

	/// <summary>
	/// Reads the form FullyQualifiedName writes ("Assembly!Name", then [], [,], &amp; or *), or null when the text holds
	/// no type name.
	/// </summary>
	public static TypeIdentity? TryParse(string text)
	{
		if (string.IsNullOrWhiteSpace(text))
			return null;
		var bang = text.IndexOf('!');
		var assemblyName = bang < 0 ? null : text.Substring(0, bang);
		var name = text.Substring(bang + 1);
		var suffixes = new List<string>();
		// Suffixes are peeled from the right. A bracket suffix counts only when it holds nothing
		// but commas and its '[' isn't at the start, so "Foo[,]&" yields "[,]" then "&".
		while (name.EndsWith("&") || name.EndsWith("*") || (name.EndsWith("]") && name.LastIndexOf('[') is var open && open > 0 && name.Substring(open + 1, name.Length - open - 2).Trim(',').Length == 0))
		{
			var cut = name.EndsWith("]") ? name.LastIndexOf('[') : name.Length - 1;
			suffixes.Insert(0, name.Substring(cut));
			name = name.Substring(0, cut);
		}
		if (name.Length == 0)
			return null;
		var type = new TypeIdentity(name, null, assemblyName, null);
		foreach (var suffix in suffixes)
			type = suffix == "&" ? type.MakeByRefType() : suffix == "*" ? type.MakePointerType() : type.MakeArrayType(suffix.Length - 1);
		return type;
	}
}
