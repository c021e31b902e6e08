// Stands in for the host platform's owner of the options dialog, which opens it at a page.
namespace JetBrains.Application.UI.Options.OptionsDialog;

public interface IOptionsDialogViewOwner
{
  void Show(OptionsDialogParameters parameters);
}
