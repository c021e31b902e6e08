/*
 * Identifies a method by its declaring type's fully qualified name plus its bare method name,
 * taken from a metadata method, a model Method or two strings. Parameter types are not part of it,
 * so overloads of one method map to the same value. Equality compares both strings with ordinal
 * ==, and hashing combines both strings.
 */
using System;
using System.Diagnostics;
using JetBrains.Metadata.Reader.API;

namespace DPA.Core.Model.Id
{
  [DebuggerDisplay("Name = {myTypeFqn}.{myMethodName}")]
  public struct TypeFqnAndMethodName : IEquatable<TypeFqnAndMethodName>
  {
    /// <summary>
    /// Holds two empty strings, so it differs from default(TypeFqnAndMethodName), whose fields are
    /// null.
    /// </summary>
    public static readonly TypeFqnAndMethodName Empty = new TypeFqnAndMethodName(string.Empty, string.Empty);

    private readonly string myTypeFqn;
    private readonly string myMethodName;

    public TypeFqnAndMethodName(IMetadataMethod metadataMethod)
    {
      myTypeFqn = metadataMethod.DeclaringType.FullyQualifiedName;
      myMethodName = metadataMethod.Name;
    }

    public TypeFqnAndMethodName(Method method)
    {
      myTypeFqn = method.NameParts.NamespaceAndType;
      myMethodName = method.NameParts.Name;
    }

    public TypeFqnAndMethodName(string typeFqn, string methodName)
    {
      myTypeFqn = typeFqn;
      myMethodName = methodName;
    }

    public bool Equals(TypeFqnAndMethodName other)
    {
      return myTypeFqn == other.myTypeFqn && myMethodName == other.myMethodName;
    }

    public override bool Equals(object obj)
    {
      return obj is TypeFqnAndMethodName typeAndMethodName && Equals(typeAndMethodName);
    }

    public override int GetHashCode()
    {
      unchecked
      {
        // Multiplying the type hash before the XOR keeps swapped pairs such as (A, B) and (B, A)
        // from hashing alike; unchecked lets the product wrap instead of throwing.
        return (myTypeFqn.GetHashCode() * 397) ^ myMethodName.GetHashCode();
      }
    }

    public static bool operator ==(TypeFqnAndMethodName left, TypeFqnAndMethodName right)
    {
      return left.Equals(right);
    }

    public static bool operator !=(TypeFqnAndMethodName left, TypeFqnAndMethodName right)
    {
      return !left.Equals(right);
    }

    /// <summary>
    /// Joins with a dot, e.g. type "N.T" and method "M" give "N.T.M".
    /// </summary>
    public override string ToString() => myTypeFqn + "." + myMethodName;
  }
}
