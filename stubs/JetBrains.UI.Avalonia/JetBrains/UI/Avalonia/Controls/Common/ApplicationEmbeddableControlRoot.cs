// Stands in for the UI framework's embeddable root: Avalonia's embeddable root over a given top level.
using Avalonia.Controls.Embedding;
using Avalonia.Platform;

namespace JetBrains.UI.Avalonia.Controls.Common
{
  public class ApplicationEmbeddableControlRoot : EmbeddableControlRoot
  {
    public ApplicationEmbeddableControlRoot(ITopLevelImpl impl) : base(impl)
    {
    }
  }
}
