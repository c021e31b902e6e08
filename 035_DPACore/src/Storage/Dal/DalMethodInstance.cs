using DPA.Core.Model.Id;

namespace DPA.Core.Storage.Dal
{
  /// <summary>
  /// One body (IL hash) of a method, by its stored type and method names, in a module instance.
  /// </summary>
  public readonly record struct DalMethodInstance(StringId TypeId, StringId NameId, ModuleInstanceId ModuleInstanceId,
    MethodBodyHash MethodBodyHash);
}
