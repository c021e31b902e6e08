// Stands in for the host platform's filter of the parts a host loads.
namespace JetBrains.Application.Environment;

public interface IFilter
{
}
