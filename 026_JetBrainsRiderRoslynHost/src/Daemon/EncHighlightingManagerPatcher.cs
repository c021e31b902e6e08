/*
 * On construction, adds the two Edit and Continue attribute ids to the valid highlightings of
 * every severity. These are the same ids that RiderRoslynDaemonProcess assigns to its Enc
 * highlightings.
 */
using JetBrains.Application;
using JetBrains.Application.Parts;
using JetBrains.ReSharper.Feature.Services.Daemon;

namespace JetBrains.Rider.Roslyn.Host.Daemon
{
  [ShellComponent(Instantiation.ContainerAsyncAnyThreadSafe)]
  public class EncHighlightingManagerPatcher
  {
    public EncHighlightingManagerPatcher()
    {
      foreach (var it in HighlightingAttributeIds.ValidHighlightingsForSeverity)
      {
        it.Value.Add("ReSharper Debugger Edit & Continue Unable to Apply Changes");
        it.Value.Add("ReSharper Debugger Edit & Continue Unable to Apply Changes Gutter Mark");
      }
    }
  }
}
