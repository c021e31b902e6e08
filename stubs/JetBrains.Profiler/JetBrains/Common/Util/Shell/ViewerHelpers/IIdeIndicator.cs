// Stands in for the profiler libraries' marker that the viewer runs inside an IDE.
namespace JetBrains.Common.Util.Shell.ViewerHelpers;

public interface IIdeIndicator
{
}
