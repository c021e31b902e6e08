// Stands in for the host platform's manager of change notifications between models; nothing here listens to it.
namespace JetBrains.Application.changes;

[ShellComponent]
public class ChangeManager
{
}
