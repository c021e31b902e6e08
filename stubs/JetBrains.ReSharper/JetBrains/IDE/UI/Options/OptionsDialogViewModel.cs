// Stands in for the IDE's view model of the open options dialog: the page shown.
using JetBrains.Collections.Viewable;

namespace JetBrains.IDE.UI.Options;

public class OptionsDialogViewModel
{
  public IViewableProperty<string> SelectedPage { get; } = new ViewableProperty<string>();

  public void SelectPage(string pageId) => SelectedPage.Value = pageId;
}
