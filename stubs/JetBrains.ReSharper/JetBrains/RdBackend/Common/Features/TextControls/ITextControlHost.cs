// Stands in for the IDE's editors open in the frontend, each with its protocol id.
using System;
using System.Collections.Generic;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.Rider.Model;
using JetBrains.TextControl;

namespace JetBrains.RdBackend.Common.Features.TextControls;

public interface ITextControlHost
{
  void ViewHostTextControls(Lifetime lifetime, Action<Lifetime, TextControlId, ITextControl> handler);
}
