// Stands in for the host platform's registered action, by its id.
namespace JetBrains.Application.UI.ActionsRevised.Loader;

public interface IActionDefWithId : IActionDefWithIdDescriptor
{
}
