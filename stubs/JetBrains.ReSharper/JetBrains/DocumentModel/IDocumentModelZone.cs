// Stands in for the IDE's zone of its document model.
namespace JetBrains.DocumentModel;

public interface IDocumentModelZone
{
}
