using System;
using DPA.Core.Model.Id;

namespace DPA.Core.Storage.Dal
{
  /// <summary>
  /// One build of a module (its MVID) under the module's stored name.
  /// </summary>
  public readonly record struct DalModuleInstance(Guid MVID, StringId NameId);
}
