// Stands in for the host platform's gate of data the product sends out; each privacy policy provider decides whether its policy covers it.
namespace JetBrains.Application.JetBrainsShared;

[ShellComponent]
public class DataAccess
{
}
