// Stands in for the UI framework's offscreen top level: Avalonia's offscreen top level, rendered by its compositor on the render loop.
using Avalonia.Controls.Embedding.Offscreen;

namespace JetBrains.UI.Avalonia.Application
{
  public abstract class DeferredOffscreenTopLevelImplBase : OffscreenTopLevelImplBase
  {
  }
}
