// Stands in for the IDE's map between the solution's project files and their open documents.

namespace JetBrains.DocumentManagers;

public class DocumentManager
{
}
