// Stands in for the IDE AI assistant's chat tool window: no model answers; the sessions started are kept for the frontend to show.
using System.Collections.Generic;
using System.Threading.Tasks;
using JetBrains.Application.DataContext;
using JetBrains.ProjectModel;

namespace JetBrains.ReSharper.Feature.Services.AI;

[SolutionComponent]
public class ChatToolWindowHost : IChatToolWindowHost
{
  public bool IsReady { get; set; } = true;

  public bool Shown { get; private set; }

  public List<(IChatSessionSource Source, IDataContext Context, ChatMessageParameters Message)> Sessions { get; } = new();

  public void Show() => Shown = true;

  public Task ShowAndStartNewSessionAsync(IChatSessionSource source, IDataContext context, ChatMessageParameters message, bool send)
  {
    Show();
    Sessions.Add((source, context, message));
    return Task.CompletedTask;
  }
}
