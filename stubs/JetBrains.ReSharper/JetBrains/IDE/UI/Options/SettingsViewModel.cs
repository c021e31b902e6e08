// Stands in for the IDE's view model of its settings: the options dialog while it is open.
using JetBrains.Collections.Viewable;

namespace JetBrains.IDE.UI.Options;

public class SettingsViewModel
{
  public ViewableProperty<OptionsDialogViewModel> OptionsDialog { get; } = new ViewableProperty<OptionsDialogViewModel>();
}
