// Stands in for the host platform's descriptor of a product with no updates to look for.
namespace JetBrains.Application.Updates;

public class EmptyUpdatesDescriptor
{
}
