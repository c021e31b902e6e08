// Stands in for the host platform's source of the place a popup shows at.
using System;

namespace JetBrains.Application.UI.PopupLayout;

public class PopupWindowContextSource
{
  public PopupWindowContextSource(Func<object?, object> create) => Create = create;

  public Func<object?, object> Create { get; }
}
