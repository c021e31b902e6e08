// Stands in for the IDE's result of code analysis placed on a range of a document.

namespace JetBrains.ReSharper.Feature.Services.Daemon;

public interface IHighlighting
{
}
