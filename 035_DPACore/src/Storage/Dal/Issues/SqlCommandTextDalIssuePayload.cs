using System.Runtime.InteropServices;
using DPA.Core.Model.Id;

namespace DPA.Core.Storage.Dal.Issues;

/// <summary>
/// The stored form of an issue's SQL command text: the string's id, one long at offset 0.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = Size)]
public readonly struct SqlCommandTextDalIssuePayload
{
  public const int Size = 8;

  public SqlCommandTextDalIssuePayload(StringId commandText)
  {
    CommandText = commandText;
  }

  [FieldOffset(0)]
  public readonly StringId CommandText;
}
