// Stands in for the IDE's per-language service that creates the syntax colouring stage.
using JetBrains.Application.Settings;
using JetBrains.ReSharper.Feature.Services.Daemon;
using JetBrains.ReSharper.Psi.Tree;

namespace JetBrains.ReSharper.Daemon.Syntax;

public abstract class SyntaxHighlightingManager
{
  /// <summary>
  /// Null means no syntax colouring stage runs for the file.
  /// </summary>
  public abstract SyntaxHighlightingStageProcess CreateProcess(IDaemonProcess process, IContextBoundSettingsStore settings, IFile getPrimaryPsiFile);
}
