// Stands in for the host platform's host of background tasks, which build steps hand on to the helpers they call.

namespace JetBrains.Application.Threading.Tasks;

public interface ITaskHost
{
}
