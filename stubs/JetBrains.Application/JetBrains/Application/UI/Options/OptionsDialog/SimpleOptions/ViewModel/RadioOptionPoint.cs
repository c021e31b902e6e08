// Stands in for the host platform's choice of a radio option: the stored value and its text.

namespace JetBrains.Application.UI.Options.OptionsDialog.SimpleOptions.ViewModel;

public sealed class RadioOptionPoint
{
  public RadioOptionPoint(object value, string text)
  {
    Value = value;
    Text = text;
  }

  public object Value { get; }

  public string Text { get; }
}
