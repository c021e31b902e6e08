// Stands in for the IDE's editors open in the frontend; the frontend opens and closes them.
using System;
using System.Collections.Generic;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.Rider.Model;
using JetBrains.TextControl;

namespace JetBrains.RdBackend.Common.Features.TextControls;

[SolutionComponent]
public class TextControlHost : ITextControlHost
{
  private readonly JetBrains.Collections.Viewable.ViewableMap<TextControlId, ITextControl> myEditors = new();

  public void Open(Lifetime lifetime, TextControlId id, ITextControl textControl)
  {
    myEditors[id] = textControl;
    lifetime.OnTermination(() => myEditors.Remove(id));
  }

  public void ViewHostTextControls(Lifetime lifetime, Action<Lifetime, TextControlId, ITextControl> handler) =>
    JetBrains.Collections.Viewable.ViewableEx.View(myEditors, lifetime, handler);
}
