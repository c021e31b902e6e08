// Stands in for the IDE's editors open in the frontend; the frontend opens and closes them, and an open editor is a visible one.
using System;
using System.Collections.Generic;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.Rider.Model;
using JetBrains.TextControl;

namespace JetBrains.RdBackend.Common.Features.TextControls;

[SolutionComponent]
public class TextControlHost : ITextControlHost, ITextControlManager
{
  private readonly JetBrains.Collections.Viewable.ViewableMap<TextControlId, ITextControl> myEditors = new();

  public void Open(Lifetime lifetime, TextControlId id, ITextControl textControl)
  {
    myEditors[id] = textControl;
    VisibleTextControls.Add(textControl);
    lifetime.OnTermination(() =>
    {
      VisibleTextControls.Remove(textControl);
      myEditors.Remove(id);
    });
  }

  public JetBrains.Collections.Viewable.IViewableSet<ITextControl> VisibleTextControls { get; } = new JetBrains.Collections.Viewable.ViewableSet<ITextControl>();

  public void ViewHostTextControls(Lifetime lifetime, Action<Lifetime, TextControlId, ITextControl> handler) =>
    JetBrains.Collections.Viewable.ViewableEx.View(myEditors, lifetime, handler);
}
