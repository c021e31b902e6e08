// Stands in for the UI framework's rich text presenter: shows the text of its rich text.
using Avalonia;
using Avalonia.Controls;

namespace JetBrains.UI.Avalonia.Controls.Text
{
  public class RichTextPresenter : TextBlock
  {
    public static readonly StyledProperty<object> RichTextProperty = AvaloniaProperty.Register<RichTextPresenter, object>(nameof(RichText));

    static RichTextPresenter() => RichTextProperty.Changed.AddClassHandler<RichTextPresenter>((p, e) => p.Text = e.NewValue?.ToString());

    public object RichText
    {
      get => GetValue(RichTextProperty);
      set => SetValue(RichTextProperty, value);
    }

    public bool IsKeyAccessed { get; set; }

    public bool AllowAutomaticRevealing { get; set; }
  }
}
