// Stands in for the host platform's request to open the options dialog.
namespace JetBrains.Application.UI.Options.OptionsDialog;

public class OptionsDialogParameters
{
  public string? Page { get; set; }
}
