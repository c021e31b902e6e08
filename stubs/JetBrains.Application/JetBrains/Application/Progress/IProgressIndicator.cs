// Stands in for the host platform's progress indicator of a long operation.

namespace JetBrains.Application.Progress;

public interface IProgressIndicator
{
}
