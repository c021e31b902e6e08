// Stands in for the host platform's model of a progress indicator that a view can show.

namespace JetBrains.Application.Progress;

public interface IProgressIndicatorModel
{
}
