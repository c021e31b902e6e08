/*
 * Defines a payload struct with an explicit layout whose only field is one int at offset 0. Size
 * feeds the StructLayout attribute, so it sets the struct's size in bytes.
 */
using System.Runtime.InteropServices;

namespace DPA.Core.Storage.Dal.Issues
{
  [StructLayout(LayoutKind.Explicit, Size = Size)]
  public readonly struct EmptyDalIssuePayload
  {
    public const int Size = 4;
    
    [FieldOffset(0)]
    public readonly int Dummy;
  }
}
