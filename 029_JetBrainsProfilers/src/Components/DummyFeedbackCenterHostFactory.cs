/*
 * Registers a feedback center host factory as a shell component. CreateHost ignores its branding,
 * parts, settings and window arguments and throws NotImplementedException on every call, so it
 * never returns a host.
 */
using System;
using JetBrains.Annotations;
using JetBrains.Application;
using JetBrains.Application.BuildScript.Application;
using JetBrains.Application.Parts;
using JetBrains.Application.Settings;
using JetBrains.Application.StdApplicationUI;
using JetBrains.Application.UI.Help.Feedback;
using JetBrains.UI.Feedback;
using JetBrains.Util;
using Path = System.IO.Path;

namespace JetBrains.Profilers.Components;

[ShellComponent(Instantiation.DemandAnyThreadUnsafe)]
public class DummyFeedbackCenterHostFactory : IFeedbackCenterHostFactory
{
  public IFeedbackCenterHost CreateHost(IWindowBranding branding, FeedbackPartsContainer feedbackParts,
    ISettingsStore settingsStore, IMainWindow mainWindow)
  {
    throw new NotImplementedException();
  }
}
