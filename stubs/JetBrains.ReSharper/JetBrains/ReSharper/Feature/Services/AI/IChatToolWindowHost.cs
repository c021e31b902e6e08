// Stands in for the IDE AI assistant's chat tool window.
using System.Threading.Tasks;
using JetBrains.Application.DataContext;

namespace JetBrains.ReSharper.Feature.Services.AI;

public interface IChatToolWindowHost
{
  bool IsReady { get; }

  void Show();

  Task ShowAndStartNewSessionAsync(IChatSessionSource source, IDataContext context, ChatMessageParameters message, bool send);
}
