using DPA.Core.Model.Id;

namespace DPA.Core.Storage.Dal
{
  /// <summary>
  /// A stored method: its name parts, the async method it was declared as (empty for none) and its module.
  /// </summary>
  public readonly record struct DalMethod(MethodNamePartsId NamePartsId, MethodId AsyncDeclarationMethodId, ModuleId ModuleId);
}
