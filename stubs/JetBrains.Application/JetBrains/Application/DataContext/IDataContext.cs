// Stands in for the host platform's context of a user action: the data its UI hands over.

namespace JetBrains.Application.DataContext;

public interface IDataContext
{
}
