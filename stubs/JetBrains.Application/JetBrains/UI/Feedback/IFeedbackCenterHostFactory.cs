// Stands in for the host platform's factory of the feedback center's window host.
using JetBrains.Application.Settings;
using JetBrains.Application.StdApplicationUI;
using JetBrains.Application.UI.Help.Feedback;

namespace JetBrains.UI.Feedback;

public interface IFeedbackCenterHostFactory
{
  IFeedbackCenterHost CreateHost(IWindowBranding branding, FeedbackPartsContainer feedbackParts,
    ISettingsStore settingsStore, IMainWindow mainWindow);
}
