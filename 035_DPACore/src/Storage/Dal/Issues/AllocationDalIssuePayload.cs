using System.Runtime.InteropServices;
using DPA.Core.Model.Id;

namespace DPA.Core.Storage.Dal.Issues;

/// <summary>
/// The stored form of an issue's allocated type name: the string's id, one long at offset 0.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = Size)]
public readonly struct AllocationDalIssuePayload
{
  public const int Size = 8;

  public AllocationDalIssuePayload(StringId typeName)
  {
    TypeName = typeName;
  }

  [FieldOffset(0)]
  public readonly StringId TypeName;
}
