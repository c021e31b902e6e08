using DPA.Core.Model.Id;

namespace DPA.Core.Storage.Dal
{
  /// <summary>
  /// A stored module: the id of its name.
  /// </summary>
  public readonly record struct DalModule(StringId NameId);
}
