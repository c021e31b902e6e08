// Stands in for the IDE's reference to the code-vision entry the user clicked.

namespace JetBrains.ReSharper.Daemon.CodeInsights;

public sealed class CodeInsightHighlightInfo
{
}
