// Stands in for the IDE's running application: the container of its shell components, set by the program that plays the IDE.
using JetBrains.Application.Components;

namespace JetBrains.ReSharper.Resources.Shell;

public static class Shell
{
  public static ComponentContainer Instance { get; set; }
}
