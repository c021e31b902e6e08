/*
 * Registers an empty shell component implementing IIdeIndicator; it adds no members of its own.
 */
using JetBrains.Application;
using JetBrains.Application.Parts;
using JetBrains.Common.Util.Shell.ViewerHelpers;

namespace JetBrains.DotTrace.Ide.Core.Common.ShellComponents
{
  [ShellComponent(Instantiation.ContainerAsyncAnyThreadSafe)]
  public class IdeIndicator : IIdeIndicator
  {
  }
}
