// Stands in for the UI framework's threading service: the Avalonia UI thread.
using JetBrains.Application.Threading;

namespace JetBrains.UI.Avalonia.Application
{
  public sealed class AvaloniaThreading : IThreading
  {
  }
}
