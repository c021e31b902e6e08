/*
 * Binds a syntax highlighting manager to JsonNewLanguage whose CreateProcess yields null, so the
 * daemon gets no highlighting stage process from it.
 */
using JetBrains.Application.Parts;
using JetBrains.Application.Settings;
using JetBrains.ReSharper.Daemon.Syntax;
using JetBrains.ReSharper.Feature.Services.Daemon;
using JetBrains.ReSharper.Plugins.Json.Psi;
using JetBrains.ReSharper.Psi;
using JetBrains.ReSharper.Psi.Tree;

namespace JetBrains.ReSharper.Plugins.Json.Rider.Feature.SyntaxHighlighting
{
  [Language(typeof(JsonNewLanguage), Instantiation.DemandAnyThreadSafe)]
  internal class JsonSyntaxHighlightingManager : SyntaxHighlightingManager
  {
    /// <summary>
    /// All three arguments are ignored, so the result is null for any file or settings store.
    /// </summary>
    public override SyntaxHighlightingStageProcess CreateProcess(
      IDaemonProcess process, IContextBoundSettingsStore settings, IFile getPrimaryPsiFile)
    {
      return null;
    }
  }
}
