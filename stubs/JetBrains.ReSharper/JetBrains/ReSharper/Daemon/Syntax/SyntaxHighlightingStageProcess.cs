// Stands in for the IDE's analysis stage that colours a file's syntax.

namespace JetBrains.ReSharper.Daemon.Syntax;

public abstract class SyntaxHighlightingStageProcess
{
}
