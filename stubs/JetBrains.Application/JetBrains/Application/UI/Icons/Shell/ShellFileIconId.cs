// Stands in for the host platform's icon the operating system shell shows for a file extension.
using JetBrains.UI.Icons;

namespace JetBrains.Application.UI.Icons.Shell;

public sealed class ShellFileIconId : IconId
{
  public ShellFileIconId(string extensionWithDot) : base("shell" + extensionWithDot) => ExtensionWithDot = extensionWithDot;

  public string ExtensionWithDot { get; }
}
