using DPA.Core.Model.Id;

namespace DPA.Core.Storage.Dal
{
  /// <summary>
  /// A stored method name as string ids: namespace and type, name, and signature.
  /// </summary>
  public readonly record struct DalMethodNameParts(StringId NamespaceAndType, StringId Name, StringId Signature);
}
