// Stands in for the IDE's code-vision entry sent to the frontend: its text, provider, icon, expanded text, tooltip and extra actions.
using System.Collections.Generic;
using JetBrains.Rider.Model;

namespace JetBrains.ReSharper.Daemon.CodeInsights;

public sealed class RichTextCodeVisionEntry
{
  public RichTextCodeVisionEntry(RichTextModel text, string providerId, IconModel? icon, string moreText, string tooltip,
    List<CodeVisionEntryExtraActionModel> extraActions)
  {
    Text = text;
    ProviderId = providerId;
    Icon = icon;
    MoreText = moreText;
    Tooltip = tooltip;
    ExtraActions = extraActions;
  }

  public RichTextModel Text { get; }

  public string ProviderId { get; }

  public IconModel? Icon { get; }

  public string MoreText { get; }

  public string Tooltip { get; }

  public List<CodeVisionEntryExtraActionModel> ExtraActions { get; }
}
