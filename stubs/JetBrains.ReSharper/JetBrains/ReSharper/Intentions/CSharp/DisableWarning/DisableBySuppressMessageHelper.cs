// Stands in for the IDE's C# quick fixes that suppress an inspection with a suppress-message attribute.
using JetBrains.Metadata.Reader.API;

namespace JetBrains.ReSharper.Intentions.CSharp.DisableWarning;

public static class DisableBySuppressMessageHelper
{
  public static readonly IClrTypeName SuppressMessageAttributeFqn = new TypeName("System.Diagnostics.CodeAnalysis.SuppressMessageAttribute");

  private sealed record TypeName(string FullName) : IClrTypeName
  {
    public string ShortName => FullName.Substring(FullName.LastIndexOf('.') + 1);
  }
}
