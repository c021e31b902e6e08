/*
 * Describes a type by its structure so it can be compared, printed and sent between processes
 * without the type being loaded. An identity is either a named type, with a type name, an optional
 * assembly name, a declaring type and type arguments, or a wrapper around ElementType that stands
 * for an array, a pointer or a by-ref. The name properties and equality walk these chains
 * recursively. FromType turns a reflection Type into a name string plus a list of generic arities,
 * and MakeArrayType, MakeByRefType and MakePointerType wrap an existing identity.
 */
using System;
using Microsoft.DotNet.DesignTools.Protocol.DataPipe;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Microsoft.DotNet.DesignTools.Protocol.Types;

/// <summary>
/// Unambiguously identifies a type. This type contains the entire structure of a type so that it can be serialized
/// and transmitted between separate processes. It is not necessary for the type to even exist locally in this process.
/// These can be used to uniquely identify the types of property values or function parameters in a remote process.
/// </summary>
public partial class TypeIdentity : IEquatable<TypeIdentity>
{
    public bool Parsed { get; }

    public TypeIdentityKind Kind { get; }

	public TypeIdentityFlags Flags { get; }

    public string? TypeName { get; }

	public string? AssemblyName { get; }

    public TypeIdentity? DeclaringType { get; }

	public TypeIdentity? ElementType { get; }

    public int ArrayRank { get; }

	public TypeIdentity[]? TypeArguments { get; }

    [MemberNotNullWhen(true, nameof(AssemblyName))]
    public bool HasAssemblyName => AssemblyName is not null;

	[MemberNotNullWhen(true, nameof(ElementType))]
    public bool HasElementType => ElementType is not null;

	/// <summary>
	/// An element type with a nonzero rank marks an array; with rank 0 the ByRef flag separates
	/// by-ref (set) from pointer (clear), so exactly one of these three holds whenever ElementType
	/// is set.
	/// </summary>
	[MemberNotNullWhen(true, nameof(ElementType))]
    public bool IsArray => ElementType is not null && ArrayRank is not 0;

	[MemberNotNullWhen(true, nameof(ElementType))]
    public bool IsByRef => ElementType is not null && ArrayRank is 0 && (Flags & TypeIdentityFlags.ByRef) != 0;

	[MemberNotNullWhen(true, nameof(ElementType))]
    public bool IsPointer => ElementType is not null && ArrayRank is 0 && (Flags & TypeIdentityFlags.ByRef) == 0;

	[MemberNotNullWhen(true, nameof(DeclaringType))]
    public bool IsNested => DeclaringType is not null;

	/// <summary>
	/// Same text as ToString.
	/// </summary>
	public string FullName => this.ToString();

	/// <summary>
	/// With an assembly name this appends ", " and the name, so System.Int32 in assembly A gives
	/// "System.Int32, A"; otherwise Type.GetType tries to resolve the name in this process and the
	/// bare name is returned if that fails.
	/// </summary>
	public string AssemblyQualifiedName => this.AssemblyName is not null ? this.ToString() + ", " + this.AssemblyName : Type.GetType(this.ToString())?.AssemblyQualifiedName ?? this.ToString();

	/// <summary>
	/// Wrappers build on the element's short name; named types drop everything up to the last dot,
	/// so N.Outer+Inner becomes Outer+Inner and System.String becomes String.
	/// </summary>
	public string Name
	{
		get
		{
			if (this.IsArray)
			{
				if (this.ArrayRank is 1)
				{
					return this.ElementType.Name + "[]";
				}
				// Rank 3 gives two commas, as in Int32[,,].
				return this.ElementType.Name + '[' + new string(',', this.ArrayRank - 1) + ']';
			}
			else if (this.IsPointer)
			{
				return this.ElementType.Name + '*';
			}
			else if (this.IsByRef)
			{
				return this.ElementType.Name + '&';
			}
			var fullName = this.TypeName;
			int index = fullName.LastIndexOf('.');
			if (index >= 0)
			{
				return fullName.Substring(index + 1);
			}
			return fullName;
		}
	}

	/// <summary>
	/// Every level that has an assembly name adds its own "Assembly!" prefix, and type arguments
	/// repeat this recursively, so List with an Int32 argument from assembly A prints as
	/// List[A!System.Int32] after List's own prefix.
	/// </summary>
	public string FullyQualifiedName
	{
		get
		{
			var builder = new StringBuilder();

			if (this.AssemblyName is not null)
			{
				builder.Append(this.AssemblyName);
				builder.Append('!');
			}

			if (this.IsArray)
			{
				builder.Append(this.ElementType.FullyQualifiedName);
				builder.Append('[');
				// Rank 1 appends no commas, so it gives [] the same as rank 2 gives [,].
				builder.Append(',', this.ArrayRank - 1);
				builder.Append(']');
			}
			else if (this.IsPointer)
			{
				builder.Append(this.ElementType.FullyQualifiedName);
				builder.Append('*');
			}
			else if (this.IsByRef)
			{
				builder.Append(this.ElementType.FullyQualifiedName);
				builder.Append('&');
			}
			else
			{
				builder.Append(this.TypeName);

				if (this.TypeArguments is not null)
				{
					builder.Append('[');
					for (int i = 0; i < this.TypeArguments.Length; i++)
					{
						if (i > 0)
						{
							builder.Append(',');
						}
						builder.Append(this.TypeArguments[i].FullyQualifiedName);
					}
					builder.Append(']');
				}
			}

			return builder.ToString();
		}
	}

	/// <summary>
	/// Leaves every property at its default value: null names, no element or declaring type, no
	/// type arguments and rank 0.
	/// </summary>
	public TypeIdentity()
	{
	}

	/// <summary>The type of the given full name in the given assembly, as the pipe carries it.</summary>
	public TypeIdentity(string assemblyName, string fullName) : this(fullName, null, assemblyName, null)
	{
	}

	/// <summary>
	/// Builds the name text and a list of generic arities by walking element types and declaring
	/// types, then records the assembly: the simple name for an emitted AssemblyBuilder, otherwise
	/// the full display name.
	/// </summary>
	public static TypeIdentity FromType(Type type)
	{
		StringBuilder builder = new ();

        // The arity list comes from the innermost element type, so for int[]* the arity is that of
        // int and the text is System.Int32[]*.
        AppendName(type, builder, out int[] typeNameArity);
        // A generic type definition has no type arguments, so its parameter count is its arity.
        if (type.IsGenericTypeDefinition)
            typeNameArity = [type.GetGenericArguments().Length];

        string? assemblyName = type.Assembly is System.Reflection.Emit.AssemblyBuilder emitAssemblyBuilder ? emitAssemblyBuilder.GetName().Name : type.Assembly.FullName;

        // An empty arity list is passed on as null, as for System.Int32.
        return new TypeIdentity(builder.ToString(), typeNameArity.Length == 0 ? null : typeNameArity, assemblyName, declaringType: null);

        // Element types recurse first and then add their suffix; named types write namespace and
        // name, or declarer, + and name for nested ones.
        static void AppendName(Type type, StringBuilder builder, out int[] typeNameArity)
        {
            if (type.HasElementType)
            {
                AppendName(type.GetElementType()!, builder, out typeNameArity);

                if (type.IsArray)
                {
                    builder.Append('[');
                    // GetArrayRank 1 appends no commas, giving []; rank 2 gives [,].
                    builder.Append(',', type.GetArrayRank() - 1);
                    builder.Append(']');
                }
                if (type.IsByRef)
                {
                    builder.Append('&');
                }
                if (type.IsPointer)
                {
                    builder.Append('*');
                }
            }
            else
            {
                typeNameArity = Array.Empty<int>();

                if (type.IsNested)
                {
                    AppendName(type.DeclaringType!, builder, out int[] declarerArity);
                    builder.Append('+');

                    AppendGeneric(type, builder, ref typeNameArity);

                    // When the nested type's last arity equals the declarer's last arity the list
                    // is cleared; otherwise, if the declarer has one, it is added to the nested
                    // type's last entry, so nested [1] with declarer [2] gives [3].
                    int lastIndex = declarerArity.Length - 1;
                    if (typeNameArity.Length > 0 && declarerArity.Length > 0 && typeNameArity[^1] == declarerArity[lastIndex])
                    {
                        typeNameArity = Array.Empty<int>();
                    }
                    else if (declarerArity.Length > 0)
                    {
                        typeNameArity[^1] += declarerArity[lastIndex];
                    }
                }
                else if (type.IsGenericTypeDefinition)
                {
                    // A non-nested generic definition gets its name without the backtick, and its
                    // arity is set again from GetGenericArguments after AppendName returns.
                    builder.Append(type.Namespace);
                    builder.Append('.');
                    AppendGeneric(type, builder, ref typeNameArity);
                }
                else
                {
                    builder.Append(type.Namespace);
                    builder.Append('.');
                    // For List`1 the digits after the backtick, 1, become the arity and the
                    // builder is cut back to c + i, dropping `1 from the text.
                    int c = builder.Length;
                    builder.Append(type.Name);
                    // Generic arguments are not considered relevant to the name, only the count of generic arguments.
                    int i = type.Name.IndexOf('`');
                    if (i is not -1)
                    {
                        typeNameArity = [int.Parse(type.Name.Substring(i + 1))];
                        builder.Length = c + i;
                    }
                }
            }

            // Appends the name up to any backtick and, for generic types, stores
            // GenericTypeArguments.Length as the single arity; the checked cast throws
            // OverflowException above 32767 arguments.
            static void AppendGeneric(Type type, StringBuilder builder, ref int[] typeNameArity)
            {
                int tick = type.Name.IndexOf('`');
                builder.Append(type.Name, 0, tick < 0 ? type.Name.Length : tick);
                if (type.IsGenericType)
                {
                    Type[] genericTypeArguments = type.GenericTypeArguments;
                    typeNameArity = [checked((short)genericTypeArguments.Length)];
                }
            }
        }
    }

    public static TypeIdentity FromType<T>()
    {
        return FromType(typeof(T));
    }

    /// <summary>
    /// Any rank below 1 throws ArgumentOutOfRangeException; the rank is stored on the new wrapper
    /// around this identity.
    /// </summary>
    public TypeIdentity MakeArrayType(int rank = 1)
    {
        if (rank is not 1 && rank <= 0)
        {
            throw new ArgumentOutOfRangeException(nameof(rank));
        }
        return new TypeIdentity(this, TypeIdentityKind.Array, rank);
    }

    public TypeIdentity MakeByRefType()
    {
        return new TypeIdentity(this, TypeIdentityKind.ByRef);
    }

    public TypeIdentity MakePointerType()
    {
        return new TypeIdentity(this, TypeIdentityKind.Pointer);
    }

	public override bool Equals(object? obj)
	{
		return obj is TypeIdentity type && Equals(this, type);
	}

	public bool Equals(TypeIdentity? other)
	{
		return other is not null && Equals(this, other);
	}

	/// <summary>
	/// Two nulls are equal and one null is not; otherwise the same reference, or matching kind,
	/// flags, rank, names and assembly with declaring types, element types and type arguments
	/// compared recursively. Parsed is not compared.
	/// </summary>
	public static bool Equals(TypeIdentity? type1, TypeIdentity? type2)
	{
		return type1 is null ? type2 is null : type2 is not null &&
            (
                ReferenceEquals(type1, type2) ||
                (
                    type1.Kind == type2.Kind &&
                    type1.Flags == type2.Flags &&
                    type1.ArrayRank == type2.ArrayRank &&
                    type1.TypeName == type2.TypeName &&
                    type1.AssemblyName == type2.AssemblyName &&
                    Equals(type1.DeclaringType, type2.DeclaringType) &&
                    Equals(type1.ElementType, type2.ElementType) &&
                    ((type1.TypeArguments is null && type2.TypeArguments is null) ||
                        (type1.TypeArguments is not null && type2.TypeArguments is not null && type1.TypeArguments.Length == type2.TypeArguments.Length &&
                        ((ReadOnlySpan<TypeIdentity>)type1.TypeArguments).SequenceEqual(type2.TypeArguments)))
                )
            );
	}

	public override int GetHashCode()
	{
        // Type arguments contribute through their concatenated ToString text, and ElementType
        // through its own hash, which recurses.
        return HashCode.Combine(TypeName, Kind, ArrayRank, TypeArguments is null ? null : string.Concat((object[])TypeArguments), ElementType);
	}

	public override string ToString()
	{
        // Kind picks the form: parameters and well-known types print their name, SzArray adds [],
        // rank 2 Array adds [,], OpenGeneric adds a backtick and the argument count, and
        // ClosedGeneric lists its arguments, so X with A and B prints as X[A,B]. Other kinds print
        // TypeName, or an empty string when it is null.
        return this.Kind switch
        {
            TypeIdentityKind.Parameter or TypeIdentityKind.WellKnown or TypeIdentityKind.OpenGenericParameter => TypeName!,
            TypeIdentityKind.SzArray or TypeIdentityKind.Array => ElementType + (Kind is TypeIdentityKind.SzArray ? "[]" : '[' + new string(',', ArrayRank - 1) + ']'),
            TypeIdentityKind.ByRef => ElementType.ToString() + '&',
            TypeIdentityKind.Pointer => ElementType.ToString() + '*',
            TypeIdentityKind.OpenGeneric => TypeName + '`' + TypeArguments!.Length,
            TypeIdentityKind.ClosedGeneric => TypeName + '[' + string.Join(",", TypeArguments!.Select(p => p.ToString())) + ']',
            _ => TypeName ?? string.Empty,
        };
	}

	public static bool operator ==(TypeIdentity? type1, TypeIdentity? type2)
	{
		return Equals(type1, type2);
	}

	public static bool operator !=(TypeIdentity? type1, TypeIdentity? type2)
	{
        return !Equals(type1, type2);
    }

	/// <summary>
	/// Throws ArgumentException whenever TryParse returns null.
	/// </summary>
	public static TypeIdentity Parse(string text)
	{
		var type = TryParse(text);
		if (type is null)
		{
			throw new ArgumentException("String must contain a valid type identity.", nameof(text));
		}
		return type;
	}
}
