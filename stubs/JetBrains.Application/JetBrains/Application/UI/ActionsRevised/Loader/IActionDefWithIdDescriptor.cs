// Stands in for the host platform's description of a registered action, by its id.
namespace JetBrains.Application.UI.ActionsRevised.Loader;

public interface IActionDefWithIdDescriptor
{
  string ActionId { get; }
}
