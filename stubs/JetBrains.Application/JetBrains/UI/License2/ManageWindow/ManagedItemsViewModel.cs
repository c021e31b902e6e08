// Stands in for the host platform's view model of the licence management window.
namespace JetBrains.UI.License2.ManageWindow;

public class ManagedItemsViewModel
{
}
