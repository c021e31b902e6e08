using System.Runtime.InteropServices;
using DPA.Core.Model.Id;

namespace DPA.Core.Storage.Dal.Issues;

/// <summary>
/// The stored form of an issue's connection string: the string's id, one long at offset 0.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = Size)]
public readonly struct SqlConnectionStringDalIssuePayload
{
  public const int Size = 8;

  public SqlConnectionStringDalIssuePayload(StringId connectionString)
  {
    ConnectionString = connectionString;
  }

  [FieldOffset(0)]
  public readonly StringId ConnectionString;
}
