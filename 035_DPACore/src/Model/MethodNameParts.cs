using DPA.Core.Util;
using DPA.Core.Model.Id;

namespace DPA.Core.Model
{
  /// <summary>
  /// A method's name in parts: the namespace with the type, the method name, and the signature as
  /// the collector reports it.
  /// </summary>
  public class MethodNameParts
  {
    public MethodNameParts(MethodNamePartsId id, string namespaceAndType, string name, string etwSignature)
    {
      Id = id;
      NamespaceAndType = namespaceAndType;
      Name = name;
      EtwSignature = etwSignature;
    }

    public MethodNameParts(string namespaceAndType, string name, string etwSignature)
      : this(MethodNamePartsId.Empty, namespaceAndType, name, etwSignature)
    {
    }

    public MethodNamePartsId Id { get; }
    public string NamespaceAndType { get; }
    public string Name { get; }
    public string EtwSignature { get; }

    /// <summary>
    /// The full name: namespace, type and method.
    /// </summary>
    public string Fqn => string.IsNullOrEmpty(NamespaceAndType) ? Name : NamespaceAndType + "." + Name;

    public override bool Equals(object obj) =>
      obj is MethodNameParts other && NamespaceAndType == other.NamespaceAndType && Name == other.Name &&
      EtwSignature == other.EtwSignature;

    public override int GetHashCode() =>
      HashEx.ComputeStringHash(NamespaceAndType).AddHash(HashEx.ComputeStringHash(Name)).AddHash(HashEx.ComputeStringHash(EtwSignature));
    public override string ToString() => Fqn;
  }
}
